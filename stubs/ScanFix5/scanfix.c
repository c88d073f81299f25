/*
 * Stand-in for the native ScanFix worker, DorreVik.Common.ScanFix5.5.0.58.0.ssm, which can't be
 * had. The image is an HDIB that the caller holds and the worker replaces as it works; ids are
 * small integers. This file holds the instances, their settings and licensing (every unlock is
 * refused), images in and out, and the direct calls of the operations; operations.c does the
 * image work with leptonica, batch.c the enhancement batch and its text form.
 */
#include <stdlib.h>
#include <string.h>
#include "scanfix.h"

#define MAX_INSTANCES 1024

static Sf *instances[MAX_INSTANCES];

int sf_fail(ErrorInfo *error, int number, const char *message)
{
    if (error) {
        error->Number = number;
        error->Message = utf8_to_w16(message);
    }
    return SF_FAILED;
}

Sf *sf_instance(int id, ErrorInfo *error)
{
    Sf *sf = id > 0 && id <= MAX_INSTANCES ? instances[id - 1] : NULL;
    if (!sf)
        sf_fail(error, SF_ERR_PARAMETER, "The ScanFix instance is not initialized.");
    return sf;
}

EXPORT int WorkerInitialize(intptr_t *id)
{
    *id = 0;
    for (int i = 0; i < MAX_INSTANCES; i++) {
        if (!instances[i]) {
            Sf *sf = calloc(1, sizeof(Sf));
            if (!sf || !(sf->logFile = w16dup(NULL))) {
                free(sf);
                return SF_FAILED;
            }
            sf->errorLevel = 1;
            instances[i] = sf;
            *id = i + 1;
            return SF_OK;
        }
    }
    return SF_FAILED;
}

EXPORT int WorkerInitialize2(int id, intptr_t *pegId, int (*designRun)(int), int designRunData)
{
    Sf *sf = sf_instance(id, NULL);
    if (!sf)
        return SF_FAILED;
    sf->designRun = designRun;
    sf->designRunData = designRunData;
    *pegId = id;
    return SF_OK;
}

EXPORT int WorkerDestroy(int id)
{
    Sf *sf = sf_instance(id, NULL);
    if (!sf)
        return SF_FAILED;
    sf_batch_clear(sf);
    free(sf->stream);
    free(sf->logFile);
    free(sf);
    instances[id - 1] = NULL;
    return SF_OK;
}

/* ---- Settings and licensing ---- */

#define SETTER(setter, field)                                              \
    EXPORT int setter(int id, int32_t value)                               \
    {                                                                      \
        Sf *sf = sf_instance(id, NULL);                                    \
        if (sf)                                                            \
            sf->field = value;                                             \
        return sf ? SF_OK : SF_FAILED;                                     \
    }
#define SETTING(getter, setter, field)                                     \
    EXPORT int getter(int id, int32_t *value)                              \
    {                                                                      \
        Sf *sf = sf_instance(id, NULL);                                    \
        *value = sf ? sf->field : 0;                                       \
        return sf ? SF_OK : SF_FAILED;                                     \
    }                                                                      \
    SETTER(setter, field)

SETTER(WorkerSetRunTime, runTime)
SETTING(WorkerGetDebug, WorkerSetDebug, debug)
SETTING(WorkerGetEvalMode, WorkerSetEvalMode, evalMode)
SETTING(WorkerGetLicenseEdition, WorkerSetLicenseEdition, edition)

EXPORT int WorkerGetErrorLevel(int id, int32_t *value)
{
    Sf *sf = sf_instance(id, NULL);
    *value = sf ? sf->errorLevel : 0;
    return sf ? SF_OK : SF_FAILED;
}

EXPORT int WorkerSetErrorLevel(int id, int32_t value, ErrorInfo *error)
{
    Sf *sf = sf_instance(id, error);
    if (!sf)
        return SF_FAILED;
    if (value < 0 || value > 2)
        return sf_fail(error, SF_ERR_ENUM, "The error level is not valid.");
    sf->errorLevel = value;
    return SF_OK;
}

EXPORT int WorkerGetDebugLogFile(int id, wchar16 **value)
{
    Sf *sf = sf_instance(id, NULL);
    *value = sf ? sf->logFile : NULL;
    return sf ? SF_OK : SF_FAILED;
}

EXPORT int WorkerSetDebugLogFile(int id, const wchar16 *value, ErrorInfo *error)
{
    Sf *sf = sf_instance(id, error);
    if (!sf)
        return SF_FAILED;
    return w16_replace(&sf->logFile, value) ? SF_OK : sf_fail(error, SF_ERR_MEMORY, "Out of memory.");
}

/* Writes a message to the log file when debugging, where its level is one the error level reports
 * (Detailed 0 reports all, Production 2 only its own). */
EXPORT int WorkerLogMessage(int id, const wchar16 *message, int level, ErrorInfo *error)
{
    Sf *sf = sf_instance(id, error);
    if (!sf)
        return SF_FAILED;
    if (sf->debug && level >= sf->errorLevel)
        append_line(sf->logFile, message);
    return SF_OK;
}

/* No key exists: every unlock is refused. */
EXPORT int WorkerIntegratorKey(int id, int pw0, int pw1, int pw2, int pw3)
{
    (void)id; (void)pw0; (void)pw1; (void)pw2; (void)pw3;
    return 0;
}

EXPORT int SetLicensedURL(const char *url)
{
    (void)url;
    return 0;
}

EXPORT int UnlockControl(int pw0, int pw1, int pw2, int pw3)
{
    (void)pw0; (void)pw1; (void)pw2; (void)pw3;
    return 0;
}

/* ---- Images in and out ---- */

static int no_image(ErrorInfo *error)
{
    return sf_fail(error, SF_ERR_NO_IMAGE, "No image is loaded.");
}

/* A new DIB of the given rows (top first), palette and resolution in dots per inch. */
static DibHeader *dib_of_rows(int bpp, int width, int height, int stride, const uint8_t *rows, int colors,
                              const Rgb *palette, int xres, int yres)
{
    DibHeader *h = dib_create(width, height, bpp, colors, (float)xres, (float)yres);
    if (!h)
        return NULL;
    if (colors)
        memcpy(DIB_PALETTE(h), palette, (size_t)colors * 4);
    for (int y = 0; y < height; y++)
        memcpy(DIB_BITS(h) + (size_t)(height - 1 - y) * DIB_STRIDE(h), rows + (intptr_t)y * stride, ((size_t)width * bpp + 7) / 8);
    return h;
}

EXPORT int WorkerImportFromBitmap(int id, void **hdib, int bpp, int planes, int stride, int xres, int yres, int width,
                                  int height, int zeroColor, const uint8_t *buf, int colors, const Rgb *palette, ErrorInfo *error)
{
    (void)planes; (void)zeroColor;
    if (!sf_instance(id, error))
        return SF_FAILED;
    if (bpp != 1 && bpp != 4 && bpp != 8)
        return sf_fail(error, SF_ERR_UNSUPPORTED, "The bit depth is not supported.");
    if (!buf || !palette || width <= 0 || height <= 0 || colors <= 0 || colors > (1 << bpp))
        return sf_fail(error, SF_ERR_PARAMETER, "The bitmap is not valid.");
    *hdib = dib_of_rows(bpp, width, height, stride, buf, colors, palette, xres, yres);
    return *hdib ? SF_OK : sf_fail(error, SF_ERR_MEMORY, "Out of memory.");
}

EXPORT int WorkerImportFromBitmap24(int id, void **hdib, int bpp, int planes, int stride, int xres, int yres, int width,
                                    int height, const uint8_t *buf, ErrorInfo *error)
{
    (void)planes;
    if (!sf_instance(id, error))
        return SF_FAILED;
    if (bpp != 16 && bpp != 24)
        return sf_fail(error, SF_ERR_UNSUPPORTED, "The bit depth is not supported.");
    if (!buf || width <= 0 || height <= 0)
        return sf_fail(error, SF_ERR_PARAMETER, "The bitmap is not valid.");
    *hdib = dib_of_rows(bpp, width, height, stride, buf, 0, NULL, xres, yres);
    return *hdib ? SF_OK : sf_fail(error, SF_ERR_MEMORY, "Out of memory.");
}

EXPORT int WorkerImportFromHbitmap(int id, void **hdib, void *hbitmap, ErrorInfo *error)
{
    if (!sf_instance(id, error))
        return SF_FAILED;
    if (!hbitmap)
        return sf_fail(error, SF_ERR_PARAMETER, "The HBITMAP is null.");
    PIX *pix = pix_from_gdip(hbitmap, NULL, NULL);
    if (!pix)
        return sf_fail(error, SF_ERR_UNSUPPORTED, "The HBITMAP could not be read.");
    *hdib = dib_from_pix(pix);
    pixDestroy(&pix);
    return *hdib ? SF_OK : sf_fail(error, SF_ERR_MEMORY, "Out of memory.");
}

EXPORT int WorkerExportToHbitmap(int id, void *hdib, void **hbitmap, ErrorInfo *error)
{
    if (!sf_instance(id, error))
        return SF_FAILED;
    if (!hdib)
        return no_image(error);
    PIX *pix = pix_from_dib(hdib);
    if (!pix)
        return sf_fail(error, SF_ERR_UNSUPPORTED, "The image could not be read.");
    const DibHeader *h = hdib;
    *hbitmap = gdip_from_pix(pix, h->biXPelsPerMeter * 0.0254f, h->biYPelsPerMeter * 0.0254f);
    pixDestroy(&pix);
    return *hbitmap ? SF_OK : sf_fail(error, SF_ERR_MEMORY, "Out of memory.");
}

EXPORT int WorkerExportToHdib(int id, void *hdib, void **copy, ErrorInfo *error)
{
    if (!sf_instance(id, error))
        return SF_FAILED;
    if (!hdib)
        return no_image(error);
    size_t size = dib_size(hdib);
    *copy = malloc(size);
    if (!*copy)
        return sf_fail(error, SF_ERR_MEMORY, "Out of memory.");
    memcpy(*copy, hdib, size);
    return SF_OK;
}

EXPORT int WorkerFreeImage(int id, void *hdib, ErrorInfo *error)
{
    (void)id; (void)error;
    free(hdib);
    return SF_OK;
}

EXPORT int WorkerGetImageWidth(int id, const DibHeader *hdib, int32_t *width, ErrorInfo *error)
{
    if (!sf_instance(id, error))
        return SF_FAILED;
    if (!hdib)
        return no_image(error);
    *width = hdib->biWidth;
    return SF_OK;
}

EXPORT int WorkerGetImageHeight(int id, const DibHeader *hdib, int32_t *height, ErrorInfo *error)
{
    if (!sf_instance(id, error))
        return SF_FAILED;
    if (!hdib)
        return no_image(error);
    *height = abs(hdib->biHeight);
    return SF_OK;
}

EXPORT int WorkerGetImageResolution(int id, const DibHeader *hdib, float *x, float *y, ErrorInfo *error)
{
    if (!sf_instance(id, error))
        return SF_FAILED;
    if (!hdib)
        return no_image(error);
    *x = (float)hdib->biXPelsPerMeter;
    *y = (float)hdib->biYPelsPerMeter;
    return SF_OK;
}

static int set_resolution(int id, DibHeader **hdib, float ppm, int vertical, ErrorInfo *error)
{
    if (!sf_instance(id, error))
        return SF_FAILED;
    if (!*hdib)
        return no_image(error);
    if (ppm <= 0)
        return sf_fail(error, SF_ERR_PARAMETER, "The resolution must be positive.");
    if (vertical)
        (*hdib)->biYPelsPerMeter = (int32_t)(ppm + 0.5f);
    else
        (*hdib)->biXPelsPerMeter = (int32_t)(ppm + 0.5f);
    return SF_OK;
}

EXPORT int WorkerSetImageXResolution(int id, DibHeader **hdib, float ppm, ErrorInfo *error)
{
    return set_resolution(id, hdib, ppm, 0, error);
}

EXPORT int WorkerSetImageYResolution(int id, DibHeader **hdib, float ppm, ErrorInfo *error)
{
    return set_resolution(id, hdib, ppm, 1, error);
}

/* ---- Operations on the image ---- */

int sf_store(Image *image, void **hdib, int result, ErrorInfo *error)
{
    if (result == SF_OK && image->changed) {
        void *dib = dib_from_pix(image->pix);
        if (dib) {
            free(*hdib);
            *hdib = dib;
        } else {
            result = sf_fail(error, SF_ERR_MEMORY, "Out of memory.");
        }
    }
    pixDestroy(&image->pix);
    return result;
}

int sf_run(int id, void **hdib, int op, const void *options, void *results, ErrorInfo *error)
{
    uint8_t scratch[MAX_RECORD];
    if (!sf_instance(id, error))
        return SF_FAILED;
    if (!*hdib)
        return no_image(error);
    Image image = { pix_from_dib(*hdib), 0 };
    if (!image.pix)
        return sf_fail(error, SF_ERR_UNSUPPORTED, "The image could not be read.");
    if (!results)
        results = scratch;
    memset(results, 0, operations[op].resultsSize);
    return sf_store(&image, hdib, operations[op].run(&image, options, results, error), error);
}

#define DIRECT(function, op, optionsType, resultsType)                                                  \
    EXPORT int function(int id, void **hdib, const optionsType *options, resultsType *results, ErrorInfo *error) \
    {                                                                                                   \
        return sf_run(id, hdib, op, options, results, error);                                           \
    }

DIRECT(WorkerDeskew, OP_DESKEW, DeskewOptions, DeskewResults)
DIRECT(WorkerDespeckle, OP_DESPECKLE, DespeckleOptions, CountResults)
DIRECT(WorkerRemoveLines, OP_REMOVE_LINES, LineRemovalOptions, PairResults)
DIRECT(WorkerDetectBlankPage, OP_DETECT_BLANK_PAGE, BlankPageOptions, CountResults)
DIRECT(WorkerDetectBlankRectangle, OP_DETECT_BLANK_RECTANGLE, BlankRectangleOptions, CountResults)
DIRECT(WorkerCorrectNegativePage, OP_CORRECT_NEGATIVE_PAGE, NegativeOptions, PairResults)
DIRECT(WorkerRemoveBlobs, OP_REMOVE_BLOBS, BlobOptions, CountResults)
DIRECT(WorkerRemoveDotShading, OP_REMOVE_DOT_SHADING, DotShadingOptions, PairResults)
DIRECT(WorkerRemoveInverseText, OP_CORRECT_INVERSE_TEXT, InverseTextOptions, CountResults)
DIRECT(WorkerRemoveBorder, OP_REMOVE_BORDER, BorderOptions, BorderResults)
DIRECT(WorkerRemoveCombs, OP_REMOVE_COMBS, CombOptions, PairResults)
DIRECT(WorkerRegisterImage, OP_REGISTER_IMAGE, RegistrationOptions, PairResults)

EXPORT int WorkerRotate(int id, void **hdib, double angle, const Rgb *pad, ErrorInfo *error)
{
    AngleOptions options = { angle, *pad };
    return sf_run(id, hdib, OP_ROTATE, &options, NULL, error);
}

EXPORT int WorkerShear(int id, void **hdib, double angle, const Rgb *pad, ErrorInfo *error)
{
    AngleOptions options = { angle, *pad };
    return sf_run(id, hdib, OP_SHEAR, &options, NULL, error);
}

EXPORT int WorkerMirror(int id, void **hdib, ErrorInfo *error)
{
    return sf_run(id, hdib, OP_MIRROR, NULL, NULL, error);
}

EXPORT int WorkerFlip(int id, void **hdib, ErrorInfo *error)
{
    return sf_run(id, hdib, OP_FLIP, NULL, NULL, error);
}

EXPORT int WorkerNegate(int id, void **hdib, ErrorInfo *error)
{
    return sf_run(id, hdib, OP_NEGATE, NULL, NULL, error);
}

EXPORT int WorkerDilate(int id, void **hdib, const MorphologyOptions *options, ErrorInfo *error)
{
    return sf_run(id, hdib, OP_DILATE, options, NULL, error);
}

EXPORT int WorkerErode(int id, void **hdib, const MorphologyOptions *options, ErrorInfo *error)
{
    return sf_run(id, hdib, OP_ERODE, options, NULL, error);
}

EXPORT int WorkerGetRectangle(int id, void **hdib, int x, int y, int w, int h, int allowPadding, const Rgb *pad, ErrorInfo *error)
{
    RectangleOptions options = { x, y, w, h, *pad, allowPadding };
    return sf_run(id, hdib, OP_GET_RECTANGLE, &options, NULL, error);
}

EXPORT int WorkerSmoothZoom(int id, void **hdib, ErrorInfo *error)
{
    return sf_run(id, hdib, OP_SMOOTH_ZOOM, NULL, NULL, error);
}

EXPORT int WorkerScale(int id, void **hdib, double horizontal, double vertical, ErrorInfo *error)
{
    RescaleOptions options = { horizontal, vertical };
    return sf_run(id, hdib, OP_RESCALE, &options, NULL, error);
}

EXPORT int WorkerSmoothObjects(int id, void **hdib, int amount, ErrorInfo *error)
{
    SmoothObjectsOptions options = { amount };
    return sf_run(id, hdib, OP_SMOOTH_OBJECTS, &options, NULL, error);
}

/* Automatic binarizing hands back the threshold it chose in the options. */
EXPORT int WorkerBinarize(int id, void **hdib, BinarizeOptions *options, int automatic, ErrorInfo *error)
{
    return sf_run(id, hdib, automatic ? OP_AUTO_BINARIZE : OP_BINARIZE, options, NULL, error);
}
