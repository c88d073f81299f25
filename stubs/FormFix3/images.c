/*
 * Stand-in FormFix worker (see formfix.c): form images, and form models with their data items.
 *
 * A model's image comes from its data items where the host keeps them, else from the host's form
 * image. ConstructDataItems writes two items, each starting with the checksum that the host gave
 * at the time, so that a changed form is noticed: "ModelImage" (the image, packed and in base64,
 * see ../common/packed.h) and "ModelSkew" (its measured skew in degrees).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "formfix.h"
#include "packed.h"
#include "settings.h"

static const char *ITEM_IMAGE = "ModelImage";
static const char *ITEM_SKEW = "ModelSkew";
static const char *FORM_IMAGE_TYPE = "FormImage";
#define TEST_ITEMS 3

/* ---- Form images ---- */

static void destroy_image(FfObject *object)
{
    pixDestroy(&((FfImage *)object)->pix);
}

FfImage *ff_image_with_pixels(const void *pointer, ErrorInfo *error)
{
    FfImage *image = ff_find(pointer, KIND_FORM_IMAGE);
    if (!image)
        ff_fail(error, ERR_NOT_INITIALIZED, "The form image has been disposed.");
    else if (!image->pix)
        ff_fail(error, ERR_NULL_IMAGE, "The form image holds no image.");
    return image && image->pix ? image : NULL;
}

void ff_image_set(FfImage *image, PIX *pix, float dpiX, float dpiY)
{
    pixDestroy(&image->pix);
    image->pix = pix;
    image->dpiX = dpiX;
    image->dpiY = dpiY;
    pixSetResolution(pix, (l_int32)(dpiX + 0.5f), (l_int32)(dpiY + 0.5f));
}

static FfImage *image_of(void *pointer, ErrorInfo *error)
{
    FfImage *image = ff_find(pointer, KIND_FORM_IMAGE);
    if (!image)
        ff_fail(error, ERR_NOT_INITIALIZED, "The form image has been disposed.");
    return image;
}

EXPORT int WorkerFormImage_Constructor(FfWorker *worker, FfImage **object, ErrorInfo *error)
{
    if (!ff_find(worker, KIND_WORKER))
        return ff_fail(error, ERR_NOT_INITIALIZED, "The FormFix worker is not initialized.");
    *object = ff_new(sizeof(FfImage), KIND_FORM_IMAGE, worker, destroy_image);
    if (!*object)
        return ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
    (*object)->unit = UNIT_INCH;
    return FF_OK;
}

EXPORT int WorkerFormImage_FromBitmap(FfImage *object, int32_t width, int32_t height, float xres, float yres,
                                      int32_t stride, const uint8_t *scan0, int32_t zeroIsBlack, ErrorInfo *error)
{
    FfImage *image = image_of(object, error);
    if (!image)
        return FF_FAILED;
    if (!scan0)
        return ff_fail(error, ERR_NULL_ARGUMENT, "The bitmap has no pixels.");
    PIX *pix = pix_from_bitonal_rows(scan0, width, height, stride, zeroIsBlack);
    if (!pix)
        return ff_fail(error, ERR_PARM_RANGE, "The bitmap size is not valid.");
    ff_image_set(image, pix, xres, yres);
    return FF_OK;
}

EXPORT int WorkerFormImage_FromHbitmap(FfImage *object, void *hbitmap, ErrorInfo *error)
{
    float xres, yres;
    FfImage *image = image_of(object, error);
    if (!image)
        return FF_FAILED;
    if (!hbitmap)
        return ff_fail(error, ERR_NULL_ARGUMENT, "The HBITMAP is null.");
    if (gdip_pixel_format(hbitmap) != GDIP_FORMAT_1BPP)
        return ff_fail(error, ERR_IMAGE_TYPE, "Bitonal image is required.");
    PIX *pix = pix_from_gdip(hbitmap, &xres, &yres);
    if (!pix)
        return ff_fail(error, ERR_IMAGE_TYPE, "The HBITMAP could not be read.");
    ff_image_set(image, pix, xres, yres);
    return FF_OK;
}

static int from_hdib(FfImage *object, DibHeader *hdib, int own, ErrorInfo *error)
{
    FfImage *image = image_of(object, error);
    if (!image)
        return FF_FAILED;
    if (!hdib)
        return ff_fail(error, ERR_NULL_ARGUMENT, "The HDIB is null.");
    if (hdib->biBitCount != 1)
        return ff_fail(error, ERR_IMAGE_TYPE, "Bitonal image is required.");
    PIX *pix = pix_from_dib(hdib);
    if (!pix)
        return ff_fail(error, ERR_IMAGE_TYPE, "The HDIB could not be read.");
    ff_image_set(image, pix, (float)dpi_from_ppm(hdib->biXPelsPerMeter), (float)dpi_from_ppm(hdib->biYPelsPerMeter));
    /* An owned DIB is the worker's to free; its pixels now live in the image. */
    if (own)
        free(hdib);
    return FF_OK;
}

EXPORT int WorkerFormImage_FromHdibCopy(FfImage *object, DibHeader *hdib, ErrorInfo *error)
{
    return from_hdib(object, hdib, 0, error);
}

EXPORT int WorkerFormImage_FromHdib(FfImage *object, DibHeader *hdib, int32_t ownDib, ErrorInfo *error)
{
    return from_hdib(object, hdib, ownDib, error);
}

/* Exports the image; with release the image lets go of its pixels. */
static int export_image(FfImage *object, void **out, int release, int hdib, ErrorInfo *error)
{
    FfImage *image = ff_image_with_pixels(object, error);
    if (!image)
        return FF_FAILED;
    *out = hdib ? dib_from_pix(image->pix) : gdip_from_pix(image->pix, image->dpiX, image->dpiY);
    if (!*out)
        return ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
    if (release)
        pixDestroy(&image->pix);
    return FF_OK;
}

EXPORT int WorkerFormImage_ToHbitmap(FfImage *object, void **hbitmap, int32_t release, ErrorInfo *error)
{
    return export_image(object, hbitmap, release, 0, error);
}

EXPORT int WorkerFormImage_ToHdib(FfImage *object, void **hdib, int32_t release, ErrorInfo *error)
{
    return export_image(object, hdib, release, 1, error);
}

/* A resolution in dots per inch, shown in the given unit. */
static float in_unit(float dpi, int unit)
{
    return dpi / ff_units_per_inch(unit);
}

static int set_resolution(FfImage *object, float value, int vertical, ErrorInfo *error)
{
    FfImage *image = image_of(object, error);
    if (!image)
        return FF_FAILED;
    if (value <= 0)
        return ff_fail(error, ERR_PARM_RANGE, "The resolution must be positive.");
    float dpi = value * ff_units_per_inch(image->unit);
    if (vertical)
        image->dpiY = dpi;
    else
        image->dpiX = dpi;
    if (image->pix)
        pixSetResolution(image->pix, (l_int32)(image->dpiX + 0.5f), (l_int32)(image->dpiY + 0.5f));
    return FF_OK;
}

EXPORT int WorkerFormImage_SetHorizontalResolution(FfImage *object, float value, ErrorInfo *error)
{
    return set_resolution(object, value, 0, error);
}

EXPORT int WorkerFormImage_SetVerticalResolution(FfImage *object, float value, ErrorInfo *error)
{
    return set_resolution(object, value, 1, error);
}

EXPORT int WorkerFormImage_GetHorizontalResolution(FfImage *object, float *value, ErrorInfo *error)
{
    FfImage *image = image_of(object, error);
    if (!image)
        return FF_FAILED;
    *value = in_unit(image->dpiX, image->unit);
    return FF_OK;
}

EXPORT int WorkerFormImage_GetVerticalResolution(FfImage *object, float *value, ErrorInfo *error)
{
    FfImage *image = image_of(object, error);
    if (!image)
        return FF_FAILED;
    *value = in_unit(image->dpiY, image->unit);
    return FF_OK;
}

static int set_unit(int *unit, int value, ErrorInfo *error)
{
    if (ff_units_per_inch(value) == 0)
        return ff_fail(error, ERR_BAD_ENUMERATION, "The resolution unit is not supported.");
    *unit = value;
    return FF_OK;
}

EXPORT int WorkerFormImage_SetResolutionUnit(FfImage *object, int32_t unit, ErrorInfo *error)
{
    FfImage *image = image_of(object, error);
    return image ? set_unit(&image->unit, unit, error) : FF_FAILED;
}

EXPORT int WorkerFormImage_GetResolutionUnit(FfImage *object, int32_t *unit, ErrorInfo *error)
{
    FfImage *image = image_of(object, error);
    if (!image)
        return FF_FAILED;
    *unit = image->unit;
    return FF_OK;
}

EXPORT int WorkerFormImage_GetWidth(FfImage *object, int32_t *width, ErrorInfo *error)
{
    FfImage *image = image_of(object, error);
    if (!image)
        return FF_FAILED;
    *width = image->pix ? pixGetWidth(image->pix) : 0;
    return FF_OK;
}

EXPORT int WorkerFormImage_GetHeight(FfImage *object, int32_t *height, ErrorInfo *error)
{
    FfImage *image = image_of(object, error);
    if (!image)
        return FF_FAILED;
    *height = image->pix ? pixGetHeight(image->pix) : 0;
    return FF_OK;
}

/* ---- Form models ---- */

static void release_cache(FfModel *model)
{
    pixDestroy(&model->image);
    model->skewKnown = 0;
}

static void destroy_model(FfObject *object)
{
    FfModel *model = (FfModel *)object;
    release_cache(model);
    free(model->name);
}

static FfModel *model_of(void *pointer, ErrorInfo *error)
{
    FfModel *model = ff_find(pointer, KIND_FORM_MODEL);
    if (!model)
        ff_fail(error, ERR_NOT_INITIALIZED, "The form model has been disposed.");
    return model;
}

EXPORT int WorkerFormModel_Constructor(FfWorker *worker, FfModel **object, ErrorInfo *error)
{
    if (!ff_find(worker, KIND_WORKER))
        return ff_fail(error, ERR_NOT_INITIALIZED, "The FormFix worker is not initialized.");
    *object = ff_new(sizeof(FfModel), KIND_FORM_MODEL, worker, destroy_model);
    if (!*object || !((*object)->name = w16dup(NULL)))
        return ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
    (*object)->unit = UNIT_INCH;
    return FF_OK;
}

#define MODEL_CALLBACK(function, type, field, index)                                        \
    EXPORT int function(FfModel *object, type callback, int32_t user, ErrorInfo *error)    \
    {                                                                                       \
        FfModel *model = model_of(object, error);                                           \
        if (!model)                                                                         \
            return FF_FAILED;                                                               \
        model->field = callback;                                                            \
        model->users[index] = user;                                                         \
        return FF_OK;                                                                       \
    }

MODEL_CALLBACK(WorkerFormModel_SetReadChecksumCallback, ReadChecksumFn, readChecksum, 0)
MODEL_CALLBACK(WorkerFormModel_SetReadDataItemCallback, ReadDataItemFn, readDataItem, 1)
MODEL_CALLBACK(WorkerFormModel_SetReadFormImageCallback, ReadFormImageFn, readFormImage, 2)
MODEL_CALLBACK(WorkerFormModel_SetWriteDataItemCallback, WriteDataItemFn, writeDataItem, 3)

static int read_checksum(FfModel *model, int32_t *checksum, ErrorInfo *error)
{
    ErrorInfo e = { 0, NULL };
    if (!model->readChecksum)
        return ff_fail(error, ERR_EVENT_HANDLER, "The form model has no checksum callback.");
    if (model->readChecksum(checksum, &e, model->users[0]) != 0)
        return ff_fail_from(error, &e);
    return FF_OK;
}

/* The content of a data item in UTF-8, or NULL where the host has none. */
static int read_item(FfModel *model, const char *type, char **content, ErrorInfo *error)
{
    ErrorInfo e = { 0, NULL };
    wchar16 *bstr = NULL, *type16 = utf8_to_w16(type);
    *content = NULL;
    int failed = model->readDataItem && model->readDataItem(type16, &bstr, &e, model->users[1]) != 0;
    free(type16);
    if (failed)
        return ff_fail_from(error, &e);
    if (bstr) {
        *content = w16_to_utf8(bstr);
        /* The host's BSTR: the byte length is stored before the text. */
        free((char *)bstr - 4);
    }
    return FF_OK;
}

static int write_item(FfModel *model, const char *type, const char *content, ErrorInfo *error)
{
    ErrorInfo e = { 0, NULL };
    if (!model->writeDataItem)
        return ff_fail(error, ERR_EVENT_HANDLER, "The form model has no data item writer.");
    wchar16 *type16 = utf8_to_w16(type), *content16 = utf8_to_w16(content);
    int failed = model->writeDataItem(type16, content16, &e, model->users[3]) != 0;
    free(type16);
    free(content16);
    return failed ? ff_fail_from(error, &e) : FF_OK;
}

/* The part of a data item after its checksum, where the checksum is still the host's. */
static const char *current_part(FfModel *model, const char *content, ErrorInfo *error, int *failed)
{
    int32_t checksum;
    char *rest;
    *failed = 0;
    if (!content || !*content)
        return NULL;
    long stored = strtol(content, &rest, 10);
    if (*rest != ';')
        return NULL;
    if (read_checksum(model, &checksum, error) != FF_OK) {
        *failed = 1;
        return NULL;
    }
    return stored == checksum ? rest + 1 : NULL;
}

/* The host's form image of the model. */
static int read_form_image(FfModel *model, PIX **pix, float *dpiX, float *dpiY, ErrorInfo *error)
{
    ErrorInfo e = { 0, NULL };
    FfImage *returned = NULL;
    if (!model->readFormImage)
        return ff_fail(error, ERR_EVENT_HANDLER, "The form model has no form image callback.");
    wchar16 *type16 = utf8_to_w16(FORM_IMAGE_TYPE);
    int failed = model->readFormImage(type16, &returned, &e, model->users[2]) != 0;
    free(type16);
    if (failed)
        return ff_fail_from(error, &e);
    /* The image is handed over to the worker: its pixels are taken and the rest freed. */
    FfImage *image = ff_image_with_pixels(returned, error);
    if (!image)
        return FF_FAILED;
    *pix = image->pix;
    *dpiX = image->dpiX;
    *dpiY = image->dpiY;
    image->pix = NULL;
    ff_delete(&image->base);
    return FF_OK;
}

int ff_model_load(FfModel *model, ErrorInfo *error)
{
    char *content;
    int failed;
    if (model->image)
        return FF_OK;
    if (read_item(model, ITEM_IMAGE, &content, error) != FF_OK)
        return FF_FAILED;
    const char *packed = current_part(model, content, error, &failed);
    if (packed) {
        size_t length;
        uint8_t *data = base64_decode(packed, &length);
        if (data && pix_unpack(data, length, &model->image, &model->dpiX, &model->dpiY) != PACKED_OK)
            model->image = NULL;
        free(data);
    }
    free(content);
    if (failed)
        return FF_FAILED;
    return model->image ? FF_OK : read_form_image(model, &model->image, &model->dpiX, &model->dpiY, error);
}

float ff_model_skew(FfModel *model)
{
    char *content = NULL;
    int failed;
    if (!model->skewKnown && read_item(model, ITEM_SKEW, &content, NULL) == FF_OK) {
        const char *skew = current_part(model, content, NULL, &failed);
        if (skew) {
            model->skew = strtof_l(skew, NULL, c_numeric());
            model->skewKnown = 1;
        }
    }
    free(content);
    if (!model->skewKnown) {
        model->skew = ff_skew_of(model->image);
        model->skewKnown = 1;
    }
    return model->skew;
}

EXPORT int WorkerFormModel_ConstructDataItems(FfModel *object, ErrorInfo *error)
{
    PIX *pix;
    float dpiX, dpiY;
    int32_t checksum;
    uint8_t *data;
    size_t length;
    FfModel *model = model_of(object, error);
    if (!model || read_form_image(model, &pix, &dpiX, &dpiY, error) != FF_OK)
        return FF_FAILED;
    release_cache(model);
    model->image = pix;
    model->dpiX = dpiX;
    model->dpiY = dpiY;
    model->skew = ff_skew_of(pix);
    model->skewKnown = 1;
    if (read_checksum(model, &checksum, error) != FF_OK)
        return FF_FAILED;
    if (pix_pack(pix, dpiX, dpiY, &data, &length) != PACKED_OK)
        return ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
    char *text = base64_encode(data, length);
    free(data);
    TextOut image = { 0 }, skew = { 0 };
    text_printf(&image, "%d;%s", checksum, text ? text : "");
    text_printf(&skew, "%d;%.4f", checksum, (double)model->skew);
    free(text);
    int result = (!text || image.failed || skew.failed) ? ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.")
               : write_item(model, ITEM_IMAGE, image.text, error) != FF_OK ? FF_FAILED
               : write_item(model, ITEM_SKEW, skew.text, error);
    free(image.text);
    free(skew.text);
    return result;
}

/* The content that test item k holds for an identifier. */
static void test_item(int32_t id, int k, char *type, char *content)
{
    sprintf(type, "TestDataItem%d", k);
    sprintf(content, "%d;%d;%08x", id, k, (unsigned)id * 2654435761u + (unsigned)k);
}

EXPORT int WorkerFormModel_ConstructTestDataItems(FfModel *object, int32_t id, ErrorInfo *error)
{
    char type[32], content[64];
    FfModel *model = model_of(object, error);
    if (!model)
        return FF_FAILED;
    for (int k = 1; k <= TEST_ITEMS; k++) {
        test_item(id, k, type, content);
        if (write_item(model, type, content, error) != FF_OK)
            return FF_FAILED;
    }
    return FF_OK;
}

EXPORT int WorkerFormModel_VerifyTestDataItems(FfModel *object, int32_t id, ErrorInfo *error)
{
    char type[32], expected[64], message[96], *content;
    FfModel *model = model_of(object, error);
    if (!model)
        return FF_FAILED;
    for (int k = 1; k <= TEST_ITEMS; k++) {
        test_item(id, k, type, expected);
        if (read_item(model, type, &content, error) != FF_OK)
            return FF_FAILED;
        int same = content && strcmp(content, expected) == 0;
        free(content);
        if (!same) {
            snprintf(message, sizeof(message), "The data item %s did not read back as it was written.", type);
            return ff_fail(error, ERR_GENERIC, message);
        }
    }
    return FF_OK;
}

EXPORT int WorkerFormModel_ReleaseCachedData(FfModel *object, ErrorInfo *error)
{
    FfModel *model = model_of(object, error);
    if (!model)
        return FF_FAILED;
    release_cache(model);
    return FF_OK;
}

EXPORT int WorkerFormModel_SetToCopyOfImage(FfModel *object, FfImage *formImage, ErrorInfo *error)
{
    FfModel *model = model_of(object, error);
    FfImage *image = model ? ff_image_with_pixels(formImage, error) : NULL;
    if (!image)
        return FF_FAILED;
    PIX *copy = pixCopy(NULL, image->pix);
    if (!copy)
        return ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
    release_cache(model);
    model->image = copy;
    model->dpiX = image->dpiX;
    model->dpiY = image->dpiY;
    return FF_OK;
}

/* The loaded model's size or resolution. */
static int model_measure(FfModel *object, int what, float *value, ErrorInfo *error)
{
    FfModel *model = model_of(object, error);
    if (!model || ff_model_load(model, error) != FF_OK)
        return FF_FAILED;
    switch (what) {
    case 0: *value = (float)pixGetWidth(model->image); break;
    case 1: *value = (float)pixGetHeight(model->image); break;
    case 2: *value = in_unit(model->dpiX, model->unit); break;
    default: *value = in_unit(model->dpiY, model->unit); break;
    }
    return FF_OK;
}

EXPORT int WorkerFormModel_GetWidth(FfModel *object, int32_t *width, ErrorInfo *error)
{
    float value = 0;
    int result = model_measure(object, 0, &value, error);
    *width = (int32_t)value;
    return result;
}

EXPORT int WorkerFormModel_GetHeight(FfModel *object, int32_t *height, ErrorInfo *error)
{
    float value = 0;
    int result = model_measure(object, 1, &value, error);
    *height = (int32_t)value;
    return result;
}

EXPORT int WorkerFormModel_GetHorizontalResolution(FfModel *object, float *value, ErrorInfo *error)
{
    return model_measure(object, 2, value, error);
}

EXPORT int WorkerFormModel_GetVerticalResolution(FfModel *object, float *value, ErrorInfo *error)
{
    return model_measure(object, 3, value, error);
}

EXPORT int WorkerFormModel_SetResolutionUnit(FfModel *object, int32_t unit, ErrorInfo *error)
{
    FfModel *model = model_of(object, error);
    return model ? set_unit(&model->unit, unit, error) : FF_FAILED;
}

EXPORT int WorkerFormModel_GetResolutionUnit(FfModel *object, int32_t *unit, ErrorInfo *error)
{
    FfModel *model = model_of(object, error);
    if (!model)
        return FF_FAILED;
    *unit = model->unit;
    return FF_OK;
}

EXPORT int WorkerFormModel_GetName(FfModel *object, wchar16 **name, ErrorInfo *error)
{
    FfModel *model = model_of(object, error);
    if (!model)
        return FF_FAILED;
    *name = model->name;
    return FF_OK;
}

EXPORT int WorkerFormModel_SetName(FfModel *object, const wchar16 *name, ErrorInfo *error)
{
    FfModel *model = model_of(object, error);
    return model ? ff_set_text(&model->name, name, error) : FF_FAILED;
}
