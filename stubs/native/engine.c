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

/* ---- The engine calls the DOCX filter (002_target) reaches, on an HDC__* that is this Engine. ----
   Pens, brushes and fonts are small ids (the handle pointer is the id) handed out in order and recorded when created.
   Text is measured from the font's height h = |lfHeight| px: every character is round(0.5 h) px wide (so widths add
   up), the ascent is round(0.8 h) and the descent the rest of h (tmHeight = h, no leading). Measuring records nothing. Functions whose parameter list differs
   from 004's engine functions of the same name carry the suffix _Hdc (002 names them by EntryPoint). */
#include <math.h>

typedef struct {
    int32_t lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
    uint8_t lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
    uint16_t lfFaceName[32];
} LogFontW;

typedef struct {
    int32_t tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading, tmAveCharWidth, tmMaxCharWidth,
        tmWeight, tmOverhang, tmDigitizedAspectX, tmDigitizedAspectY;
    uint16_t tmFirstChar, tmLastChar, tmDefaultChar, tmBreakChar;
    uint8_t tmItalic, tmUnderlined, tmStruckOut, tmPitchAndFamily, tmCharSet;
} TextMetricW;

typedef struct { int32_t cx, cy; } SizeL;
typedef struct { int32_t left, top, right, bottom; } RectL;

/* COLORREF 0x00BBGGRR as RRGGBB */
static unsigned Rgb(uint32_t c) { return ((c & 0xFF) << 16) | (c & 0xFF00) | ((c >> 16) & 0xFF); }

/* count UTF-16 units (or up to the terminator when count < 0) as UTF-8, allocated */
static char *Utf8(const uint16_t *s, int count)
{
    if (count < 0) for (count = 0; s && s[count]; count++) ;
    char *out = malloc((size_t)count * 4 + 1), *o = out;
    for (int i = 0; i < count; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < count && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) { c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00); i++; }
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) { *o++ = (char)(0xC0 | c >> 6); *o++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { *o++ = (char)(0xE0 | c >> 12); *o++ = (char)(0x80 | ((c >> 6) & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
        else { *o++ = (char)(0xF0 | c >> 18); *o++ = (char)(0x80 | ((c >> 12) & 0x3F)); *o++ = (char)(0x80 | ((c >> 6) & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
    }
    *o = 0;
    return out;
}

static int FontHeight(const LogFontW *font) { return font ? abs(font->lfHeight) : 0; }

/* a pen: selected for the lines drawn with it; *old gets none (the engine keeps no current pen) */
void *SetDrawPen_Hdc(Engine *engine, uint32_t color, uint32_t width, int style, void **old)
{
    if (!engine) return NULL;
    int id = ++engine->lastHandle;
    if (old) *old = NULL;
    Record(engine, "SetDrawPen id=%d color=#%06X width=%u style=%d", id, Rgb(color), width, style);
    return (void *)(intptr_t)id;
}

void FreeDrawPen(Engine *engine, void *pen, void **old)
{
    Record(engine, "FreeDrawPen id=%d", (int)(intptr_t)pen);
}

void *SetDrawBrush(Engine *engine, uint32_t color, uint32_t style, unsigned long long hatch, void **old)
{
    if (!engine) return NULL;
    int id = ++engine->lastHandle;
    if (old) *old = NULL;
    Record(engine, "SetDrawBrush id=%d color=#%06X style=%u hatch=%llu", id, Rgb(color), style, hatch);
    return (void *)(intptr_t)id;
}

void FreeDrawBrush(Engine *engine, void *brush, void **old)
{
    Record(engine, "FreeDrawBrush id=%d", (int)(intptr_t)brush);
}

int AddDrawLine(Engine *engine, void *pen, double x1, double y1, double x2, double y2)
{
    Record(engine, "AddDrawLine pen=%d x1=%g y1=%g x2=%g y2=%g", (int)(intptr_t)pen, x1, y1, x2, y2);
    return engine ? 1 : 0;
}

int AddDrawRectangle(Engine *engine, void *pen, void *brush, double x, double y, double width, double height)
{
    Record(engine, "AddDrawRectangle pen=%d brush=%d x=%g y=%g width=%g height=%g", (int)(intptr_t)pen, (int)(intptr_t)brush, x, y, width, height);
    return engine ? 1 : 0;
}

/* a font made current for the text drawn after it; *old gets the font it replaces */
void *SetDrawFont_Hdc(Engine *engine, const LogFontW *font, void **old)
{
    if (!engine || !font) return NULL;
    int id = ++engine->lastHandle;
    if (old) *old = (void *)(intptr_t)engine->font;
    engine->font = id;
    char *face = Utf8(font->lfFaceName, -1);
    Record(engine, "SetDrawFont id=%d height=%d weight=%d italic=%d underline=%d strike=%d face=%s", id, font->lfHeight, font->lfWeight,
        font->lfItalic, font->lfUnderline, font->lfStrikeOut, face);
    free(face);
    return (void *)(intptr_t)id;
}

/* the font freed; OLD (if given) becomes current again */
void FreeDrawFont_Hdc(Engine *engine, void *font, void **old)
{
    if (!engine) return;
    Record(engine, "FreeDrawFont id=%d", (int)(intptr_t)font);
    if (engine->font == (int)(intptr_t)font) engine->font = old ? (int)(intptr_t)*old : 0;
}

int GetDrawTextExtent_Hdc(Engine *engine, const uint16_t *text, int count, const LogFontW *font, SizeL *size)
{
    if (!size) return 0;
    int h = FontHeight(font);
    size->cx = count * (int)lround(0.5 * h);
    size->cy = h;
    return 1;
}

int GetDrawTextMetrics(Engine *engine, const LogFontW *font, TextMetricW *metrics)
{
    if (!metrics) return 0;
    int h = FontHeight(font);
    memset(metrics, 0, sizeof *metrics);
    metrics->tmHeight = h;
    metrics->tmAscent = (int)lround(0.8 * h);
    metrics->tmDescent = h - metrics->tmAscent;
    metrics->tmAveCharWidth = metrics->tmMaxCharWidth = (int)lround(0.5 * h);
    metrics->tmWeight = font ? font->lfWeight : 400;
    metrics->tmItalic = font ? font->lfItalic : 0;
    metrics->tmBreakChar = ' ';
    return 1;
}

uint32_t SetTextColor(Engine *engine, uint32_t color)
{
    if (!engine) return 0xFFFFFFFF;
    uint32_t previous = engine->textColor;
    engine->textColor = color;
    return previous;
}

/* text drawn with its top-left at (x, y) in the current font and text colour; RECT (if given) recorded */
int ExtTextOutW(Engine *engine, int x, int y, unsigned options, const RectL *rect, const uint16_t *text, unsigned count, const int *dx)
{
    if (!engine) return 0;
    char *s = Utf8(text, (int)count);
    if (rect)
        Record(engine, "ExtTextOutW x=%d y=%d font=%d color=#%06X options=%u rect=%d,%d,%d,%d text=%s", x, y, engine->font, Rgb(engine->textColor), options,
            rect->left, rect->top, rect->right, rect->bottom, s);
    else
        Record(engine, "ExtTextOutW x=%d y=%d font=%d color=#%06X options=%u text=%s", x, y, engine->font, Rgb(engine->textColor), options, s);
    free(s);
    return 1;
}
