/*
 * Image handles of the stand-in workers (see worker.h), all turned into leptonica PIX images:
 * - HDIB: a packed DIB (BITMAPINFOHEADER, palette, rows bottom-up padded to 4 bytes) in malloc
 *   memory, the same form in all four workers;
 * - HBITMAP: under Mono a libgdiplus bitmap (GpBitmap *), read and made through the flat API.
 * A 1 bpp PIX holds 1 for black; a DIB or bitmap made from it has black at palette index 0.
 */
#ifndef STUBS_IMAGE_H
#define STUBS_IMAGE_H

#include <stdint.h>
#include <leptonica/allheaders.h>

typedef struct {
    uint32_t biSize;
    int32_t biWidth;
    int32_t biHeight;
    uint16_t biPlanes;
    uint16_t biBitCount;
    uint32_t biCompression;
    uint32_t biSizeImage;
    int32_t biXPelsPerMeter;
    int32_t biYPelsPerMeter;
    uint32_t biClrUsed;
    uint32_t biClrImportant;
} DibHeader;

/* 1, 4, 8, 16 (555), 24 or 32 bpp DIB -> PIX of depth 1, 4 or 8 (palette), 8 (gray) or 32. */
PIX *pix_from_dib(const void *hdib);
/* A new zeroed DIB with its header filled, its palette and rows still to write; NULL when out of memory. */
DibHeader *dib_create(int width, int height, int bpp, int colors, float xdpi, float ydpi);
/* Where the palette and the rows of a DIB start. */
#define DIB_PALETTE(h) ((uint8_t *)((h) + 1))
#define DIB_BITS(h) (DIB_PALETTE(h) + (size_t)(h)->biClrUsed * 4)
#define DIB_STRIDE(h) (((size_t)(h)->biWidth * (h)->biBitCount + 31) / 32 * 4)
/* PIX -> DIB of 1, 4 or 8 bpp (with palette) or 24 bpp; NULL when out of memory. */
void *dib_from_pix(PIX *pix);
/* Bytes of a DIB from its header to the end of its rows. */
size_t dib_size(const void *hdib);

/* 1 bpp PIX of packed rows (most significant bit leftmost); zeroIsBlack tells what a 0 bit is. */
PIX *pix_from_bitonal_rows(const uint8_t *rows, int width, int height, int stride, int zeroIsBlack);

/* GpBitmap -> PIX as pix_from_dib does; the resolution is also given as floats when asked. */
PIX *pix_from_gdip(void *bitmap, float *xres, float *yres);
/* PIX -> new GpBitmap with the given resolution (the PIX's own where zero). */
void *gdip_from_pix(PIX *pix, float xres, float yres);
/* The GDI+ pixel format of a bitmap, or 0. */
int gdip_pixel_format(void *bitmap);

#define GDIP_FORMAT_1BPP 0x00030101

/* Resolution conversions, rounded to whole dots per inch and pixels per meter. */
int dpi_from_ppm(int32_t ppm);
int32_t ppm_from_dpi(float dpi);

#endif
