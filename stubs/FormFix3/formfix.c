/*
 * Stand-in for the native FormFix worker, DorreVik.Common.FormFix3.3.0.39.0.ssm, which can't be
 * had. This file holds the worker instances, their settings and licensing (every unlock is
 * refused), the list of objects handed out and their destruction; images.c the form images and
 * models, registration.c registration, alignment and dropout, omr.c the OMR processor. Image work
 * goes to leptonica.
 */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "formfix.h"

/* The live objects; the list is shared by every thread that calls the worker. */
static FfObject *objects = NULL;
static pthread_mutex_t listed = PTHREAD_MUTEX_INITIALIZER;

void *ff_new(size_t size, int kind, FfWorker *worker, void (*destroy)(FfObject *))
{
    FfObject *object = calloc(1, size);
    if (object) {
        object->kind = kind;
        object->worker = worker;
        object->destroy = destroy;
        pthread_mutex_lock(&listed);
        object->next = objects;
        objects = object;
        pthread_mutex_unlock(&listed);
    }
    return object;
}

static FfObject *find_any(const void *pointer)
{
    FfObject *o;
    pthread_mutex_lock(&listed);
    for (o = objects; pointer && o && o != pointer; o = o->next)
        ;
    pthread_mutex_unlock(&listed);
    return pointer ? o : NULL;
}

void *ff_find(const void *pointer, int kind)
{
    FfObject *o = find_any(pointer);
    return o && o->kind == kind ? o : NULL;
}

void ff_delete(FfObject *object)
{
    pthread_mutex_lock(&listed);
    for (FfObject **o = &objects; *o; o = &(*o)->next) {
        if (*o == object) {
            *o = object->next;
            break;
        }
    }
    pthread_mutex_unlock(&listed);
    object->destroy(object);
    free(object);
}

void ff_destroy_plain(FfObject *object)
{
    (void)object;
}

int ff_fail(ErrorInfo *error, int number, const char *message)
{
    if (error) {
        error->Number = number;
        error->Message = utf8_to_w16(message);
    }
    return FF_FAILED;
}

int ff_set_text(wchar16 **field, const wchar16 *value, ErrorInfo *error)
{
    return w16_replace(field, value) ? FF_OK : ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
}

int ff_fail_from(ErrorInfo *error, ErrorInfo *callbackError)
{
    if (error) {
        error->Number = callbackError->Number ? callbackError->Number : ERR_EVENT_HANDLER;
        error->Message = callbackError->Message ? callbackError->Message : utf8_to_w16("A form model event failed.");
    } else {
        free(callbackError->Message);
    }
    callbackError->Message = NULL;
    return FF_FAILED;
}

float ff_units_per_inch(int unit)
{
    switch (unit) {
    case UNIT_INCH: return 1.0f;
    case UNIT_MILLIMETER: return 25.4f;
    case UNIT_POINT: return 72.0f;
    case UNIT_DOCUMENT: return 300.0f;
    default: return 0.0f;
    }
}

void ff_log(FfWorker *worker, const wchar16 *message)
{
    if (ff_find(worker, KIND_WORKER) && worker->debug)
        append_line(worker->logFile, message);
}

static void destroy_worker(FfObject *object)
{
    FfWorker *w = (FfWorker *)object;
    free(w->logFile);
    free(w->info);
}

static FfWorker *worker_of(void *pointer, ErrorInfo *error)
{
    FfWorker *w = ff_find(pointer, KIND_WORKER);
    if (!w)
        ff_fail(error, ERR_NOT_INITIALIZED, "The FormFix worker is not initialized.");
    return w;
}

EXPORT int WorkerInitialize(FfWorker **worker, const wchar16 *additionalDebugLogLines, ErrorInfo *error)
{
    (void)additionalDebugLogLines;
    FfWorker *w = ff_new(sizeof(FfWorker), KIND_WORKER, NULL, destroy_worker);
    if (!w)
        return ff_fail(error, ERR_OUT_OF_MEMORY, "Out of memory.");
    w->base.worker = w;
    w->errorLevel = 1;
    w->logFile = w16dup(NULL);
    char info[160];
    snprintf(info, sizeof(info), "FormFix worker stand-in 3.0.39.0 (%s)", getLeptonicaVersion());
    w->info = utf8_to_w16(info);
    *worker = w;
    return FF_OK;
}

EXPORT int WorkerInitialize2(FfWorker *worker, intptr_t *pegId, ErrorInfo *error)
{
    if (!worker_of(worker, error))
        return FF_FAILED;
    *pegId = (intptr_t)worker;
    return FF_OK;
}

EXPORT int WorkerDestroy(FfWorker *worker, ErrorInfo *error)
{
    if (!worker_of(worker, error))
        return FF_FAILED;
    ff_delete(&worker->base);
    return FF_OK;
}

EXPORT int WorkerCanDestroy(void)
{
    return objects == NULL;
}

EXPORT int WorkerDestructor(void *object, ErrorInfo *error)
{
    FfObject *o = find_any(object);
    if (!o || o->kind == KIND_WORKER)
        return ff_fail(error, ERR_NOT_INITIALIZED, "The object has already been destroyed.");
    ff_delete(o);
    return FF_OK;
}

EXPORT int WorkerGetBuildType(int32_t *type)
{
    *type = 0;
    return FF_OK;
}

EXPORT int WorkerGetInfo(FfWorker *worker, wchar16 **value, ErrorInfo *error)
{
    if (!worker_of(worker, error))
        return FF_FAILED;
    *value = worker->info;
    return FF_OK;
}

EXPORT int WorkerSetRunTime(FfWorker *worker, int32_t mode, ErrorInfo *error)
{
    if (!worker_of(worker, error))
        return FF_FAILED;
    worker->runTime = mode;
    return FF_OK;
}

EXPORT int WorkerSetDesignRun(FfWorker *worker, int (*designRun)(void *), int32_t user, ErrorInfo *error)
{
    (void)user;
    if (!worker_of(worker, error))
        return FF_FAILED;
    worker->designRun = designRun;
    return FF_OK;
}

/* Getters and setters of the worker's int settings. */
#define WORKER_INT(getter, setter, field)                                           \
    EXPORT int getter(FfWorker *worker, int32_t *value, ErrorInfo *error)           \
    {                                                                               \
        if (!worker_of(worker, error))                                              \
            return FF_FAILED;                                                       \
        *value = worker->field;                                                     \
        return FF_OK;                                                               \
    }                                                                               \
    EXPORT int setter(FfWorker *worker, int32_t value, ErrorInfo *error)            \
    {                                                                               \
        if (!worker_of(worker, error))                                              \
            return FF_FAILED;                                                       \
        worker->field = value;                                                      \
        return FF_OK;                                                               \
    }

WORKER_INT(WorkerGetDebug, WorkerSetDebug, debug)
WORKER_INT(WorkerGetErrorLevel, WorkerSetErrorLevel, errorLevel)
WORKER_INT(WorkerGetEvalMode, WorkerSetEvalMode, evalMode)
WORKER_INT(WorkerGetLicenseEdition, WorkerSetLicenseEdition, edition)

EXPORT int WorkerGetDebugLogFile(FfWorker *worker, wchar16 **value, ErrorInfo *error)
{
    if (!worker_of(worker, error))
        return FF_FAILED;
    *value = worker->logFile;
    return FF_OK;
}

EXPORT int WorkerSetDebugLogFile(FfWorker *worker, const wchar16 *value, ErrorInfo *error)
{
    return worker_of(worker, error) ? ff_set_text(&worker->logFile, value, error) : FF_FAILED;
}

EXPORT int WorkerLogMessage(FfWorker *worker, const wchar16 *message, int32_t value, ErrorInfo *error)
{
    (void)value;
    if (!worker_of(worker, error))
        return FF_FAILED;
    ff_log(worker, message);
    return FF_OK;
}

EXPORT int WorkerWriteSatelliteLog(void *object, const wchar16 *message, int32_t value, ErrorInfo *error)
{
    (void)value; (void)error;
    FfObject *o = find_any(object);
    if (o)
        ff_log(o->worker, message);
    return FF_OK;
}

/* No key exists: every unlock is refused. */
EXPORT int WorkerUnlockRuntime(FfWorker *worker, int32_t pw0, int32_t pw1, int32_t pw2, int32_t pw3, ErrorInfo *error)
{
    (void)worker; (void)pw0; (void)pw1; (void)pw2; (void)pw3;
    return ff_fail(error, ERR_GENERIC, "The runtime unlock codes are not valid.");
}

EXPORT int WorkerUnlockWeb(FfWorker *worker, const wchar16 *unlockString, ErrorInfo *error)
{
    (void)worker; (void)unlockString;
    return ff_fail(error, ERR_GENERIC, "The web unlock key is not valid.");
}
