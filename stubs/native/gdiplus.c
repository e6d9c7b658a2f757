/* Stand-in for the GDI+ flat API (gdiplusflat.h) calls the parts reach. An image is opened from its file's header
   (PNG, JPEG, GIF, BMP): its pixel size, no pixels decoded. A graphics made on an HDC draws on that engine (the
   recording stand-in of engine.c): an image drawn is recorded with its destination rectangle (and source rectangle,
   of GdipDrawImageRectRectI) and its pixel size. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "ltnative.h"

enum { Ok = 0, GenericError = 1, InvalidParameter = 2, OutOfMemory = 3, FileNotFound = 10, UnknownImageFormat = 13 };

typedef struct { uint32_t width, height; } GpImage;
typedef struct { Engine *engine; } GpGraphics;

int GdiplusStartup(uint64_t *token, const void *input, void *output)
{
    if (token) *token = 1;
    return Ok;
}

void GdiplusShutdown(uint64_t token) { }

static uint32_t Be16(const unsigned char *p) { return (uint32_t)p[0] << 8 | p[1]; }
static uint32_t Be32(const unsigned char *p) { return Be16(p) << 16 | Be16(p + 2); }
static uint32_t Le16(const unsigned char *p) { return (uint32_t)p[1] << 8 | p[0]; }
static int32_t Le32(const unsigned char *p) { return (int32_t)(Le16(p + 2) << 16 | Le16(p)); }

/* The pixel size from the image's header; 0 if the format is not known or the header is cut short. */
static int ImageSize(const unsigned char *data, size_t size, uint32_t *width, uint32_t *height)
{
    size_t pos;
    if (size >= 24 && memcmp(data, "\x89PNG\r\n\x1a\n", 8) == 0 && memcmp(data + 12, "IHDR", 4) == 0) {
        *width = Be32(data + 16);
        *height = Be32(data + 20);
        return 1;
    }
    if (size >= 10 && memcmp(data, "GIF8", 4) == 0) {
        *width = Le16(data + 6);
        *height = Le16(data + 8);
        return 1;
    }
    if (size >= 26 && data[0] == 'B' && data[1] == 'M') {
        int32_t h = Le32(data + 22);
        *width = (uint32_t)Le32(data + 18);
        *height = (uint32_t)(h < 0 ? -h : h);
        return 1;
    }
    if (size >= 4 && data[0] == 0xFF && data[1] == 0xD8) {
        /* JPEG: the segments up to a start of frame (SOF0..SOF15 but DHT C4, JPG C8, DAC CC) */
        for (pos = 2; pos + 4 <= size;) {
            unsigned char marker;
            if (data[pos] != 0xFF) return 0;
            marker = data[pos + 1];
            if (marker == 0xFF) { pos++; continue; }
            if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8)) { pos += 2; continue; }
            if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
                if (pos + 9 > size) return 0;
                *height = Be16(data + pos + 5);
                *width = Be16(data + pos + 7);
                return 1;
            }
            if (marker == 0xD9 || marker == 0xDA) return 0;
            pos += 2 + Be16(data + pos + 2);
        }
    }
    return 0;
}

/* GdipLoadImageFromFile(WCHAR* file, GpImage**) */
int GdipLoadImageFromFile(const uint16_t *file, GpImage **image)
{
    char *path;
    FILE *f;
    long size;
    unsigned char *data;
    uint32_t width = 0, height = 0;
    int known;
    if (!file || !image) return InvalidParameter;
    path = Utf16ToUtf8(file, (int)Utf16Length(file));
    f = path ? fopen(path, "rb") : NULL;
    free(path);
    if (!f) return FileNotFound;
    fseek(f, 0, SEEK_END);
    size = ftell(f);
    fseek(f, 0, SEEK_SET);
    data = malloc(size > 0 ? (size_t)size : 1);
    if (!data) { fclose(f); return OutOfMemory; }
    size = (long)fread(data, 1, size > 0 ? (size_t)size : 0, f);
    fclose(f);
    known = ImageSize(data, (size_t)size, &width, &height);
    free(data);
    if (!known) return UnknownImageFormat;
    *image = malloc(sizeof(GpImage));
    if (!*image) return OutOfMemory;
    (*image)->width = width;
    (*image)->height = height;
    return Ok;
}

int GdipDisposeImage(GpImage *image)
{
    free(image);
    return Ok;
}

/* GdipCreateFromHDC(HDC, GpGraphics**): the HDC is the engine */
int GdipCreateFromHDC(Engine *hdc, GpGraphics **graphics)
{
    if (!hdc || !graphics) return InvalidParameter;
    *graphics = malloc(sizeof(GpGraphics));
    if (!*graphics) return OutOfMemory;
    (*graphics)->engine = hdc;
    return Ok;
}

int GdipDeleteGraphics(GpGraphics *graphics)
{
    free(graphics);
    return Ok;
}

/* GdipGetImageWidth(GpImage*, UINT*), GdipGetImageHeight(GpImage*, UINT*): the image's pixel size */
int GdipGetImageWidth(GpImage *image, uint32_t *width)
{
    if (!image || !width) return InvalidParameter;
    *width = image->width;
    return Ok;
}

int GdipGetImageHeight(GpImage *image, uint32_t *height)
{
    if (!image || !height) return InvalidParameter;
    *height = image->height;
    return Ok;
}

/* GdipDrawImageRectI(GpGraphics*, GpImage*, int x, int y, int width, int height): the whole image scaled into the rectangle */
int GdipDrawImageRectI(GpGraphics *graphics, GpImage *image, int x, int y, int width, int height)
{
    if (!graphics || !image) return InvalidParameter;
    Record(graphics->engine, "GdipDrawImageRectI x=%d y=%d w=%d h=%d imageWidth=%u imageHeight=%u", x, y, width, height, image->width, image->height);
    return Ok;
}

/* GdipDrawImageRectRectI(GpGraphics*, GpImage*, int dstx, int dsty, int dstwidth, int dstheight, int srcx, int srcy,
   int srcwidth, int srcheight, GpUnit srcUnit, GpImageAttributes*, DrawImageAbort, void*): the source rectangle of the
   image (in srcUnit, here pixels) scaled into the destination rectangle */
int GdipDrawImageRectRectI(GpGraphics *graphics, GpImage *image, int x, int y, int width, int height,
                           int srcX, int srcY, int srcWidth, int srcHeight, int srcUnit, const void *attributes, void *callback, void *callbackData)
{
    if (!graphics || !image) return InvalidParameter;
    Record(graphics->engine, "GdipDrawImageRectRectI x=%d y=%d w=%d h=%d srcX=%d srcY=%d srcW=%d srcH=%d imageWidth=%u imageHeight=%u",
           x, y, width, height, srcX, srcY, srcWidth, srcHeight, image->width, image->height);
    return Ok;
}
