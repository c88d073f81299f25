/* The stand-in SmartZone worker's state (see smartzone.c). */
#ifndef SMARTZONE_H
#define SMARTZONE_H

#include <tesseract/capi.h>
#include "worker.h"
#include "image.h"

/* The managed ErrorCodes. */
#define SZ_OK 0
#define SZ_ERR_MEMORY 8001
#define SZ_ERR_PARAMETER 8002
#define SZ_ERR_RANGE 8003
#define SZ_ERR_BITMAP 8004
#define SZ_ERR_NOT_AVAILABLE 8005
#define SZ_ERR_INDEX 8006
#define SZ_ERR_READ_BITMAP 8007
#define SZ_ERR_LICENSE 8008
#define SZ_ERR_INTERNAL 8010
#define SZ_ERR_AREA 8011

#define MAX_ALTERNATIVES 8

/* A character's ranked alternatives, each a UTF-16 text with a confidence of 0 to 255. */
typedef struct {
    wchar16 text[8];
    int confidence;
} Alternative;

typedef struct {
    int area[4];
    int count;
    Alternative alternatives[MAX_ALTERNATIVES];
} Character;

typedef struct {
    int area[4];
    int count;
    Character *characters;
} TextLine;

/* A trained glyph: its character, and the glyph scaled to a fixed size. */
typedef struct {
    int code;
    PIX *glyph;
} Sample;

typedef struct {
    int runTime, debug, errorLevel, evalMode, edition;
    wchar16 *logFile;
    int (*designRun)(int);
    int designRunData;
    /* Settings. */
    int classifier, area[4], minimumConfidence, rejectCharacter;
    int characterSetType;    /* a predefined set's code, or 0 for a custom one */
    wchar16 *characterSet;
    int detectSpaces, splitOverlapping, splitMerged, multipleLines, maximumBlobSize, minimumLineHeight;
    int baseline, ascenderHeight;
    /* Results of the last analysis, and what is selected. */
    int block[4];
    int lineCount;
    TextLine *lines;
    int selectedLine;
    Character *current;
    Character single;
    Sample *samples;
    int sampleCount;
    TessBaseAPI *tesseract;
    wchar16 *stream;
} Sz;

/* Mentions the call in the instance's log file when debugging, where it failed or where all is set;
 * returns the result. */
int sz_report(Sz *sz, int result, const char *call, int all);
#define SZ_REPORT(sz, result) sz_report(sz, result, __func__, 0)

/* The instance of an id, or NULL. */
Sz *sz_instance(int id);

/* The UTF-16 characters of a predefined set, or NULL for an unknown code. */
const char *sz_predefined_set(int code);

#endif
