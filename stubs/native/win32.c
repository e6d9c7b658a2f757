/* Stand-in for the few Win32 calls the parts reach: system colours, deleting a file, temp files, font resources,
   and the Windows C runtime's own names (_isnan, _time64, srand and rand, which gives 0..32767 as there).
   Paths are UTF-16 (C# char*), handled as uint16_t here and turned into UTF-8 for the C library. */
#include <fcntl.h>
#include <math.h>
#include <time.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include "ltnative.h"

/* The default Windows colours by COLOR_* index, as 0xRRGGBB; GetSysColor returns them as COLORREF 0x00BBGGRR. */
static const uint32_t SysColors[31] = {
    0xC8C8C8, 0x000000, 0x99B4D1, 0xBFCDDB, 0xF0F0F0, 0xFFFFFF, 0x646464, 0x000000, 0x000000, 0x000000,
    0xB4B4B4, 0xF4F7FC, 0xABABAB, 0x0078D7, 0xFFFFFF, 0xF0F0F0, 0xA0A0A0, 0x6D6D6D, 0x000000, 0x000000,
    0xFFFFFF, 0x696969, 0xE3E3E3, 0x000000, 0xFFFFE1, 0x000000, 0x0066CC, 0xB9D1EA, 0xD7E4F2, 0x3399FF,
    0xF0F0F0 };

uint32_t GetSysColor(int index)
{
    if (index < 0 || index > 30)
        return 0;
    uint32_t rgb = SysColors[index];
    return ((rgb & 0xFF) << 16) | (rgb & 0xFF00) | ((rgb >> 16) & 0xFF);
}

int DeleteFileW(const uint16_t *path)
{
    char *name = Utf16ToUtf8(path, (int)Utf16Length(path));
    int ok = name && unlink(name) == 0;
    free(name);
    return ok;
}

/* The temp directory ($TMPDIR or /tmp) with a trailing '/'; the length in characters, or the size needed. */
uint32_t GetTempPathW(uint32_t size, uint16_t *buffer)
{
    const char *dir = getenv("TMPDIR");
    if (dir == NULL || *dir == 0)
        dir = "/tmp";
    size_t len = strlen(dir);
    int slash = dir[len - 1] != '/';
    if (len + slash + 1 > size)
        return (uint32_t)(len + slash + 1);
    for (size_t i = 0; i < len; i++)
        buffer[i] = (unsigned char)dir[i];
    if (slash)
        buffer[len++] = '/';
    buffer[len] = 0;
    return (uint32_t)len;
}

/* <path><first 3 characters of prefix><hex number>.tmp; with unique 0 it finds a free number and creates the file. */
uint32_t GetTempFileNameW(const uint16_t *path, const uint16_t *prefix, uint32_t unique, uint16_t *out)
{
    uint32_t number = unique ? unique : (uint32_t)(getpid() & 0xFFFF);
    for (int tries = 0; tries < 0x10000; tries++) {
        size_t o = 0;
        for (const uint16_t *p = path; *p && o < 240; p++)
            out[o++] = *p;
        if (o > 0 && out[o - 1] != '/' && out[o - 1] != '\\')
            out[o++] = '/';
        for (int i = 0; i < 3 && prefix[i]; i++)
            out[o++] = prefix[i];
        char tail[16];
        int n = snprintf(tail, sizeof tail, "%X.tmp", number & 0xFFFF);
        for (int i = 0; i < n; i++)
            out[o++] = (unsigned char)tail[i];
        out[o] = 0;
        if (unique)
            return unique;
        char *name = Utf16ToUtf8(out, (int)o);
        int fd = name ? open(name, O_CREAT | O_EXCL | O_WRONLY, 0600) : -1;
        free(name);
        if (fd >= 0) {
            close(fd);
            return number & 0xFFFF;
        }
        number = (number + 1) & 0xFFFF;
        if (number == 0)
            number = 1;
    }
    return 0;
}

/* Font resources added from files: the files registered, so that RemoveFontResourceW can take them back. */
static char **fontFiles;
static int fontCount;

int AddFontResourceW(const uint16_t *fileName)
{
    char *file = Utf16ToUtf8(fileName, (int)Utf16Length(fileName));
    if (!file || access(file, R_OK) != 0) { free(file); return 0; }
    fontFiles = realloc(fontFiles, (fontCount + 1) * sizeof *fontFiles);
    fontFiles[fontCount++] = file;
    return 1;
}

int RemoveFontResourceW(const uint16_t *fileName)
{
    char *file = Utf16ToUtf8(fileName, (int)Utf16Length(fileName));
    for (int i = 0; file && i < fontCount; i++)
        if (strcmp(fontFiles[i], file) == 0) {
            free(fontFiles[i]);
            fontFiles[i] = fontFiles[--fontCount];
            free(file);
            return 1;
        }
    free(file);
    return 0;
}

int _isnan(double value) { return isnan(value) ? 1 : 0; }

int64_t _time64(int64_t *t)
{
    int64_t now = (int64_t)time(NULL);
    if (t) *t = now;
    return now;
}

static uint32_t randState = 1;

void srand(unsigned int seed) { randState = seed; }

int rand(void)
{
    randState = randState * 1103515245u + 12345u;
    return (int)((randState >> 16) & 0x7FFF);
}
