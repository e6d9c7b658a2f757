/* Stand-in for the drawing engine ltdrw (a renderer): it draws nothing and records every call made on an
   engine, one line each, where the host (example/) and the tests read it back with L_Drw_GetRecord. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "ltnative.h"

void Record(Engine *engine, const char *format, ...)
{
    va_list args;
    if (!engine) return;
    for (;;) {
        size_t room = engine->capacity - engine->length;
        va_start(args, format);
        int n = vsnprintf(engine->record ? engine->record + engine->length : NULL, room, format, args);
        va_end(args);
        if (n >= 0 && (size_t)n + 1 < room) { engine->length += n; break; }
        engine->capacity = engine->capacity * 2 + n + 256;
        engine->record = realloc(engine->record, engine->capacity);
    }
    engine->record[engine->length++] = '\n';
    engine->record[engine->length] = 0;
}

int L_Drw_Create(int type, Engine **engine)
{
    *engine = calloc(1, sizeof(Engine));
    return *engine ? 1 : -1;
}

int L_Drw_Destroy(Engine *engine)
{
    if (engine) free(engine->record);
    free(engine);
    return 1;
}

/* The calls recorded so far, one line each (UTF-8), or an empty string. */
const char *L_Drw_GetRecord(Engine *engine) { return engine && engine->record ? engine->record : ""; }

/* Text is measured from the font's height: every character is half the height wide, a line is the
   height tall. length < 0: the text ends at its 0. */
int GetDrawTextExtent(Engine *engine, const uint16_t *text, int length, const DOC_LOGFONT *font, POINTD *size)
{
    if (!engine || !text || !font || !size) return -1;
    if (length < 0) length = (int)Utf16Length(text);
    double height = font->lfHeight < 0 ? -(double)font->lfHeight : (double)font->lfHeight;
    size->x = length * height / 2;
    size->y = height;
    char *utf8 = Utf16ToUtf8(text, length);
    Record(engine, "GetDrawTextExtent height=%g cx=%g cy=%g text=%s", height, size->x, size->y, utf8 ? utf8 : "");
    free(utf8);
    return 1;
}
