/*
 * Stand-in FormFix worker (see formfix.c): registration of a filled image to its model, alignment,
 * and the dropout processor. Registration measures the skew of both images (leptonica's
 * pixFindSkew) and the shift that best lays the filled image's ink on the model's (leptonica's
 * pixBestCorrelation, first on 4x reduced images, then at full size).
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include "formfix.h"
#include "settings.h"

/* Below this correlation the filled image is taken not to be of the model. */
#define MIN_SCORE 0.2f
/* Skew differences below this many degrees are not turned. */
#define MIN_ANGLE 0.05f

static const float DEG_TO_RAD = 3.14159265f / 180.0f;

float ff_skew_of(PIX *pix)
{
    l_float32 angle = 0, confidence = 0;
    if (!pix || pixFindSkew(pix, &angle, &confidence) != 0 || confidence < 2.0f)
        return 0.0f;
    return angle;
}

/* The filled image turned as the registration says; a new reference either way. */
static PIX *turned(FfRegistration *r, PIX *pix)
{
    if (r->angle == 0.0f)
        return pixClone(pix);
    return pixRotate(pix, r->angle * DEG_TO_RAD, L_ROTATE_SAMPLING, L_BRING_IN_WHITE, 0, 0);
}

PIX *ff_align(FfRegistration *r, PIX *pix, int width, int height)
{
    PIX *work = turned(r, pix), *out = pixCreate(width, height, 1);
    if (work && out)
        pixRasterop(out, r->dx, r->dy, pixGetWidth(work), pixGetHeight(work), PIX_SRC, work, 0, 0);
    pixDestroy(&work);
    return out;
}

/* Measures how the image lies against the model. */
static void measure(FfRegistration *r, PIX *model, float modelSkew, PIX *image)
{
    l_int32 *tab = makePixelSumTab8(), modelArea, imageArea, dx = 0, dy = 0;
    l_float32 score = 0;
    float angle = ff_skew_of(image) - modelSkew;
    r->angle = fabsf(angle) < MIN_ANGLE ? 0.0f : angle;
    PIX *work = turned(r, image);
    PIX *model4 = pixReduceRankBinaryCascade(model, 1, 1, 0, 0), *work4 = pixReduceRankBinaryCascade(work, 1, 1, 0, 0);
    r->state = REGISTRATION_FAILED;
    if (work && model4 && work4) {
        pixCountPixels(model4, &modelArea, tab);
        pixCountPixels(work4, &imageArea, tab);
        int shift = L_MAX(4, L_MIN(pixGetWidth(model4), pixGetHeight(model4)) / 6);
        if (modelArea > 0 && imageArea > 0 &&
            pixBestCorrelation(model4, work4, modelArea, imageArea, 0, 0, shift, tab, &dx, &dy, &score, 0) == 0) {
            pixCountPixels(model, &modelArea, tab);
            pixCountPixels(work, &imageArea, tab);
            pixBestCorrelation(model, work, modelArea, imageArea, 4 * dx, 4 * dy, 4, tab, &dx, &dy, &score, 0);
            r->dx = dx;
            r->dy = dy;
            r->score = score;
            r->state = score >= MIN_SCORE ? REGISTRATION_DONE : REGISTRATION_FAILED;
        }
    }
    pixDestroy(&work);
    pixDestroy(&model4);
    pixDestroy(&work4);
    free(tab);
}

static FfObject *new_object(void *worker, size_t size, int kind, void **object, ErrorInfo *error)
{
    if (!ff_find(worker, KIND_WORKER))
        return ff_fail(error, ERR_NOT_INITIALIZED, "The FormFix worker is not initialized."), NULL;
    *object = ff_new(size, kind, worker, ff_destroy_plain);
    if (!*object)
        ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
    return *object;
}

EXPORT int WorkerRegistrationProcessor_Constructor(FfWorker *worker, void **object, ErrorInfo *error)
{
    return new_object(worker, sizeof(FfObject), KIND_REGISTRATION_PROCESSOR, object, error) ? FF_OK : FF_FAILED;
}

EXPORT int WorkerRegistrationResult_Constructor(FfWorker *worker, void **object, ErrorInfo *error)
{
    return new_object(worker, sizeof(FfRegistration), KIND_REGISTRATION_RESULT, object, error) ? FF_OK : FF_FAILED;
}

static FfRegistration *registration_of(void *pointer, ErrorInfo *error)
{
    FfRegistration *r = ff_find(pointer, KIND_REGISTRATION_RESULT);
    if (!r)
        ff_fail(error, ERR_NOT_INITIALIZED, "The registration result has been disposed.");
    return r;
}

/* The registration processor and result and the image to register. */
static int registration_arguments(void *processor, void *result, void *image, FfRegistration **r, FfImage **filled, ErrorInfo *error)
{
    if (!ff_find(processor, KIND_REGISTRATION_PROCESSOR))
        return ff_fail(error, ERR_NOT_INITIALIZED, "The registration processor has been disposed.");
    *r = registration_of(result, error);
    *filled = *r ? ff_image_with_pixels(image, error) : NULL;
    return *filled ? FF_OK : FF_FAILED;
}

EXPORT int WorkerRegistrationProcessor_RegisterToModel(void *processor, void *result, void *image, void *modelPointer, ErrorInfo *error)
{
    FfRegistration *r;
    FfImage *filled;
    if (registration_arguments(processor, result, image, &r, &filled, error) != FF_OK)
        return FF_FAILED;
    FfModel *model = ff_find(modelPointer, KIND_FORM_MODEL);
    if (!model)
        return ff_fail(error, ERR_NOT_INITIALIZED, "The form model has been disposed.");
    if (ff_model_load(model, error) != FF_OK)
        return FF_FAILED;
    measure(r, model->image, ff_model_skew(model), filled->pix);
    return FF_OK;
}

EXPORT int WorkerRegistrationProcessor_RegisterToImage(void *processor, void *result, void *image, void *modelImage, ErrorInfo *error)
{
    FfRegistration *r;
    FfImage *filled, *model;
    if (registration_arguments(processor, result, image, &r, &filled, error) != FF_OK ||
        !(model = ff_image_with_pixels(modelImage, error)))
        return FF_FAILED;
    measure(r, model->pix, ff_skew_of(model->pix), filled->pix);
    return FF_OK;
}

EXPORT int WorkerRegistrationResult_GetState(void *result, int32_t *state, ErrorInfo *error)
{
    FfRegistration *r = registration_of(result, error);
    if (!r)
        return FF_FAILED;
    *state = r->state;
    return FF_OK;
}

static int check_registered(FfRegistration *r, ErrorInfo *error)
{
    if (r->state != REGISTRATION_DONE)
        return ff_fail(error, ERR_GENERIC, "The image has not been registered to its form model.");
    return FF_OK;
}

EXPORT int WorkerRegistrationResult_AlignImage(void *result, void *alignedImage, void *unalignedImage,
                                               int32_t modelWidth, int32_t modelHeight, ErrorInfo *error)
{
    FfRegistration *r = registration_of(result, error);
    FfImage *aligned = r ? ff_find(alignedImage, KIND_FORM_IMAGE) : NULL;
    FfImage *unaligned = aligned ? ff_image_with_pixels(unalignedImage, error) : NULL;
    if (r && !aligned)
        ff_fail(error, ERR_NOT_INITIALIZED, "The form image has been disposed.");
    if (!unaligned || check_registered(r, error) != FF_OK)
        return FF_FAILED;
    if (modelWidth <= 0 || modelHeight <= 0)
        return ff_fail(error, ERR_PARM_RANGE, "The model size is not valid.");
    PIX *pix = ff_align(r, unaligned->pix, modelWidth, modelHeight);
    if (!pix)
        return ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
    ff_image_set(aligned, pix, unaligned->dpiX, unaligned->dpiY);
    return FF_OK;
}

/* ---- Dropout ---- */

#define METHOD_CLIP 0
#define METHOD_DROPOUT 1

typedef struct {
    FfObject base;
    int x, y, width, height;
    int method, misregistration, reconstruction;
    wchar16 *stream;
} FfDropOut;

static void destroy_dropout(FfObject *object)
{
    free(((FfDropOut *)object)->stream);
}

static FfDropOut *dropout_of(void *pointer, ErrorInfo *error)
{
    FfDropOut *d = ff_find(pointer, KIND_DROPOUT_PROCESSOR);
    if (!d)
        ff_fail(error, ERR_NOT_INITIALIZED, "The dropout processor has been disposed.");
    return d;
}

EXPORT int WorkerDropOutProcessor_Constructor(FfWorker *worker, FfDropOut **object, ErrorInfo *error)
{
    if (!ff_find(worker, KIND_WORKER))
        return ff_fail(error, ERR_NOT_INITIALIZED, "The FormFix worker is not initialized.");
    *object = ff_new(sizeof(FfDropOut), KIND_DROPOUT_PROCESSOR, worker, destroy_dropout);
    if (!*object)
        return ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
    (*object)->method = METHOD_DROPOUT;
    (*object)->misregistration = 2;
    (*object)->reconstruction = 1;
    return FF_OK;
}

EXPORT int WorkerDropOutProcessor_SetArea(void *object, int32_t x, int32_t y, int32_t width, int32_t height, ErrorInfo *error)
{
    FfDropOut *d = dropout_of(object, error);
    if (!d)
        return FF_FAILED;
    if (x < 0 || y < 0 || width < 0 || height < 0)
        return ff_fail(error, ERR_PARM_RANGE, "The area must not be negative.");
    d->x = x;
    d->y = y;
    d->width = width;
    d->height = height;
    return FF_OK;
}

EXPORT int WorkerDropOutProcessor_GetArea(void *object, int32_t *x, int32_t *y, int32_t *width, int32_t *height, ErrorInfo *error)
{
    FfDropOut *d = dropout_of(object, error);
    if (!d)
        return FF_FAILED;
    *x = d->x;
    *y = d->y;
    *width = d->width;
    *height = d->height;
    return FF_OK;
}

EXPORT int WorkerDropOutProcessor_SetDropOutMethod(void *object, int32_t method, ErrorInfo *error)
{
    FfDropOut *d = dropout_of(object, error);
    if (!d)
        return FF_FAILED;
    if (method != METHOD_CLIP && method != METHOD_DROPOUT)
        return ff_fail(error, ERR_BAD_ENUMERATION, "The dropout method is not valid.");
    d->method = method;
    return FF_OK;
}

EXPORT int WorkerDropOutProcessor_GetDropOutMethod(void *object, int32_t *method, ErrorInfo *error)
{
    FfDropOut *d = dropout_of(object, error);
    if (!d)
        return FF_FAILED;
    *method = d->method;
    return FF_OK;
}

EXPORT int WorkerDropOutProcessor_SetAllowableMisRegistration(void *object, int32_t value, ErrorInfo *error)
{
    FfDropOut *d = dropout_of(object, error);
    if (!d)
        return FF_FAILED;
    if (value < 0 || value > 50)
        return ff_fail(error, ERR_PARM_RANGE, "The allowable misregistration must be 0 to 50 pixels.");
    d->misregistration = value;
    return FF_OK;
}

EXPORT int WorkerDropOutProcessor_GetAllowableMisRegistration(void *object, int32_t *value, ErrorInfo *error)
{
    FfDropOut *d = dropout_of(object, error);
    if (!d)
        return FF_FAILED;
    *value = d->misregistration;
    return FF_OK;
}

EXPORT int WorkerDropOutProcessor_SetPerformReconstruction(void *object, int32_t value, ErrorInfo *error)
{
    FfDropOut *d = dropout_of(object, error);
    if (!d)
        return FF_FAILED;
    d->reconstruction = value != 0;
    return FF_OK;
}

EXPORT int WorkerDropOutProcessor_GetPerformReconstruction(void *object, int32_t *value, ErrorInfo *error)
{
    FfDropOut *d = dropout_of(object, error);
    if (!d)
        return FF_FAILED;
    *value = d->reconstruction;
    return FF_OK;
}

/* The share, 0 to 100, of the model's ink in the field that the filled image has within reach. */
static int matched_ink(PIX *field, PIX *modelField, int reach)
{
    l_int32 modelInk = 0, matched = 0;
    pixCountPixels(modelField, &modelInk, NULL);
    if (modelInk == 0)
        return -1;
    PIX *near = pixDilateBrick(NULL, field, 2 * reach + 1, 2 * reach + 1);
    PIX *both = pixAnd(NULL, near, modelField);
    pixCountPixels(both, &matched, NULL);
    pixDestroy(&near);
    pixDestroy(&both);
    return (int)(100.0 * matched / modelInk + 0.5);
}

EXPORT int WorkerDropOutProcessor_CreateImageOfField(void *object, void *fieldImage, int32_t *confidence, void *filledImage,
                                                     void *registration, void *modelPointer, ErrorInfo *error)
{
    FfDropOut *d = dropout_of(object, error);
    FfImage *out = d ? ff_find(fieldImage, KIND_FORM_IMAGE) : NULL;
    FfImage *filled = out ? ff_image_with_pixels(filledImage, error) : NULL;
    FfRegistration *r = filled ? registration_of(registration, error) : NULL;
    FfModel *model = r ? ff_find(modelPointer, KIND_FORM_MODEL) : NULL;
    if (d && !out)
        ff_fail(error, ERR_NOT_INITIALIZED, "The form image has been disposed.");
    if (r && !model)
        ff_fail(error, ERR_NOT_INITIALIZED, "The form model has been disposed.");
    if (!model || check_registered(r, error) != FF_OK || ff_model_load(model, error) != FF_OK)
        return FF_FAILED;
    if (d->width <= 0 || d->height <= 0)
        return ff_fail(error, ERR_PARM_RANGE, "The area of the field is empty.");
    BOX *box = boxCreate(d->x, d->y, d->width, d->height);
    PIX *aligned = ff_align(r, filled->pix, pixGetWidth(model->image), pixGetHeight(model->image));
    PIX *field = aligned ? pixClipRectangle(aligned, box, NULL) : NULL;
    PIX *modelField = pixClipRectangle(model->image, box, NULL);
    boxDestroy(&box);
    pixDestroy(&aligned);
    if (!field || !modelField) {
        pixDestroy(&field);
        pixDestroy(&modelField);
        return ff_fail(error, ERR_PARM_RANGE, "The area of the field lies outside the form model.");
    }
    int reach = d->misregistration, matched = matched_ink(field, modelField, reach);
    *confidence = matched >= 0 ? matched : (int)(r->score * 100 + 0.5f);
    if (d->method == METHOD_DROPOUT) {
        /* The model's printing, grown by the allowable misregistration, is taken away. */
        PIX *mask = pixDilateBrick(NULL, modelField, 2 * reach + 1, 2 * reach + 1);
        pixSubtract(field, field, mask);
        if (d->reconstruction) {
            /* Strokes cut where the printing was are joined again, inside the removed area only. */
            PIX *closed = pixCloseBrick(NULL, field, 2 * reach + 3, 2 * reach + 3);
            pixAnd(closed, closed, mask);
            pixOr(field, field, closed);
            pixDestroy(&closed);
        }
        pixDestroy(&mask);
    }
    pixDestroy(&modelField);
    ff_image_set(out, field, model->dpiX, model->dpiY);
    return FF_OK;
}

static const char *DROPOUT_TAG = "FormFix.DropOutProcessor";

EXPORT int WorkerDropOutProcessor_WriteToStream(void *object, wchar16 **stream, ErrorInfo *error)
{
    FfDropOut *d = dropout_of(object, error);
    if (!d)
        return FF_FAILED;
    TextOut out = { 0 };
    text_printf(&out, "%s=1\nArea=%d,%d,%d,%d\nDropOutMethod=%d\nAllowableMisRegistration=%d\nPerformReconstruction=%d\n",
                DROPOUT_TAG, d->x, d->y, d->width, d->height, d->method, d->misregistration, d->reconstruction);
    wchar16 *text = out.failed ? NULL : utf8_to_w16(out.text);
    free(out.text);
    if (!text)
        return ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
    free(d->stream);
    d->stream = text;
    *stream = text;
    return FF_OK;
}

EXPORT int WorkerDropOutProcessor_ReadFromStream(void *object, const wchar16 *stream, ErrorInfo *error)
{
    FfDropOut *d = dropout_of(object, error);
    if (!d)
        return FF_FAILED;
    if (!stream)
        return ff_fail(error, ERR_NULL_ARGUMENT, "The stream is null.");
    char *text = w16_to_utf8(stream), *tag = text ? text_get(text, DROPOUT_TAG) : NULL;
    double area[4], method, reach, reconstruction;
    int ok = tag && text_get_numbers(text, "Area", area, 4) == 4 &&
             text_get_numbers(text, "DropOutMethod", &method, 1) == 1 &&
             text_get_numbers(text, "AllowableMisRegistration", &reach, 1) == 1 &&
             text_get_numbers(text, "PerformReconstruction", &reconstruction, 1) == 1;
    free(tag);
    free(text);
    if (!ok)
        return ff_fail(error, ERR_PARM_RANGE, "The stream does not hold dropout processor settings.");
    if (WorkerDropOutProcessor_SetArea(d, (int)area[0], (int)area[1], (int)area[2], (int)area[3], error) != FF_OK ||
        WorkerDropOutProcessor_SetDropOutMethod(d, (int)method, error) != FF_OK ||
        WorkerDropOutProcessor_SetAllowableMisRegistration(d, (int)reach, error) != FF_OK)
        return FF_FAILED;
    d->reconstruction = reconstruction != 0;
    return FF_OK;
}
