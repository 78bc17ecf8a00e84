/* Stand-in for NI's nilibddc.dll (the DIAdem connectivity library) that 026 FileExportTDM
 * P/Invokes as "tdmexport\nilibddc.dll" (mapped to libnilibddc.so by
 * Solrilor.FileExport.TDM.dll.config). Only the DDC_* calls 026 makes are here. A file is kept in
 * memory (channel values in a temporary file each) until DDC_SaveFile writes the pair: <name>.tdm,
 * the XML description of root, groups, channels and their properties, and <name>.tdx, every
 * channel's values one after the other as little-endian float64. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { DDC_NoError = 0, DDC_OutOfMemory = -6201, DDC_InvalidArgument = -6202, DDC_InvalidDataType = -6203,
       DDC_InvalidFileHandle = -6206, DDC_InvalidChannelGroupHandle = -6207, DDC_InvalidChannelHandle = -6208,
       DDC_FileAlreadyExists = -6212, DDC_CouldNotSaveFile = -6218, DDC_DuplicateChannelName = -6221 };
enum { DDC_Double = 10, DDC_String = 23 };

#define FILE_MAGIC 0x54444d46
#define GROUP_MAGIC 0x54444d47
#define CHANNEL_MAGIC 0x54444d43

typedef struct Prop { char *name, *value; struct Prop *next; } Prop;
typedef struct Channel { int magic; char *name, *description, *unit; FILE *values; unsigned long long count;
                         double min, max; Prop *props; struct Channel *next; } Channel;
typedef struct Group { int magic; char *name, *description; Channel *channels; struct Group *next; } Group;
typedef struct { int magic; char *path, *name, *description, *title, *author; Group *groups; } TdmFile;

static char *dup(const char *s) { return strdup(s ? s : ""); }

static void xml_text(FILE *f, const char *s)
{
    for (; *s; s++) {
        if (*s == '<') fputs("&lt;", f);
        else if (*s == '>') fputs("&gt;", f);
        else if (*s == '&') fputs("&amp;", f);
        else if (*s == '"') fputs("&quot;", f);
        else fputc(*s, f);
    }
}

static void element(FILE *f, const char *tag, const char *text)
{
    fprintf(f, "<%s>", tag);
    xml_text(f, text);
    fprintf(f, "</%s>", tag);
}

int DDC_CreateFile(const char *filePath, const char *fileType, const char *name, const char *description,
                   const char *title, const char *author, void **fileHandle)
{
    TdmFile *file;
    FILE *probe;
    if (!filePath || !fileHandle || !fileType || strcmp(fileType, "TDM") != 0) return DDC_InvalidArgument;
    probe = fopen(filePath, "rb");
    if (probe) { fclose(probe); return DDC_FileAlreadyExists; }
    file = calloc(1, sizeof *file);
    if (!file) return DDC_OutOfMemory;
    file->magic = FILE_MAGIC;
    file->path = dup(filePath); file->name = dup(name); file->description = dup(description);
    file->title = dup(title); file->author = dup(author);
    *fileHandle = file;
    return DDC_NoError;
}

int DDC_AddChannelGroup(void *fileHandle, const char *name, const char *description, void **channelGroupHandle)
{
    TdmFile *file = fileHandle;
    Group *group, **last;
    if (!file || file->magic != FILE_MAGIC) return DDC_InvalidFileHandle;
    group = calloc(1, sizeof *group);
    if (!group) return DDC_OutOfMemory;
    group->magic = GROUP_MAGIC;
    group->name = dup(name); group->description = dup(description);
    for (last = &file->groups; *last; last = &(*last)->next) ;
    *last = group;
    *channelGroupHandle = group;
    return DDC_NoError;
}

int DDC_AddChannel(void *channelGroupHandle, int dataType, const char *name, const char *description,
                   const char *unit, void **channelHandle)
{
    Group *group = channelGroupHandle;
    Channel *channel, **last;
    if (!group || group->magic != GROUP_MAGIC) return DDC_InvalidChannelGroupHandle;
    if (dataType != DDC_Double) return DDC_InvalidDataType;
    for (last = &group->channels; *last; last = &(*last)->next)
        if (strcmp((*last)->name, name ? name : "") == 0) return DDC_DuplicateChannelName;
    channel = calloc(1, sizeof *channel);
    if (!channel) return DDC_OutOfMemory;
    channel->values = tmpfile();
    if (!channel->values) { free(channel); return DDC_OutOfMemory; }
    channel->magic = CHANNEL_MAGIC;
    channel->name = dup(name); channel->description = dup(description); channel->unit = dup(unit);
    *last = channel;
    *channelHandle = channel;
    return DDC_NoError;
}

int DDC_AppendDataValues(void *channelHandle, const double *values, unsigned int nValues)
{
    Channel *channel = channelHandle;
    unsigned int i;
    if (!channel || channel->magic != CHANNEL_MAGIC) return DDC_InvalidChannelHandle;
    if (nValues && !values) return DDC_InvalidArgument;
    for (i = 0; i < nValues; i++) {
        if (channel->count + i == 0 || values[i] < channel->min) channel->min = values[i];
        if (channel->count + i == 0 || values[i] > channel->max) channel->max = values[i];
    }
    if (fwrite(values, sizeof(double), nValues, channel->values) != nValues) return DDC_OutOfMemory;
    channel->count += nValues;
    return DDC_NoError;
}

int DDC_CreateChannelPropertyV(void *channelHandle, const char *property, int dataType, char **value)
{
    Channel *channel = channelHandle;
    Prop *prop, **last;
    if (!channel || channel->magic != CHANNEL_MAGIC) return DDC_InvalidChannelHandle;
    if (dataType != DDC_String) return DDC_InvalidDataType;
    if (!property || !value) return DDC_InvalidArgument;
    prop = calloc(1, sizeof *prop);
    if (!prop) return DDC_OutOfMemory;
    prop->name = dup(property); prop->value = dup(*value);
    for (last = &channel->props; *last; last = &(*last)->next) ;
    *last = prop;
    return DDC_NoError;
}

/* <path>.tdx beside the .tdm: the extension is replaced, or appended when there is none. */
static char *tdx_path(const char *path, int nameOnly)
{
    const char *slash = strrchr(path, '/'), *dot = strrchr(path, '.');
    const char *start = nameOnly && slash ? slash + 1 : path;
    size_t n = (dot && (!slash || dot > slash)) ? (size_t)(dot - start) : strlen(start);
    char *result = malloc(n + 5);
    memcpy(result, start, n);
    strcpy(result + n, ".tdx");
    return result;
}

int DDC_SaveFile(void *fileHandle)
{
    TdmFile *file = fileHandle;
    FILE *tdm, *tdx;
    Group *g;
    Channel *c;
    Prop *p;
    char *binPath, *binName, buf[65536];
    unsigned long long offset = 0;
    int id, gid, cid;
    size_t n;
    if (!file || file->magic != FILE_MAGIC) return DDC_InvalidFileHandle;
    binPath = tdx_path(file->path, 0);
    binName = tdx_path(file->path, 1);
    tdm = fopen(file->path, "w");
    tdx = fopen(binPath, "wb");
    free(binPath);
    if (!tdm || !tdx) {
        if (tdm) fclose(tdm);
        if (tdx) fclose(tdx);
        free(binName);
        return DDC_CouldNotSaveFile;
    }
    fputs("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\" ?>\n"
          "<usi:tdm xmlns:usi=\"http://www.ni.com/Schemas/USI/1_0\" version=\"1.0\">\n"
          "<usi:documentation><usi:exporter>nilibddc stand-in</usi:exporter><usi:exporterVersion>1.0</usi:exporterVersion></usi:documentation>\n"
          "<usi:model modelName=\"National Instruments USI generated meta file\" modelVersion=\"1.0\"><usi:include nsUri=\"http://www.ni.com/DataModels/USI/TDM/1_0\"/></usi:model>\n"
          "<usi:include>\n<file byteOrder=\"littleEndian\" url=\"", tdm);
    xml_text(tdm, binName);
    fputs("\">\n", tdm);
    free(binName);
    /* Values: one block per channel, copied from its temporary file. */
    id = 0;
    for (g = file->groups; g; g = g->next)
        for (c = g->channels; c; c = c->next, id++) {
            fprintf(tdm, "<block byteOffset=\"%llu\" id=\"inc%d\" length=\"%llu\" valueType=\"eFloat64Usi\"/>\n", offset, id, c->count);
            rewind(c->values);
            while ((n = fread(buf, 1, sizeof buf, c->values)) > 0) fwrite(buf, 1, n, tdx);
            fseek(c->values, 0, SEEK_END);
            offset += c->count * sizeof(double);
        }
    fputs("</file>\n</usi:include>\n<usi:data>\n", tdm);
    /* Ids: root usi1, then per group its own id followed by 4 ids per channel (channel, submatrix,
     * local column, value sequence). */
    fputs("<tdm_root id=\"usi1\">", tdm);
    element(tdm, "name", file->name); element(tdm, "description", file->description);
    element(tdm, "title", file->title); element(tdm, "author", file->author);
    fputs("<channelgroups>", tdm);
    id = 2;
    for (g = file->groups; g; g = g->next) {
        fprintf(tdm, "%s#xpointer(id(\"usi%d\"))", g == file->groups ? "" : " ", id);
        for (c = g->channels; c; c = c->next) id += 4;
        id++;
    }
    fputs("</channelgroups></tdm_root>\n", tdm);
    id = 2; cid = 0;
    for (g = file->groups; g; g = g->next) {
        gid = id++;
        fprintf(tdm, "<tdm_channelgroup id=\"usi%d\">", gid);
        element(tdm, "name", g->name); element(tdm, "description", g->description);
        fputs("<root>#xpointer(id(\"usi1\"))</root><channels>", tdm);
        for (c = g->channels, n = 0; c; c = c->next, n++)
            fprintf(tdm, "%s#xpointer(id(\"usi%d\"))", c == g->channels ? "" : " ", id + 4 * (int)n);
        fputs("</channels><submatrices>", tdm);
        for (c = g->channels, n = 0; c; c = c->next, n++)
            fprintf(tdm, "%s#xpointer(id(\"usi%d\"))", c == g->channels ? "" : " ", id + 4 * (int)n + 1);
        fputs("</submatrices></tdm_channelgroup>\n", tdm);
        for (c = g->channels; c; c = c->next, id += 4, cid++) {
            fprintf(tdm, "<tdm_channel id=\"usi%d\">", id);
            element(tdm, "name", c->name); element(tdm, "description", c->description);
            element(tdm, "unit_string", c->unit);
            fprintf(tdm, "<minimum>%.17g</minimum><maximum>%.17g</maximum><datatype>DT_DOUBLE</datatype>", c->min, c->max);
            fprintf(tdm, "<group>#xpointer(id(\"usi%d\"))</group><local_columns>#xpointer(id(\"usi%d\"))</local_columns>", gid, id + 2);
            if (c->props) {
                fputs("<instance_attributes>", tdm);
                for (p = c->props; p; p = p->next) {
                    fputs("<string_attribute name=\"", tdm);
                    xml_text(tdm, p->name);
                    fputs("\">", tdm);
                    element(tdm, "s", p->value);
                    fputs("</string_attribute>", tdm);
                }
                fputs("</instance_attributes>", tdm);
            }
            fputs("</tdm_channel>\n", tdm);
            fprintf(tdm, "<submatrix id=\"usi%d\">", id + 1);
            element(tdm, "name", c->name);
            fprintf(tdm, "<measurement>#xpointer(id(\"usi%d\"))</measurement><number_of_rows>%llu</number_of_rows>"
                         "<local_columns>#xpointer(id(\"usi%d\"))</local_columns></submatrix>\n", gid, c->count, id + 2);
            fprintf(tdm, "<localcolumn id=\"usi%d\">", id + 2);
            element(tdm, "name", c->name);
            fprintf(tdm, "<measurement_quantity>#xpointer(id(\"usi%d\"))</measurement_quantity><submatrix>#xpointer(id(\"usi%d\"))</submatrix>"
                         "<global_flag>15</global_flag><independent>0</independent><sequence_representation>explicit</sequence_representation>"
                         "<values>#xpointer(id(\"usi%d\"))</values></localcolumn>\n", id, id + 1, id + 3);
            fprintf(tdm, "<double_sequence id=\"usi%d\"><values external=\"inc%d\"/></double_sequence>\n", id + 3, cid);
        }
    }
    fputs("</usi:data>\n</usi:tdm>\n", tdm);
    n = ferror(tdm) || ferror(tdx);
    n |= fclose(tdm) != 0;
    n |= fclose(tdx) != 0;
    return n ? DDC_CouldNotSaveFile : DDC_NoError;
}

static void free_props(Prop *p)
{
    while (p) { Prop *next = p->next; free(p->name); free(p->value); free(p); p = next; }
}

int DDC_CloseFile(void *fileHandle)
{
    TdmFile *file = fileHandle;
    Group *g;
    Channel *c;
    if (!file || file->magic != FILE_MAGIC) return DDC_InvalidFileHandle;
    for (g = file->groups; g;) {
        Group *nextGroup = g->next;
        for (c = g->channels; c;) {
            Channel *next = c->next;
            fclose(c->values);
            free_props(c->props);
            free(c->name); free(c->description); free(c->unit);
            c->magic = 0;
            free(c);
            c = next;
        }
        free(g->name); free(g->description);
        g->magic = 0;
        free(g);
        g = nextGroup;
    }
    free(file->path); free(file->name); free(file->description); free(file->title); free(file->author);
    file->magic = 0;
    free(file);
    return DDC_NoError;
}

/* The text belongs to the library; the caller must not free it. */
const char *DDC_GetLibraryErrorDescription(int errorCode)
{
    switch (errorCode) {
    case DDC_OutOfMemory: return "Out of memory or disk space.";
    case DDC_InvalidArgument: return "An argument is invalid.";
    case DDC_InvalidDataType: return "The data type is not supported.";
    case DDC_InvalidFileHandle: return "The file handle is invalid.";
    case DDC_InvalidChannelGroupHandle: return "The channel group handle is invalid.";
    case DDC_InvalidChannelHandle: return "The channel handle is invalid.";
    case DDC_FileAlreadyExists: return "The file already exists.";
    case DDC_CouldNotSaveFile: return "The file could not be saved.";
    case DDC_DuplicateChannelName: return "A channel of this name already exists in the group.";
    default: return "Unknown error.";
    }
}
