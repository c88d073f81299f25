/* The stand-in ScanFix worker's records and helpers (see scanfix.c). */
#ifndef SCANFIX_H
#define SCANFIX_H

#include "worker.h"
#include "image.h"

/* The managed ErrorInfo: sequential, Unicode. Calls that take one return 0 on failure. */
typedef struct {
    int32_t Number;
    wchar16 *Message;
} ErrorInfo;

#define SF_OK 1
#define SF_FAILED 0

#define SF_ERR_NO_IMAGE 14001
#define SF_ERR_TYPE 14002
#define SF_ERR_ENUM 14003
#define SF_ERR_PARAMETER 14004
#define SF_ERR_MEMORY 14005
#define SF_ERR_INDEX 14006
#define SF_ERR_STREAM 14007
#define SF_ERR_UNSUPPORTED 14101

/* The managed SF_Enhancements. */
enum {
    OP_AUTO_BINARIZE, OP_BINARIZE, OP_CORRECT_INVERSE_TEXT, OP_CORRECT_NEGATIVE_PAGE, OP_DESKEW, OP_DESPECKLE,
    OP_DETECT_BLANK_PAGE, OP_DETECT_BLANK_RECTANGLE, OP_DILATE, OP_ERODE, OP_FLIP, OP_GET_RECTANGLE, OP_MIRROR,
    OP_NEGATE, OP_REMOVE_BLOBS, OP_REMOVE_BORDER, OP_REMOVE_COMBS, OP_REMOVE_DOT_SHADING, OP_REMOVE_LINES,
    OP_RESCALE, OP_ROTATE, OP_SHEAR, OP_SMOOTH_OBJECTS, OP_SMOOTH_ZOOM, OP_REGISTER_IMAGE, OP_COUNT
};

/* The worker's records of the options and results, as the managed classes lay them out. */
typedef struct { uint8_t b, g, r, reserved; } Rgb;

typedef struct { double maximumAcceptableAngle; int32_t minimumConfidence; Rgb padColor; int32_t maintainOriginalSize, quality; } DeskewOptions;
typedef struct { int32_t minimumSize; } DespeckleOptions;
typedef struct { int32_t horizontalLineLength, verticalLineLength, removeHorizontalLines, removeVerticalLines; } LineRemovalOptions;
typedef struct { double angle; Rgb padColor; } AngleOptions;
typedef struct { int32_t shape, size; } MorphologyOptions;
typedef struct { int32_t x, y, width, height; Rgb padColor; int32_t allowPadding; } RectangleOptions;
typedef struct { int32_t ignoreBorder, minimumObjectDimension, gapFill; } BlankPageOptions;
typedef struct { int32_t x, y, width, height, ignoreBorder, minimumObjectDimension, gapFill; } BlankRectangleOptions;
typedef struct { int32_t minimumConfidence; } NegativeOptions;
typedef struct { int32_t x, y, width, height, minimumPixelCount, maximumPixelCount, minimumDensity; } BlobOptions;
typedef struct { int32_t maximumDotSize, minimumAreaSize; } DotShadingOptions;
typedef struct { int32_t type, minimumAreaWidth, minimumAreaHeight; } InverseTextOptions;
typedef struct { double horizontalResolution, verticalResolution; } RescaleOptions;
typedef struct { int32_t amount; } SmoothObjectsOptions;
typedef struct { int32_t loThreshold, hiThreshold, blur, lceFactor; } BinarizeOptions;
typedef struct {
    Rgb padColor;
    int32_t borderSpeckSize, pageSpeckSize, cropBorder, replaceBorder, deskewBorder, quality, amountToExpandPage;
    int32_t minimumPageWidth, maximumPageWidth, minimumPageHeight, maximumPageHeight, minimumConfidence;
} BorderOptions;
typedef struct {
    int32_t x, y, width, height, combSpacing, minimumCombLength, combHeight;
    int32_t horizontalLineThickness, verticalLineThickness, minimumConfidence;
} CombOptions;
typedef struct { int32_t horizontalPosition, verticalPosition, registerHorizontally, registerVertically; } RegistrationOptions;

typedef struct { double rotationAngle; int32_t confidence; } DeskewResults;
typedef struct { int32_t count; } CountResults;
typedef struct { int32_t first, second; } PairResults;
typedef struct { int32_t pageX, pageY, pageWidth, pageHeight, confidence; } BorderResults;

#define MAX_RECORD 64

/* An operation: its name in the text form, records, fields, and what it does to the image. */
typedef struct {
    const char *name;
    char kind;     /* i: 32-bit int or bool, d: double, c: color */
    size_t offset;
} Field;

/* The image that operations work on; changed once an operation replaced it. */
typedef struct {
    PIX *pix;
    int changed;
} Image;

typedef struct {
    const char *name;
    size_t optionsSize, resultsSize;
    const Field *fields;
    /* Works on the image, replacing it where it changes, and fills the results. */
    int (*run)(Image *image, const void *options, void *results, ErrorInfo *error);
} Operation;

extern const Operation operations[OP_COUNT];

/* A step of the enhancement batch, or the results of one. */
typedef struct {
    int type;
    uint8_t record[MAX_RECORD];
} Step;

/* A worker instance. */
typedef struct {
    int runTime, debug, errorLevel, evalMode, edition;
    wchar16 *logFile;
    int (*designRun)(int);
    int designRunData;
    Step *steps, *results;
    int count, resultCount;
    wchar16 *stream;
} Sf;

/* The instance of an id, or NULL with the error filled. */
Sf *sf_instance(int id, ErrorInfo *error);
/* Runs an operation on the HDIB, which is replaced where the image changes. */
int sf_run(int id, void **hdib, int op, const void *options, void *results, ErrorInfo *error);
/* Puts the image in place of the HDIB where the operations succeeded and changed it; frees the
 * image and returns the result, or the error of making the HDIB. */
int sf_store(Image *image, void **hdib, int result, ErrorInfo *error);
/* Empties the batch and its results. */
void sf_batch_clear(Sf *sf);

/* Fills the ErrorInfo and returns SF_FAILED. */
int sf_fail(ErrorInfo *error, int number, const char *message);

#endif
