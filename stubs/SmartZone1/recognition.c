/*
 * Stand-in SmartZone worker (see smartzone.c): recognition with tesseract's C API, which gives
 * each symbol's box, confidence and ranked alternatives; the character set becomes its
 * whitelist. The results of the last analysis stay selected through WorkerSelectTextLine and
 * WorkerSelectCharacter. Trained glyphs are compared with the glyph of AnalyzeCharacter.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "smartzone.h"

/* The size trained glyphs are compared at, and how alike two must be to match. */
#define GLYPH_SIZE 32
#define MATCH 0.8

void sz_clear_results(Sz *sz)
{
    for (int i = 0; i < sz->lineCount; i++)
        free(sz->lines[i].characters);
    free(sz->lines);
    sz->lines = NULL;
    sz->lineCount = 0;
    sz->selectedLine = -1;
    sz->current = NULL;
    memset(&sz->single, 0, sizeof(sz->single));
}

/* A tesseract confidence (0 to 100) on the worker's scale (0 to 255). */
static int scaled(float confidence)
{
    int value = (int)(confidence * 2.55f + 0.5f);
    return value < 0 ? 0 : value > 255 ? 255 : value;
}

static void add_alternative(Character *c, const wchar16 *text, int confidence)
{
    if (c->count >= MAX_ALTERNATIVES || w16len(text) == 0 || w16len(text) >= 8)
        return;
    for (int i = 0; i < c->count; i++)
        if (memcmp(c->alternatives[i].text, text, (w16len(text) + 1) * sizeof(wchar16)) == 0)
            return;
    memcpy(c->alternatives[c->count].text, text, (w16len(text) + 1) * sizeof(wchar16));
    c->alternatives[c->count].confidence = confidence;
    c->count++;
}

static void add_alternative8(Character *c, const char *text, int confidence)
{
    wchar16 *text16 = utf8_to_w16(text);
    if (text16)
        add_alternative(c, text16, confidence);
    free(text16);
}

/* A low-confidence character reads as the rejection character, its alternatives after it. */
static void reject_if_unsure(Sz *sz, Character *c)
{
    if (c->count == 0 || c->alternatives[0].confidence >= sz->minimumConfidence)
        return;
    Character rejected = *c;
    wchar16 reject[2] = { (wchar16)sz->rejectCharacter, 0 };
    c->count = 0;
    add_alternative(c, reject, rejected.alternatives[0].confidence);
    for (int i = 0; i < rejected.count; i++)
        add_alternative(c, rejected.alternatives[i].text, rejected.alternatives[i].confidence);
}

static void set_area(int *area, int left, int top, int right, int bottom, int dx, int dy)
{
    area[0] = left + dx;
    area[1] = top + dy;
    area[2] = right - left;
    area[3] = bottom - top;
}

/* The tesseract instance of the worker instance, made once, set for this analysis. */
static TessBaseAPI *recognizer(Sz *sz, int mode, PIX *pix)
{
    if (!sz->tesseract) {
        sz->tesseract = TessBaseAPICreate();
        if (!sz->tesseract || TessBaseAPIInit3(sz->tesseract, NULL, "eng") != 0) {
            if (sz->tesseract)
                TessBaseAPIDelete(sz->tesseract);
            sz->tesseract = NULL;
            return NULL;
        }
        TessBaseAPISetVariable(sz->tesseract, "debug_file", "/dev/null");
        TessBaseAPISetVariable(sz->tesseract, "lstm_choice_mode", "2");
    }
    /* The space stays allowed: without it tesseract runs the words together. */
    char *characters = w16_to_utf8(sz->characterSet), *whitelist = characters ? malloc(strlen(characters) + 2) : NULL;
    if (whitelist)
        sprintf(whitelist, "%s ", characters);
    TessBaseAPISetVariable(sz->tesseract, "tessedit_char_whitelist", whitelist ? whitelist : " ");
    free(characters);
    free(whitelist);
    TessBaseAPISetPageSegMode(sz->tesseract, mode);
    TessBaseAPISetImage2(sz->tesseract, pix);
    TessBaseAPISetSourceResolution(sz->tesseract, pixGetXRes(pix) > 0 ? pixGetXRes(pix) : 300);
    return sz->tesseract;
}

/* Reads the symbol at the iterator into a character, its area moved by dx, dy. */
static void read_symbol(TessResultIterator *ri, Character *c, int dx, int dy)
{
    const TessPageIterator *pi = TessResultIteratorGetPageIterator(ri);
    int left, top, right, bottom;
    TessPageIteratorBoundingBox(pi, RIL_SYMBOL, &left, &top, &right, &bottom);
    set_area(c->area, left, top, right, bottom, dx, dy);
    char *text = TessResultIteratorGetUTF8Text(ri, RIL_SYMBOL);
    /* Where tesseract found nothing there is no symbol, and no choices to ask for. */
    if (!text)
        return;
    add_alternative8(c, text, scaled(TessResultIteratorConfidence(ri, RIL_SYMBOL)));
    TessDeleteText(text);
    TessChoiceIterator *choices = TessResultIteratorGetChoiceIterator(ri);
    if (choices) {
        do {
            const char *choice = TessChoiceIteratorGetUTF8Text(choices);
            if (choice)
                add_alternative8(c, choice, scaled(TessChoiceIteratorConfidence(choices)));
        } while (TessChoiceIteratorNext(choices));
        TessChoiceIteratorDelete(choices);
    }
}

/* The image as 1 bpp, from an HDIB or from the managed bitmap's rows. */
static PIX *image_of(const void *hdib, int height, int width, int stride, int blackIsOne, const uint8_t *pixels)
{
    if (hdib) {
        PIX *pix = pix_from_dib(hdib), *binary = pix ? pixConvertTo1(pix, 128) : NULL;
        if (binary)
            pixCopyResolution(binary, pix);
        pixDestroy(&pix);
        return binary;
    }
    return pix_from_bitonal_rows(pixels, width, height, stride, !blackIsOne);
}

static int analyze_field(Sz *sz, PIX *pix)
{
    int x = 0, y = 0, w = pixGetWidth(pix), h = pixGetHeight(pix);
    if (sz->area[2] > 0 && sz->area[3] > 0) {
        if (sz->area[0] + sz->area[2] > w || sz->area[1] + sz->area[3] > h)
            return SZ_ERR_AREA;
        x = sz->area[0];
        y = sz->area[1];
        w = sz->area[2];
        h = sz->area[3];
    }
    BOX *box = boxCreate(x, y, w, h);
    PIX *field = pixClipRectangle(pix, box, NULL);
    boxDestroy(&box);
    if (!field)
        return SZ_ERR_AREA;
    pixCopyResolution(field, pix);
    /* Objects larger than the largest blob are not text. */
    if (sz->maximumBlobSize > 0) {
        PIX *small = pixSelectBySize(field, sz->maximumBlobSize + 1, sz->maximumBlobSize + 1, 8, L_SELECT_IF_BOTH,
                                     L_SELECT_IF_LT, NULL);
        if (small) {
            pixCopyResolution(small, field);
            pixDestroy(&field);
            field = small;
        }
    }
    sz_clear_results(sz);
    set_area(sz->block, 0, 0, w, h, x, y);
    TessBaseAPI *api = recognizer(sz, sz->multipleLines ? PSM_SINGLE_BLOCK : PSM_SINGLE_LINE, field);
    if (!api || TessBaseAPIRecognize(api, NULL) != 0) {
        pixDestroy(&field);
        return SZ_ERR_INTERNAL;
    }
    TessResultIterator *ri = TessBaseAPIGetIterator(api);
    TessPageIterator *pi = ri ? TessResultIteratorGetPageIterator(ri) : NULL;
    int result = SZ_OK, skipLine = 0;
    TextLine *line = NULL;
    for (int more = pi != NULL; more && result == SZ_OK; more = TessPageIteratorNext(pi, RIL_SYMBOL)) {
        int left, top, right, bottom;
        if (TessPageIteratorIsAtBeginningOf(pi, RIL_TEXTLINE)) {
            skipLine = !TessPageIteratorBoundingBox(pi, RIL_TEXTLINE, &left, &top, &right, &bottom) ||
                       bottom - top < sz->minimumLineHeight;
            if (skipLine)
                continue;
            TextLine *lines = realloc(sz->lines, (size_t)(sz->lineCount + 1) * sizeof(TextLine));
            if (!lines) {
                result = SZ_ERR_MEMORY;
                break;
            }
            sz->lines = lines;
            line = &lines[sz->lineCount++];
            memset(line, 0, sizeof(*line));
            set_area(line->area, left, top, right, bottom, x, y);
        } else if (skipLine || !line) {
            continue;
        }
        /* A space between words, where spaces are asked for, then the symbol. */
        int space = sz->detectSpaces && line->count > 0 && TessPageIteratorIsAtBeginningOf(pi, RIL_WORD);
        Character *characters = realloc(line->characters, (size_t)(line->count + 2) * sizeof(Character));
        if (!characters) {
            result = SZ_ERR_MEMORY;
            break;
        }
        line->characters = characters;
        if (space) {
            Character *gap = &characters[line->count++], *previous = gap - 1;
            TessPageIteratorBoundingBox(pi, RIL_SYMBOL, &left, &top, &right, &bottom);
            memset(gap, 0, sizeof(*gap));
            gap->area[0] = previous->area[0] + previous->area[2];
            gap->area[1] = line->area[1];
            gap->area[2] = left + x - gap->area[0];
            gap->area[3] = line->area[3];
            add_alternative8(gap, " ", 255);
        }
        Character *c = &characters[line->count++];
        memset(c, 0, sizeof(*c));
        read_symbol(ri, c, x, y);
        reject_if_unsure(sz, c);
    }
    TessResultIteratorDelete(ri);
    pixDestroy(&field);
    return result;
}

/* The foreground of a glyph scaled to the comparison size. */
static PIX *normalized_glyph(PIX *pix)
{
    PIX *glyph = NULL, *scaled = NULL;
    if (pixClipToForeground(pix, &glyph, NULL) == 0 && glyph)
        scaled = pixScaleToSize(glyph, GLYPH_SIZE, GLYPH_SIZE);
    pixDestroy(&glyph);
    return scaled;
}

/* How alike two normalized glyphs are: shared ink over all ink. */
static double likeness(PIX *a, PIX *b)
{
    l_int32 both = 0, either = 0;
    PIX *and = pixAnd(NULL, a, b), *or = pixOr(NULL, a, b);
    pixCountPixels(and, &both, NULL);
    pixCountPixels(or, &either, NULL);
    pixDestroy(&and);
    pixDestroy(&or);
    return either > 0 ? (double)both / either : 0;
}

static int analyze_character(Sz *sz, PIX *pix)
{
    sz_clear_results(sz);
    Character *c = &sz->single;
    BOX *box = NULL;
    int glyphArea[4] = { 0, 0, 0, 0 };
    pixClipToForeground(pix, NULL, &box);
    if (box) {
        boxGetGeometry(box, &glyphArea[0], &glyphArea[1], &glyphArea[2], &glyphArea[3]);
        boxDestroy(&box);
    }
    /* A trained glyph that matches comes first. */
    PIX *glyph = normalized_glyph(pix);
    int best = -1;
    double bestLikeness = MATCH;
    for (int i = 0; glyph && i < sz->sampleCount; i++) {
        double l = likeness(glyph, sz->samples[i].glyph);
        if (l >= bestLikeness) {
            bestLikeness = l;
            best = i;
        }
    }
    pixDestroy(&glyph);
    if (best >= 0) {
        wchar16 trained[2] = { (wchar16)sz->samples[best].code, 0 };
        add_alternative(c, trained, (int)(bestLikeness * 255 + 0.5));
    }
    TessBaseAPI *api = recognizer(sz, PSM_SINGLE_CHAR, pix);
    if (!api || TessBaseAPIRecognize(api, NULL) != 0)
        return SZ_ERR_INTERNAL;
    TessResultIterator *ri = TessBaseAPIGetIterator(api);
    if (ri)
        read_symbol(ri, c, 0, 0);
    TessResultIteratorDelete(ri);
    /* The character is the glyph's ink. */
    memcpy(c->area, glyphArea, sizeof(glyphArea));
    reject_if_unsure(sz, c);
    sz->current = c;
    return SZ_OK;
}

/* Runs an analysis on the image that the arguments give. */
static int analyze(int id, const void *hdib, int height, int width, int stride, int blackIsOne, const uint8_t *pixels,
                   int (*analysis)(Sz *, PIX *))
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    if (!hdib && !pixels)
        return SZ_ERR_BITMAP;
    PIX *pix = image_of(hdib, height, width, stride, blackIsOne, pixels);
    if (!pix)
        return SZ_ERR_READ_BITMAP;
    int result = analysis(sz, pix);
    pixDestroy(&pix);
    return result;
}

EXPORT int WorkerAnalyzeField(int id, const void *hdib)
{
    int result = analyze(id, hdib, 0, 0, 0, 0, NULL, analyze_field);
    return sz_report(sz_instance(id), result, __func__, 1);
}

EXPORT int WorkerAnalyzeFieldBitmap1bpp(int id, int height, int width, int stride, int blackIsOne, const uint8_t *pixels)
{
    int result = analyze(id, NULL, height, width, stride, blackIsOne, pixels, analyze_field);
    return sz_report(sz_instance(id), result, __func__, 1);
}

EXPORT int WorkerAnalyzeCharacter(int id, const void *hdib)
{
    int result = analyze(id, hdib, 0, 0, 0, 0, NULL, analyze_character);
    return sz_report(sz_instance(id), result, __func__, 1);
}

EXPORT int WorkerAnalyzeCharacterBitmap1bpp(int id, int height, int width, int stride, int blackIsOne, const uint8_t *pixels)
{
    int result = analyze(id, NULL, height, width, stride, blackIsOne, pixels, analyze_character);
    return sz_report(sz_instance(id), result, __func__, 1);
}

/* Keeps the glyph as a sample of the character: type 0 adds it, 1 replaces the character's samples. */
EXPORT int WorkerTrainCharacter(int id, const void *hdib, int code, int type)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    if (!hdib)
        return SZ_REPORT(sz, SZ_ERR_BITMAP);
    if (code <= 0 || code > 0xFFFF || type < 0 || type > 1)
        return SZ_REPORT(sz, SZ_ERR_RANGE);
    PIX *pix = image_of(hdib, 0, 0, 0, 0, NULL), *glyph = pix ? normalized_glyph(pix) : NULL;
    pixDestroy(&pix);
    if (!glyph)
        return SZ_REPORT(sz, SZ_ERR_READ_BITMAP);
    for (int i = 0; type == 1 && i < sz->sampleCount; i++) {
        if (sz->samples[i].code == code) {
            pixDestroy(&sz->samples[i].glyph);
            sz->samples[i--] = sz->samples[--sz->sampleCount];
        }
    }
    Sample *samples = realloc(sz->samples, (size_t)(sz->sampleCount + 1) * sizeof(Sample));
    if (!samples) {
        pixDestroy(&glyph);
        return SZ_REPORT(sz, SZ_ERR_MEMORY);
    }
    sz->samples = samples;
    samples[sz->sampleCount].code = code;
    samples[sz->sampleCount++].glyph = glyph;
    return SZ_OK;
}

/* ---- Results ---- */

static void put_area(const int *area, int32_t *x, int32_t *y, int32_t *width, int32_t *height)
{
    *x = area[0];
    *y = area[1];
    *width = area[2];
    *height = area[3];
}

EXPORT int WorkerGetTextBlockArea(int id, int32_t *x, int32_t *y, int32_t *width, int32_t *height)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    put_area(sz->block, x, y, width, height);
    return SZ_OK;
}

EXPORT int WorkerGetTextBlockNumberTextLines(int id, int32_t *count)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    *count = sz->lineCount;
    return SZ_OK;
}

EXPORT int WorkerSelectTextLine(int id, int index)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    if (index < 0 || index >= sz->lineCount)
        return SZ_REPORT(sz, SZ_ERR_INDEX);
    sz->selectedLine = index;
    sz->current = NULL;
    return SZ_OK;
}

static TextLine *selected_line(Sz *sz)
{
    return sz && sz->selectedLine >= 0 && sz->selectedLine < sz->lineCount ? &sz->lines[sz->selectedLine] : NULL;
}

EXPORT int WorkerGetTextLineArea(int id, int32_t *x, int32_t *y, int32_t *width, int32_t *height)
{
    Sz *sz = sz_instance(id);
    TextLine *line = selected_line(sz);
    if (!line)
        return SZ_REPORT(sz, SZ_ERR_INDEX);
    put_area(line->area, x, y, width, height);
    return SZ_OK;
}

EXPORT int WorkerGetTextLineNumberCharacters(int id, int32_t *count)
{
    Sz *sz = sz_instance(id);
    TextLine *line = selected_line(sz);
    if (!line)
        return SZ_REPORT(sz, SZ_ERR_INDEX);
    *count = line->count;
    return SZ_OK;
}

EXPORT int WorkerSelectCharacter(int id, int index)
{
    Sz *sz = sz_instance(id);
    TextLine *line = selected_line(sz);
    if (!line || index < 0 || index >= line->count)
        return SZ_REPORT(sz, SZ_ERR_INDEX);
    sz->current = &line->characters[index];
    return SZ_OK;
}

EXPORT int WorkerGetCharacterArea(int id, int32_t *x, int32_t *y, int32_t *width, int32_t *height)
{
    Sz *sz = sz_instance(id);
    if (!sz || !sz->current)
        return SZ_REPORT(sz, SZ_ERR_NOT_AVAILABLE);
    put_area(sz->current->area, x, y, width, height);
    return SZ_OK;
}

EXPORT int WorkerGetCharacterNumberResults(int id, int32_t *count)
{
    Sz *sz = sz_instance(id);
    *count = 0;
    if (!sz || !sz->current)
        return SZ_REPORT(sz, SZ_ERR_NOT_AVAILABLE);
    *count = sz->current->count;
    return SZ_OK;
}

EXPORT int WorkerGetCharacterText(int id, int index, const wchar16 **text)
{
    Sz *sz = sz_instance(id);
    if (!sz || !sz->current || index < 0 || index >= sz->current->count)
        return SZ_REPORT(sz, SZ_ERR_INDEX);
    *text = sz->current->alternatives[index].text;
    return SZ_OK;
}

EXPORT int WorkerGetCharacterConfidence(int id, int index, int32_t *confidence)
{
    Sz *sz = sz_instance(id);
    if (!sz || !sz->current || index < 0 || index >= sz->current->count)
        return SZ_REPORT(sz, SZ_ERR_INDEX);
    *confidence = sz->current->alternatives[index].confidence;
    return SZ_OK;
}
