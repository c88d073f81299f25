/* Image handles of the stand-in workers (see image.h). */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include "image.h"

/* libgdiplus's flat API, as far as the workers use it. */
/* libgdiplus's BitmapData: the public fields, then its own (palette, properties, resolution,
 * flags, position), which its LockBits writes too. */
typedef struct {
    uint32_t Width, Height;
    int32_t Stride;
    int32_t PixelFormat;
    void *Scan0;
    uintptr_t Reserved;
    void *palette;
    int32_t propertyCount;
    void *property;
    float dpiHorz, dpiVert;
    uint32_t imageFlags;
    int32_t left, top, x, y, transparent;
    uint8_t spare[64];
} GdipBitmapData;
typedef struct { int32_t X, Y, Width, Height; } GdipRect;
typedef struct { uint32_t GdiplusVersion; void *DebugEventCallback; int32_t SuppressBackgroundThread; int32_t SuppressExternalCodecs; } GdipStartupInput;
typedef struct { uint32_t Flags; uint32_t Count; uint32_t Entries[256]; } GdipPalette;

int GdiplusStartup(uintptr_t *token, const GdipStartupInput *input, void *output);
int GdipCreateBitmapFromScan0(int w, int h, int stride, int format, uint8_t *scan0, void **bitmap);
int GdipBitmapLockBits(void *bitmap, const GdipRect *rect, uint32_t flags, int format, GdipBitmapData *data);
int GdipBitmapUnlockBits(void *bitmap, GdipBitmapData *data);
int GdipGetImageWidth(void *image, uint32_t *w);
int GdipGetImageHeight(void *image, uint32_t *h);
int GdipGetImageHorizontalResolution(void *image, float *res);
int GdipGetImageVerticalResolution(void *image, float *res);
int GdipBitmapSetResolution(void *bitmap, float x, float y);
int GdipGetImagePixelFormat(void *image, int *format);
int GdipGetImagePaletteSize(void *image, int *size);
int GdipGetImagePalette(void *image, GdipPalette *palette, int size);
int GdipSetImagePalette(void *image, const GdipPalette *palette);
int GdipDisposeImage(void *image);

#define GDIP_FORMAT_4BPP 0x00030402
#define GDIP_FORMAT_8BPP 0x00030803
#define GDIP_FORMAT_24BPP 0x00021808
#define GDIP_FORMAT_32BPP_ARGB 0x0026200A
#define GDIP_LOCK_READ 1
#define GDIP_LOCK_WRITE 2

/* Leptonica's messages are not the workers' to print: their callers get errors instead. */
__attribute__((constructor)) static void quiet_leptonica(void)
{
    setMsgSeverity(L_SEVERITY_NONE);
}

static void gdip_start(void)
{
    static int started = 0;
    if (!started) {
        uintptr_t token;
        GdipStartupInput input = { 1, NULL, 0, 0 };
        GdiplusStartup(&token, &input, NULL);
        started = 1;
    }
}

int dpi_from_ppm(int32_t ppm)
{
    return (int)floor(ppm * 0.0254 + 0.5);
}

int32_t ppm_from_dpi(float dpi)
{
    return (int32_t)floor(dpi / 0.0254 + 0.5);
}

static int is_dark(int r, int g, int b)
{
    return r * 299 + g * 587 + b * 114 < 128000;
}

/* A colormap of the given colors, or NULL where they are the gray ramp of an 8 bpp image. */
static PIXCMAP *cmap_from_colors(int depth, int count, const uint8_t *rgb)
{
    int gray = depth == 8 && count == 256;
    for (int i = 0; gray && i < count; i++)
        gray = rgb[3 * i] == i && rgb[3 * i + 1] == i && rgb[3 * i + 2] == i;
    if (gray)
        return NULL;
    PIXCMAP *cmap = pixcmapCreate(depth);
    for (int i = 0; i < count && i < (1 << depth); i++)
        pixcmapAddColor(cmap, rgb[3 * i], rgb[3 * i + 1], rgb[3 * i + 2]);
    return cmap;
}

size_t dib_size(const void *hdib)
{
    const DibHeader *h = hdib;
    int bpp = h->biBitCount;
    size_t colors = bpp <= 8 ? (h->biClrUsed ? h->biClrUsed : 1u << bpp) : 0;
    size_t stride = ((size_t)h->biWidth * bpp + 31) / 32 * 4;
    return h->biSize + colors * 4 + stride * (size_t)abs(h->biHeight);
}

PIX *pix_from_dib(const void *hdib)
{
    const DibHeader *h = hdib;
    if (!h || h->biSize < 40 || h->biWidth <= 0 || h->biHeight == 0 || h->biCompression != 0)
        return NULL;
    int w = h->biWidth, height = abs(h->biHeight), bpp = h->biBitCount;
    if (bpp != 1 && bpp != 4 && bpp != 8 && bpp != 16 && bpp != 24 && bpp != 32)
        return NULL;
    int colors = bpp <= 8 ? (h->biClrUsed ? (int)h->biClrUsed : 1 << bpp) : 0;
    if (colors > (bpp <= 8 ? 1 << bpp : 0))
        colors = 1 << bpp;
    const uint8_t *pal = (const uint8_t *)h + h->biSize;
    const uint8_t *bits = pal + (size_t)(bpp <= 8 ? (h->biClrUsed ? h->biClrUsed : 1u << bpp) : 0) * 4;
    size_t stride = ((size_t)w * bpp + 31) / 32 * 4;
    uint8_t rgb[256 * 3] = { 0 };
    for (int i = 0; i < colors; i++) {
        rgb[3 * i] = pal[4 * i + 2];
        rgb[3 * i + 1] = pal[4 * i + 1];
        rgb[3 * i + 2] = pal[4 * i];
    }
    int depth = bpp <= 8 ? bpp : 32;
    PIX *pix = pixCreate(w, height, depth);
    if (!pix)
        return NULL;
    if (bpp == 4 || bpp == 8)
        pixSetColormap(pix, cmap_from_colors(bpp, colors, rgb));
    int black[2] = { is_dark(rgb[0], rgb[1], rgb[2]), is_dark(rgb[3], rgb[4], rgb[5]) };
    l_uint32 *data = pixGetData(pix);
    int wpl = pixGetWpl(pix);
    for (int y = 0; y < height; y++) {
        const uint8_t *row = bits + (h->biHeight < 0 ? (size_t)y : (size_t)(height - 1 - y)) * stride;
        l_uint32 *line = data + (size_t)y * wpl;
        for (int x = 0; x < w; x++) {
            switch (bpp) {
            case 1:
                if (black[(row[x >> 3] >> (7 - (x & 7))) & 1])
                    SET_DATA_BIT(line, x);
                break;
            case 4:
                SET_DATA_QBIT(line, x, (row[x >> 1] >> ((x & 1) ? 0 : 4)) & 15);
                break;
            case 8:
                SET_DATA_BYTE(line, x, row[x]);
                break;
            case 16: {
                /* 5-bit channels widened the way GDI+ does it. */
                int v = row[2 * x] | (row[2 * x + 1] << 8), r = (v >> 10) & 31, g = (v >> 5) & 31, b = v & 31;
                composeRGBPixel((r << 3) | (r >> 2), (g << 3) | (g >> 2), (b << 3) | (b >> 2), line + x);
                break;
            }
            default: {
                const uint8_t *p = row + (size_t)x * (bpp / 8);
                composeRGBPixel(p[2], p[1], p[0], line + x);
                break;
            }
            }
        }
    }
    pixSetResolution(pix, dpi_from_ppm(h->biXPelsPerMeter), dpi_from_ppm(h->biYPelsPerMeter));
    return pix;
}

PIX *pix_from_bitonal_rows(const uint8_t *rows, int width, int height, int stride, int zeroIsBlack)
{
    PIX *pix = width > 0 && height > 0 && rows ? pixCreate(width, height, 1) : NULL;
    if (!pix)
        return NULL;
    int bytes = (width + 7) / 8;
    uint8_t last = (uint8_t)(0xFF << ((8 - width % 8) % 8));
    for (int y = 0; y < height; y++) {
        const uint8_t *row = rows + (intptr_t)y * stride;
        l_uint32 *line = pixGetData(pix) + (size_t)y * pixGetWpl(pix);
        for (int k = 0; k < bytes; k++) {
            uint8_t v = (uint8_t)(zeroIsBlack ? ~row[k] : row[k]);
            SET_DATA_BYTE(line, k, k == bytes - 1 ? v & last : v);
        }
    }
    return pix;
}

/* The PIX in a depth that DIBs and bitmaps take: 1, 4, 8 or 32; a new reference either way. */
static PIX *pix_for_export(PIX *pix)
{
    int d = pixGetDepth(pix);
    if (d == 1 || d == 4 || d == 8 || d == 32)
        return pixClone(pix);
    if (d == 2)
        return pixConvertTo8(pix, pixGetColormap(pix) != NULL);
    if (d == 16)
        return pixConvert16To8(pix, L_MS_BYTE);
    return pixConvertTo32(pix);
}

/* The palette of an exported image: the colormap, black and white for 1 bpp, else a gray ramp. */
static int export_palette(PIX *pix, uint8_t *rgb)
{
    PIXCMAP *cmap = pixGetColormap(pix);
    int d = pixGetDepth(pix);
    if (d > 8)
        return 0;
    if (cmap) {
        int n = pixcmapGetCount(cmap);
        for (int i = 0; i < n; i++) {
            l_int32 r, g, b;
            pixcmapGetColor(cmap, i, &r, &g, &b);
            rgb[3 * i] = (uint8_t)r;
            rgb[3 * i + 1] = (uint8_t)g;
            rgb[3 * i + 2] = (uint8_t)b;
        }
        return n;
    }
    int n = 1 << d;
    for (int i = 0; i < n; i++)
        rgb[3 * i] = rgb[3 * i + 1] = rgb[3 * i + 2] = (uint8_t)(d == 1 ? i * 255 : i * 255 / (n - 1));
    return n;
}

/* One row of an exported image, packed as DIBs and bitmaps hold it. */
static void export_row(PIX *pix, int y, uint8_t *row)
{
    int w = pixGetWidth(pix), d = pixGetDepth(pix);
    l_uint32 *line = pixGetData(pix) + (size_t)y * pixGetWpl(pix);
    int invert = d == 1 && !pixGetColormap(pix);
    if (d == 32) {
        for (int x = 0; x < w; x++) {
            l_int32 r, g, b;
            extractRGBValues(line[x], &r, &g, &b);
            row[3 * x] = (uint8_t)b;
            row[3 * x + 1] = (uint8_t)g;
            row[3 * x + 2] = (uint8_t)r;
        }
        return;
    }
    int bytes = (w * d + 7) / 8;
    for (int k = 0; k < bytes; k++)
        row[k] = (uint8_t)(invert ? ~GET_DATA_BYTE(line, k) : GET_DATA_BYTE(line, k));
}

DibHeader *dib_create(int width, int height, int bpp, int colors, float xdpi, float ydpi)
{
    size_t stride = ((size_t)width * bpp + 31) / 32 * 4;
    DibHeader *h = calloc(1, sizeof(DibHeader) + (size_t)colors * 4 + stride * height);
    if (h) {
        h->biSize = sizeof(DibHeader);
        h->biWidth = width;
        h->biHeight = height;
        h->biPlanes = 1;
        h->biBitCount = (uint16_t)bpp;
        h->biSizeImage = (uint32_t)(stride * height);
        h->biXPelsPerMeter = ppm_from_dpi(xdpi);
        h->biYPelsPerMeter = ppm_from_dpi(ydpi);
        h->biClrUsed = (uint32_t)colors;
    }
    return h;
}

void *dib_from_pix(PIX *source)
{
    PIX *pix = pix_for_export(source);
    if (!pix)
        return NULL;
    int height = pixGetHeight(pix), d = pixGetDepth(pix);
    uint8_t rgb[256 * 3];
    int colors = export_palette(pix, rgb);
    DibHeader *h = dib_create(pixGetWidth(pix), height, d == 32 ? 24 : d, colors, (float)pixGetXRes(pix), (float)pixGetYRes(pix));
    if (h) {
        uint8_t *pal = DIB_PALETTE(h);
        for (int i = 0; i < colors; i++) {
            pal[4 * i] = rgb[3 * i + 2];
            pal[4 * i + 1] = rgb[3 * i + 1];
            pal[4 * i + 2] = rgb[3 * i];
        }
        for (int y = 0; y < height; y++)
            export_row(pix, y, DIB_BITS(h) + (size_t)(height - 1 - y) * DIB_STRIDE(h));
    }
    pixDestroy(&pix);
    return h;
}

int gdip_pixel_format(void *bitmap)
{
    int format = 0;
    gdip_start();
    if (!bitmap || GdipGetImagePixelFormat(bitmap, &format) != 0)
        return 0;
    return format;
}

PIX *pix_from_gdip(void *bitmap, float *xres, float *yres)
{
    uint32_t w = 0, height = 0;
    float rx = 0, ry = 0;
    int format = gdip_pixel_format(bitmap);
    if (!format || GdipGetImageWidth(bitmap, &w) != 0 || GdipGetImageHeight(bitmap, &height) != 0 || !w || !height)
        return NULL;
    GdipGetImageHorizontalResolution(bitmap, &rx);
    GdipGetImageVerticalResolution(bitmap, &ry);
    int indexed = format == GDIP_FORMAT_4BPP || format == GDIP_FORMAT_8BPP;
    int depth = format == GDIP_FORMAT_1BPP ? 1 : format == GDIP_FORMAT_4BPP ? 4 : format == GDIP_FORMAT_8BPP ? 8 : 32;
    GdipRect rect = { 0, 0, (int32_t)w, (int32_t)height };
    GdipBitmapData locked = { 0 };
    if (GdipBitmapLockBits(bitmap, &rect, GDIP_LOCK_READ, indexed ? format : GDIP_FORMAT_32BPP_ARGB, &locked) != 0)
        return NULL;
    PIX *pix = pixCreate((int)w, (int)height, depth);
    if (pix && indexed) {
        GdipPalette palette;
        int size = 0;
        uint8_t rgb[256 * 3];
        GdipGetImagePaletteSize(bitmap, &size);
        if (size > (int)sizeof(palette))
            size = sizeof(palette);
        palette.Count = 0;
        GdipGetImagePalette(bitmap, &palette, size);
        for (uint32_t i = 0; i < palette.Count && i < 256; i++) {
            rgb[3 * i] = (uint8_t)(palette.Entries[i] >> 16);
            rgb[3 * i + 1] = (uint8_t)(palette.Entries[i] >> 8);
            rgb[3 * i + 2] = (uint8_t)palette.Entries[i];
        }
        pixSetColormap(pix, cmap_from_colors(depth, (int)palette.Count, rgb));
    }
    for (uint32_t y = 0; pix && y < height; y++) {
        const uint8_t *row = (const uint8_t *)locked.Scan0 + (intptr_t)y * locked.Stride;
        l_uint32 *line = pixGetData(pix) + (size_t)y * pixGetWpl(pix);
        for (uint32_t x = 0; x < w; x++) {
            if (depth == 4)
                SET_DATA_QBIT(line, x, (row[x >> 1] >> ((x & 1) ? 0 : 4)) & 15);
            else if (depth == 8)
                SET_DATA_BYTE(line, x, row[x]);
            else if (depth == 1 && is_dark(row[4 * x + 2], row[4 * x + 1], row[4 * x]))
                SET_DATA_BIT(line, x);
            else if (depth == 32)
                composeRGBPixel(row[4 * x + 2], row[4 * x + 1], row[4 * x], line + x);
        }
    }
    GdipBitmapUnlockBits(bitmap, &locked);
    if (pix)
        pixSetResolution(pix, (l_int32)floor(rx + 0.5), (l_int32)floor(ry + 0.5));
    if (xres)
        *xres = rx;
    if (yres)
        *yres = ry;
    return pix;
}

void *gdip_from_pix(PIX *source, float xres, float yres)
{
    void *bitmap = NULL;
    PIX *pix = pix_for_export(source);
    if (!pix)
        return NULL;
    gdip_start();
    int w = pixGetWidth(pix), height = pixGetHeight(pix), d = pixGetDepth(pix);
    int format = d == 1 ? GDIP_FORMAT_1BPP : d == 4 ? GDIP_FORMAT_4BPP : d == 8 ? GDIP_FORMAT_8BPP : GDIP_FORMAT_24BPP;
    if (GdipCreateBitmapFromScan0(w, height, 0, format, NULL, &bitmap) == 0) {
        if (d <= 8) {
            GdipPalette palette;
            uint8_t rgb[256 * 3];
            palette.Flags = 0;
            palette.Count = (uint32_t)export_palette(pix, rgb);
            for (uint32_t i = 0; i < palette.Count; i++)
                palette.Entries[i] = 0xFF000000u | ((uint32_t)rgb[3 * i] << 16) | ((uint32_t)rgb[3 * i + 1] << 8) | rgb[3 * i + 2];
            GdipSetImagePalette(bitmap, &palette);
        }
        GdipRect rect = { 0, 0, w, height };
        GdipBitmapData locked = { 0 };
        if (GdipBitmapLockBits(bitmap, &rect, GDIP_LOCK_WRITE, format, &locked) == 0) {
            for (int y = 0; y < height; y++)
                export_row(pix, y, (uint8_t *)locked.Scan0 + (intptr_t)y * locked.Stride);
            GdipBitmapUnlockBits(bitmap, &locked);
        }
        GdipBitmapSetResolution(bitmap, xres > 0 ? xres : (float)pixGetXRes(pix), yres > 0 ? yres : (float)pixGetYRes(pix));
    }
    pixDestroy(&pix);
    return bitmap;
}
