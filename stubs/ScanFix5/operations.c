/*
 * Stand-in ScanFix worker (see scanfix.c): the image operations, each done with leptonica, and
 * the table that names them and their records for the enhancement batch and its text form.
 */
#include <math.h>
#include <stddef.h>
#include <stdlib.h>
#include "scanfix.h"

static const double DEG_TO_RAD = 3.14159265358979 / 180.0;

/* Puts a new image in place of the old one; a NULL one is a failure. */
static int replace(Image *image, PIX *out, ErrorInfo *error)
{
    if (!out)
        return sf_fail(error, SF_ERR_MEMORY, "The operation could not make its image.");
    pixCopyResolution(out, image->pix);
    pixDestroy(&image->pix);
    image->pix = out;
    image->changed = 1;
    return SF_OK;
}

static int need_binary(Image *image, ErrorInfo *error)
{
    if (pixGetDepth(image->pix) != 1)
        return sf_fail(error, SF_ERR_UNSUPPORTED, "The operation works on bitonal (1 bpp) images only.");
    return SF_OK;
}

/* The image without a color map, in 1, 8 or 32 bpp; a new reference. */
static PIX *plain(PIX *pix)
{
    if (pixGetColormap(pix))
        return pixRemoveColormap(pix, REMOVE_CMAP_BASED_ON_SRC);
    return pixGetDepth(pix) == 1 || pixGetDepth(pix) == 8 || pixGetDepth(pix) == 32 ? pixClone(pix) : pixConvertTo8(pix, 0);
}

/* The image in black and white, for measuring; a new reference. */
static PIX *binary(PIX *pix)
{
    return pixGetDepth(pix) == 1 && !pixGetColormap(pix) ? pixClone(pix) : pixConvertTo1(pix, 128);
}

/* The value of a color in a plain image of that depth. */
static l_uint32 color_value(PIX *pix, Rgb color)
{
    int gray = (color.r * 299 + color.g * 587 + color.b * 114) / 1000;
    l_uint32 value;
    if (pixGetDepth(pix) == 1)
        return gray < 128;
    if (pixGetDepth(pix) == 8)
        return (l_uint32)gray;
    composeRGBPixel(color.r, color.g, color.b, &value);
    return value;
}

/* Paints the pixels of a plain image where the mask is set. */
static void paint(PIX *pix, PIX *mask, Rgb color)
{
    pixSetMasked(pix, mask, color_value(pix, color));
}

/* The clip of a rectangle, or of the whole image where the rectangle is empty. */
static BOX *area_of(PIX *pix, int x, int y, int width, int height)
{
    if (width <= 0 || height <= 0)
        return boxCreate(0, 0, pixGetWidth(pix), pixGetHeight(pix));
    BOX *box = boxCreate(x, y, width, height), *clipped = boxClipToRectangle(box, pixGetWidth(pix), pixGetHeight(pix));
    boxDestroy(&box);
    return clipped;
}

/* Turns the image about its center, the new area painted; the size kept or grown to hold it.
 * A turn by right angles moves every pixel exactly. */
static PIX *turn(PIX *pix, double degrees, Rgb pad, int keepSize, int quality)
{
    if (!keepSize && fmod(degrees, 90) == 0)
        return pixRotateOrth(pix, ((int)(degrees / 90) % 4 + 4) % 4);
    PIX *source = plain(pix);
    int w = pixGetWidth(source), h = pixGetHeight(source), depth = pixGetDepth(source);
    float angle = (float)(degrees * DEG_TO_RAD);
    int smooth = quality >= 50 && fabs(degrees) <= 20;
    int type = !smooth ? L_ROTATE_SAMPLING : depth == 1 ? L_ROTATE_SHEAR : L_ROTATE_AREA_MAP;
    PIX *out = pixRotate(source, angle, type, L_BRING_IN_WHITE, keepSize ? 0 : w, keepSize ? 0 : h);
    PIX *inside = pixCreate(w, h, 1);
    pixSetAll(inside);
    PIX *kept = pixRotate(inside, angle, L_ROTATE_SAMPLING, L_BRING_IN_WHITE, keepSize ? 0 : w, keepSize ? 0 : h);
    if (out && kept) {
        pixInvert(kept, kept);
        paint(out, kept, pad);
    }
    pixDestroy(&source);
    pixDestroy(&inside);
    pixDestroy(&kept);
    return out;
}

/* The skew of the image in degrees and the confidence, 0 to 100, in it. The sweep reaches past
 * the range, since a skew at the edge of a sweep is found with no confidence. */
static void measure_skew(PIX *pix, double range, double *angle, int *confidence)
{
    PIX *b = binary(pix);
    l_float32 a = 0, conf = 0;
    int size = L_MIN(pixGetWidth(b), pixGetHeight(b));
    int sweep = size >= 1500 ? 4 : size >= 600 ? 2 : 1, search = sweep > 1 ? sweep / 2 : 1;
    range = (range < 1 ? 1 : range > 45 ? 45 : range) + 2;
    if (pixFindSkewSweepAndSearch(b, &a, &conf, sweep, search, (l_float32)range, 1.0f, 0.01f) != 0)
        a = conf = 0;
    pixDestroy(&b);
    *angle = a;
    *confidence = conf * 10 > 100 ? 100 : (int)(conf * 10);
}

/* ---- Geometry ---- */

static int run_rotate(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const AngleOptions *o = options;
    (void)results;
    return replace(image, turn(image->pix, o->angle, o->padColor, 0, 80), error);
}

static int run_shear(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const AngleOptions *o = options;
    (void)results;
    if (fabs(o->angle) >= 80)
        return sf_fail(error, SF_ERR_PARAMETER, "The shear angle must be under 80 degrees.");
    PIX *source = plain(image->pix), *inside = pixCreate(pixGetWidth(source), pixGetHeight(source), 1);
    float angle = (float)(o->angle * DEG_TO_RAD);
    pixSetAll(inside);
    PIX *out = pixHShearCenter(NULL, source, angle, L_BRING_IN_WHITE);
    PIX *kept = pixHShearCenter(NULL, inside, angle, L_BRING_IN_WHITE);
    if (out && kept) {
        pixInvert(kept, kept);
        paint(out, kept, o->padColor);
    }
    pixDestroy(&source);
    pixDestroy(&inside);
    pixDestroy(&kept);
    return replace(image, out, error);
}

static int run_mirror(Image *image, const void *options, void *results, ErrorInfo *error)
{
    (void)options; (void)results;
    return replace(image, pixFlipLR(NULL, image->pix), error);
}

static int run_flip(Image *image, const void *options, void *results, ErrorInfo *error)
{
    (void)options; (void)results;
    return replace(image, pixFlipTB(NULL, image->pix), error);
}

static int run_negate(Image *image, const void *options, void *results, ErrorInfo *error)
{
    (void)options; (void)results;
    PIX *source = plain(image->pix), *out = pixInvert(NULL, source);
    pixDestroy(&source);
    return replace(image, out, error);
}

static int run_get_rectangle(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const RectangleOptions *o = options;
    (void)results;
    if (o->width <= 0 || o->height <= 0)
        return sf_fail(error, SF_ERR_PARAMETER, "The rectangle is empty.");
    if (!o->allowPadding) {
        BOX *box = boxCreate(o->x, o->y, o->width, o->height);
        PIX *out = pixClipRectangle(image->pix, box, NULL);
        boxDestroy(&box);
        if (!out)
            return sf_fail(error, SF_ERR_PARAMETER, "The rectangle lies outside the image.");
        return replace(image, out, error);
    }
    PIX *source = plain(image->pix), *out = pixCreate(o->width, o->height, pixGetDepth(source));
    if (out) {
        pixSetAllArbitrary(out, color_value(out, o->padColor));
        pixRasterop(out, -o->x, -o->y, pixGetWidth(source), pixGetHeight(source), PIX_SRC, source, 0, 0);
    }
    pixDestroy(&source);
    return replace(image, out, error);
}

static int run_rescale(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const RescaleOptions *o = options;
    (void)results;
    int xres = pixGetXRes(image->pix), yres = pixGetYRes(image->pix);
    if (xres <= 0 || yres <= 0)
        return sf_fail(error, SF_ERR_PARAMETER, "The image has no resolution to rescale from.");
    if (o->horizontalResolution <= 0 || o->verticalResolution <= 0)
        return sf_fail(error, SF_ERR_PARAMETER, "The new resolution must be positive.");
    PIX *source = pixGetColormap(image->pix) ? plain(image->pix) : pixClone(image->pix);
    PIX *out = pixScale(source, (float)(o->horizontalResolution / xres), (float)(o->verticalResolution / yres));
    pixDestroy(&source);
    if (replace(image, out, error) != SF_OK)
        return SF_FAILED;
    pixSetResolution(out, (l_int32)(o->horizontalResolution + 0.5), (l_int32)(o->verticalResolution + 0.5));
    return SF_OK;
}

/* ---- Pixels ---- */

static int run_morphology(Image *image, const MorphologyOptions *o, int dilate, ErrorInfo *error)
{
    if (!need_binary(image, error))
        return SF_FAILED;
    if (o->size < 1 || o->shape < 0 || o->shape > 2)
        return sf_fail(error, SF_ERR_PARAMETER, "The shape or size is not valid.");
    int w = o->shape == 2 ? 1 : o->size, h = o->shape == 1 ? 1 : o->size;
    return replace(image, dilate ? pixDilateBrick(NULL, image->pix, w, h) : pixErodeBrick(NULL, image->pix, w, h), error);
}

static int run_dilate(Image *image, const void *options, void *results, ErrorInfo *error)
{
    (void)results;
    return run_morphology(image, options, 1, error);
}

static int run_erode(Image *image, const void *options, void *results, ErrorInfo *error)
{
    (void)results;
    return run_morphology(image, options, 0, error);
}

static int run_smooth_objects(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const SmoothObjectsOptions *o = options;
    (void)results;
    if (!need_binary(image, error))
        return SF_FAILED;
    if (o->amount < 1)
        return sf_fail(error, SF_ERR_PARAMETER, "The amount must be positive.");
    /* Each pixel takes the majority of its neighborhood, which rounds off jagged edges. */
    int half = o->amount / 2 > 0 ? o->amount / 2 : 1;
    return replace(image, pixBlockrank(image->pix, NULL, half, half, 0.5f), error);
}

static int run_smooth_zoom(Image *image, const void *options, void *results, ErrorInfo *error)
{
    (void)options; (void)results;
    if (!need_binary(image, error))
        return SF_FAILED;
    /* A gray image whose edges are averaged, to show the page smoothly at any zoom. */
    PIX *gray = pixConvert1To8(NULL, image->pix, 255, 0), *out = gray ? pixBlockconv(gray, 1, 1) : NULL;
    pixDestroy(&gray);
    return replace(image, out, error);
}

/* Black where gray is below lo, white above hi, and between by the neighborhood's average. */
static int run_binarize_with(Image *image, BinarizeOptions *o, int automatic, ErrorInfo *error)
{
    if (pixGetDepth(image->pix) == 1 && !pixGetColormap(image->pix))
        return SF_OK;
    if (o->blur < 0 || o->blur > 2)
        return sf_fail(error, SF_ERR_ENUM, "The blur is not valid.");
    PIX *gray = pixConvertTo8(image->pix, 0), *work = o->blur ? pixBlockconv(gray, o->blur, o->blur) : pixClone(gray);
    PIX *mean = pixBlockconv(work, 7, 7);
    int w = pixGetWidth(work), h = pixGetHeight(work);
    if (automatic) {
        /* Otsu's split of the gray histogram. */
        NUMA *histogram = pixGetGrayHistogram(work, 1);
        l_int32 split = 128;
        numaSplitDistribution(histogram, 0.0f, &split, NULL, NULL, NULL, NULL, NULL);
        numaDestroy(&histogram);
        o->loThreshold = o->hiThreshold = split;
    }
    PIX *out = pixCreate(w, h, 1);
    for (int y = 0; out && y < h; y++) {
        for (int x = 0; x < w; x++) {
            l_uint32 v, m;
            pixGetPixel(work, x, y, &v);
            pixGetPixel(mean, x, y, &m);
            double value = v + o->lceFactor / 100.0 * ((double)v - m);
            if (value < o->loThreshold || (value <= o->hiThreshold && value < m))
                pixSetPixel(out, x, y, 1);
        }
    }
    pixDestroy(&gray);
    pixDestroy(&work);
    pixDestroy(&mean);
    return replace(image, out, error);
}

static int run_binarize(Image *image, const void *options, void *results, ErrorInfo *error)
{
    BinarizeOptions o = *(const BinarizeOptions *)options;
    (void)results;
    return run_binarize_with(image, &o, 0, error);
}

/* Hands back the threshold it chose in the options. */
static int run_auto_binarize(Image *image, const void *options, void *results, ErrorInfo *error)
{
    (void)results;
    return run_binarize_with(image, (BinarizeOptions *)options, 1, error);
}

/* ---- Analysis ---- */

static int run_deskew(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const DeskewOptions *o = options;
    DeskewResults *r = results;
    measure_skew(image->pix, o->maximumAcceptableAngle, &r->rotationAngle, &r->confidence);
    if (r->confidence < o->minimumConfidence || fabs(r->rotationAngle) > o->maximumAcceptableAngle || fabs(r->rotationAngle) < 0.05)
        return SF_OK;
    return replace(image, turn(image->pix, r->rotationAngle, o->padColor, o->maintainOriginalSize, o->quality), error);
}

static int run_despeckle(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const DespeckleOptions *o = options;
    CountResults *r = results;
    if (!need_binary(image, error))
        return SF_FAILED;
    int size = o->minimumSize > 0 ? o->minimumSize : L_MAX(2, (pixGetWidth(image->pix) + pixGetHeight(image->pix)) / 1000);
    PIX *specks = pixSelectBySize(image->pix, size, size, 8, L_SELECT_IF_BOTH, L_SELECT_IF_LT, NULL);
    pixCountConnComp(specks, 8, &r->count);
    PIX *out = pixSubtract(NULL, image->pix, specks);
    pixDestroy(&specks);
    return replace(image, out, error);
}

/* Takes away the lines at least length long in one direction; how many there were. */
static int remove_lines(Image *image, int length, int horizontal, int32_t *count, ErrorInfo *error)
{
    PIX *runs = pixOpenBrick(NULL, image->pix, horizontal ? length : 1, horizontal ? 1 : length);
    /* Thick areas are not lines. */
    int thickness = L_MAX(2, length / 8);
    PIX *lines = pixSelectBySize(runs, thickness, thickness, 8, horizontal ? L_SELECT_HEIGHT : L_SELECT_WIDTH, L_SELECT_IF_LT, NULL);
    pixCountConnComp(lines, 8, count);
    /* The ragged pixels along a line go with it. */
    PIX *grown = pixDilateBrick(NULL, lines, 3, 3), *ragged = pixAnd(NULL, grown, image->pix);
    PIX *out = pixSubtract(NULL, image->pix, ragged);
    pixDestroy(&runs);
    pixDestroy(&lines);
    pixDestroy(&grown);
    pixDestroy(&ragged);
    return replace(image, out, error);
}

static int run_remove_lines(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const LineRemovalOptions *o = options;
    PairResults *r = results;
    if (!need_binary(image, error))
        return SF_FAILED;
    if ((o->removeHorizontalLines && o->horizontalLineLength < 2) || (o->removeVerticalLines && o->verticalLineLength < 2))
        return sf_fail(error, SF_ERR_PARAMETER, "The line lengths must be at least 2 pixels.");
    if (o->removeHorizontalLines && remove_lines(image, o->horizontalLineLength, 1, &r->first, error) != SF_OK)
        return SF_FAILED;
    if (o->removeVerticalLines && remove_lines(image, o->verticalLineLength, 0, &r->second, error) != SF_OK)
        return SF_FAILED;
    return SF_OK;
}

/* Whether a part of the image holds no object of the minimum size, gaps filled. */
static int blank(PIX *pix, BOX *box, int ignoreBorder, int minimumDimension, int gapFill)
{
    l_int32 x, y, w, h, count = 0;
    boxGetGeometry(box, &x, &y, &w, &h);
    if (ignoreBorder) {
        BOX *inner = boxCreate(x + w / 20, y + h / 20, w - 2 * (w / 20), h - 2 * (h / 20));
        int result = blank(pix, inner, 0, minimumDimension, gapFill);
        boxDestroy(&inner);
        return result;
    }
    PIX *b = binary(pix), *part = pixClipRectangle(b, box, NULL);
    PIX *joined = part && gapFill > 0 ? pixCloseBrick(NULL, part, gapFill + 1, gapFill + 1) : pixClone(part);
    PIX *objects = joined ? pixSelectBySize(joined, minimumDimension, minimumDimension, 8, L_SELECT_IF_EITHER, L_SELECT_IF_GTE, NULL) : NULL;
    if (objects)
        pixCountPixels(objects, &count, NULL);
    pixDestroy(&b);
    pixDestroy(&part);
    pixDestroy(&joined);
    pixDestroy(&objects);
    return count == 0;
}

static int run_detect_blank_page(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const BlankPageOptions *o = options;
    CountResults *r = results;
    (void)error;
    BOX *box = area_of(image->pix, 0, 0, 0, 0);
    r->count = blank(image->pix, box, o->ignoreBorder, o->minimumObjectDimension, o->gapFill);
    boxDestroy(&box);
    return SF_OK;
}

static int run_detect_blank_rectangle(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const BlankRectangleOptions *o = options;
    CountResults *r = results;
    if (o->width <= 0 || o->height <= 0)
        return sf_fail(error, SF_ERR_PARAMETER, "The rectangle is empty.");
    BOX *box = area_of(image->pix, o->x, o->y, o->width, o->height);
    if (!box)
        return sf_fail(error, SF_ERR_PARAMETER, "The rectangle lies outside the image.");
    r->count = blank(image->pix, box, o->ignoreBorder, o->minimumObjectDimension, o->gapFill);
    boxDestroy(&box);
    return SF_OK;
}

static int run_correct_negative_page(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const NegativeOptions *o = options;
    PairResults *r = results;
    PIX *b = binary(image->pix);
    l_int32 black = 0;
    pixCountPixels(b, &black, NULL);
    double share = (double)black / ((double)pixGetWidth(b) * pixGetHeight(b));
    pixDestroy(&b);
    r->second = share <= 0.5 ? 0 : (int)((share - 0.5) * 200 + 0.5);
    r->first = share > 0.5 && r->second >= o->minimumConfidence;
    return r->first ? run_negate(image, NULL, NULL, error) : SF_OK;
}

static int run_remove_blobs(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const BlobOptions *o = options;
    CountResults *r = results;
    if (!need_binary(image, error))
        return SF_FAILED;
    BOX *box = area_of(image->pix, o->x, o->y, o->width, o->height);
    if (!box)
        return sf_fail(error, SF_ERR_PARAMETER, "The rectangle lies outside the image.");
    l_int32 ax, ay, aw, ah;
    boxGetGeometry(box, &ax, &ay, &aw, &ah);
    PIX *part = pixClipRectangle(image->pix, box, NULL), *out = pixCopy(NULL, image->pix);
    PIXA *blobs = NULL;
    BOXA *boxes = part ? pixConnComp(part, &blobs, 8) : NULL;
    for (int i = 0; boxes && i < boxaGetCount(boxes); i++) {
        l_int32 x, y, w, h, pixels;
        PIX *blob = pixaGetPix(blobs, i, L_CLONE);
        boxaGetBoxGeometry(boxes, i, &x, &y, &w, &h);
        pixCountPixels(blob, &pixels, NULL);
        if (pixels >= o->minimumPixelCount && pixels <= o->maximumPixelCount && pixels * 100 >= o->minimumDensity * w * h) {
            pixRasterop(out, ax + x, ay + y, w, h, PIX_DST & PIX_NOT(PIX_SRC), blob, 0, 0);
            r->count++;
        }
        pixDestroy(&blob);
    }
    boxDestroy(&box);
    boxaDestroy(&boxes);
    pixaDestroy(&blobs);
    pixDestroy(&part);
    return replace(image, out, error);
}

static int run_remove_dot_shading(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const DotShadingOptions *o = options;
    PairResults *r = results;
    if (!need_binary(image, error))
        return SF_FAILED;
    if (o->maximumDotSize < 1)
        return sf_fail(error, SF_ERR_PARAMETER, "The dot size must be positive.");
    /* Small dots lying close together over a large enough area are shading; the text is not. */
    int size = o->maximumDotSize + 1;
    PIX *dots = pixSelectBySize(image->pix, size, size, 8, L_SELECT_IF_BOTH, L_SELECT_IF_LT, NULL);
    PIX *merged = pixCloseBrick(NULL, dots, 3 * size, 3 * size);
    PIX *areas = pixSelectBySize(merged, o->minimumAreaSize, o->minimumAreaSize, 8, L_SELECT_IF_BOTH, L_SELECT_IF_GTE, NULL);
    PIX *shading = pixAnd(NULL, dots, areas);
    pixCountConnComp(areas, 8, &r->first);
    pixCountConnComp(shading, 8, &r->second);
    PIX *out = pixSubtract(NULL, image->pix, shading);
    pixDestroy(&dots);
    pixDestroy(&merged);
    pixDestroy(&areas);
    pixDestroy(&shading);
    return replace(image, out, error);
}

static int run_correct_inverse_text(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const InverseTextOptions *o = options;
    CountResults *r = results;
    if (!need_binary(image, error))
        return SF_FAILED;
    if (o->type < 0 || o->type > 1)
        return sf_fail(error, SF_ERR_ENUM, "The inverse text type is not valid.");
    /* Black with the white letters in it filled, less what is as thin as text, makes the
     * white-on-black areas; a box that the original fills mostly in black is one. */
    PIX *filled = pixCloseSafeBrick(NULL, image->pix, 15, 15), *solid = pixOpenBrick(NULL, filled, 21, 21);
    PIX *out = pixCopy(NULL, image->pix);
    BOXA *areas = pixConnComp(solid, NULL, 8);
    for (int i = 0; areas && i < boxaGetCount(areas); i++) {
        l_int32 x, y, w, h, black = 0;
        BOX *box = boxaGetBox(areas, i, L_CLONE);
        boxGetGeometry(box, &x, &y, &w, &h);
        pixCountPixelsInRect(image->pix, box, &black, NULL);
        if (w >= o->minimumAreaWidth && h >= o->minimumAreaHeight && black * 2 > w * h) {
            pixRasterop(out, x, y, w, h, o->type == 0 ? PIX_NOT(PIX_DST) : PIX_CLR, NULL, 0, 0);
            r->count++;
        }
        boxDestroy(&box);
    }
    boxaDestroy(&areas);
    pixDestroy(&solid);
    pixDestroy(&filled);
    return replace(image, out, error);
}

static int run_remove_border(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const BorderOptions *o = options;
    BorderResults *r = results;
    PIX *b = binary(image->pix);
    int w = pixGetWidth(b), h = pixGetHeight(b);
    /* The border is the black touching the image's edges, its white specks filled and its
     * small pieces left to the page. */
    PIX *closed = pixCloseSafeBrick(NULL, b, o->borderSpeckSize + 1, o->borderSpeckSize + 1);
    PIX *touching = pixExtractBorderConnComps(closed, 8);
    PIX *border = pixSelectBySize(touching, o->pageSpeckSize + 1, o->pageSpeckSize + 1, 8, L_SELECT_IF_EITHER, L_SELECT_IF_GTE, NULL);
    PIX *page = pixInvert(NULL, border);
    BOXA *pages = pixConnComp(page, NULL, 4);
    l_int32 px = 0, py = 0, pw = w, ph = h, best = -1, borderArea = 0;
    for (int i = 0; pages && i < boxaGetCount(pages); i++) {
        l_int32 x, y, bw, bh;
        boxaGetBoxGeometry(pages, i, &x, &y, &bw, &bh);
        if (bw * bh > best) {
            best = bw * bh;
            px = x; py = y; pw = bw; ph = bh;
        }
    }
    int e = o->amountToExpandPage;
    px = L_MAX(0, px - e); py = L_MAX(0, py - e);
    pw = L_MIN(w - px, pw + 2 * e); ph = L_MIN(h - py, ph + 2 * e);
    pixCountPixels(border, &borderArea, NULL);
    long outside = (long)w * h - (long)pw * ph;
    r->pageX = px; r->pageY = py; r->pageWidth = pw; r->pageHeight = ph;
    r->confidence = outside > 0 ? (int)(100.0 * borderArea / outside + 0.5) : 0;
    if (r->confidence > 100)
        r->confidence = 100;
    pixDestroy(&b); pixDestroy(&closed); pixDestroy(&touching); pixDestroy(&border); pixDestroy(&page);
    boxaDestroy(&pages);
    if (r->confidence < o->minimumConfidence || pw < o->minimumPageWidth || pw > o->maximumPageWidth ||
        ph < o->minimumPageHeight || ph > o->maximumPageHeight)
        return SF_OK;
    PIX *out;
    BOX *box = boxCreate(px, py, pw, ph);
    if (o->cropBorder) {
        out = pixClipRectangle(image->pix, box, NULL);
    } else {
        out = plain(image->pix);
        if (o->replaceBorder && out) {
            PIX *mask = pixCreate(w, h, 1);
            pixSetAll(mask);
            pixClearInRect(mask, box);
            paint(out, mask, o->padColor);
            pixDestroy(&mask);
        }
    }
    boxDestroy(&box);
    if (replace(image, out, error) != SF_OK)
        return SF_FAILED;
    if (o->deskewBorder) {
        DeskewOptions deskew = { 10, 0, o->padColor, 1, o->quality };
        DeskewResults found;
        return run_deskew(image, &deskew, &found, error);
    }
    return SF_OK;
}

static int run_remove_combs(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const CombOptions *o = options;
    PairResults *r = results;
    if (!need_binary(image, error))
        return SF_FAILED;
    if (o->combSpacing < 1 || o->minimumCombLength < 2 || o->combHeight < 2)
        return sf_fail(error, SF_ERR_PARAMETER, "The comb spacing, length and height must be positive.");
    BOX *area = area_of(image->pix, o->x, o->y, o->width, o->height);
    if (!area)
        return sf_fail(error, SF_ERR_PARAMETER, "The rectangle lies outside the image.");
    l_int32 ax, ay, aw, ah;
    boxGetGeometry(area, &ax, &ay, &aw, &ah);
    PIX *part = pixClipRectangle(image->pix, area, NULL), *out = pixCopy(NULL, image->pix);
    /* The comb lines and the upright strokes that can be teeth. */
    PIX *runs = pixOpenBrick(NULL, part, o->minimumCombLength, 1);
    PIX *lines = pixSelectBySize(runs, 0, o->horizontalLineThickness + 3, 8, L_SELECT_HEIGHT, L_SELECT_IF_LT, NULL);
    PIX *uprights = pixOpenBrick(NULL, part, 1, L_MAX(2, o->combHeight * 3 / 4));
    PIX *teeth = pixSelectBySize(uprights, o->verticalLineThickness + 3, 0, 8, L_SELECT_WIDTH, L_SELECT_IF_LT, NULL);
    PIXA *lineParts = NULL, *toothParts = NULL;
    BOXA *lineBoxes = pixConnComp(lines, &lineParts, 8), *toothBoxes = pixConnComp(teeth, &toothParts, 8);
    for (int i = 0; lineBoxes && i < boxaGetCount(lineBoxes); i++) {
        l_int32 lx, ly, lw, lh, found = 0;
        boxaGetBoxGeometry(lineBoxes, i, &lx, &ly, &lw, &lh);
        int expected = lw / o->combSpacing + 1;
        int *touchingLine = calloc((size_t)boxaGetCount(toothBoxes) + 1, sizeof(int));
        for (int j = 0; touchingLine && j < boxaGetCount(toothBoxes); j++) {
            l_int32 tx, ty, tw, th;
            boxaGetBoxGeometry(toothBoxes, j, &tx, &ty, &tw, &th);
            touchingLine[j] = tx + tw >= lx - 1 && tx <= lx + lw + 1 && ty <= ly + lh + 1 && ty + th >= ly - 1;
            found += touchingLine[j];
        }
        int confidence = L_MIN(100, found * 100 / expected);
        r->second = L_MAX(r->second, confidence);
        if (touchingLine && confidence >= o->minimumConfidence) {
            PIX *line = pixaGetPix(lineParts, i, L_CLONE);
            pixRasterop(out, ax + lx, ay + ly, lw, lh, PIX_DST & PIX_NOT(PIX_SRC), line, 0, 0);
            pixDestroy(&line);
            for (int j = 0; j < boxaGetCount(toothBoxes); j++) {
                if (!touchingLine[j])
                    continue;
                l_int32 tx, ty, tw, th;
                PIX *tooth = pixaGetPix(toothParts, j, L_CLONE);
                boxaGetBoxGeometry(toothBoxes, j, &tx, &ty, &tw, &th);
                pixRasterop(out, ax + tx, ay + ty, tw, th, PIX_DST & PIX_NOT(PIX_SRC), tooth, 0, 0);
                pixDestroy(&tooth);
            }
            r->first++;
        }
        free(touchingLine);
    }
    boxDestroy(&area);
    boxaDestroy(&lineBoxes); boxaDestroy(&toothBoxes);
    pixaDestroy(&lineParts); pixaDestroy(&toothParts);
    pixDestroy(&part); pixDestroy(&runs); pixDestroy(&lines); pixDestroy(&uprights); pixDestroy(&teeth);
    return replace(image, out, error);
}

static int run_register_image(Image *image, const void *options, void *results, ErrorInfo *error)
{
    const RegistrationOptions *o = options;
    PairResults *r = results;
    PIX *b = binary(image->pix), *content = pixSelectBySize(b, 3, 3, 8, L_SELECT_IF_EITHER, L_SELECT_IF_GTE, NULL);
    BOX *box = NULL;
    pixClipToForeground(content, NULL, &box);
    pixDestroy(&b);
    pixDestroy(&content);
    if (!box)
        return SF_OK;
    l_int32 x, y, w, h;
    boxGetGeometry(box, &x, &y, &w, &h);
    boxDestroy(&box);
    r->first = o->registerHorizontally ? o->horizontalPosition - x : 0;
    r->second = o->registerVertically ? o->verticalPosition - y : 0;
    if (r->first == 0 && r->second == 0)
        return SF_OK;
    PIX *source = plain(image->pix), *out = pixCreateTemplate(source);
    if (out) {
        Rgb white = { 255, 255, 255, 0 };
        pixSetAllArbitrary(out, color_value(out, white));
        pixRasterop(out, r->first, r->second, pixGetWidth(source), pixGetHeight(source), PIX_SRC, source, 0, 0);
    }
    pixDestroy(&source);
    return replace(image, out, error);
}

/* ---- The table ---- */

#define F(type, field, kind) { #field, kind, offsetof(type, field) }
#define END { NULL, 0, 0 }

static const Field noFields[] = { END };
static const Field deskewFields[] = { F(DeskewOptions, maximumAcceptableAngle, 'd'), F(DeskewOptions, minimumConfidence, 'i'),
    F(DeskewOptions, padColor, 'c'), F(DeskewOptions, maintainOriginalSize, 'i'), F(DeskewOptions, quality, 'i'), END };
static const Field despeckleFields[] = { F(DespeckleOptions, minimumSize, 'i'), END };
static const Field lineFields[] = { F(LineRemovalOptions, horizontalLineLength, 'i'), F(LineRemovalOptions, verticalLineLength, 'i'),
    F(LineRemovalOptions, removeHorizontalLines, 'i'), F(LineRemovalOptions, removeVerticalLines, 'i'), END };
static const Field angleFields[] = { F(AngleOptions, angle, 'd'), F(AngleOptions, padColor, 'c'), END };
static const Field morphologyFields[] = { F(MorphologyOptions, shape, 'i'), F(MorphologyOptions, size, 'i'), END };
static const Field rectangleFields[] = { F(RectangleOptions, x, 'i'), F(RectangleOptions, y, 'i'), F(RectangleOptions, width, 'i'),
    F(RectangleOptions, height, 'i'), F(RectangleOptions, padColor, 'c'), F(RectangleOptions, allowPadding, 'i'), END };
static const Field blankPageFields[] = { F(BlankPageOptions, ignoreBorder, 'i'), F(BlankPageOptions, minimumObjectDimension, 'i'),
    F(BlankPageOptions, gapFill, 'i'), END };
static const Field blankRectangleFields[] = { F(BlankRectangleOptions, x, 'i'), F(BlankRectangleOptions, y, 'i'),
    F(BlankRectangleOptions, width, 'i'), F(BlankRectangleOptions, height, 'i'), F(BlankRectangleOptions, ignoreBorder, 'i'),
    F(BlankRectangleOptions, minimumObjectDimension, 'i'), F(BlankRectangleOptions, gapFill, 'i'), END };
static const Field negativeFields[] = { F(NegativeOptions, minimumConfidence, 'i'), END };
static const Field blobFields[] = { F(BlobOptions, x, 'i'), F(BlobOptions, y, 'i'), F(BlobOptions, width, 'i'), F(BlobOptions, height, 'i'),
    F(BlobOptions, minimumPixelCount, 'i'), F(BlobOptions, maximumPixelCount, 'i'), F(BlobOptions, minimumDensity, 'i'), END };
static const Field dotFields[] = { F(DotShadingOptions, maximumDotSize, 'i'), F(DotShadingOptions, minimumAreaSize, 'i'), END };
static const Field inverseFields[] = { F(InverseTextOptions, type, 'i'), F(InverseTextOptions, minimumAreaWidth, 'i'),
    F(InverseTextOptions, minimumAreaHeight, 'i'), END };
static const Field rescaleFields[] = { F(RescaleOptions, horizontalResolution, 'd'), F(RescaleOptions, verticalResolution, 'd'), END };
static const Field smoothFields[] = { F(SmoothObjectsOptions, amount, 'i'), END };
static const Field binarizeFields[] = { F(BinarizeOptions, loThreshold, 'i'), F(BinarizeOptions, hiThreshold, 'i'),
    F(BinarizeOptions, blur, 'i'), F(BinarizeOptions, lceFactor, 'i'), END };
static const Field borderFields[] = { F(BorderOptions, padColor, 'c'), F(BorderOptions, borderSpeckSize, 'i'),
    F(BorderOptions, pageSpeckSize, 'i'), F(BorderOptions, cropBorder, 'i'), F(BorderOptions, replaceBorder, 'i'),
    F(BorderOptions, deskewBorder, 'i'), F(BorderOptions, quality, 'i'), F(BorderOptions, amountToExpandPage, 'i'),
    F(BorderOptions, minimumPageWidth, 'i'), F(BorderOptions, maximumPageWidth, 'i'), F(BorderOptions, minimumPageHeight, 'i'),
    F(BorderOptions, maximumPageHeight, 'i'), F(BorderOptions, minimumConfidence, 'i'), END };
static const Field combFields[] = { F(CombOptions, x, 'i'), F(CombOptions, y, 'i'), F(CombOptions, width, 'i'), F(CombOptions, height, 'i'),
    F(CombOptions, combSpacing, 'i'), F(CombOptions, minimumCombLength, 'i'), F(CombOptions, combHeight, 'i'),
    F(CombOptions, horizontalLineThickness, 'i'), F(CombOptions, verticalLineThickness, 'i'), F(CombOptions, minimumConfidence, 'i'), END };
static const Field registrationFields[] = { F(RegistrationOptions, horizontalPosition, 'i'), F(RegistrationOptions, verticalPosition, 'i'),
    F(RegistrationOptions, registerHorizontally, 'i'), F(RegistrationOptions, registerVertically, 'i'), END };

const Operation operations[OP_COUNT] = {
    [OP_AUTO_BINARIZE] = { "AutoBinarize", 0, 0, noFields, run_auto_binarize },
    [OP_BINARIZE] = { "Binarize", sizeof(BinarizeOptions), 0, binarizeFields, run_binarize },
    [OP_CORRECT_INVERSE_TEXT] = { "CorrectInverseText", sizeof(InverseTextOptions), sizeof(CountResults), inverseFields, run_correct_inverse_text },
    [OP_CORRECT_NEGATIVE_PAGE] = { "CorrectNegativePage", sizeof(NegativeOptions), sizeof(PairResults), negativeFields, run_correct_negative_page },
    [OP_DESKEW] = { "Deskew", sizeof(DeskewOptions), sizeof(DeskewResults), deskewFields, run_deskew },
    [OP_DESPECKLE] = { "Despeckle", sizeof(DespeckleOptions), sizeof(CountResults), despeckleFields, run_despeckle },
    [OP_DETECT_BLANK_PAGE] = { "DetectBlankPage", sizeof(BlankPageOptions), sizeof(CountResults), blankPageFields, run_detect_blank_page },
    [OP_DETECT_BLANK_RECTANGLE] = { "DetectBlankRectangle", sizeof(BlankRectangleOptions), sizeof(CountResults), blankRectangleFields, run_detect_blank_rectangle },
    [OP_DILATE] = { "Dilate", sizeof(MorphologyOptions), 0, morphologyFields, run_dilate },
    [OP_ERODE] = { "Erode", sizeof(MorphologyOptions), 0, morphologyFields, run_erode },
    [OP_FLIP] = { "Flip", 0, 0, noFields, run_flip },
    [OP_GET_RECTANGLE] = { "GetRectangle", sizeof(RectangleOptions), 0, rectangleFields, run_get_rectangle },
    [OP_MIRROR] = { "Mirror", 0, 0, noFields, run_mirror },
    [OP_NEGATE] = { "Negate", 0, 0, noFields, run_negate },
    [OP_REMOVE_BLOBS] = { "RemoveBlobs", sizeof(BlobOptions), sizeof(CountResults), blobFields, run_remove_blobs },
    [OP_REMOVE_BORDER] = { "RemoveBorder", sizeof(BorderOptions), sizeof(BorderResults), borderFields, run_remove_border },
    [OP_REMOVE_COMBS] = { "RemoveCombs", sizeof(CombOptions), sizeof(PairResults), combFields, run_remove_combs },
    [OP_REMOVE_DOT_SHADING] = { "RemoveDotShading", sizeof(DotShadingOptions), sizeof(PairResults), dotFields, run_remove_dot_shading },
    [OP_REMOVE_LINES] = { "RemoveLines", sizeof(LineRemovalOptions), sizeof(PairResults), lineFields, run_remove_lines },
    [OP_RESCALE] = { "Rescale", sizeof(RescaleOptions), 0, rescaleFields, run_rescale },
    [OP_ROTATE] = { "Rotate", sizeof(AngleOptions), 0, angleFields, run_rotate },
    [OP_SHEAR] = { "Shear", sizeof(AngleOptions), 0, angleFields, run_shear },
    [OP_SMOOTH_OBJECTS] = { "SmoothObjects", sizeof(SmoothObjectsOptions), 0, smoothFields, run_smooth_objects },
    [OP_SMOOTH_ZOOM] = { "SmoothZoom", 0, 0, noFields, run_smooth_zoom },
    [OP_REGISTER_IMAGE] = { "RegisterImage", sizeof(RegistrationOptions), sizeof(PairResults), registrationFields, run_register_image },
};
