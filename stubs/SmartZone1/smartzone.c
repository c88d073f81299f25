/*
 * Stand-in for the native SmartZone worker, DorreVik.Common.SmartZone1.1.0.52.0.ssm, which can't
 * be had. Ids are small integers; strings handed back stay the worker's memory. This file holds
 * the instances, their settings and licensing (every unlock is refused), the character set and
 * segmentation settings, and the settings as text; recognition.c reads the text with tesseract.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "smartzone.h"
#include "settings.h"

#define MAX_INSTANCES 1024

static Sz *instances[MAX_INSTANCES];

Sz *sz_instance(int id)
{
    return id > 0 && id <= MAX_INSTANCES ? instances[id - 1] : NULL;
}

int sz_report(Sz *sz, int result, const char *call, int all)
{
    if (sz && sz->debug && (result != SZ_OK || all))
        append_result(sz->logFile, call, result);
    return result;
}

#define LOWER "abcdefghijklmnopqrstuvwxyz"
#define UPPER "ABCDEFGHIJKLMNOPQRSTUVWXYZ"
#define DIGITS "0123456789"
#define PUNCTUATION "!\"#%&'()*,-./:;?@[\\]_{|}"
#define CURRENCY "$\xC2\xA2\xC2\xA3\xC2\xA5\xE2\x82\xAC"
#define ARITHMETIC "+<=>"

const char *sz_predefined_set(int code)
{
    switch (code) {
    case 1: return LOWER;
    case 2: return UPPER;
    case 3: return LOWER UPPER;
    case 4: return DIGITS;
    case 7: return LOWER UPPER DIGITS;
    case 8: return PUNCTUATION;
    case 16: return CURRENCY;
    case 32: return ARITHMETIC;
    case 255: return LOWER UPPER DIGITS PUNCTUATION CURRENCY ARITHMETIC;
    case 272: return DIGITS CURRENCY ",.";
    case 288: return DIGITS ARITHMETIC "%-.";
    default: return NULL;
    }
}

static int set_characters(Sz *sz, int type, const wchar16 *characters)
{
    if (!w16_replace(&sz->characterSet, characters))
        return SZ_ERR_MEMORY;
    sz->characterSetType = type;
    return SZ_OK;
}

EXPORT int WorkerInitialize(intptr_t *id)
{
    *id = 0;
    for (int i = 0; i < MAX_INSTANCES; i++) {
        if (instances[i])
            continue;
        Sz *sz = calloc(1, sizeof(Sz));
        wchar16 *all = utf8_to_w16(sz_predefined_set(255));
        if (!sz || !all || !(sz->logFile = w16dup(NULL))) {
            free(all);
            free(sz);
            return SZ_ERR_MEMORY;
        }
        sz->errorLevel = 1;
        sz->rejectCharacter = '~';
        sz->characterSet = all;
        sz->characterSetType = 255;
        sz->detectSpaces = sz->splitOverlapping = sz->splitMerged = sz->multipleLines = 1;
        sz->minimumLineHeight = 8;
        instances[i] = sz;
        *id = i + 1;
        return SZ_OK;
    }
    return SZ_ERR_INTERNAL;
}

EXPORT int WorkerInitialize2(int id, intptr_t *pegId, int (*designRun)(int), int designRunData)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    sz->designRun = designRun;
    sz->designRunData = designRunData;
    *pegId = id;
    return SZ_OK;
}

void sz_clear_results(Sz *sz);

EXPORT int WorkerDestroy(int id)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    sz_clear_results(sz);
    for (int i = 0; i < sz->sampleCount; i++)
        pixDestroy(&sz->samples[i].glyph);
    free(sz->samples);
    if (sz->tesseract) {
        TessBaseAPIEnd(sz->tesseract);
        TessBaseAPIDelete(sz->tesseract);
    }
    free(sz->characterSet);
    free(sz->logFile);
    free(sz->stream);
    free(sz);
    instances[id - 1] = NULL;
    return SZ_OK;
}

/* Getters and setters of an instance's int settings; a setter checks the value's range. */
#define SETTER(setter, type, field, low, high)                     \
    EXPORT int setter(int id, type value)                          \
    {                                                              \
        Sz *sz = sz_instance(id);                                  \
        if (!sz)                                                   \
            return SZ_ERR_PARAMETER;                               \
        if ((long)value < (low) || (long)value > (high))           \
            return SZ_REPORT(sz, SZ_ERR_RANGE);                    \
        sz->field = (int)value;                                    \
        return SZ_OK;                                              \
    }
#define SETTING(getter, setter, type, field, low, high)            \
    EXPORT int getter(int id, type *value)                         \
    {                                                              \
        Sz *sz = sz_instance(id);                                  \
        if (!sz)                                                   \
            return SZ_ERR_PARAMETER;                               \
        *value = (type)sz->field;                                  \
        return SZ_OK;                                              \
    }                                                              \
    SETTER(setter, type, field, low, high)

#define ANY 0x7FFFFFFFL

SETTER(WorkerSetRunTime, int32_t, runTime, -ANY, ANY)
SETTING(WorkerGetDebug, WorkerSetDebug, int32_t, debug, -ANY, ANY)
SETTING(WorkerGetErrorLevel, WorkerSetErrorLevel, int32_t, errorLevel, 0, 2)
SETTING(WorkerGetEvalMode, WorkerSetEvalMode, int32_t, evalMode, 0, 1)
SETTING(WorkerGetLicenseEdition, WorkerSetLicenseEdition, int32_t, edition, 0, 1)
SETTING(WorkerGetClassifier, WorkerSetClassifier, int32_t, classifier, 0, 2)
SETTING(WorkerGetMinimumCharacterConfidence, WorkerSetMinimumCharacterConfidence, int32_t, minimumConfidence, 0, 255)
SETTING(WorkerGetRejectCharacter, WorkerSetRejectCharacter, int32_t, rejectCharacter, 1, 0xFFFF)
SETTING(WorkerGetSegmentationSplitOverlappingChars, WorkerSetSegmentationSplitOverlappingChars, int32_t, splitOverlapping, -ANY, ANY)
SETTING(WorkerGetSegmentationSplitMergedChars, WorkerSetSegmentationSplitMergedChars, int32_t, splitMerged, -ANY, ANY)
SETTING(WorkerGetSegmentationDetectSpaces, WorkerSetSegmentationDetectSpaces, int32_t, detectSpaces, -ANY, ANY)
SETTING(WorkerGetSegmentationMultipleTextLines, WorkerSetSegmentationMultipleTextLines, int32_t, multipleLines, -ANY, ANY)
SETTING(WorkerGetSegmentationMaximumBlobSize, WorkerSetSegmentationMaximumBlobSize, int32_t, maximumBlobSize, 0, ANY)
SETTING(WorkerGetSegmentationMinimumTextLineHeight, WorkerSetSegmentationMinimumTextLineHeight, int32_t, minimumLineHeight, 0, ANY)
SETTING(WorkerGetSegmentationCharacterBaseline, WorkerSetSegmentationCharacterBaseline, int32_t, baseline, 0, ANY)
SETTING(WorkerGetSegmentationCharacterAscenderHeight, WorkerSetSegmentationCharacterAscenderHeight, int32_t, ascenderHeight, 0, ANY)

EXPORT int WorkerGetDebugLogFile(int id, wchar16 **value)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    *value = sz->logFile;
    return SZ_OK;
}

EXPORT int WorkerSetDebugLogFile(int id, const wchar16 *value)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    return SZ_REPORT(sz, w16_replace(&sz->logFile, value) ? SZ_OK : SZ_ERR_MEMORY);
}

EXPORT int WorkerGetArea(int id, int32_t *x, int32_t *y, int32_t *width, int32_t *height)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    *x = sz->area[0];
    *y = sz->area[1];
    *width = sz->area[2];
    *height = sz->area[3];
    return SZ_OK;
}

EXPORT int WorkerSetArea(int id, int32_t x, int32_t y, int32_t width, int32_t height)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    if (x < 0 || y < 0 || width < 0 || height < 0)
        return SZ_REPORT(sz, SZ_ERR_AREA);
    sz->area[0] = x;
    sz->area[1] = y;
    sz->area[2] = width;
    sz->area[3] = height;
    return SZ_OK;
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
    return SZ_ERR_LICENSE;
}

EXPORT int UnlockControl(int pw0, int pw1, int pw2, int pw3)
{
    (void)pw0; (void)pw1; (void)pw2; (void)pw3;
    return SZ_ERR_LICENSE;
}

/* ---- The character set ---- */

EXPORT int WorkerSetCharacterSetLong(int id, int32_t code)
{
    Sz *sz = sz_instance(id);
    const char *set = sz_predefined_set(code);
    if (!sz)
        return SZ_ERR_PARAMETER;
    if (!set)
        return SZ_REPORT(sz, SZ_ERR_RANGE);
    wchar16 *characters = utf8_to_w16(set);
    int result = characters ? set_characters(sz, code, characters) : SZ_ERR_MEMORY;
    free(characters);
    return SZ_REPORT(sz, result);
}

EXPORT int WorkerSetCharacterSetString(int id, const wchar16 *characters)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    return SZ_REPORT(sz, set_characters(sz, 0, characters));
}

EXPORT int WorkerCharacterSetIsKnown(int id, int32_t *known)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    *known = sz->characterSetType != 0;
    return SZ_OK;
}

EXPORT int WorkerGetCharacterSetType(int id, int32_t *type)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    *type = sz->characterSetType;
    return SZ_OK;
}

EXPORT int WorkerCharacterSetIsContained(int id, const wchar16 *characters, int32_t *contained)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    *contained = w16len(characters) > 0;
    for (size_t i = 0; characters && characters[i]; i++) {
        int found = 0;
        for (size_t j = 0; sz->characterSet[j] && !found; j++)
            found = sz->characterSet[j] == characters[i];
        *contained = *contained && found;
    }
    return SZ_OK;
}

/* ---- Settings as text ---- */

static const char *SETTINGS_TAG = "SmartZone.Settings";

EXPORT int WorkerWriteToStream(int id, wchar16 **stream)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    TextOut out = { 0 };
    char *characters = w16_to_utf8(sz->characterSet);
    text_printf(&out, "%s=1\nArea=%d,%d,%d,%d\nClassifier=%d\nMinimumCharacterConfidence=%d\nRejectionCharacter=%d\n",
                SETTINGS_TAG, sz->area[0], sz->area[1], sz->area[2], sz->area[3], sz->classifier, sz->minimumConfidence,
                sz->rejectCharacter);
    text_printf(&out, "CharacterSetType=%d\n", sz->characterSetType);
    text_put(&out, "CharacterSet", characters);
    text_printf(&out, "Segmentation=%d,%d,%d,%d,%d,%d,%d,%d\n", sz->detectSpaces, sz->splitOverlapping, sz->splitMerged,
                sz->multipleLines, sz->maximumBlobSize, sz->minimumLineHeight, sz->baseline, sz->ascenderHeight);
    free(characters);
    wchar16 *text = out.failed || !characters ? NULL : utf8_to_w16(out.text);
    free(out.text);
    if (!text)
        return SZ_REPORT(sz, SZ_ERR_MEMORY);
    free(sz->stream);
    sz->stream = text;
    *stream = text;
    return SZ_OK;
}

EXPORT int WorkerReadFromStream(int id, const wchar16 *stream)
{
    Sz *sz = sz_instance(id);
    if (!sz)
        return SZ_ERR_PARAMETER;
    if (!stream)
        return SZ_REPORT(sz, SZ_ERR_PARAMETER);
    char *text = w16_to_utf8(stream), *tag = text ? text_get(text, SETTINGS_TAG) : NULL;
    char *characters = text ? text_get(text, "CharacterSet") : NULL;
    double area[4], classifier, confidence, reject, type, segmentation[8];
    int ok = tag && characters && text_get_numbers(text, "Area", area, 4) == 4 &&
             text_get_numbers(text, "Classifier", &classifier, 1) == 1 &&
             text_get_numbers(text, "MinimumCharacterConfidence", &confidence, 1) == 1 &&
             text_get_numbers(text, "RejectionCharacter", &reject, 1) == 1 &&
             text_get_numbers(text, "CharacterSetType", &type, 1) == 1 &&
             text_get_numbers(text, "Segmentation", segmentation, 8) == 8;
    wchar16 *characters16 = ok ? utf8_to_w16(characters) : NULL;
    int result = !ok ? SZ_ERR_PARAMETER : !characters16 ? SZ_ERR_MEMORY : SZ_OK;
    if (result == SZ_OK && ((result = WorkerSetArea(id, (int)area[0], (int)area[1], (int)area[2], (int)area[3])) ||
                            (result = WorkerSetClassifier(id, (int)classifier)) ||
                            (result = WorkerSetMinimumCharacterConfidence(id, (int)confidence)) ||
                            (result = WorkerSetRejectCharacter(id, (int)reject))))
        ok = 0;
    if (result == SZ_OK) {
        result = set_characters(sz, (int)type, characters16);
        sz->detectSpaces = (int)segmentation[0];
        sz->splitOverlapping = (int)segmentation[1];
        sz->splitMerged = (int)segmentation[2];
        sz->multipleLines = (int)segmentation[3];
        sz->maximumBlobSize = (int)segmentation[4];
        sz->minimumLineHeight = (int)segmentation[5];
        sz->baseline = (int)segmentation[6];
        sz->ascenderHeight = (int)segmentation[7];
    }
    free(characters16);
    free(characters);
    free(tag);
    free(text);
    return SZ_REPORT(sz, result);
}
