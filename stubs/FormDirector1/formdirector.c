/*
 * Stand-in for the native FormDirector worker, DorreVik.Common.FormDirector1.1.0.22.0.ssm, which
 * can't be had. This file holds the settings of each worker instance; the licence calls always
 * refuse. files.c reads and writes the form files, images.c the template images and crops.
 */
#include <stdlib.h>
#include "worker.h"
#include "formdirector.h"

static int liveWorkers = 0;

int fd_report(FdWorker *w, int error, const char *call)
{
    if (error != FD_OK && w && w->debug)
        append_result(w->logFile, call, error);
    return error;
}

EXPORT int WorkerInitialize(FdWorker **pID, const wchar16 *additionalDebugLogLines)
{
    FdWorker *w = calloc(1, sizeof(FdWorker));
    (void)additionalDebugLogLines;
    if (!w)
        return FD_ERR_MEMORY;
    w->errorLevel = 1; /* warnings are reported by default */
    w->logFile = w16dup(NULL);
    liveWorkers++;
    *pID = w;
    return 0;
}

EXPORT int WorkerInitialize2(FdWorker *w, intptr_t *pegId)
{
    *pegId = (intptr_t)w;
    return 0;
}

EXPORT int WorkerAddReference(FdWorker *w)
{
    return ++w->refs;
}

EXPORT int WorkerDeleteReference(FdWorker *w)
{
    return --w->refs;
}

EXPORT int WorkerDestroy(FdWorker *w)
{
    free(w->logFile);
    free(w->newFilename);
    free(w);
    liveWorkers--;
    return 0;
}

EXPORT int WorkerCanDestroy(void)
{
    return liveWorkers == 0;
}

EXPORT int WorkerSetRunTime(FdWorker *w, int mode)
{
    w->runTime = mode;
    return 0;
}

EXPORT int WorkerSetDesignRun(FdWorker *w, int (*designRun)(void *), void *user)
{
    w->designRun = designRun;
    (void)user;
    return 0;
}

/* Getters and setters of the worker's int settings. */
#define SETTING(getter, setter, field)                \
    EXPORT int getter(FdWorker *w, int *pVal)         \
    {                                                 \
        *pVal = w->field;                             \
        return 0;                                     \
    }                                                 \
    EXPORT int setter(FdWorker *w, int val)           \
    {                                                 \
        w->field = val;                               \
        return 0;                                     \
    }

SETTING(WorkerGetDebug, WorkerSetDebug, debug)
SETTING(WorkerGetErrorLevel, WorkerSetErrorLevel, errorLevel)
SETTING(WorkerGetEvalMode, WorkerSetEvalMode, evalMode)

EXPORT int WorkerGetDebugLogFile(FdWorker *w, wchar16 **pVal)
{
    *pVal = bstr_from_w16(w->logFile);
    return *pVal ? 0 : FD_ERR_MEMORY;
}

EXPORT int WorkerSetDebugLogFile(FdWorker *w, const wchar16 *val)
{
    return w16_replace(&w->logFile, val) ? 0 : FD_ERR_MEMORY;
}

/* No key exists: every unlock is refused. */
EXPORT int WorkerUnlockRuntime(FdWorker *w, int pw0, int pw1, int pw2, int pw3)
{
    (void)pw0; (void)pw1; (void)pw2; (void)pw3;
    return FD_REPORT(w, FD_ERR_LICENSE);
}

EXPORT int WorkerUnlockWeb(FdWorker *w, const char *unlockKey)
{
    (void)unlockKey;
    return FD_REPORT(w, FD_ERR_LICENSE);
}

