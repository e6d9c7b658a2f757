/* Stand-in for the LEADTOOLS bitmap calls: real pixel work on the BITMAPHANDLE of ltnative.h
   (8-bit grey or 24-bit BGR rows of BytesPerLine bytes; Data from L_LocalAlloc, i.e. the C heap). */
#include <stdlib.h>
#include "ltnative.h"

#define SUCCESS 1
#define ERROR_INV_PARAMETER (-13)

static int Clamp(int v) { return v < 0 ? 0 : v > 255 ? 255 : v; }

static int Luminance(const unsigned char *p, int bpp)
{
    return bpp == 8 ? p[0] : (p[2] * 299 + p[1] * 587 + p[0] * 114) / 1000;
}

/* Contrast and brightness from -1000 to 1000 on every channel: contrast stretches around 128, then brightness adds. */
int L_ContBrightIntBitmap(BITMAPHANDLE *bitmap, int contrast, int brightness, int intensity, uint32_t flags)
{
    if (!bitmap || !bitmap->Data || contrast < -1000 || contrast > 1000 || brightness < -1000 || brightness > 1000)
        return ERROR_INV_PARAMETER;
    int num = contrast > 0 ? 1000 : 1000 + contrast, den = contrast > 0 ? (contrast == 1000 ? 1 : 1000 - contrast) : 1000;
    int add = brightness * 255 / 1000;
    int bytes = bitmap->Width * bitmap->BitsPerPixel / 8;
    for (int y = 0; y < bitmap->Height; y++) {
        unsigned char *p = bitmap->Data + (size_t)y * bitmap->BytesPerLine;
        for (int x = 0; x < bytes; x++)
            p[x] = (unsigned char)Clamp(128 + (p[x] - 128) * num / den + add);
    }
    return SUCCESS;
}

/* To grey of bpp bits (8): the luminance of each pixel, in new rows. */
int L_GrayScaleBitmap(BITMAPHANDLE *bitmap, int bpp)
{
    if (!bitmap || !bitmap->Data || bpp != 8 || (bitmap->BitsPerPixel != 8 && bitmap->BitsPerPixel != 24))
        return ERROR_INV_PARAMETER;
    int line = (bitmap->Width + 3) & ~3;
    unsigned char *data = calloc((size_t)line, (size_t)(bitmap->Height ? bitmap->Height : 1));
    if (!data)
        return ERROR_INV_PARAMETER;
    for (int y = 0; y < bitmap->Height; y++) {
        unsigned char *p = bitmap->Data + (size_t)y * bitmap->BytesPerLine;
        for (int x = 0; x < bitmap->Width; x++)
            data[(size_t)y * line + x] = (unsigned char)Luminance(p + x * bitmap->BitsPerPixel / 8, bitmap->BitsPerPixel);
    }
    free(bitmap->Data);
    bitmap->Data = data;
    bitmap->BitsPerPixel = 8;
    bitmap->BytesPerLine = line;
    return SUCCESS;
}

/* 0: the feature is not locked (this stand-in locks nothing). */
int L_IsSupportLocked(uint32_t type) { return 0; }

/* Black and white at the image's mean luminance: each pixel at or above it becomes white, the others black. */
int L_AutoBinaryBitmap(BITMAPHANDLE *bitmap, uint32_t flags)
{
    if (!bitmap || !bitmap->Data || (bitmap->BitsPerPixel != 8 && bitmap->BitsPerPixel != 24))
        return ERROR_INV_PARAMETER;
    int step = bitmap->BitsPerPixel / 8;
    long long sum = 0, count = (long long)bitmap->Width * bitmap->Height;
    for (int y = 0; y < bitmap->Height; y++)
        for (int x = 0; x < bitmap->Width; x++)
            sum += Luminance(bitmap->Data + (size_t)y * bitmap->BytesPerLine + x * step, bitmap->BitsPerPixel);
    int threshold = count ? (int)(sum / count) : 128;
    for (int y = 0; y < bitmap->Height; y++)
        for (int x = 0; x < bitmap->Width; x++) {
            unsigned char *p = bitmap->Data + (size_t)y * bitmap->BytesPerLine + x * step;
            unsigned char v = Luminance(p, bitmap->BitsPerPixel) >= threshold ? 255 : 0;
            for (int i = 0; i < step; i++)
                p[i] = v;
        }
    return SUCCESS;
}
