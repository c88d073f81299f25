/*
 * Stand-in FormFix worker (see formfix.c): the OMR processor. The field's Area is divided into a
 * grid of segments and bubbles (rows of bubbles for horizontal segments, columns for vertical ones);
 * a bubble's mark is its share of dark pixels, in percent, inside its shape, leaving out the form
 * model's own printing where the comparison method says so.
 */
#include <stdlib.h>
#include <string.h>
#include "formfix.h"
#include "settings.h"

#define SEGMENT_OK 0
#define SEGMENT_MULTIPLE_MARKS 1

enum { HORIZONTAL_SEGMENTS = 0, VERTICAL_SEGMENTS = 1 };
enum { SHAPE_CIRCLE = 0, SHAPE_RECTANGLE = 1, SHAPE_OPEN_RECTANGLE = 2 };
enum { SINGLE_MARK = 0, MULTI_MARK = 1 };
enum { COMPARE_NONE = 0, COMPARE_CLIP = 1, COMPARE_FULL = 2 };

typedef struct {
    wchar16 *text;
    int confidence, error;
    int marks;
    int *marked; /* bubble indexes of the marks */
} SegmentResult;

typedef struct {
    FfObject base;
    int area[4], origin[2];
    void *model;
    int segments, bubbles;
    wchar16 **values;
    wchar16 *unmarked, *delimiter;
    int unmarkedThreshold, markedThreshold, scheme, direction, comparison, shape, orientation;
    /* The last analysis. */
    int analyzed;
    int resultArea[4];
    SegmentResult *results;
    wchar16 *stream;
} FfOmr;

static void clear_results(FfOmr *o)
{
    for (int i = 0; o->results && i < o->segments; i++) {
        free(o->results[i].text);
        free(o->results[i].marked);
    }
    free(o->results);
    o->results = NULL;
    o->analyzed = 0;
}

static void clear_grid(FfOmr *o)
{
    clear_results(o);
    for (int i = 0; o->values && i < o->segments * o->bubbles; i++)
        free(o->values[i]);
    free(o->values);
    o->values = NULL;
    o->segments = o->bubbles = 0;
}

static void destroy_omr(FfObject *object)
{
    FfOmr *o = (FfOmr *)object;
    clear_grid(o);
    free(o->unmarked);
    free(o->delimiter);
    free(o->stream);
}

static FfOmr *omr_of(void *pointer, ErrorInfo *error)
{
    FfOmr *o = ff_find(pointer, KIND_OMR_PROCESSOR);
    if (!o)
        ff_fail(error, ERR_NOT_INITIALIZED, "The OMR processor has been disposed.");
    return o;
}

/* Copies text into a caller's buffer of size characters, cut to fit. */
static void copy_out(wchar16 *buffer, int size, const wchar16 *text)
{
    if (!buffer || size <= 0)
        return;
    size_t n = w16len(text);
    if (n > (size_t)size - 1)
        n = (size_t)size - 1;
    if (n)
        memcpy(buffer, text, n * sizeof(wchar16));
    buffer[n] = 0;
}

EXPORT int WorkerOMRProcessor_Constructor(FfWorker *worker, FfOmr **object, ErrorInfo *error)
{
    if (!ff_find(worker, KIND_WORKER))
        return ff_fail(error, ERR_NOT_INITIALIZED, "The FormFix worker is not initialized.");
    FfOmr *o = *object = ff_new(sizeof(FfOmr), KIND_OMR_PROCESSOR, worker, destroy_omr);
    if (!o || !(o->unmarked = utf8_to_w16(" ")) || !(o->delimiter = utf8_to_w16(",")))
        return ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
    o->unmarkedThreshold = 8;
    o->markedThreshold = 25;
    return FF_OK;
}

/* Setters and getters of the processor's int settings; a setter checks the value's range. */
#define OMR_INT(getter, setter, field, low, high, number, message)                  \
    EXPORT int getter(void *object, int32_t *value, ErrorInfo *error)               \
    {                                                                               \
        FfOmr *o = omr_of(object, error);                                           \
        if (!o)                                                                     \
            return FF_FAILED;                                                       \
        *value = o->field;                                                          \
        return FF_OK;                                                               \
    }                                                                               \
    EXPORT int setter(void *object, int32_t value, ErrorInfo *error)                \
    {                                                                               \
        FfOmr *o = omr_of(object, error);                                           \
        if (!o)                                                                     \
            return FF_FAILED;                                                       \
        if (value < (low) || value > (high))                                        \
            return ff_fail(error, number, message);                                 \
        o->field = value;                                                           \
        return FF_OK;                                                               \
    }

OMR_INT(WorkerOMRProcessor_GetUnmarkedBubbleThreshold, WorkerOMRProcessor_SetUnmarkedBubbleThreshold, unmarkedThreshold,
        0, 100, ERR_PARM_RANGE, "The unmarked bubble threshold must be 0 to 100.")
OMR_INT(WorkerOMRProcessor_GetMarkedBubbleThreshold, WorkerOMRProcessor_SetMarkedBubbleThreshold, markedThreshold,
        0, 100, ERR_PARM_RANGE, "The marked bubble threshold must be 0 to 100.")
OMR_INT(WorkerOMRProcessor_GetMarkScheme, WorkerOMRProcessor_SetMarkScheme, scheme,
        SINGLE_MARK, MULTI_MARK, ERR_BAD_ENUMERATION, "The mark scheme is not valid.")
OMR_INT(WorkerOMRProcessor_GetMultiSegmentReadDirection, WorkerOMRProcessor_SetMultiSegmentReadDirection, direction,
        0, 1, ERR_BAD_ENUMERATION, "The read direction is not valid.")
OMR_INT(WorkerOMRProcessor_GetAnalysisComparisonMethod, WorkerOMRProcessor_SetAnalysisComparisonMethod, comparison,
        COMPARE_NONE, COMPARE_FULL, ERR_BAD_ENUMERATION, "The comparison method is not valid.")
OMR_INT(WorkerOMRProcessor_GetBubbleShape, WorkerOMRProcessor_SetBubbleShape, shape,
        SHAPE_CIRCLE, SHAPE_OPEN_RECTANGLE, ERR_BAD_ENUMERATION, "The bubble shape is not valid.")
OMR_INT(WorkerOMRProcessor_GetOrientation, WorkerOMRProcessor_SetOrientation, orientation,
        HORIZONTAL_SEGMENTS, VERTICAL_SEGMENTS, ERR_BAD_ENUMERATION, "The orientation is not valid.")

EXPORT int WorkerOMRProcessor_SetArea(void *object, int32_t x, int32_t y, int32_t width, int32_t height, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o)
        return FF_FAILED;
    if (x < 0 || y < 0 || width < 0 || height < 0)
        return ff_fail(error, ERR_PARM_RANGE, "The area must not be negative.");
    o->area[0] = x;
    o->area[1] = y;
    o->area[2] = width;
    o->area[3] = height;
    return FF_OK;
}

EXPORT int WorkerOMRProcessor_GetArea(void *object, int32_t *x, int32_t *y, int32_t *width, int32_t *height, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o)
        return FF_FAILED;
    *x = o->area[0];
    *y = o->area[1];
    *width = o->area[2];
    *height = o->area[3];
    return FF_OK;
}

EXPORT int WorkerOMRProcessor_SetOriginOfClip(void *object, int32_t x, int32_t y, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o)
        return FF_FAILED;
    o->origin[0] = x;
    o->origin[1] = y;
    return FF_OK;
}

EXPORT int WorkerOMRProcessor_GetOriginOfClip(void *object, int32_t *x, int32_t *y, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o)
        return FF_FAILED;
    *x = o->origin[0];
    *y = o->origin[1];
    return FF_OK;
}

EXPORT int WorkerOMRProcessor_SetFormModel(void *object, void *model, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o)
        return FF_FAILED;
    if (model && !ff_find(model, KIND_FORM_MODEL))
        return ff_fail(error, ERR_NOT_INITIALIZED, "The form model has been disposed.");
    o->model = model;
    return FF_OK;
}

EXPORT int WorkerOMRProcessor_SetNumSegmentsAndNumSegmentBubblesCounts(void *object, int32_t segments, int32_t bubbles, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o)
        return FF_FAILED;
    if (segments < 0 || bubbles < 0 || (segments > 0 && bubbles > 100000 / segments))
        return ff_fail(error, ERR_PARM_RANGE, "The segment and bubble counts are not valid.");
    clear_grid(o);
    o->values = calloc((size_t)segments * bubbles + 1, sizeof(wchar16 *));
    if (!o->values)
        return ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
    o->segments = segments;
    o->bubbles = bubbles;
    return FF_OK;
}

EXPORT int WorkerOMRProcessor_GetNumSegments(void *object, int32_t *segments, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o)
        return FF_FAILED;
    *segments = o->segments;
    return FF_OK;
}

EXPORT int WorkerOMRProcessor_GetNumSegmentBubbles(void *object, int32_t *bubbles, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o)
        return FF_FAILED;
    *bubbles = o->bubbles;
    return FF_OK;
}

static int check_bubble(FfOmr *o, int segment, int bubble, ErrorInfo *error)
{
    if (segment < 0 || segment >= o->segments || bubble < 0 || bubble >= o->bubbles)
        return ff_fail(error, ERR_PARM_RANGE, "The segment or bubble index is out of range.");
    return FF_OK;
}

EXPORT int WorkerOMRProcessor_SetSegmentBubbleValue(void *object, int32_t segment, int32_t bubble, const wchar16 *value, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o || check_bubble(o, segment, bubble, error) != FF_OK)
        return FF_FAILED;
    return ff_set_text(&o->values[segment * o->bubbles + bubble], value, error);
}

EXPORT int WorkerOMRProcessor_GetSegmentBubbleValue(void *object, int32_t segment, int32_t bubble, wchar16 *value, int32_t size, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o || check_bubble(o, segment, bubble, error) != FF_OK)
        return FF_FAILED;
    copy_out(value, size, o->values[segment * o->bubbles + bubble]);
    return FF_OK;
}

EXPORT int WorkerOMRProcessor_SetUnmarkedSegmentResultValue(void *object, const wchar16 *value, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    return o ? ff_set_text(&o->unmarked, value, error) : FF_FAILED;
}

EXPORT int WorkerOMRProcessor_GetUnmarkedSegmentResultValue(void *object, wchar16 *value, int32_t size, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o)
        return FF_FAILED;
    copy_out(value, size, o->unmarked);
    return FF_OK;
}

EXPORT int WorkerOMRProcessor_SetMultiMarkDelimiter(void *object, const wchar16 *value, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    return o ? ff_set_text(&o->delimiter, value, error) : FF_FAILED;
}

EXPORT int WorkerOMRProcessor_GetMultiMarkDelimiter(void *object, wchar16 *value, int32_t size, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o)
        return FF_FAILED;
    copy_out(value, size, o->delimiter);
    return FF_OK;
}

/* ---- Analysis ---- */

/* The cell of a bubble, in the image's co-ordinates. */
static void bubble_cell(FfOmr *o, int segment, int bubble, int *cell)
{
    int across = o->orientation == HORIZONTAL_SEGMENTS ? bubble : segment;
    int down = o->orientation == HORIZONTAL_SEGMENTS ? segment : bubble;
    int columns = o->orientation == HORIZONTAL_SEGMENTS ? o->bubbles : o->segments;
    int rows = o->orientation == HORIZONTAL_SEGMENTS ? o->segments : o->bubbles;
    int x0 = o->resultArea[0] + across * o->resultArea[2] / columns;
    int x1 = o->resultArea[0] + (across + 1) * o->resultArea[2] / columns;
    int y0 = o->resultArea[1] + down * o->resultArea[3] / rows;
    int y1 = o->resultArea[1] + (down + 1) * o->resultArea[3] / rows;
    cell[0] = x0;
    cell[1] = y0;
    cell[2] = x1 - x0;
    cell[3] = y1 - y0;
}

/* Whether a pixel of a cell lies inside the bubble's shape. */
static int inside_shape(int shape, const int *cell, int x, int y)
{
    if (shape == SHAPE_RECTANGLE)
        return 1;
    if (shape == SHAPE_OPEN_RECTANGLE) {
        int inset = L_MAX(1, L_MIN(cell[2], cell[3]) / 6);
        return x >= cell[0] + inset && x < cell[0] + cell[2] - inset && y >= cell[1] + inset && y < cell[1] + cell[3] - inset;
    }
    /* The ellipse inside the cell, kept off the printed outline at its edge. */
    double rx = cell[2] * 0.4, ry = cell[3] * 0.4;
    double dx = (x + 0.5 - cell[0] - cell[2] / 2.0) / rx, dy = (y + 0.5 - cell[1] - cell[3] / 2.0) / ry;
    return dx * dx + dy * dy <= 1.0;
}

/* The share, in percent, of the bubble's pixels that are marked. */
static int bubble_share(FfOmr *o, PIX *image, PIX *printed, int dx, int dy, const int *cell)
{
    int total = 0, dark = 0, w = pixGetWidth(image), h = pixGetHeight(image);
    for (int y = cell[1]; y < cell[1] + cell[3]; y++) {
        for (int x = cell[0]; x < cell[0] + cell[2]; x++) {
            if (!inside_shape(o->shape, cell, x, y))
                continue;
            total++;
            l_uint32 ink = 0, print = 0;
            if (x >= 0 && y >= 0 && x < w && y < h)
                pixGetPixel(image, x, y, &ink);
            if (ink && printed && x + dx >= 0 && y + dy >= 0 && x + dx < pixGetWidth(printed) && y + dy < pixGetHeight(printed))
                pixGetPixel(printed, x + dx, y + dy, &print);
            if (ink && !print)
                dark++;
        }
    }
    return total ? (int)(100.0 * dark / total + 0.5) : 0;
}

/* How sure a bubble's reading is: 100 outside the band between the thresholds, 0 amid it. */
static int bubble_confidence(FfOmr *o, int share)
{
    int low = o->unmarkedThreshold, high = o->markedThreshold;
    if (share <= low || share >= high || high <= low)
        return 100;
    double middle = (low + high) / 2.0, half = (high - low) / 2.0;
    return (int)(100.0 * (share > middle ? share - middle : middle - share) / half + 0.5);
}

static wchar16 *join_marks(FfOmr *o, int segment, const int *marked, int count)
{
    size_t length = 1, delimiter = w16len(o->delimiter);
    for (int k = 0; k < count; k++)
        length += w16len(o->values[segment * o->bubbles + marked[k]]) + delimiter;
    wchar16 *text = malloc(length * sizeof(wchar16)), *p = text;
    for (int k = 0; text && k < count; k++) {
        const wchar16 *value = o->values[segment * o->bubbles + marked[k]];
        if (k > 0) {
            memcpy(p, o->delimiter, delimiter * sizeof(wchar16));
            p += delimiter;
        }
        memcpy(p, value, w16len(value) * sizeof(wchar16));
        p += w16len(value);
    }
    if (text)
        *p = 0;
    return text;
}

EXPORT int WorkerOMRProcessor_AnalyzeField(void *object, void *formImage, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    FfImage *image = o ? ff_image_with_pixels(formImage, error) : NULL;
    if (!image)
        return FF_FAILED;
    if (o->segments <= 0 || o->bubbles <= 0)
        return ff_fail(error, ERR_PARM_RANGE, "The OMR field has no segments or bubbles.");
    if (o->area[2] <= 0 || o->area[3] <= 0)
        return ff_fail(error, ERR_PARM_RANGE, "The area of the OMR field is empty.");
    PIX *printed = NULL;
    if (o->comparison != COMPARE_NONE) {
        FfModel *model = ff_find(o->model, KIND_FORM_MODEL);
        if (!model)
            return ff_fail(error, ERR_NULL_ARGUMENT, "The comparison method needs a form model.");
        if (ff_model_load(model, error) != FF_OK)
            return FF_FAILED;
        /* A little room for what registration left over. */
        printed = pixDilateBrick(NULL, model->image, 3, 3);
    }
    clear_results(o);
    /* The area is in the full form's co-ordinates; a clip starts at OriginOfClip. */
    int ox = o->comparison == COMPARE_FULL ? 0 : o->origin[0], oy = o->comparison == COMPARE_FULL ? 0 : o->origin[1];
    o->resultArea[0] = o->area[0] - ox;
    o->resultArea[1] = o->area[1] - oy;
    o->resultArea[2] = o->area[2];
    o->resultArea[3] = o->area[3];
    o->results = calloc((size_t)o->segments, sizeof(SegmentResult));
    int *marked = malloc((size_t)o->bubbles * sizeof(int));
    for (int i = 0; o->results && marked && i < o->segments; i++) {
        SegmentResult *s = &o->results[i];
        s->confidence = 100;
        s->marks = 0;
        for (int j = 0; j < o->bubbles; j++) {
            int cell[4];
            bubble_cell(o, i, j, cell);
            int share = bubble_share(o, image->pix, printed, ox, oy, cell);
            s->confidence = L_MIN(s->confidence, bubble_confidence(o, share));
            if (share >= o->markedThreshold)
                marked[s->marks++] = j;
        }
        if (s->marks > 1 && o->scheme == SINGLE_MARK)
            s->error = SEGMENT_MULTIPLE_MARKS;
        s->text = s->error ? w16dup(NULL) : s->marks == 0 ? w16dup(o->unmarked) : join_marks(o, i, marked, s->marks);
        s->marked = malloc((size_t)(s->marks + 1) * sizeof(int));
        if (s->marked)
            memcpy(s->marked, marked, (size_t)s->marks * sizeof(int));
        if (!s->text || !s->marked) {
            free(marked);
            pixDestroy(&printed);
            clear_results(o);
            return ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
        }
    }
    free(marked);
    pixDestroy(&printed);
    if (!o->results)
        return ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
    o->analyzed = 1;
    return FF_OK;
}

static SegmentResult *segment_result(void *object, int segment, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o)
        return NULL;
    if (!o->analyzed)
        return ff_fail(error, ERR_NOT_INITIALIZED, "No field has been analyzed."), NULL;
    if (segment < 0 || segment >= o->segments)
        return ff_fail(error, ERR_PARM_RANGE, "The segment index is out of range."), NULL;
    return &o->results[segment];
}

EXPORT int WorkerOMRProcessor_GetFieldResultArea(void *object, int32_t *x, int32_t *y, int32_t *width, int32_t *height, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o)
        return FF_FAILED;
    if (!o->analyzed)
        return ff_fail(error, ERR_NOT_INITIALIZED, "No field has been analyzed.");
    *x = o->resultArea[0];
    *y = o->resultArea[1];
    *width = o->resultArea[2];
    *height = o->resultArea[3];
    return FF_OK;
}

EXPORT int WorkerOMRProcessor_GetFieldSegmentResult(void *object, int32_t segment, wchar16 *result, int32_t size,
                                                    int32_t *confidence, int32_t *segmentError, ErrorInfo *error)
{
    SegmentResult *s = segment_result(object, segment, error);
    if (!s)
        return FF_FAILED;
    copy_out(result, size, s->text);
    *confidence = s->confidence;
    *segmentError = s->error;
    return FF_OK;
}

EXPORT int WorkerOMRProcessor_GetFieldSegmentMultiMarkResultCount(void *object, int32_t segment, int32_t *count,
                                                                  int32_t *segmentError, ErrorInfo *error)
{
    SegmentResult *s = segment_result(object, segment, error);
    if (!s)
        return FF_FAILED;
    *count = s->marks;
    *segmentError = s->error;
    return FF_OK;
}

EXPORT int WorkerOMRProcessor_GetFieldSegmentMultiMarkResult(void *object, int32_t segment, int32_t index, wchar16 *result,
                                                             int32_t size, int32_t *segmentError, ErrorInfo *error)
{
    SegmentResult *s = segment_result(object, segment, error);
    if (!s)
        return FF_FAILED;
    if (index < 0 || index >= s->marks)
        return ff_fail(error, ERR_PARM_RANGE, "The mark index is out of range.");
    FfOmr *o = object;
    copy_out(result, size, o->values[segment * o->bubbles + s->marked[index]]);
    *segmentError = s->error;
    return FF_OK;
}

EXPORT int WorkerOMRProcessor_GetSegmentBubbleResultArea(void *object, int32_t segment, int32_t bubble, int32_t *x, int32_t *y,
                                                         int32_t *width, int32_t *height, ErrorInfo *error)
{
    int cell[4];
    if (!segment_result(object, segment, error))
        return FF_FAILED;
    FfOmr *o = object;
    if (check_bubble(o, segment, bubble, error) != FF_OK)
        return FF_FAILED;
    bubble_cell(o, segment, bubble, cell);
    *x = cell[0];
    *y = cell[1];
    *width = cell[2];
    *height = cell[3];
    return FF_OK;
}

/* ---- Settings as text ---- */

static const char *OMR_TAG = "FormFix.OmrProcessor";

static void put_text(TextOut *out, const char *key, const wchar16 *value)
{
    char *utf8 = w16_to_utf8(value);
    if (!utf8)
        out->failed = 1;
    text_put(out, key, utf8);
    free(utf8);
}

EXPORT int WorkerOMRProcessor_WriteToStream(void *object, wchar16 **stream, ErrorInfo *error)
{
    FfOmr *o = omr_of(object, error);
    if (!o)
        return FF_FAILED;
    TextOut out = { 0 };
    text_printf(&out, "%s=1\nArea=%d,%d,%d,%d\nOriginOfClip=%d,%d\n", OMR_TAG, o->area[0], o->area[1], o->area[2], o->area[3],
                o->origin[0], o->origin[1]);
    text_printf(&out, "Thresholds=%d,%d\nMarkScheme=%d\nMultiSegmentReadDirection=%d\nAnalysisComparisonMethod=%d\n",
                o->unmarkedThreshold, o->markedThreshold, o->scheme, o->direction, o->comparison);
    text_printf(&out, "BubbleShape=%d\nOrientation=%d\nSegments=%d,%d\n", o->shape, o->orientation, o->segments, o->bubbles);
    put_text(&out, "UnmarkedSegmentResult", o->unmarked);
    put_text(&out, "MultiMarkDelimiter", o->delimiter);
    for (int i = 0; i < o->segments * o->bubbles; i++) {
        char key[32];
        sprintf(key, "Bubble%d", i);
        put_text(&out, key, o->values[i]);
    }
    wchar16 *text = out.failed ? NULL : utf8_to_w16(out.text);
    free(out.text);
    if (!text)
        return ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
    free(o->stream);
    o->stream = text;
    *stream = text;
    return FF_OK;
}

/* Sets a text setting from the stream's value of a key. */
static int read_text(const char *text, const char *key, wchar16 **field, ErrorInfo *error)
{
    char *value = text_get(text, key);
    wchar16 *value16 = value ? utf8_to_w16(value) : NULL;
    int result = value16 ? ff_set_text(field, value16, error) : FF_OK;
    free(value);
    free(value16);
    return result;
}

EXPORT int WorkerOMRProcessor_ReadFromStream(void *object, const wchar16 *stream, int32_t length, ErrorInfo *error)
{
    (void)length;
    FfOmr *o = omr_of(object, error);
    if (!o)
        return FF_FAILED;
    if (!stream)
        return ff_fail(error, ERR_NULL_ARGUMENT, "The stream is null.");
    char *text = w16_to_utf8(stream), *tag = text ? text_get(text, OMR_TAG) : NULL;
    double area[4], origin[2], thresholds[2], scheme, direction, comparison, shape, orientation, grid[2];
    int ok = tag && text_get_numbers(text, "Area", area, 4) == 4 && text_get_numbers(text, "OriginOfClip", origin, 2) == 2 &&
             text_get_numbers(text, "Thresholds", thresholds, 2) == 2 && text_get_numbers(text, "MarkScheme", &scheme, 1) == 1 &&
             text_get_numbers(text, "MultiSegmentReadDirection", &direction, 1) == 1 &&
             text_get_numbers(text, "AnalysisComparisonMethod", &comparison, 1) == 1 &&
             text_get_numbers(text, "BubbleShape", &shape, 1) == 1 && text_get_numbers(text, "Orientation", &orientation, 1) == 1 &&
             text_get_numbers(text, "Segments", grid, 2) == 2;
    free(tag);
    int result = ok ? FF_OK : ff_fail(error, ERR_PARM_RANGE, "The stream does not hold OMR processor settings.");
    if (result == FF_OK)
        result = WorkerOMRProcessor_SetArea(o, (int)area[0], (int)area[1], (int)area[2], (int)area[3], error) ||
                 WorkerOMRProcessor_SetOriginOfClip(o, (int)origin[0], (int)origin[1], error) ||
                 WorkerOMRProcessor_SetUnmarkedBubbleThreshold(o, (int)thresholds[0], error) ||
                 WorkerOMRProcessor_SetMarkedBubbleThreshold(o, (int)thresholds[1], error) ||
                 WorkerOMRProcessor_SetMarkScheme(o, (int)scheme, error) ||
                 WorkerOMRProcessor_SetMultiSegmentReadDirection(o, (int)direction, error) ||
                 WorkerOMRProcessor_SetAnalysisComparisonMethod(o, (int)comparison, error) ||
                 WorkerOMRProcessor_SetBubbleShape(o, (int)shape, error) ||
                 WorkerOMRProcessor_SetOrientation(o, (int)orientation, error) ||
                 read_text(text, "UnmarkedSegmentResult", &o->unmarked, error) ||
                 read_text(text, "MultiMarkDelimiter", &o->delimiter, error) ||
                 WorkerOMRProcessor_SetNumSegmentsAndNumSegmentBubblesCounts(o, (int)grid[0], (int)grid[1], error);
    for (int i = 0; result == FF_OK && i < o->segments * o->bubbles; i++) {
        char key[32];
        sprintf(key, "Bubble%d", i);
        result = read_text(text, key, &o->values[i], error);
    }
    free(text);
    return result;
}
