/* Packed bitonal images and base64 (see packed.h). */
#include <stdlib.h>
#include <string.h>
#include <zlib.h>
#include "packed.h"

typedef struct {
    char magic[4];
    int32_t width, height;
    float xres, yres;
} Header;

static const char MAGIC[4] = { 'F', 'D', 'T', '1' };

int pix_pack(PIX *pix, float xres, float yres, uint8_t **data, size_t *length)
{
    int w = pixGetWidth(pix), h = pixGetHeight(pix), bytes = (w + 7) / 8;
    uLong raw = (uLong)bytes * (uLong)h;
    uint8_t *rows = malloc(raw ? raw : 1);
    uLongf packed = compressBound(raw);
    uint8_t *out = malloc(sizeof(Header) + packed);
    if (!rows || !out) {
        free(rows);
        free(out);
        return PACKED_NO_MEMORY;
    }
    for (int y = 0; y < h; y++) {
        l_uint32 *line = pixGetData(pix) + (size_t)y * pixGetWpl(pix);
        for (int k = 0; k < bytes; k++)
            rows[(size_t)y * bytes + k] = (uint8_t)GET_DATA_BYTE(line, k);
    }
    Header header = { { 0 }, w, h, xres, yres };
    memcpy(header.magic, MAGIC, 4);
    memcpy(out, &header, sizeof(Header));
    int z = compress2(out + sizeof(Header), &packed, rows, raw, Z_BEST_COMPRESSION);
    free(rows);
    if (z != Z_OK) {
        free(out);
        return PACKED_NO_MEMORY;
    }
    *data = out;
    *length = sizeof(Header) + packed;
    return PACKED_OK;
}

int pix_unpack(const uint8_t *data, size_t length, PIX **out, float *xres, float *yres)
{
    Header header;
    *out = NULL;
    if (length < sizeof(Header))
        return PACKED_BAD_DATA;
    memcpy(&header, data, sizeof(Header));
    if (memcmp(header.magic, MAGIC, 4) != 0 || header.width <= 0 || header.height <= 0)
        return PACKED_BAD_DATA;
    int bytes = (header.width + 7) / 8;
    uLongf raw = (uLongf)bytes * (uLongf)header.height, unpacked = raw;
    uint8_t *rows = malloc(raw);
    if (!rows)
        return PACKED_NO_MEMORY;
    if (uncompress(rows, &unpacked, data + sizeof(Header), (uLong)(length - sizeof(Header))) != Z_OK || unpacked != raw) {
        free(rows);
        return PACKED_BAD_DATA;
    }
    PIX *pix = pixCreate(header.width, header.height, 1);
    if (!pix) {
        free(rows);
        return PACKED_NO_MEMORY;
    }
    for (int y = 0; y < header.height; y++) {
        l_uint32 *line = pixGetData(pix) + (size_t)y * pixGetWpl(pix);
        for (int k = 0; k < bytes; k++)
            SET_DATA_BYTE(line, k, rows[(size_t)y * bytes + k]);
    }
    free(rows);
    pixSetResolution(pix, (l_int32)(header.xres + 0.5f), (l_int32)(header.yres + 0.5f));
    *xres = header.xres;
    *yres = header.yres;
    *out = pix;
    return PACKED_OK;
}

static const char alphabet[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

char *base64_encode(const uint8_t *data, size_t length)
{
    char *text = malloc((length + 2) / 3 * 4 + 1), *o = text;
    if (!text)
        return NULL;
    for (size_t i = 0; i < length; i += 3) {
        uint32_t v = (uint32_t)data[i] << 16 | (i + 1 < length ? (uint32_t)data[i + 1] << 8 : 0) | (i + 2 < length ? data[i + 2] : 0);
        *o++ = alphabet[v >> 18];
        *o++ = alphabet[(v >> 12) & 63];
        *o++ = i + 1 < length ? alphabet[(v >> 6) & 63] : '=';
        *o++ = i + 2 < length ? alphabet[v & 63] : '=';
    }
    *o = 0;
    return text;
}

uint8_t *base64_decode(const char *text, size_t *length)
{
    size_t n = strlen(text), o = 0;
    uint8_t *data = malloc(n / 4 * 3 + 3);
    uint32_t v = 0;
    int bits = 0, padding = 0;
    if (!data)
        return NULL;
    for (size_t i = 0; i < n; i++) {
        char c = text[i];
        const char *p = c ? strchr(alphabet, c) : NULL;
        if (c == ' ' || c == '\n' || c == '\r' || c == '\t')
            continue;
        if (c == '=') {
            padding++;
            continue;
        }
        if (!p || padding) {
            free(data);
            return NULL;
        }
        v = v << 6 | (uint32_t)(p - alphabet);
        bits += 6;
        if (bits >= 8) {
            bits -= 8;
            data[o++] = (uint8_t)(v >> bits);
        }
    }
    *length = o;
    return data;
}
