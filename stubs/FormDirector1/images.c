/*
 * Stand-in FormDirector worker (see formdirector.c): template images and field crops. Compressed
 * data is the packed form of ../common/packed.h.
 */
#include <stdlib.h>
#include "formdirector.h"
#include "image.h"
#include "packed.h"

/* The managed BitmapInfo and RGBQUAD. */
typedef struct {
    int32_t bpp, planes, stride;
    float xres, yres;
    int32_t width, height, zeroColor;
    uint8_t *buf;
    int32_t nColors;
} BitmapInfo;

/* A 1 bpp PIX of the locked bitmap that the managed side describes. */
static int pix_from_bitmapinfo(const BitmapInfo *bmi, PIX **out)
{
    *out = NULL;
    if (!bmi || !bmi->buf)
        return FD_ERR_NULL_IMAGE;
    if (bmi->bpp != 1)
        return FD_ERR_IMAGE_FORMAT;
    /* A zero bit is black when zeroColor is 0. */
    *out = pix_from_bitonal_rows(bmi->buf, bmi->width, bmi->height, bmi->stride, bmi->zeroColor == 0);
    if (!*out)
        return FD_ERR_PARAMETER;
    pixSetResolution(*out, (l_int32)(bmi->xres + 0.5f), (l_int32)(bmi->yres + 0.5f));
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
    int result = pix_unpack(data, (size_t)length, out, xres, yres);
    return result == PACKED_OK ? FD_OK : result == PACKED_NO_MEMORY ? FD_ERR_MEMORY : FD_ERR_FORMAT;
}

/* Compresses an imported image and hands back its size and resolution; frees the PIX. */
static int import(PIX *pix, float xres, float yres, uint8_t **data, int *length, int *width, int *height,
                  float *outXres, float *outYres)
{
    size_t packed = 0;
    int result = pix_pack(pix, xres, yres, data, &packed) == PACKED_OK ? FD_OK : FD_ERR_MEMORY;
    if (result == FD_OK) {
        *length = (int)packed;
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
    (void)palette;
    int result = pix_from_bitmapinfo(bmi, &pix);
    if (result == FD_OK)
        result = import(pix, bmi->xres, bmi->yres, data, length, width, height, xres, yres);
    return FD_REPORT(w, result);
}

EXPORT int WorkerImportFromHbitmap(FdWorker *w, uint8_t **data, int *length, int *width, int *height,
                                   float *xres, float *yres, void *hbitmap)
{
    float rx, ry;
    if (!hbitmap)
        return FD_REPORT(w, FD_ERR_NULL_IMAGE);
    if (gdip_pixel_format(hbitmap) != GDIP_FORMAT_1BPP)
        return FD_REPORT(w, FD_ERR_IMAGE_FORMAT);
    PIX *pix = pix_from_gdip(hbitmap, &rx, &ry);
    return FD_REPORT(w, pix ? import(pix, rx, ry, data, length, width, height, xres, yres) : FD_ERR_PARAMETER);
}

EXPORT int WorkerImportFromHdib(FdWorker *w, uint8_t **data, int *length, int *width, int *height,
                                float *xres, float *yres, const DibHeader *hdib)
{
    if (!hdib)
        return FD_REPORT(w, FD_ERR_NULL_IMAGE);
    if (hdib->biBitCount != 1)
        return FD_REPORT(w, FD_ERR_IMAGE_FORMAT);
    PIX *pix = pix_from_dib(hdib);
    if (!pix)
        return FD_REPORT(w, FD_ERR_PARAMETER);
    return FD_REPORT(w, import(pix, (float)dpi_from_ppm(hdib->biXPelsPerMeter), (float)dpi_from_ppm(hdib->biYPelsPerMeter),
                               data, length, width, height, xres, yres));
}

/* The image held in compressed data as an HBITMAP or an HDIB. */
static int export(const uint8_t *data, int length, void **out, int hdib)
{
    PIX *pix;
    float xres, yres;
    int result = decompress_pix(data, length, &pix, &xres, &yres);
    if (result != FD_OK)
        return result;
    *out = hdib ? dib_from_pix(pix) : gdip_from_pix(pix, xres, yres);
    pixDestroy(&pix);
    return *out ? FD_OK : FD_ERR_MEMORY;
}

EXPORT int WorkerExportToHbitmap(FdWorker *w, const uint8_t *data, int length, void **hbitmap)
{
    return FD_REPORT(w, export(data, length, hbitmap, 0));
}

EXPORT int WorkerExportToHdib(FdWorker *w, const uint8_t *data, int length, void **hdib)
{
    return FD_REPORT(w, export(data, length, hdib, 1));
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
    (void)palette;
    int result = pix_from_bitmapinfo(bmi, &pix);
    if (result == FD_OK)
        result = crop(pix, x, y, width, height, &part);
    if (result != FD_OK)
        return FD_REPORT(w, result);
    *hbitmap = gdip_from_pix(part, bmi->xres, bmi->yres);
    pixDestroy(&part);
    return FD_REPORT(w, *hbitmap ? FD_OK : FD_ERR_MEMORY);
}

EXPORT int WorkerGetCropRectangleFromHbitmap(FdWorker *w, void *hbitmap, void **out, int x, int y, int width, int height)
{
    PIX *part;
    float xres = 0, yres = 0;
    if (!hbitmap)
        return FD_REPORT(w, FD_ERR_NULL_IMAGE);
    int result = crop(pix_from_gdip(hbitmap, &xres, &yres), x, y, width, height, &part);
    if (result != FD_OK)
        return FD_REPORT(w, result);
    *out = gdip_from_pix(part, xres, yres);
    pixDestroy(&part);
    return FD_REPORT(w, *out ? FD_OK : FD_ERR_MEMORY);
}

EXPORT int WorkerGetCropRectangleFromHdib(FdWorker *w, const void *hdib, void **out, int x, int y, int width, int height)
{
    PIX *part;
    if (!hdib)
        return FD_REPORT(w, FD_ERR_NULL_IMAGE);
    int result = crop(pix_from_dib(hdib), x, y, width, height, &part);
    if (result != FD_OK)
        return FD_REPORT(w, result);
    *out = dib_from_pix(part);
    pixDestroy(&part);
    return FD_REPORT(w, *out ? FD_OK : FD_ERR_MEMORY);
}

EXPORT int WorkerDeleteNativeMemory(FdWorker *w, void *memory)
{
    (void)w;
    free(memory);
    return FD_OK;
}
