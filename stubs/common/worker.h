/*
 * Shared by the stand-in workers in stubs/: these replace the native workers of the four
 * components, which can't be had. Under Mono on Linux, strings cross the boundary as UTF-16
 * (LPWStr, and BSTRs as bstr_from_w16 makes them), an HBITMAP is a libgdiplus bitmap and an HDIB
 * a packed DIB in malloc memory (see image.h).
 */
#ifndef STUBS_WORKER_H
#define STUBS_WORKER_H

#include <stdint.h>
#include <stddef.h>

#define EXPORT __attribute__((visibility("default")))

/* UTF-16 text as the managed side passes LPWStr and BSTR strings. */
typedef uint16_t wchar16;

size_t w16len(const wchar16 *s);
wchar16 *w16dup(const wchar16 *s);
/* Puts a copy of the text in place of the field's, freeing the old; 0 when out of memory. */
int w16_replace(wchar16 **field, const wchar16 *value);
/* UTF-8 <-> UTF-16; the results are malloc'd and null-terminated. */
char *w16_to_utf8(const wchar16 *s);
wchar16 *utf8_to_w16(const char *s);
/* Appends a line to the named file; nothing where no file is named. */
void append_line(const wchar16 *file, const wchar16 *text);
/* Appends "call: done", or "call: error N" for a result N that is not 0, through append_line. */
void append_result(const wchar16 *file, const char *call, int result);
/* A BSTR that Mono frees: the 4-byte byte length before the text, the pointer to the text. */
wchar16 *bstr_from_w16(const wchar16 *s);

#endif
