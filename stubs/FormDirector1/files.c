/*
 * Stand-in FormDirector worker (see formdirector.c): the form set and form definition files.
 * They are the worker's own XML, read with expat, which fires the callbacks as it reads.
 *
 *   <FormSet version="1.0" name="">               <Form version="1.0" name="">
 *     <FormDefinitions>                             <Fields>
 *       <FormDefinition filename=""/>                 <Field name="" x="" y="" width="" height="">
 *     </FormDefinitions>                                <Construction type="">content</Construction>
 *     <Operations>                                      <Operations>...</Operations>
 *       <Operation type="">content</Operation>          <OtherDataItems>...</OtherDataItems>
 *     </Operations>                                   </Field>
 *     <Identification type="">content</Identification>  </Fields>
 *     <OtherDataItems>                              <TemplateImages>
 *       <OtherDataItem type="">content</OtherDataItem>  <TemplateImage type="" length="" width="" height=""
 *     </OtherDataItems>                                   xres="" yres="">base64</TemplateImage>
 *   </FormSet>                                      </TemplateImages>
 *                                                   <Operations>...</Operations>
 *                                                   <OtherDataItems>...</OtherDataItems>
 *                                                 </Form>
 */
#include <errno.h>
#include <fcntl.h>
#include <libgen.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <sys/stat.h>
#include <unistd.h>
#include <expat.h>
#include "formdirector.h"
#include "packed.h"
#include "settings.h"

/* ---- Opening and closing ---- */

/* The error for a file that could not be opened: missing, in a missing folder, or else. */
static int open_error(const char *path)
{
    if (errno != ENOENT)
        return FD_ERR_OPEN;
    char *copy = strdup(path);
    struct stat st;
    int folder = copy && stat(dirname(copy), &st) == 0 && S_ISDIR(st.st_mode);
    free(copy);
    return folder ? FD_ERR_FILE_NOT_FOUND : FD_ERR_PATH_NOT_FOUND;
}

static int open_file(const wchar16 *filename, FdFile **fileHandle, int fileType, int readWrite)
{
    *fileHandle = NULL;
    if (w16len(filename) == 0)
        return FD_ERR_NO_FILENAME;
    if (fileType != FD_FORMSET_FILE && fileType != FD_FORM_FILE)
        return FD_ERR_PARAMETER;
    char *path = w16_to_utf8(filename);
    if (!path)
        return FD_ERR_MEMORY;
    int fd = open(path, readWrite ? O_RDWR | O_CREAT : O_RDONLY, 0666);
    int result = fd < 0 ? open_error(path) : FD_OK;
    free(path);
    if (result != FD_OK)
        return result;
    /* A file held for writing is locked against every other holder. */
    if (readWrite && flock(fd, LOCK_EX | LOCK_NB) != 0) {
        close(fd);
        return FD_ERR_FILE_LOCKED;
    }
    FdFile *file = calloc(1, sizeof(FdFile));
    if (!file || !(file->fp = fdopen(fd, readWrite ? "r+" : "r"))) {
        free(file);
        close(fd);
        return FD_ERR_MEMORY;
    }
    file->fileType = fileType;
    *fileHandle = file;
    return FD_OK;
}

EXPORT int WorkerOpenFileForRead(FdWorker *w, const wchar16 *filename, FdFile **fileHandle, int safetyLevel, int fileType)
{
    (void)safetyLevel;
    return FD_REPORT(w, open_file(filename, fileHandle, fileType, 0));
}

EXPORT int WorkerOpenFileForReadWrite(FdWorker *w, const wchar16 *filename, FdFile **fileHandle, int safetyLevel, int fileType)
{
    (void)safetyLevel;
    return FD_REPORT(w, open_file(filename, fileHandle, fileType, 1));
}

EXPORT int WorkerCloseFile(FdWorker *w, FdFile *file)
{
    if (!file)
        return FD_REPORT(w, FD_ERR_CLOSE);
    if (w->writer == file)
        w->writer = NULL;
    int result = fclose(file->fp) == 0 ? FD_OK : FD_ERR_CLOSE;
    free(file);
    return FD_REPORT(w, result);
}

/* ---- Writing ---- */

/* Writes text with the XML specials escaped; in attributes, line breaks and tabs too. */
static void put_escaped(FILE *fp, const wchar16 *text, int attribute)
{
    char *utf8 = w16_to_utf8(text);
    for (const char *c = utf8 ? utf8 : ""; *c; c++) {
        switch (*c) {
        case '&': fputs("&amp;", fp); break;
        case '<': fputs("&lt;", fp); break;
        case '>': fputs("&gt;", fp); break;
        case '"': fputs("&quot;", fp); break;
        case '\r': fputs("&#13;", fp); break;
        case '\n': fputs(attribute ? "&#10;" : "\n", fp); break;
        case '\t': fputs(attribute ? "&#9;" : "\t", fp); break;
        default: fputc(*c, fp); break;
        }
    }
    free(utf8);
}

static void indent(FdWorker *w)
{
    for (int i = 0; i < w->depth; i++)
        fputs("  ", w->writer->fp);
}

static int written(FdWorker *w)
{
    return ferror(w->writer->fp) ? FD_ERR_WRITE : FD_OK;
}

/* Starts the held file anew with the root element of the given kind. */
static int begin_root(FdWorker *w, const char *root, int fileType, const wchar16 *name)
{
    if (!w->writer)
        return FD_ERR_NOT_LOCKED;
    if (w->writer->fileType != fileType)
        return FD_ERR_PARAMETER;
    FILE *fp = w->writer->fp;
    fflush(fp);
    rewind(fp);
    if (ftruncate(fileno(fp), 0) != 0)
        return FD_ERR_WRITE;
    w->depth = 0;
    fprintf(fp, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<%s version=\"%s\" name=\"", root, FD_FILE_VERSION);
    put_escaped(fp, name, 1);
    fputs("\">\n", fp);
    w->depth = 1;
    return written(w);
}

static int begin(FdWorker *w, const char *element)
{
    if (!w->writer)
        return FD_ERR_NOT_LOCKED;
    indent(w);
    fprintf(w->writer->fp, "<%s>\n", element);
    w->depth++;
    return written(w);
}

static int end(FdWorker *w, const char *element)
{
    if (!w->writer)
        return FD_ERR_NOT_LOCKED;
    if (w->depth > 0)
        w->depth--;
    indent(w);
    fprintf(w->writer->fp, "</%s>\n", element);
    if (w->depth == 0 && fflush(w->writer->fp) != 0)
        return FD_ERR_WRITE;
    return written(w);
}

/* A (type, content) pair: <element type="type">content</element>. */
static int data_item(FdWorker *w, const char *element, const wchar16 *type, const wchar16 *content)
{
    if (!w->writer)
        return FD_ERR_NOT_LOCKED;
    FILE *fp = w->writer->fp;
    indent(w);
    fprintf(fp, "<%s type=\"", element);
    put_escaped(fp, type, 1);
    fputs("\">", fp);
    put_escaped(fp, content, 0);
    fprintf(fp, "</%s>\n", element);
    return written(w);
}

EXPORT int WorkerSetWriterFileHandle(FdWorker *w, FdFile *file)
{
    w->writer = file;
    return FD_REPORT(w, file ? FD_OK : FD_ERR_NOT_LOCKED);
}

EXPORT int WorkerBeginFormSetFile(FdWorker *w, const wchar16 *name) { return FD_REPORT(w, begin_root(w, "FormSet", FD_FORMSET_FILE, name)); }
EXPORT int WorkerEndFormSetFile(FdWorker *w) { return FD_REPORT(w, end(w, "FormSet")); }
EXPORT int WorkerBeginFormSetFormDefinitionCollection(FdWorker *w) { return FD_REPORT(w, begin(w, "FormDefinitions")); }
EXPORT int WorkerEndFormSetFormDefinitionCollection(FdWorker *w) { return FD_REPORT(w, end(w, "FormDefinitions")); }
EXPORT int WorkerBeginFormSetOperationCollection(FdWorker *w) { return FD_REPORT(w, begin(w, "Operations")); }
EXPORT int WorkerWriteFormSetOperation(FdWorker *w, const wchar16 *type, const wchar16 *content) { return FD_REPORT(w, data_item(w, "Operation", type, content)); }
EXPORT int WorkerEndFormSetOperationCollection(FdWorker *w) { return FD_REPORT(w, end(w, "Operations")); }
EXPORT int WorkerWriteFormSetIdentification(FdWorker *w, const wchar16 *type, const wchar16 *content) { return FD_REPORT(w, data_item(w, "Identification", type, content)); }
EXPORT int WorkerBeginFormSetOtherDataItemCollection(FdWorker *w) { return FD_REPORT(w, begin(w, "OtherDataItems")); }
EXPORT int WorkerWriteFormSetOtherDataItem(FdWorker *w, const wchar16 *type, const wchar16 *content) { return FD_REPORT(w, data_item(w, "OtherDataItem", type, content)); }
EXPORT int WorkerEndFormSetOtherDataItemCollection(FdWorker *w) { return FD_REPORT(w, end(w, "OtherDataItems")); }

EXPORT int WorkerWriteFormSetFormDefinition(FdWorker *w, const wchar16 *content)
{
    if (!w->writer)
        return FD_REPORT(w, FD_ERR_NOT_LOCKED);
    indent(w);
    fputs("<FormDefinition filename=\"", w->writer->fp);
    put_escaped(w->writer->fp, content, 1);
    fputs("\"/>\n", w->writer->fp);
    return FD_REPORT(w, written(w));
}

EXPORT int WorkerBeginFormFile(FdWorker *w, const wchar16 *name) { return FD_REPORT(w, begin_root(w, "Form", FD_FORM_FILE, name)); }
EXPORT int WorkerEndFormFile(FdWorker *w) { return FD_REPORT(w, end(w, "Form")); }
EXPORT int WorkerBeginFormFieldCollection(FdWorker *w) { return FD_REPORT(w, begin(w, "Fields")); }
EXPORT int WorkerEndFormFieldCollection(FdWorker *w) { return FD_REPORT(w, end(w, "Fields")); }
EXPORT int WorkerWriteFormFieldConstruction(FdWorker *w, const wchar16 *type, const wchar16 *content) { return FD_REPORT(w, data_item(w, "Construction", type, content)); }
EXPORT int WorkerBeginFormFieldOperationCollection(FdWorker *w) { return FD_REPORT(w, begin(w, "Operations")); }
EXPORT int WorkerWriteFormFieldOperation(FdWorker *w, const wchar16 *type, const wchar16 *content) { return FD_REPORT(w, data_item(w, "Operation", type, content)); }
EXPORT int WorkerEndFormFieldOperationCollection(FdWorker *w) { return FD_REPORT(w, end(w, "Operations")); }
EXPORT int WorkerBeginFormFieldOtherDataItemCollection(FdWorker *w) { return FD_REPORT(w, begin(w, "OtherDataItems")); }
EXPORT int WorkerWriteFormFieldOtherDataItem(FdWorker *w, const wchar16 *type, const wchar16 *content) { return FD_REPORT(w, data_item(w, "OtherDataItem", type, content)); }
EXPORT int WorkerEndFormFieldOtherDataItemCollection(FdWorker *w) { return FD_REPORT(w, end(w, "OtherDataItems")); }
EXPORT int WorkerEndFormField(FdWorker *w) { return FD_REPORT(w, end(w, "Field")); }
EXPORT int WorkerBeginFormTemplateImageCollection(FdWorker *w) { return FD_REPORT(w, begin(w, "TemplateImages")); }
EXPORT int WorkerEndFormTemplateImageCollection(FdWorker *w) { return FD_REPORT(w, end(w, "TemplateImages")); }
EXPORT int WorkerBeginFormOperationCollection(FdWorker *w) { return FD_REPORT(w, begin(w, "Operations")); }
EXPORT int WorkerWriteFormOperation(FdWorker *w, const wchar16 *type, const wchar16 *content) { return FD_REPORT(w, data_item(w, "Operation", type, content)); }
EXPORT int WorkerEndFormOperationCollection(FdWorker *w) { return FD_REPORT(w, end(w, "Operations")); }
EXPORT int WorkerBeginFormOtherDataItemCollection(FdWorker *w) { return FD_REPORT(w, begin(w, "OtherDataItems")); }
EXPORT int WorkerWriteFormOtherDataItem(FdWorker *w, const wchar16 *type, const wchar16 *content) { return FD_REPORT(w, data_item(w, "OtherDataItem", type, content)); }
EXPORT int WorkerEndFormOtherDataItemCollection(FdWorker *w) { return FD_REPORT(w, end(w, "OtherDataItems")); }

EXPORT int WorkerBeginFormField(FdWorker *w, const wchar16 *name, int x, int y, int width, int height)
{
    if (!w->writer)
        return FD_REPORT(w, FD_ERR_NOT_LOCKED);
    FILE *fp = w->writer->fp;
    indent(w);
    fputs("<Field name=\"", fp);
    put_escaped(fp, name, 1);
    fprintf(fp, "\" x=\"%d\" y=\"%d\" width=\"%d\" height=\"%d\">\n", x, y, width, height);
    w->depth++;
    return FD_REPORT(w, written(w));
}

EXPORT int WorkerWriteFormTemplateImage(FdWorker *w, const wchar16 *type, const uint8_t *data, int length,
                                        int width, int height, float xres, float yres)
{
    if (!w->writer)
        return FD_REPORT(w, FD_ERR_NOT_LOCKED);
    if (!data)
        return FD_REPORT(w, FD_ERR_NULL_DATA);
    if (length <= 0)
        return FD_REPORT(w, FD_ERR_ZERO_LENGTH);
    char *text = base64_encode(data, (size_t)length);
    if (!text)
        return FD_REPORT(w, FD_ERR_MEMORY);
    FILE *fp = w->writer->fp;
    locale_t numbers = uselocale(c_numeric());
    indent(w);
    fputs("<TemplateImage type=\"", fp);
    put_escaped(fp, type, 1);
    fprintf(fp, "\" length=\"%d\" width=\"%d\" height=\"%d\" xres=\"%.9g\" yres=\"%.9g\">%s</TemplateImage>\n",
            length, width, height, (double)xres, (double)yres, text);
    uselocale(numbers);
    free(text);
    return FD_REPORT(w, written(w));
}

/* ---- New form definition files ---- */

EXPORT int WorkerCreateNewFormDefinitionFile(FdWorker *w, const wchar16 *formsetFilename, const wchar16 *prefix,
                                             const wchar16 *suffix, wchar16 **newFilename)
{
    *newFilename = NULL;
    if (w16len(formsetFilename) == 0)
        return FD_REPORT(w, FD_ERR_NO_FILENAME);
    char *set = w16_to_utf8(formsetFilename), *pre = w16_to_utf8(prefix), *suf = w16_to_utf8(suffix);
    char *folder = set ? strdup(dirname(set)) : NULL;
    char *name = NULL, *path = NULL;
    int result = (set && pre && suf && folder) ? FD_ERR_OPEN : FD_ERR_MEMORY;
    /* The first free number names the file, which is made at once so that it stays taken. */
    for (int n = 1; result == FD_ERR_OPEN && n < 1000000; n++) {
        free(name);
        free(path);
        name = malloc(strlen(pre) + strlen(suf) + 12);
        path = malloc(strlen(folder) + strlen(pre) + strlen(suf) + 13);
        if (!name || !path) {
            result = FD_ERR_MEMORY;
            break;
        }
        sprintf(name, "%s%d%s", pre, n, suf);
        sprintf(path, "%s/%s", folder, name);
        int fd = open(path, O_WRONLY | O_CREAT | O_EXCL, 0666);
        if (fd >= 0) {
            close(fd);
            result = FD_OK;
        } else if (errno != EEXIST) {
            result = open_error(path);
        }
    }
    if (result == FD_OK) {
        free(w->newFilename);
        w->newFilename = utf8_to_w16(name);
        *newFilename = w->newFilename;
        result = w->newFilename ? FD_OK : FD_ERR_MEMORY;
    }
    free(set); free(pre); free(suf); free(folder); free(name); free(path);
    return FD_REPORT(w, result);
}

/* ---- Callback registrations ---- */

#define REGISTER(function, type, event) \
    EXPORT int function(FdWorker *w, type fn, void *user) { w->event.fn = fn; w->event.user = user; return FD_OK; }

REGISTER(WorkerSetFormSetEvent, FdRootEvent, formSet)
REGISTER(WorkerSetFormSetFormDefinitionEvent, FdFilenameEvent, formSetFormDefinition)
REGISTER(WorkerSetFormSetOperationEvent, FdDataEvent, formSetOperation)
REGISTER(WorkerSetFormSetIdentificationEvent, FdDataEvent, formSetIdentification)
REGISTER(WorkerSetFormSetOtherDataItemEvent, FdDataEvent, formSetOtherDataItem)
REGISTER(WorkerSetFormDefEvent, FdRootEvent, formDef)
REGISTER(WorkerSetFormDefFieldEvent, FdFieldEvent, formDefField)
REGISTER(WorkerSetFormDefFieldConstructionEvent, FdFieldDataEvent, formDefFieldConstruction)
REGISTER(WorkerSetFormDefFieldOperationEvent, FdFieldDataEvent, formDefFieldOperation)
REGISTER(WorkerSetFormDefFieldOtherDataItemEvent, FdFieldDataEvent, formDefFieldOtherDataItem)
REGISTER(WorkerSetFormDefTemplateImageEvent, FdTemplateImageEvent, formDefTemplateImage)
REGISTER(WorkerSetFormDefOperationEvent, FdDataEvent, formDefOperation)
REGISTER(WorkerSetFormDefOtherDataItemEvent, FdDataEvent, formDefOtherDataItem)

/* ---- Reading ---- */

#define MAX_DEPTH 16

typedef struct {
    FdWorker *w;
    XML_Parser parser;
    int fileType;
    int result;
    int rootSeen;
    /* The elements open below the root, by depth. */
    int depth;
    const char *path[MAX_DEPTH];
    int fieldId;
    /* The attributes of the element whose text is being gathered, and that text. */
    char *type;
    char *attrs[5];
    char *text;
    size_t textLength;
} Reader;

static const char *attr(const char **atts, const char *name)
{
    for (int i = 0; atts[i]; i += 2)
        if (strcmp(atts[i], name) == 0)
            return atts[i + 1];
    return NULL;
}

static void stop(Reader *r, int result)
{
    if (r->result == FD_OK)
        r->result = result;
    XML_StopParser(r->parser, XML_FALSE);
}

/* The element at the given depth below the root (0 is the root's child), or "". */
static const char *at(Reader *r, int level)
{
    return level >= 0 && level < r->depth && level < MAX_DEPTH ? r->path[level] : "";
}

static int is(const char *a, const char *b)
{
    return strcmp(a, b) == 0;
}

/* Fires a callback with UTF-8 strings turned to UTF-16. */
static void fire_data(Reader *r, FdDataEvent fn, void *user)
{
    wchar16 *type = utf8_to_w16(r->type), *content = utf8_to_w16(r->text);
    if (type && content)
        fn(user, type, content);
    else
        stop(r, FD_ERR_MEMORY);
    free(type);
    free(content);
}

static void fire_field_data(Reader *r, FdFieldDataEvent fn, void *user)
{
    wchar16 *type = utf8_to_w16(r->type), *content = utf8_to_w16(r->text);
    if (type && content)
        fn(user, r->fieldId, type, content);
    else
        stop(r, FD_ERR_MEMORY);
    free(type);
    free(content);
}

/* Checks the root element and its version, and fires the root's callback. */
static void read_root(Reader *r, const char *name, const char **atts)
{
    FdWorker *w = r->w;
    int form = r->fileType == FD_FORM_FILE;
    const char *own = form ? "Form" : "FormSet", *other = form ? "FormSet" : "Form";
    if (is(name, other)) {
        stop(r, form ? FD_ERR_FORMSET_IN_FORM_READ : FD_ERR_FORM_IN_FORMSET_READ);
        return;
    }
    if (!is(name, own)) {
        stop(r, form ? FD_ERR_NO_FORM_ROOT : FD_ERR_NO_FORMSET_ROOT);
        return;
    }
    const char *version = attr(atts, "version");
    char *rest = NULL;
    double number = version ? strtod(version, &rest) : 0;
    if (!version || rest == version || *rest) {
        stop(r, form ? FD_ERR_FORM_NO_VERSION : FD_ERR_FORMSET_NO_VERSION);
        return;
    }
    double known = strtod(FD_FILE_VERSION, NULL);
    if (number != known) {
        stop(r, number > known ? (form ? FD_ERR_FORM_NEWER : FD_ERR_FORMSET_NEWER)
                               : (form ? FD_ERR_FORM_OLDER : FD_ERR_FORMSET_OLDER));
        return;
    }
    const char *name8 = attr(atts, "name"), *xmlns = attr(atts, "xmlns");
    wchar16 *v = utf8_to_w16(version), *n = utf8_to_w16(name8 ? name8 : ""), *x = utf8_to_w16(xmlns ? xmlns : "");
    FdRootEvent fn = form ? w->formDef.fn : w->formSet.fn;
    void *user = form ? w->formDef.user : w->formSet.user;
    if (!v || !n || !x)
        stop(r, FD_ERR_MEMORY);
    else if (fn)
        fn(user, v, n, x);
    free(v); free(n); free(x);
}

static void XMLCALL on_start(void *data, const char *name, const char **atts)
{
    Reader *r = data;
    FdWorker *w = r->w;
    if (!r->rootSeen) {
        r->rootSeen = 1;
        read_root(r, name, atts);
        return;
    }
    int level = r->depth++;
    if (level < MAX_DEPTH)
        r->path[level] = NULL;
    free(r->type);
    free(r->text);
    const char *type = attr(atts, "type");
    r->type = strdup(type ? type : "");
    r->text = strdup("");
    r->textLength = 0;
    for (int i = 0; i < 5; i++) {
        free(r->attrs[i]);
        r->attrs[i] = NULL;
    }
    if (!r->type || !r->text) {
        stop(r, FD_ERR_MEMORY);
        return;
    }
    /* Element names are kept as the static strings they are compared with. */
    static const char *names[] = { "FormDefinitions", "FormDefinition", "Operations", "Operation", "Identification",
                                   "OtherDataItems", "OtherDataItem", "Fields", "Field", "Construction",
                                   "TemplateImages", "TemplateImage" };
    for (size_t i = 0; i < sizeof(names) / sizeof(names[0]) && level < MAX_DEPTH; i++)
        if (is(name, names[i]))
            r->path[level] = names[i];
    if (level >= MAX_DEPTH || !r->path[level]) {
        if (level < MAX_DEPTH)
            r->path[level] = "";
        return;
    }
    if (r->fileType == FD_FORMSET_FILE && level == 1 && is(at(r, 0), "FormDefinitions") && is(name, "FormDefinition")) {
        const char *filename = attr(atts, "filename");
        wchar16 *f = utf8_to_w16(filename ? filename : "");
        if (!f)
            stop(r, FD_ERR_MEMORY);
        else if (w->formSetFormDefinition.fn)
            w->formSetFormDefinition.fn(w->formSetFormDefinition.user, f);
        free(f);
    } else if (r->fileType == FD_FORM_FILE && level == 1 && is(at(r, 0), "Fields") && is(name, "Field")) {
        const char *n = attr(atts, "name");
        const char *coords[4] = { attr(atts, "x"), attr(atts, "y"), attr(atts, "width"), attr(atts, "height") };
        wchar16 *fieldName = utf8_to_w16(n ? n : "");
        int v[4];
        for (int i = 0; i < 4; i++)
            v[i] = coords[i] ? atoi(coords[i]) : 0;
        r->fieldId = -1;
        if (!fieldName)
            stop(r, FD_ERR_MEMORY);
        else if (w->formDefField.fn)
            w->formDefField.fn(w->formDefField.user, fieldName, v[0], v[1], v[2], v[3], &r->fieldId);
        free(fieldName);
    } else if (is(name, "TemplateImage")) {
        static const char *keys[5] = { "length", "width", "height", "xres", "yres" };
        for (int i = 0; i < 5; i++) {
            const char *value = attr(atts, keys[i]);
            r->attrs[i] = strdup(value ? value : "0");
        }
    }
}

static void XMLCALL on_text(void *data, const char *s, int len)
{
    Reader *r = data;
    if (!r->text)
        return;
    char *grown = realloc(r->text, r->textLength + (size_t)len + 1);
    if (!grown) {
        stop(r, FD_ERR_MEMORY);
        return;
    }
    memcpy(grown + r->textLength, s, (size_t)len);
    r->textLength += (size_t)len;
    grown[r->textLength] = 0;
    r->text = grown;
}

static void read_template_image(Reader *r)
{
    FdWorker *w = r->w;
    size_t length = 0;
    uint8_t *data = base64_decode(r->text, &length);
    if (!data) {
        stop(r, FD_ERR_FORMAT);
        return;
    }
    if (length == 0 || (long)length != atol(r->attrs[0])) {
        free(data);
        stop(r, FD_ERR_IMAGE_LENGTH);
        return;
    }
    wchar16 *type = utf8_to_w16(r->type);
    if (!type)
        stop(r, FD_ERR_MEMORY);
    else if (w->formDefTemplateImage.fn)
        w->formDefTemplateImage.fn(w->formDefTemplateImage.user, type, data, (int)length, atoi(r->attrs[1]),
                                   atoi(r->attrs[2]), strtof(r->attrs[3], NULL), strtof(r->attrs[4], NULL));
    free(type);
    free(data);
}

static void XMLCALL on_end(void *data, const char *name)
{
    Reader *r = data;
    FdWorker *w = r->w;
    (void)name;
    if (r->depth == 0)
        return;
    int level = --r->depth;
    const char *element = level < MAX_DEPTH ? r->path[level] : "";
    const char *parent = at(r, level - 1);
    if (r->result != FD_OK || !element || !*element)
        return;
    if (r->fileType == FD_FORMSET_FILE) {
        if (level == 1 && is(element, "Operation") && is(parent, "Operations") && w->formSetOperation.fn)
            fire_data(r, w->formSetOperation.fn, w->formSetOperation.user);
        else if (level == 0 && is(element, "Identification") && w->formSetIdentification.fn)
            fire_data(r, w->formSetIdentification.fn, w->formSetIdentification.user);
        else if (level == 1 && is(element, "OtherDataItem") && is(parent, "OtherDataItems") && w->formSetOtherDataItem.fn)
            fire_data(r, w->formSetOtherDataItem.fn, w->formSetOtherDataItem.user);
        return;
    }
    int inField = level >= 2 && is(at(r, 0), "Fields") && is(at(r, 1), "Field");
    if (inField && level == 2 && is(element, "Construction") && w->formDefFieldConstruction.fn)
        fire_field_data(r, w->formDefFieldConstruction.fn, w->formDefFieldConstruction.user);
    else if (inField && level == 3 && is(element, "Operation") && is(parent, "Operations") && w->formDefFieldOperation.fn)
        fire_field_data(r, w->formDefFieldOperation.fn, w->formDefFieldOperation.user);
    else if (inField && level == 3 && is(element, "OtherDataItem") && is(parent, "OtherDataItems") && w->formDefFieldOtherDataItem.fn)
        fire_field_data(r, w->formDefFieldOtherDataItem.fn, w->formDefFieldOtherDataItem.user);
    else if (level == 1 && is(element, "TemplateImage") && is(parent, "TemplateImages"))
        read_template_image(r);
    else if (level == 1 && is(element, "Operation") && is(parent, "Operations") && w->formDefOperation.fn)
        fire_data(r, w->formDefOperation.fn, w->formDefOperation.user);
    else if (level == 1 && is(element, "OtherDataItem") && is(parent, "OtherDataItems") && w->formDefOtherDataItem.fn)
        fire_data(r, w->formDefOtherDataItem.fn, w->formDefOtherDataItem.user);
}

int fd_parse(FdWorker *w, FdFile *file, int fileType)
{
    if (!file)
        return FD_ERR_NOT_LOCKED;
    if (file->fileType != fileType)
        return FD_ERR_PARAMETER;
    Reader r = { 0 };
    r.w = w;
    r.fileType = fileType;
    r.parser = XML_ParserCreate(NULL);
    if (!r.parser)
        return FD_ERR_MEMORY;
    XML_SetUserData(r.parser, &r);
    XML_SetElementHandler(r.parser, on_start, on_end);
    XML_SetCharacterDataHandler(r.parser, on_text);
    locale_t numbers = uselocale(c_numeric());
    fflush(file->fp);
    rewind(file->fp);
    char buffer[65536];
    size_t n;
    int last = 0;
    while (r.result == FD_OK && !last) {
        n = fread(buffer, 1, sizeof(buffer), file->fp);
        if (ferror(file->fp)) {
            r.result = FD_ERR_READ;
            break;
        }
        last = n < sizeof(buffer);
        if (XML_Parse(r.parser, buffer, (int)n, last) == XML_STATUS_ERROR && r.result == FD_OK)
            r.result = FD_ERR_FORMAT;
    }
    uselocale(numbers);
    XML_ParserFree(r.parser);
    free(r.type);
    free(r.text);
    for (int i = 0; i < 5; i++)
        free(r.attrs[i]);
    return r.result;
}

EXPORT int WorkerParseFormSetFile(FdWorker *w, FdFile *file)
{
    return FD_REPORT(w, fd_parse(w, file, FD_FORMSET_FILE));
}

EXPORT int WorkerParseFormDefinitionFile(FdWorker *w, FdFile *file)
{
    return FD_REPORT(w, fd_parse(w, file, FD_FORM_FILE));
}
