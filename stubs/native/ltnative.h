/* The native stand-in library (libltnative): stands in for the LEADTOOLS C API, the drawing engine ltdrw
   and the few Win32 and C runtime calls the parts reach. Shared declarations. */
#ifndef LTNATIVE_H
#define LTNATIVE_H
#include <stddef.h>
#include <stdint.h>

/* Same layout as _BITMAPHANDLE in stubs/Leadtools.cs. */
typedef struct {
    int Width;
    int Height;
    int BitsPerPixel;
    int BytesPerLine;
    unsigned char *Data;
} BITMAPHANDLE;

/* A drawing engine of the recording stand-in: every call drawn on it is kept as one line of text. */
typedef struct {
    char *record;
    size_t length, capacity;
    int handles;        /* pens, brushes and fonts handed out so far: the next one's id is handles + 1 */
    int font;           /* the font selected (SetDrawFont_Hdc), 0 none */
    uint32_t textColor; /* COLORREF of SetTextColor */
} Engine;

void Record(Engine *engine, const char *format, ...);

/* A point of doubles (L_POINTD in stubs/Leadtools.cs). */
typedef struct {
    double x, y;
} POINTD;

/* A document font (_DOC_LOGFONT in stubs/Ltdrw.cs): laid out as a LOGFONTW, UTF-16 face name. */
typedef struct {
    int32_t lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
    uint8_t lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
    uint16_t lfFaceName[32];
} DOC_LOGFONT;

/* Length of a UTF-16 string, and the same string as UTF-8 in a buffer the caller frees. */
size_t Utf16Length(const uint16_t *s);
char *Utf16ToUtf8(const uint16_t *s, int length);
#endif
