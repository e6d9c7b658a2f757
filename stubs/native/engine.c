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

/* ---- The engine calls of 004_csXlxxWindows (ltdrw.Engine* first; 002/003 declare other lists under the
   same names, HDC__* first). Pens and brushes are small ids handed out by the engine, the pointer being the
   id; text comes as UTF-16 (C# char*), recorded as UTF-8. Colours are COLORREF 0x??BBGGRR. ---- */

#define REC_RGB(c) (unsigned)((c) & 0xFF), (unsigned)(((c) >> 8) & 0xFF), (unsigned)(((c) >> 16) & 0xFF)
#define REC_ID(h) ((int)(intptr_t)(h))

/* 004: SetDrawPen(Engine*, uint color, uint style, double width, DrawPen** slot, NativeBlock80* ext) -> DrawPen*.
   A new pen; the caller's slot, when given, receives it. */
void *SetDrawPen(Engine *engine, uint32_t color, uint32_t style, double width, void **slot, void *ext)
{
    void *pen = (void *)(intptr_t)++engine->handles;
    Record(engine, "SetDrawPen id=%d color=#%02X%02X%02X width=%g style=%u", REC_ID(pen), REC_RGB(color), width, style);
    if (slot) *slot = pen;
    return pen;
}

/* 004: FreeDrawPen(Engine*, DrawPen* pen, DrawPen** slot): the pen goes, the slot is emptied. */
void FreeDrawPen(Engine *engine, void *pen, void **slot)
{
    Record(engine, "FreeDrawPen id=%d", REC_ID(pen));
    if (slot) *slot = NULL;
}

/* 004: SetDrawBrush(Engine*, uint color, uint style, ulong hatch, Brush** slot) -> Brush* (style: 0 solid, 1 none, 2 hatched). */
void *SetDrawBrush(Engine *engine, uint32_t color, uint32_t style, uint64_t hatch, void **slot)
{
    void *brush = (void *)(intptr_t)++engine->handles;
    Record(engine, "SetDrawBrush id=%d color=#%02X%02X%02X style=%u hatch=%llu", REC_ID(brush), REC_RGB(color), style, (unsigned long long)hatch);
    if (slot) *slot = brush;
    return brush;
}

/* 004: FreeDrawBrush(Engine*, Brush* brush, Brush** slot). */
void FreeDrawBrush(Engine *engine, void *brush, void **slot)
{
    Record(engine, "FreeDrawBrush id=%d", REC_ID(brush));
    if (slot) *slot = NULL;
}

/* 004: AddDrawLine(Engine*, DrawPen*, double x1, double y1, double x2, double y2) -> int. */
int AddDrawLine(Engine *engine, void *pen, double x1, double y1, double x2, double y2)
{
    Record(engine, "AddDrawLine pen=%d x1=%g y1=%g x2=%g y2=%g", REC_ID(pen), x1, y1, x2, y2);
    return 1;
}

/* 004: AddDrawRectangle(Engine*, DrawPen*, Brush*, double x, double y, double w, double h) -> int (pen or brush 0: none). */
int AddDrawRectangle(Engine *engine, void *pen, void *brush, double x, double y, double w, double h)
{
    Record(engine, "AddDrawRectangle pen=%d brush=%d x=%g y=%g w=%g h=%g", REC_ID(pen), REC_ID(brush), x, y, w, h);
    return 1;
}

/* 004: AddDrawEllipse(Engine*, DrawPen*, Brush*, double x, double y, double w, double h) -> int: the ellipse in that box. */
int AddDrawEllipse(Engine *engine, void *pen, void *brush, double x, double y, double w, double h)
{
    Record(engine, "AddDrawEllipse pen=%d brush=%d x=%g y=%g w=%g h=%g", REC_ID(pen), REC_ID(brush), x, y, w, h);
    return 1;
}

/* 004: AddDrawPolygon(Engine*, DrawPen*, Brush*, L_POINTD* points, int count, int fillMode) -> int. */
int AddDrawPolygon(Engine *engine, void *pen, void *brush, const POINTD *points, int count, int fillMode)
{
    size_t size = 32 + (size_t)(count > 0 ? count : 0) * 64, n = 0;
    char *list = malloc(size);
    int i;
    if (!list) return -1;
    list[0] = 0;
    for (i = 0; i < count; i++)
        n += snprintf(list + n, size - n, "%s%g,%g", i ? ";" : "", points[i].x, points[i].y);
    Record(engine, "AddDrawPolygon pen=%d brush=%d n=%d fill=%d points=%s", REC_ID(pen), REC_ID(brush), count, fillMode, list);
    free(list);
    return 1;
}

/* 004: AddDrawText(Engine*, char* text, int len, _DOC_LOGFONT*, double x, double y, double w, double h, uint color,
   uint flags, Alignment horz, Alignment vert) -> int: the text laid in the box (0 near, 1 center, 2 far). */
int AddDrawText(Engine *engine, const uint16_t *text, int len, const DOC_LOGFONT *font, double x, double y, double w, double h,
                uint32_t color, uint32_t flags, int horz, int vert)
{
    char *face = font ? Utf16ToUtf8(font->lfFaceName, (int)Utf16Length(font->lfFaceName)) : NULL;
    char *s = Utf16ToUtf8(text, len < 0 ? (int)Utf16Length(text) : len);
    Record(engine, "AddDrawText x=%g y=%g w=%g h=%g face=%s height=%d weight=%d color=#%02X%02X%02X flags=%u align=%d valign=%d text=%s",
           x, y, w, h, face ? face : "", font ? font->lfHeight : 0, font ? font->lfWeight : 0, REC_RGB(color), flags, horz, vert, s ? s : "");
    free(face);
    free(s);
    return 1;
}

/* ---- The engine calls of 002_target (HDC__* first: the engine). Those whose parameter list differs from 004's
   engine calls of the same name carry the suffix _Hdc (002's declarations name them by EntryPoint); pens, brushes,
   lines and rectangles are 004's calls above. Fonts are ids like pens; the font set is the engine's current one for
   the text drawn after it. Text is measured from the font's height h = |lfHeight| px: every character is round(h/2)
   px wide (so widths add up), the ascent is round(0.8 h) and the descent the rest of h (tmHeight = h, no leading).
   Measuring records nothing. ---- */
#include <math.h>

typedef struct {
    int32_t tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading, tmAveCharWidth, tmMaxCharWidth,
        tmWeight, tmOverhang, tmDigitizedAspectX, tmDigitizedAspectY;
    uint16_t tmFirstChar, tmLastChar, tmDefaultChar, tmBreakChar;
    uint8_t tmItalic, tmUnderlined, tmStruckOut, tmPitchAndFamily, tmCharSet;
} TEXTMETRICW;

typedef struct { int32_t cx, cy; } SIZEL;
typedef struct { int32_t left, top, right, bottom; } RECTL;

static int FontHeight(const DOC_LOGFONT *font) { return font ? abs(font->lfHeight) : 0; }

/* 002: SetDrawPen(HDC__*, uint color, uint width, int style, HPEN__** old) -> HPEN__*: a new pen */
void *SetDrawPen_Hdc(Engine *engine, uint32_t color, uint32_t width, int style, void **old)
{
    void *pen = (void *)(intptr_t)++engine->handles;
    Record(engine, "SetDrawPen id=%d color=#%02X%02X%02X width=%u style=%d", REC_ID(pen), REC_RGB(color), width, style);
    if (old) *old = NULL;
    return pen;
}

/* 002: SetDrawFont(HDC__*, LOGFONTW*, HFONT__** old) -> HFONT__*: a new font, current from now on; OLD gets the one it replaces */
void *SetDrawFont_Hdc(Engine *engine, const DOC_LOGFONT *font, void **old)
{
    void *id = (void *)(intptr_t)++engine->handles;
    char *face = Utf16ToUtf8(font->lfFaceName, (int)Utf16Length(font->lfFaceName));
    Record(engine, "SetDrawFont id=%d height=%d weight=%d italic=%d underline=%d strike=%d face=%s", REC_ID(id), font->lfHeight, font->lfWeight,
        font->lfItalic, font->lfUnderline, font->lfStrikeOut, face ? face : "");
    free(face);
    if (old) *old = (void *)(intptr_t)engine->font;
    engine->font = REC_ID(id);
    return id;
}

/* 002: FreeDrawFont(HDC__*, HFONT__* font, HFONT__** old): the font goes; OLD (if given) is current again */
void FreeDrawFont_Hdc(Engine *engine, void *font, void **old)
{
    Record(engine, "FreeDrawFont id=%d", REC_ID(font));
    if (engine->font == REC_ID(font)) engine->font = old ? REC_ID(*old) : 0;
}

/* 002: GetDrawTextExtent(HDC__*, char* text, int count, LOGFONTW*, SIZE*) */
int GetDrawTextExtent_Hdc(Engine *engine, const uint16_t *text, int count, const DOC_LOGFONT *font, SIZEL *size)
{
    if (!size) return 0;
    int h = FontHeight(font);
    size->cx = count * (int)lround(0.5 * h);
    size->cy = h;
    return 1;
}

/* 002: GetDrawTextMetrics(HDC__*, LOGFONTW*, TEXTMETRICW*) */
int GetDrawTextMetrics(Engine *engine, const DOC_LOGFONT *font, TEXTMETRICW *metrics)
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

/* SetTextColor(HDC__*, COLORREF) -> the previous colour */
uint32_t SetTextColor(Engine *engine, uint32_t color)
{
    uint32_t previous = engine->textColor;
    engine->textColor = color;
    return previous;
}

/* ExtTextOutW(HDC__*, int x, int y, uint options, RECT*, char* text, uint count, int* dx): COUNT UTF-16 units drawn
   with their top-left at (x, y) in the current font and text colour; the rectangle (if given) recorded */
int ExtTextOutW(Engine *engine, int x, int y, unsigned options, const RECTL *rect, const uint16_t *text, unsigned count, const int *dx)
{
    char *s = Utf16ToUtf8(text, (int)count);
    if (rect)
        Record(engine, "ExtTextOutW x=%d y=%d font=%d color=#%02X%02X%02X options=%u rect=%d,%d,%d,%d text=%s", x, y, engine->font, REC_RGB(engine->textColor),
            options, rect->left, rect->top, rect->right, rect->bottom, s ? s : "");
    else
        Record(engine, "ExtTextOutW x=%d y=%d font=%d color=#%02X%02X%02X options=%u text=%s", x, y, engine->font, REC_RGB(engine->textColor), options, s ? s : "");
    free(s);
    return 1;
}

/* ---- Shapes of 002_target (VML), HDC__* first; 003 declares the same lists. ---- */

/* AddDrawRoundRect(HDC__*, HPEN__*, HBRUSH__*, double x, double y, double w, double h, double ew, double eh): a rectangle
   whose corners are quarters of an ellipse EW wide and EH high */
int AddDrawRoundRect(Engine *engine, void *pen, void *brush, double x, double y, double w, double h, double ew, double eh)
{
    Record(engine, "AddDrawRoundRect pen=%d brush=%d x=%g y=%g w=%g h=%g ew=%g eh=%g", REC_ID(pen), REC_ID(brush), x, y, w, h, ew, eh);
    return 1;
}

/* AddDrawPolyDraw(HDC__*, HPEN__*, HBRUSH__*, POINT* points, BYTE* types, int count, int fillMode): a path as GDI's
   PolyDraw takes it (types PT_MOVETO 6, PT_LINETO 2, PT_BEZIERTO 4 (three points), | PT_CLOSEFIGURE 1), stroked with
   the pen and filled with the brush (0: none); recorded as its segments M x,y / L x,y / C x1,y1,x2,y2,x3,y3 / Z */
int AddDrawPolyDraw(Engine *engine, void *pen, void *brush, const int32_t *points, const uint8_t *types, int count, int fillMode)
{
    size_t size = 32 + (size_t)(count > 0 ? count : 0) * 40, n = 0;
    char *list = malloc(size);
    int i;
    if (!list) return 0;
    list[0] = 0;
    for (i = 0; i < count; i++) {
        int type = types[i] & ~1;
        if (type == 4 && i + 2 < count) {
            n += snprintf(list + n, size - n, "%sC%d,%d,%d,%d,%d,%d", n ? ";" : "", points[2 * i], points[2 * i + 1],
                points[2 * i + 2], points[2 * i + 3], points[2 * i + 4], points[2 * i + 5]);
            i += 2;
        } else
            n += snprintf(list + n, size - n, "%s%c%d,%d", n ? ";" : "", type == 6 ? 'M' : 'L', points[2 * i], points[2 * i + 1]);
        if (types[i] & 1) n += snprintf(list + n, size - n, ";Z");
    }
    Record(engine, "AddDrawPolyDraw pen=%d brush=%d n=%d fill=%d segments=%s", REC_ID(pen), REC_ID(brush), count, fillMode, list);
    free(list);
    return 1;
}
