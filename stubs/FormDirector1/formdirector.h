/* The stand-in FormDirector worker's own state (see formdirector.c). */
#ifndef FORMDIRECTOR_H
#define FORMDIRECTOR_H

#include "worker.h"

#define FD_ERR_MEMORY 18000
#define FD_ERR_LICENSE 18006

typedef struct FdWorker {
    int refs;
    int runTime;
    int debug;
    int errorLevel;
    int evalMode;
    wchar16 *logFile;
    int (*designRun)(void *);
} FdWorker;

/* Closes what the worker still holds open. */
void fd_close_all(FdWorker *w);

#endif
