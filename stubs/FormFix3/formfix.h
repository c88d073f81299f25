/* The stand-in FormFix worker's objects and helpers (see formfix.c). */
#ifndef FORMFIX_H
#define FORMFIX_H

#include "worker.h"
#include "image.h"

/* The managed ErrorInfo: sequential, Unicode. */
typedef struct {
    int32_t Number;
    wchar16 *Message;
} ErrorInfo;

#define FF_OK 0
#define FF_FAILED 1

/* The managed ErrorNumber. */
enum {
    ERR_COMPONENT_INITIALIZATION = 1,
    ERR_NULL_ARGUMENT,
    ERR_PARM_RANGE,
    ERR_NULL_IMAGE,
    ERR_BAD_ENUMERATION,
    ERR_OUT_OF_MEMORY,
    ERR_NOT_INITIALIZED,
    ERR_IMAGE_TYPE,
    ERR_EVENT_HANDLER,
    ERR_GENERIC
};

/* System.Drawing.GraphicsUnit values that resolutions may be given in. */
#define UNIT_POINT 3
#define UNIT_INCH 4
#define UNIT_DOCUMENT 5
#define UNIT_MILLIMETER 6

/* The managed RegistrationState. */
#define REGISTRATION_NONE 0
#define REGISTRATION_DONE 1
#define REGISTRATION_FAILED 2

enum {
    KIND_WORKER = 1,
    KIND_FORM_IMAGE,
    KIND_FORM_MODEL,
    KIND_REGISTRATION_PROCESSOR,
    KIND_REGISTRATION_RESULT,
    KIND_DROPOUT_PROCESSOR,
    KIND_OMR_PROCESSOR
};

/* Every object the worker hands out starts with this; all live objects are listed. */
typedef struct FfObject {
    int kind;
    struct FfObject *next;
    struct FfWorker *worker;
    void (*destroy)(struct FfObject *);
} FfObject;

typedef struct FfWorker {
    FfObject base;
    int runTime, debug, errorLevel, evalMode, edition;
    wchar16 *logFile;
    wchar16 *info;
    int (*designRun)(void *);
} FfWorker;

/* A bitonal form image; the resolution is kept in dots per inch and shown in its unit. */
typedef struct {
    FfObject base;
    PIX *pix;
    float dpiX, dpiY;
    int unit;
} FfImage;

typedef int (*ReadChecksumFn)(int32_t *checksum, ErrorInfo *error, int32_t user);
typedef int (*ReadDataItemFn)(const wchar16 *type, wchar16 **content, ErrorInfo *error, int32_t user);
typedef int (*ReadFormImageFn)(const wchar16 *type, FfImage **content, ErrorInfo *error, int32_t user);
typedef int (*WriteDataItemFn)(const wchar16 *type, const wchar16 *content, ErrorInfo *error, int32_t user);

/* A form model: the host's callbacks and what the worker has read through them. */
typedef struct {
    FfObject base;
    wchar16 *name;
    int unit;
    ReadChecksumFn readChecksum;
    ReadDataItemFn readDataItem;
    ReadFormImageFn readFormImage;
    WriteDataItemFn writeDataItem;
    int32_t users[4];
    PIX *image;
    float dpiX, dpiY;
    int skewKnown;
    float skew;
} FfModel;

/* How a filled image lies against its model: rotated by angle degrees, then shifted. */
typedef struct {
    FfObject base;
    int state;
    float angle;
    int dx, dy;
    float score;
} FfRegistration;

/* Objects with nothing of their own to free. */
void ff_destroy_plain(FfObject *object);

/* Makes and lists a zeroed object of the given size and kind. */
void *ff_new(size_t size, int kind, FfWorker *worker, void (*destroy)(FfObject *));
/* The listed object of that kind at the pointer, or NULL. */
void *ff_find(const void *pointer, int kind);
/* Unlists and frees an object. */
void ff_delete(FfObject *object);

/* Puts a copy of the text in place of the field's, or fails out of memory. */
int ff_set_text(wchar16 **field, const wchar16 *value, ErrorInfo *error);
/* Fills the ErrorInfo and returns FF_FAILED. */
int ff_fail(ErrorInfo *error, int number, const char *message);
/* Moves a callback's error into the caller's ErrorInfo and returns FF_FAILED. */
int ff_fail_from(ErrorInfo *error, ErrorInfo *callbackError);

/* The listed image at the pointer that holds pixels, or fails with the error filled. */
FfImage *ff_image_with_pixels(const void *pointer, ErrorInfo *error);
/* Gives an image new pixels at the given resolution (dots per inch), freeing the old ones. */
void ff_image_set(FfImage *image, PIX *pix, float dpiX, float dpiY);
/* Reads the model's image through its data items or the host's form image, once. */
int ff_model_load(FfModel *model, ErrorInfo *error);
/* The model's skew, from its data items or measured. */
float ff_model_skew(FfModel *model);

/* The skew of a bitonal image in degrees, 0 where it can't be told. */
float ff_skew_of(PIX *pix);
/* A filled image turned and shifted as the registration says, onto a model-sized page. */
PIX *ff_align(FfRegistration *registration, PIX *pix, int width, int height);

/* Units per inch of a GraphicsUnit, 0 for units that resolutions can't be given in. */
float ff_units_per_inch(int unit);
/* Writes a line to the worker's log file when debugging. */
void ff_log(FfWorker *worker, const wchar16 *message);

#endif
