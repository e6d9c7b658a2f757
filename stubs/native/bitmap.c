/* Stand-in for the LEADTOOLS bitmap calls: real pixel work on the BITMAPHANDLE layout of ltnative.h.
   Pixels: 8 bits per pixel gray, 24 BGR or 32 BGRA; rows of BytesPerLine bytes, data on the C heap. */
#include <stdlib.h>
#include <string.h>
#include "ltnative.h"

#define SUCCESS 1
#define ERROR_INV_PARAMETER -13

static int Channels(const BITMAPHANDLE *bitmap)
{
    if (!bitmap || !bitmap->Data || bitmap->Width <= 0 || bitmap->Height <= 0) return 0;
    switch (bitmap->BitsPerPixel) {
    case 8: return 1;
    case 24: return 3;
    case 32: return 4;
    default: return 0;
    }
}

static unsigned char Clamp(double v) { return v < 0 ? 0 : v > 255 ? 255 : (unsigned char)(v + 0.5); }

/* Contrast, brightness and intensity, each -1000..1000 (0 = unchanged), on every colour channel. */
int L_ContBrightIntBitmap(BITMAPHANDLE *bitmap, int contrast, int brightness, int intensity, unsigned int flags)
{
    int channels = Channels(bitmap);
    if (!channels || contrast < -1000 || contrast > 1000 || brightness < -1000 || brightness > 1000) return ERROR_INV_PARAMETER;
    double factor = contrast >= 0 ? (contrast == 1000 ? 255.0 : 1000.0 / (1000 - contrast)) : (1000.0 + contrast) / 1000.0;
    double scale = 1.0 + intensity / 1000.0;
    for (int y = 0; y < bitmap->Height; y++) {
        unsigned char *row = bitmap->Data + (size_t)y * bitmap->BytesPerLine;
        for (int x = 0; x < bitmap->Width; x++)
            for (int c = 0; c < (channels == 4 ? 3 : channels); c++) {
                unsigned char *p = row + x * channels + c;
                double v = *p + brightness * 255.0 / 1000.0;
                v = (v - 127.5) * factor + 127.5;
                *p = Clamp(v * scale);
            }
    }
    return SUCCESS;
}

/* Converts the bitmap to gray of bitsPerPixel (8 only): luminance 0.299 R + 0.587 G + 0.114 B. */
int L_GrayScaleBitmap(BITMAPHANDLE *bitmap, int bitsPerPixel)
{
    int channels = Channels(bitmap);
    if (!channels || bitsPerPixel != 8) return ERROR_INV_PARAMETER;
    if (channels == 1) return SUCCESS;
    int bytesPerLine = (bitmap->Width + 3) & ~3;
    unsigned char *gray = calloc((size_t)bytesPerLine, (size_t)bitmap->Height);
    if (!gray) return -1;
    for (int y = 0; y < bitmap->Height; y++) {
        unsigned char *row = bitmap->Data + (size_t)y * bitmap->BytesPerLine;
        for (int x = 0; x < bitmap->Width; x++) {
            unsigned char *p = row + x * channels;
            gray[(size_t)y * bytesPerLine + x] = Clamp(0.114 * p[0] + 0.587 * p[1] + 0.299 * p[2]);
        }
    }
    free(bitmap->Data);
    bitmap->Data = gray;
    bitmap->BitsPerPixel = 8;
    bitmap->BytesPerLine = bytesPerLine;
    return SUCCESS;
}

/* LEADTOOLS' licence check: a feature stays locked until the product's unlock key is given, and this stand-in
   has no key: every feature answers locked (1). */
int L_IsSupportLocked(uint32_t type) { return 1; }
