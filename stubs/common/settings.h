/*
 * Settings as text, shared by the stand-in workers (see worker.h): one "key=value" line each,
 * values escaped (\\, \n, \r) so that any text fits on its line. Numbers are written and read
 * the same way whatever the process's locale.
 */
#ifndef STUBS_SETTINGS_H
#define STUBS_SETTINGS_H

#include <locale.h>
#include <stddef.h>

typedef struct {
    char *text;
    size_t length, capacity;
    int failed;
} TextOut;

/* The C locale for numbers. */
locale_t c_numeric(void);

/* Appends formatted text (numbers in the C locale); sets failed when out of memory. */
void text_printf(TextOut *out, const char *format, ...);
/* Appends "key=value\n" with the value escaped. */
void text_put(TextOut *out, const char *key, const char *value);

/* The unescaped value of the first "key=" line, malloc'd; NULL where the key is missing. */
char *text_get(const char *text, const char *key);
/* The numbers of a key's value ("1,2,3"), read in the C locale; the count read. */
int text_get_numbers(const char *text, const char *key, double *numbers, int count);

#endif
