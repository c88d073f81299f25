/* Settings as text (see settings.h). */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "settings.h"

locale_t c_numeric(void)
{
    static locale_t c = (locale_t)0;
    if (!c)
        c = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0);
    return c;
}

static int reserve(TextOut *out, size_t more)
{
    if (out->failed)
        return 0;
    if (out->length + more + 1 > out->capacity) {
        size_t capacity = (out->length + more + 1) * 2;
        char *grown = realloc(out->text, capacity);
        if (!grown) {
            out->failed = 1;
            return 0;
        }
        out->text = grown;
        out->capacity = capacity;
    }
    return 1;
}

void text_printf(TextOut *out, const char *format, ...)
{
    locale_t previous = uselocale(c_numeric());
    va_list args;
    va_start(args, format);
    int n = vsnprintf(NULL, 0, format, args);
    va_end(args);
    if (n >= 0 && reserve(out, (size_t)n)) {
        va_start(args, format);
        vsnprintf(out->text + out->length, (size_t)n + 1, format, args);
        va_end(args);
        out->length += (size_t)n;
    }
    uselocale(previous);
}

void text_put(TextOut *out, const char *key, const char *value)
{
    text_printf(out, "%s=", key);
    for (const char *c = value ? value : ""; *c; c++) {
        const char *escaped = *c == '\\' ? "\\\\" : *c == '\n' ? "\\n" : *c == '\r' ? "\\r" : NULL;
        if (escaped)
            text_printf(out, "%s", escaped);
        else
            text_printf(out, "%c", *c);
    }
    text_printf(out, "\n");
}

char *text_get(const char *text, const char *key)
{
    size_t keyLength = strlen(key);
    for (const char *line = text; line && *line; line = strchr(line, '\n') ? strchr(line, '\n') + 1 : NULL) {
        if (strncmp(line, key, keyLength) != 0 || line[keyLength] != '=')
            continue;
        const char *c = line + keyLength + 1;
        const char *end = strchr(c, '\n');
        size_t length = end ? (size_t)(end - c) : strlen(c);
        char *value = malloc(length + 1), *o = value;
        if (!value)
            return NULL;
        for (const char *stop = c + length; c < stop; c++) {
            if (*c == '\\' && c + 1 < stop) {
                c++;
                *o++ = *c == 'n' ? '\n' : *c == 'r' ? '\r' : *c;
            } else if (*c != '\r') {
                *o++ = *c;
            }
        }
        *o = 0;
        return value;
    }
    return NULL;
}

int text_get_numbers(const char *text, const char *key, double *numbers, int count)
{
    char *value = text_get(text, key);
    int read = 0;
    if (!value)
        return 0;
    char *c = value;
    while (read < count) {
        char *end;
        double number = strtod_l(c, &end, c_numeric());
        if (end == c)
            break;
        numbers[read++] = number;
        c = end;
        while (*c == ',' || *c == ' ')
            c++;
    }
    free(value);
    return read;
}
