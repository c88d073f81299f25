/*
 * Stand-in FormDirector worker (see formdirector.c): template images and field crops.
 *
 * Compressed data is the worker's own self-describing form: "FDT1", then width and height
 * (int32) and the horizontal and vertical resolution (float), then the packed rows of the
 * bitonal image (top row first, most significant bit leftmost, 1 for black) deflated by zlib.
 */
#include <stdlib.h>
#include <string.h>
#include <zlib.h>
#include "formdirector.h"
#include "image.h"

/* The managed BitmapInfo and RGBQUAD. */
typedef struct {
    int32_t bpp, planes, stride;
    float xres, yres;
    int32_t width, height, zeroColor;
    uint8_t *buf;
    int32_t nColors;
} BitmapInfo;

typedef struct {
    char magic[4];
    int32_t width, height;
    float xres, yres;
} Header;

static const char MAGIC[4] = { 'F', 'D', 'T', '1' };

static int row_bytes(int width)
{
    return (width + 7) / 8;
}

/* A 1 bpp PIX of the locked bitmap that the managed side describes. */
static int pix_from_bitmapinfo(const BitmapInfo *bmi, PIX **out)
{
    *out = NULL;
    if (!bmi || !bmi->buf)
        return FD_ERR_NULL_IMAGE;
    if (bmi->bpp != 1)
        return FD_ERR_IMAGE_FORMAT;
    if (bmi->width <= 0 || bmi->height <= 0)
        return FD_ERR_PARAMETER;
    PIX *pix = pixCreate(bmi->width, bmi->height, 1);
    if (!pix)
        return FD_ERR_MEMORY;
    int bytes = row_bytes(bmi->width);
    uint8_t last = (uint8_t)(0xFF << ((8 - bmi->width % 8) % 8));
    for (int y = 0; y < bmi->height; y++) {
        const uint8_t *row = bmi->buf + (intptr_t)y * bmi->stride;
        l_uint32 *line = pixGetData(pix) + (size_t)y * pixGetWpl(pix);
        for (int k = 0; k < bytes; k++) {
            /* A zero bit is black when zeroColor is 0. */
            uint8_t v = (uint8_t)(bmi->zeroColor == 0 ? ~row[k] : row[k]);
            SET_DATA_BYTE(line, k, k == bytes - 1 ? v & last : v);
        }
    }
    pixSetResolution(pix, (l_int32)(bmi->xres + 0.5f), (l_int32)(bmi->yres + 0.5f));
    *out = pix;
    return FD_OK;
}

/* The compressed form of a 1 bpp PIX, in memory that WorkerDeleteNativeMemory frees. */
static int compress_pix(PIX *pix, float xres, float yres, uint8_t **data, int *length)
{
    int w = pixGetWidth(pix), h = pixGetHeight(pix), bytes = row_bytes(w);
    uLong raw = (uLong)bytes * (uLong)h;
    uint8_t *rows = malloc(raw ? raw : 1);
    uLongf packed = compressBound(raw);
    uint8_t *out = malloc(sizeof(Header) + packed);
    if (!rows || !out) {
        free(rows);
        free(out);
        return FD_ERR_MEMORY;
    }
    for (int y = 0; y < h; y++) {
        l_uint32 *line = pixGetData(pix) + (size_t)y * pixGetWpl(pix);
        for (int k = 0; k < bytes; k++)
            rows[(size_t)y * bytes + k] = (uint8_t)GET_DATA_BYTE(line, k);
    }
    Header header;
    memcpy(header.magic, MAGIC, 4);
    header.width = w;
    header.height = h;
    header.xres = xres;
    header.yres = yres;
    memcpy(out, &header, sizeof(Header));
    int z = compress2(out + sizeof(Header), &packed, rows, raw, Z_BEST_COMPRESSION);
    free(rows);
    if (z != Z_OK) {
        free(out);
        return FD_ERR_MEMORY;
    }
    *data = out;
    *length = (int)(sizeof(Header) + packed);
    return FD_OK;
}

/* The 1 bpp PIX held in compressed data, and its resolution. */
static int decompress_pix(const uint8_t *data, int length, PIX **out, float *xres, float *yres)
{
    *out = NULL;
    if (!data)
        return FD_ERR_NULL_DATA;
    if (length <= 0)
        return FD_ERR_ZERO_LENGTH;
    Header header;
    if ((size_t)length < sizeof(Header))
        return FD_ERR_FORMAT;
    memcpy(&header, data, sizeof(Header));
    if (memcmp(header.magic, MAGIC, 4) != 0 || header.width <= 0 || header.height <= 0)
        return FD_ERR_FORMAT;
    int bytes = row_bytes(header.width);
    uLongf raw = (uLongf)bytes * (uLongf)header.height;
    uint8_t *rows = malloc(raw);
    if (!rows)
        return FD_ERR_MEMORY;
    uLongf unpacked = raw;
    if (uncompress(rows, &unpacked, data + sizeof(Header), (uLong)(length - sizeof(Header))) != Z_OK || unpacked != raw) {
        free(rows);
        return FD_ERR_FORMAT;
    }
    PIX *pix = pixCreate(header.width, header.height, 1);
    if (!pix) {
        free(rows);
        return FD_ERR_MEMORY;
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
    return FD_OK;
}

/* Compresses an imported image and hands back its size and resolution; frees the PIX. */
static int import(PIX *pix, float xres, float yres, uint8_t **data, int *length, int *width, int *height,
                  float *outXres, float *outYres)
{
    int result = compress_pix(pix, xres, yres, data, length);
    if (result == FD_OK) {
        *width = pixGetWidth(pix);
        *height = pixGetHeight(pix);
        *outXres = xres;
        *outYres = yres;
    }
    pixDestroy(&pix);
    return result;
}

EXPORT int WorkerImportFromImage(FdWorker *w, uint8_t **data, int *length, int *width, int *height,
                                 float *xres, float *yres, BitmapInfo *bmi, void *palette)
{
    PIX *pix;
    (void)w; (void)palette;
    int result = pix_from_bitmapinfo(bmi, &pix);
    return result != FD_OK ? result : import(pix, bmi->xres, bmi->yres, data, length, width, height, xres, yres);
}

EXPORT int WorkerImportFromHbitmap(FdWorker *w, uint8_t **data, int *length, int *width, int *height,
                                   float *xres, float *yres, void *hbitmap)
{
    float rx, ry;
    (void)w;
    if (!hbitmap)
        return FD_ERR_NULL_IMAGE;
    if (gdip_pixel_format(hbitmap) != GDIP_FORMAT_1BPP)
        return FD_ERR_IMAGE_FORMAT;
    PIX *pix = pix_from_gdip(hbitmap, &rx, &ry);
    return pix ? import(pix, rx, ry, data, length, width, height, xres, yres) : FD_ERR_PARAMETER;
}

EXPORT int WorkerImportFromHdib(FdWorker *w, uint8_t **data, int *length, int *width, int *height,
                                float *xres, float *yres, const DibHeader *hdib)
{
    (void)w;
    if (!hdib)
        return FD_ERR_NULL_IMAGE;
    if (hdib->biBitCount != 1)
        return FD_ERR_IMAGE_FORMAT;
    PIX *pix = pix_from_dib(hdib);
    if (!pix)
        return FD_ERR_PARAMETER;
    return import(pix, (float)dpi_from_ppm(hdib->biXPelsPerMeter), (float)dpi_from_ppm(hdib->biYPelsPerMeter),
                  data, length, width, height, xres, yres);
}

EXPORT int WorkerExportToHbitmap(FdWorker *w, const uint8_t *data, int length, void **hbitmap)
{
    PIX *pix;
    float xres, yres;
    (void)w;
    int result = decompress_pix(data, length, &pix, &xres, &yres);
    if (result != FD_OK)
        return result;
    *hbitmap = gdip_from_pix(pix, xres, yres);
    pixDestroy(&pix);
    return *hbitmap ? FD_OK : FD_ERR_MEMORY;
}

EXPORT int WorkerExportToHdib(FdWorker *w, const uint8_t *data, int length, void **hdib)
{
    PIX *pix;
    float xres, yres;
    (void)w;
    int result = decompress_pix(data, length, &pix, &xres, &yres);
    if (result != FD_OK)
        return result;
    *hdib = dib_from_pix(pix);
    pixDestroy(&pix);
    return *hdib ? FD_OK : FD_ERR_MEMORY;
}

/* The part of the image inside the rectangle; frees the PIX. */
static int crop(PIX *pix, int x, int y, int width, int height, PIX **out)
{
    *out = NULL;
    if (!pix)
        return FD_ERR_PARAMETER;
    BOX *box = boxCreate(x, y, width, height);
    if (box) {
        *out = pixClipRectangle(pix, box, NULL);
        boxDestroy(&box);
    }
    pixDestroy(&pix);
    return *out ? FD_OK : FD_ERR_PARAMETER;
}

EXPORT int WorkerGetCropRectangleFromImage(FdWorker *w, BitmapInfo *bmi, void *palette, void **hbitmap,
                                           int x, int y, int width, int height)
{
    PIX *pix, *part;
    (void)w; (void)palette;
    int result = pix_from_bitmapinfo(bmi, &pix);
    if (result == FD_OK)
        result = crop(pix, x, y, width, height, &part);
    if (result != FD_OK)
        return result;
    *hbitmap = gdip_from_pix(part, bmi->xres, bmi->yres);
    pixDestroy(&part);
    return *hbitmap ? FD_OK : FD_ERR_MEMORY;
}

EXPORT int WorkerGetCropRectangleFromHbitmap(FdWorker *w, void *hbitmap, void **out, int x, int y, int width, int height)
{
    PIX *part;
    float xres = 0, yres = 0;
    (void)w;
    if (!hbitmap)
        return FD_ERR_NULL_IMAGE;
    int result = crop(pix_from_gdip(hbitmap, &xres, &yres), x, y, width, height, &part);
    if (result != FD_OK)
        return result;
    *out = gdip_from_pix(part, xres, yres);
    pixDestroy(&part);
    return *out ? FD_OK : FD_ERR_MEMORY;
}

EXPORT int WorkerGetCropRectangleFromHdib(FdWorker *w, const void *hdib, void **out, int x, int y, int width, int height)
{
    PIX *part;
    (void)w;
    if (!hdib)
        return FD_ERR_NULL_IMAGE;
    int result = crop(pix_from_dib(hdib), x, y, width, height, &part);
    if (result != FD_OK)
        return result;
    *out = dib_from_pix(part);
    pixDestroy(&part);
    return *out ? FD_OK : FD_ERR_MEMORY;
}

EXPORT int WorkerDeleteNativeMemory(FdWorker *w, void *memory)
{
    (void)w;
    free(memory);
    return FD_OK;
}
