/* The stand-in FormDirector worker's own state (see formdirector.c). */
#ifndef FORMDIRECTOR_H
#define FORMDIRECTOR_H

#include <stdio.h>
#include "worker.h"

/* The worker's error numbers, as ErrorHandler.cs maps them. */
#define FD_OK 0
#define FD_ERR_MEMORY 18000
#define FD_ERR_PARAMETER 18001
#define FD_ERR_LICENSE 18006
#define FD_ERR_NO_FORM_ROOT 18011
#define FD_ERR_FORM_NO_VERSION 18012
#define FD_ERR_FORM_NEWER 18013
#define FD_ERR_FORM_OLDER 18014
#define FD_ERR_IMAGE_LENGTH 18015
#define FD_ERR_FORMSET_IN_FORM_READ 18016
#define FD_ERR_NO_FORMSET_ROOT 18020
#define FD_ERR_FORMSET_NO_VERSION 18021
#define FD_ERR_FORMSET_NEWER 18022
#define FD_ERR_FORMSET_OLDER 18023
#define FD_ERR_FORM_IN_FORMSET_READ 18024
#define FD_ERR_FILE_NOT_FOUND 18040
#define FD_ERR_PATH_NOT_FOUND 18041
#define FD_ERR_FILE_LOCKED 18042
#define FD_ERR_OPEN 18043
#define FD_ERR_CLOSE 18044
#define FD_ERR_WRITE 18045
#define FD_ERR_READ 18046
#define FD_ERR_NOT_LOCKED 18047
#define FD_ERR_NO_FILENAME 18048
#define FD_ERR_FORMAT 18050
#define FD_ERR_NULL_IMAGE 18056
#define FD_ERR_NULL_DATA 18057
#define FD_ERR_ZERO_LENGTH 18058
#define FD_ERR_IMAGE_FORMAT 18060

/* The one version of the file format that this worker writes and reads. */
#define FD_FILE_VERSION "1.0"

#define FD_FORMSET_FILE 0
#define FD_FORM_FILE 1

typedef void (*FdDataEvent)(void *user, const wchar16 *type, const wchar16 *content);
typedef void (*FdFieldDataEvent)(void *user, int fieldId, const wchar16 *type, const wchar16 *content);
typedef void (*FdRootEvent)(void *user, const wchar16 *version, const wchar16 *name, const wchar16 *xmlns);
typedef void (*FdFilenameEvent)(void *user, const wchar16 *filename);
typedef void (*FdFieldEvent)(void *user, const wchar16 *name, int x, int y, int width, int height, int *fieldId);
typedef void (*FdTemplateImageEvent)(void *user, const wchar16 *type, const uint8_t *data, int length,
                                     int width, int height, float xres, float yres);

/* A callback and the value registered with it. */
#define FD_EVENT(type, name) struct { type fn; void *user; } name

typedef struct FdFile {
    FILE *fp;
    int fileType;
} FdFile;

typedef struct FdWorker {
    int refs;
    int runTime;
    int debug;
    int errorLevel;
    int evalMode;
    wchar16 *logFile;
    int (*designRun)(void *);
    wchar16 *newFilename;
    /* The writer's file and the depth of the element it is in. */
    FdFile *writer;
    int depth;
    FD_EVENT(FdRootEvent, formSet);
    FD_EVENT(FdFilenameEvent, formSetFormDefinition);
    FD_EVENT(FdDataEvent, formSetOperation);
    FD_EVENT(FdDataEvent, formSetIdentification);
    FD_EVENT(FdDataEvent, formSetOtherDataItem);
    FD_EVENT(FdRootEvent, formDef);
    FD_EVENT(FdFieldEvent, formDefField);
    FD_EVENT(FdFieldDataEvent, formDefFieldConstruction);
    FD_EVENT(FdFieldDataEvent, formDefFieldOperation);
    FD_EVENT(FdFieldDataEvent, formDefFieldOtherDataItem);
    FD_EVENT(FdTemplateImageEvent, formDefTemplateImage);
    FD_EVENT(FdDataEvent, formDefOperation);
    FD_EVENT(FdDataEvent, formDefOtherDataItem);
} FdWorker;

/* Mentions an error in the log file when debugging, with the call that met it; returns the error. */
int fd_report(FdWorker *w, int error, const char *call);
#define FD_REPORT(w, error) fd_report(w, error, __func__)

/* Parses an open file of the given kind, firing the worker's callbacks as it reads. */
int fd_parse(FdWorker *w, FdFile *file, int fileType);

#endif
