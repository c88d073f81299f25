/* Text helpers of the stand-in workers (see worker.h). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "worker.h"

size_t w16len(const wchar16 *s)
{
    size_t n = 0;
    if (s)
        while (s[n])
            n++;
    return n;
}

wchar16 *w16dup(const wchar16 *s)
{
    size_t n = w16len(s);
    wchar16 *d = malloc((n + 1) * sizeof(wchar16));
    if (d) {
        if (n)
            memcpy(d, s, n * sizeof(wchar16));
        d[n] = 0;
    }
    return d;
}

int w16_replace(wchar16 **field, const wchar16 *value)
{
    wchar16 *copy = w16dup(value);
    if (!copy)
        return 0;
    free(*field);
    *field = copy;
    return 1;
}

char *w16_to_utf8(const wchar16 *s)
{
    size_t n = w16len(s), o = 0;
    char *d = malloc(n * 3 + 1);
    if (!d)
        return NULL;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
            i++;
        }
        if (c < 0x80) {
            d[o++] = (char)c;
        } else if (c < 0x800) {
            d[o++] = (char)(0xC0 | (c >> 6));
            d[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            d[o++] = (char)(0xE0 | (c >> 12));
            d[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            d[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            d[o++] = (char)(0xF0 | (c >> 18));
            d[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            d[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            d[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    d[o] = 0;
    return d;
}

wchar16 *utf8_to_w16(const char *s)
{
    size_t n = s ? strlen(s) : 0, o = 0;
    wchar16 *d = malloc((n + 1) * sizeof(wchar16));
    if (!d)
        return NULL;
    for (size_t i = 0; i < n;) {
        unsigned char b = (unsigned char)s[i];
        uint32_t c;
        int extra;
        if (b < 0x80) { c = b; extra = 0; }
        else if (b >= 0xF0) { c = b & 0x07; extra = 3; }
        else if (b >= 0xE0) { c = b & 0x0F; extra = 2; }
        else { c = b & 0x1F; extra = 1; }
        i++;
        while (extra-- > 0 && i < n)
            c = (c << 6) | ((unsigned char)s[i++] & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            d[o++] = (wchar16)(0xD800 + (c >> 10));
            d[o++] = (wchar16)(0xDC00 + (c & 0x3FF));
        } else {
            d[o++] = (wchar16)c;
        }
    }
    d[o] = 0;
    return d;
}

wchar16 *bstr_from_w16(const wchar16 *s)
{
    size_t n = w16len(s);
    char *p = malloc(4 + n * 2 + 2);
    if (!p)
        return NULL;
    uint32_t bytes = (uint32_t)(n * 2);
    memcpy(p, &bytes, 4);
    if (n)
        memcpy(p + 4, s, n * 2);
    memset(p + 4 + n * 2, 0, 2);
    return (wchar16 *)(p + 4);
}

void append_line(const wchar16 *file, const wchar16 *text)
{
    if (w16len(file) == 0)
        return;
    char *path = w16_to_utf8(file), *line = w16_to_utf8(text);
    FILE *log = path ? fopen(path, "a") : NULL;
    if (log) {
        fprintf(log, "%s\n", line ? line : "");
        fclose(log);
    }
    free(path);
    free(line);
}

void append_result(const wchar16 *file, const char *call, int result)
{
    char line[128];
    snprintf(line, sizeof(line), result ? "%s: error %d" : "%s: done", call, result);
    wchar16 *text = utf8_to_w16(line);
    append_line(file, text);
    free(text);
}
