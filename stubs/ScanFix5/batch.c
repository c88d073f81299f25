/*
 * Stand-in ScanFix worker (see scanfix.c): the enhancement batch, its results and its text form.
 * The text holds one "key=value" line a setting (see ../common/settings.h):
 *
 *   ScanFix.Enhancements=2
 *   Step1=Deskew
 *   Step1.maximumAcceptableAngle=10
 *   ...
 *   Step2=Despeckle
 *   Step2.minimumSize=0
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "scanfix.h"
#include "settings.h"

static const char *STREAM_TAG = "ScanFix.Enhancements";

void sf_batch_clear(Sf *sf)
{
    free(sf->steps);
    free(sf->results);
    sf->steps = sf->results = NULL;
    sf->count = sf->resultCount = 0;
}

EXPORT int WorkerEnhancementsClear(int id, ErrorInfo *error)
{
    Sf *sf = sf_instance(id, error);
    if (!sf)
        return SF_FAILED;
    sf_batch_clear(sf);
    return SF_OK;
}

EXPORT int WorkerEnhancementsGetCount(int id, ErrorInfo *error, int32_t *count)
{
    Sf *sf = sf_instance(id, error);
    if (!sf)
        return SF_FAILED;
    *count = sf->count;
    return SF_OK;
}

static int insert(int id, int type, const void *options, ErrorInfo *error, int index)
{
    Sf *sf = sf_instance(id, error);
    if (!sf)
        return SF_FAILED;
    if (index < 0 || index > sf->count)
        return sf_fail(error, SF_ERR_INDEX, "The enhancement index is out of range.");
    Step *steps = realloc(sf->steps, (size_t)(sf->count + 1) * sizeof(Step));
    if (!steps)
        return sf_fail(error, SF_ERR_MEMORY, "Out of memory.");
    sf->steps = steps;
    memmove(&steps[index + 1], &steps[index], (size_t)(sf->count - index) * sizeof(Step));
    memset(&steps[index], 0, sizeof(Step));
    steps[index].type = type;
    if (options)
        memcpy(steps[index].record, options, operations[type].optionsSize);
    sf->count++;
    return SF_OK;
}

/* The step or result at an index, checked to be of the type asked for. */
static Step *step_at(Step *steps, int count, int index, int type, ErrorInfo *error)
{
    if (index < 0 || index >= count)
        return sf_fail(error, SF_ERR_INDEX, "The enhancement index is out of range."), NULL;
    if (type >= 0 && steps[index].type != type)
        return sf_fail(error, SF_ERR_TYPE, "The enhancement at the index is of another type."), NULL;
    return &steps[index];
}

static int get_options(int id, int type, void *options, ErrorInfo *error, int index)
{
    Sf *sf = sf_instance(id, error);
    Step *step = sf ? step_at(sf->steps, sf->count, index, type, error) : NULL;
    if (!step)
        return SF_FAILED;
    memcpy(options, step->record, operations[type].optionsSize);
    return SF_OK;
}

static int get_results(int id, int type, void *results, ErrorInfo *error, int index)
{
    Sf *sf = sf_instance(id, error);
    Step *step = sf ? step_at(sf->results, sf->resultCount, index, type, error) : NULL;
    if (!step)
        return SF_FAILED;
    memcpy(results, step->record, operations[type].resultsSize);
    return SF_OK;
}

#define WITH_OPTIONS(name, type)                                                                        \
    EXPORT int WorkerEnhancementsInsert##name(int id, const void *options, ErrorInfo *error, int index) \
    {                                                                                                   \
        return insert(id, type, options, error, index);                                                 \
    }                                                                                                   \
    EXPORT int WorkerEnhancementsGet##name(int id, void *options, ErrorInfo *error, int index)          \
    {                                                                                                   \
        return get_options(id, type, options, error, index);                                            \
    }

#define WITHOUT_OPTIONS(name, type)                                                   \
    EXPORT int WorkerEnhancementsInsert##name(int id, ErrorInfo *error, int index)   \
    {                                                                                 \
        return insert(id, type, NULL, error, index);                                  \
    }

#define RESULTS(name, type)                                                                         \
    EXPORT int WorkerEnhancementsGet##name##Result(int id, void *results, ErrorInfo *error, int index) \
    {                                                                                               \
        return get_results(id, type, results, error, index);                                        \
    }

WITH_OPTIONS(Deskew, OP_DESKEW)
WITH_OPTIONS(Despeckle, OP_DESPECKLE)
WITH_OPTIONS(RemoveLines, OP_REMOVE_LINES)
WITH_OPTIONS(Rotate, OP_ROTATE)
WITH_OPTIONS(Dilate, OP_DILATE)
WITH_OPTIONS(Erode, OP_ERODE)
WITH_OPTIONS(GetRectangle, OP_GET_RECTANGLE)
WITH_OPTIONS(Shear, OP_SHEAR)
WITH_OPTIONS(DetectBlankPage, OP_DETECT_BLANK_PAGE)
WITH_OPTIONS(DetectBlankRectangle, OP_DETECT_BLANK_RECTANGLE)
WITH_OPTIONS(CorrectNegativePage, OP_CORRECT_NEGATIVE_PAGE)
WITH_OPTIONS(RemoveBlobs, OP_REMOVE_BLOBS)
WITH_OPTIONS(RemoveDotShading, OP_REMOVE_DOT_SHADING)
WITH_OPTIONS(RemoveInverseText, OP_CORRECT_INVERSE_TEXT)
WITH_OPTIONS(Rescale, OP_RESCALE)
WITH_OPTIONS(SmoothObjects, OP_SMOOTH_OBJECTS)
WITH_OPTIONS(Binarize, OP_BINARIZE)
WITH_OPTIONS(RemoveBorder, OP_REMOVE_BORDER)
WITH_OPTIONS(RemoveCombs, OP_REMOVE_COMBS)
WITH_OPTIONS(RegisterImage, OP_REGISTER_IMAGE)
WITHOUT_OPTIONS(Mirror, OP_MIRROR)
WITHOUT_OPTIONS(Flip, OP_FLIP)
WITHOUT_OPTIONS(Negate, OP_NEGATE)
WITHOUT_OPTIONS(SmoothZoom, OP_SMOOTH_ZOOM)
WITHOUT_OPTIONS(AutoBinarize, OP_AUTO_BINARIZE)

RESULTS(Deskew, OP_DESKEW)
RESULTS(Despeckle, OP_DESPECKLE)
RESULTS(RemoveLines, OP_REMOVE_LINES)
RESULTS(DetectBlankPage, OP_DETECT_BLANK_PAGE)
RESULTS(DetectBlankRectangle, OP_DETECT_BLANK_RECTANGLE)
RESULTS(CorrectNegativePage, OP_CORRECT_NEGATIVE_PAGE)
RESULTS(RemoveBlobs, OP_REMOVE_BLOBS)
RESULTS(RemoveDotShading, OP_REMOVE_DOT_SHADING)
RESULTS(RemoveInverseText, OP_CORRECT_INVERSE_TEXT)
RESULTS(RemoveBorder, OP_REMOVE_BORDER)
RESULTS(RemoveCombs, OP_REMOVE_COMBS)
RESULTS(RegisterImage, OP_REGISTER_IMAGE)

EXPORT int WorkerEnhancementsGetOptionType(int id, ErrorInfo *error, int index, int32_t *type)
{
    Sf *sf = sf_instance(id, error);
    Step *step = sf ? step_at(sf->steps, sf->count, index, -1, error) : NULL;
    if (!step)
        return SF_FAILED;
    *type = step->type;
    return SF_OK;
}

EXPORT int WorkerEnhancementsGetResultsCount(int id, ErrorInfo *error, int32_t *count)
{
    Sf *sf = sf_instance(id, error);
    if (!sf)
        return SF_FAILED;
    *count = sf->resultCount;
    return SF_OK;
}

EXPORT int WorkerEnhancementsGetResultType(int id, ErrorInfo *error, int index, int32_t *type)
{
    Sf *sf = sf_instance(id, error);
    Step *step = sf ? step_at(sf->results, sf->resultCount, index, -1, error) : NULL;
    if (!step)
        return SF_FAILED;
    *type = step->type;
    return SF_OK;
}

/* Runs the batch in order on the image, keeping each step's results. */
EXPORT int WorkerExecuteEnhancements(int id, void **hdib, ErrorInfo *error)
{
    Sf *sf = sf_instance(id, error);
    if (!sf)
        return SF_FAILED;
    if (!*hdib)
        return sf_fail(error, SF_ERR_NO_IMAGE, "No image is loaded.");
    Step *results = calloc((size_t)sf->count + 1, sizeof(Step));
    Image image = { pix_from_dib(*hdib), 0 };
    if (!results || !image.pix) {
        free(results);
        pixDestroy(&image.pix);
        return sf_fail(error, results ? SF_ERR_UNSUPPORTED : SF_ERR_MEMORY, "The image could not be read.");
    }
    free(sf->results);
    sf->results = results;
    sf->resultCount = 0;
    int result = SF_OK;
    for (int i = 0; result == SF_OK && i < sf->count; i++) {
        Step *step = &sf->steps[i];
        results[i].type = step->type;
        result = operations[step->type].run(&image, step->record, results[i].record, error);
        if (result == SF_OK)
            sf->resultCount++;
    }
    /* A failed step leaves the image as it was, as a failed single operation does. */
    return sf_store(&image, hdib, result, error);
}

/* ---- The text form ---- */

EXPORT int WorkerWriteToStream(int id, ErrorInfo *error, wchar16 **stream)
{
    Sf *sf = sf_instance(id, error);
    if (!sf)
        return SF_FAILED;
    TextOut out = { 0 };
    text_printf(&out, "%s=%d\n", STREAM_TAG, sf->count);
    for (int i = 0; i < sf->count; i++) {
        const Operation *op = &operations[sf->steps[i].type];
        const uint8_t *record = sf->steps[i].record;
        text_printf(&out, "Step%d=%s\n", i + 1, op->name);
        for (const Field *f = op->fields; f->name; f++) {
            text_printf(&out, "Step%d.%s=", i + 1, f->name);
            if (f->kind == 'd')
                text_printf(&out, "%.17g\n", *(const double *)(record + f->offset));
            else if (f->kind == 'c')
                text_printf(&out, "%d,%d,%d\n", ((const Rgb *)(record + f->offset))->r, ((const Rgb *)(record + f->offset))->g,
                            ((const Rgb *)(record + f->offset))->b);
            else
                text_printf(&out, "%d\n", *(const int32_t *)(record + f->offset));
        }
    }
    wchar16 *text = out.failed ? NULL : utf8_to_w16(out.text);
    free(out.text);
    if (!text)
        return sf_fail(error, SF_ERR_MEMORY, "Out of memory.");
    free(sf->stream);
    sf->stream = text;
    *stream = text;
    return SF_OK;
}

/* Reads one step of the text into a record; 0 where the text lacks it. */
static int read_step(const char *text, int number, Step *step)
{
    char key[96];
    sprintf(key, "Step%d", number);
    char *name = text_get(text, key);
    step->type = -1;
    for (int t = 0; name && t < OP_COUNT; t++)
        if (strcmp(name, operations[t].name) == 0)
            step->type = t;
    free(name);
    if (step->type < 0)
        return 0;
    for (const Field *f = operations[step->type].fields; f->name; f++) {
        double values[3];
        snprintf(key, sizeof(key), "Step%d.%s", number, f->name);
        int wanted = f->kind == 'c' ? 3 : 1;
        if (text_get_numbers(text, key, values, wanted) != wanted)
            return 0;
        uint8_t *at = step->record + f->offset;
        if (f->kind == 'd') {
            *(double *)at = values[0];
        } else if (f->kind == 'c') {
            Rgb color = { (uint8_t)values[2], (uint8_t)values[1], (uint8_t)values[0], 0 };
            *(Rgb *)at = color;
        } else {
            *(int32_t *)at = (int32_t)values[0];
        }
    }
    return 1;
}

EXPORT int WorkerReadFromStream(int id, ErrorInfo *error, const wchar16 *stream)
{
    Sf *sf = sf_instance(id, error);
    if (!sf)
        return SF_FAILED;
    if (!stream)
        return sf_fail(error, SF_ERR_PARAMETER, "The stream is null.");
    char *text = w16_to_utf8(stream);
    double count = -1;
    if (!text || text_get_numbers(text, STREAM_TAG, &count, 1) != 1 || count < 0 || count > 10000) {
        free(text);
        return sf_fail(error, SF_ERR_STREAM, "The stream does not hold an enhancement batch.");
    }
    Step *steps = calloc((size_t)count + 1, sizeof(Step));
    int ok = steps != NULL;
    for (int i = 0; ok && i < (int)count; i++)
        ok = read_step(text, i + 1, &steps[i]);
    free(text);
    if (!ok) {
        int number = steps ? SF_ERR_STREAM : SF_ERR_MEMORY;
        free(steps);
        return sf_fail(error, number, "The stream does not hold a valid enhancement batch.");
    }
    sf_batch_clear(sf);
    sf->steps = steps;
    sf->count = (int)count;
    return SF_OK;
}
