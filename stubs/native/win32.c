/* Stand-in for the few Win32 calls the parts reach (kernel32: temp files, DeleteFileW; gdi32: font resources),
   doing the real work on the POSIX file system. Strings are UTF-16 (C# char*), kept here as uint16_t. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <fcntl.h>
#include <unistd.h>
#include "ltnative.h"

/* UTF-16 -> UTF-8 (BMP and surrogate pairs) into out[size]. */
static void utf16_to_utf8(const uint16_t *in, char *out, size_t size)
{
    size_t n = 0;
    while (in && *in && n + 4 < size) {
        uint32_t c = *in++;
        if (c >= 0xD800 && c < 0xDC00 && *in >= 0xDC00 && *in < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (*in++ - 0xDC00);
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = (char)(0xC0 | c >> 6); out[n++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { out[n++] = (char)(0xE0 | c >> 12); out[n++] = (char)(0x80 | ((c >> 6) & 0x3F)); out[n++] = (char)(0x80 | (c & 0x3F)); }
        else { out[n++] = (char)(0xF0 | c >> 18); out[n++] = (char)(0x80 | ((c >> 12) & 0x3F)); out[n++] = (char)(0x80 | ((c >> 6) & 0x3F)); out[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    out[n] = 0;
}

/* ASCII/UTF-8 -> UTF-16 (bytes above 0x7F copied as they are: the paths made here are ASCII). */
static uint32_t utf8_to_utf16(const char *in, uint16_t *out, uint32_t size)
{
    uint32_t n = 0;
    while (*in && n + 1 < size) out[n++] = (uint8_t)*in++;
    out[n] = 0;
    return n;
}

/* The directory for temporary files, with a trailing '/'; the length written, or the size needed. */
uint32_t GetTempPathW(uint32_t size, uint16_t *buffer)
{
    char path[4096];
    const char *dir = getenv("TMPDIR");
    if (!dir || !*dir) dir = "/tmp";
    snprintf(path, sizeof path, "%s%s", dir, dir[strlen(dir) - 1] == '/' ? "" : "/");
    if (strlen(path) + 1 > size) return (uint32_t)strlen(path) + 1;
    return utf8_to_utf16(path, buffer, size);
}

/* PATH + up to 3 chars of PREFIX + hex number + ".TMP" into name (MAX_PATH chars). With unique 0 the number is
   chosen so the file does not exist yet and the file is created (empty); returns the number used, 0 on failure. */
uint32_t GetTempFileNameW(const uint16_t *path, const uint16_t *prefix, uint32_t unique, uint16_t *name)
{
    char dir[4096], pre[16], file[4200];
    utf16_to_utf8(path, dir, sizeof dir);
    utf16_to_utf8(prefix, pre, 4);
    size_t len = strlen(dir);
    const char *sep = len && dir[len - 1] != '/' ? "/" : "";
    if (unique) {
        snprintf(file, sizeof file, "%s%s%s%X.TMP", dir, sep, pre, unique & 0xFFFF);
    } else {
        uint32_t start = ((uint32_t)getpid() * 2654435761u) & 0xFFFF;
        for (uint32_t i = 0; i < 0x10000; i++) {
            unique = ((start + i) & 0xFFFF) ? (start + i) & 0xFFFF : 1;
            snprintf(file, sizeof file, "%s%s%s%X.TMP", dir, sep, pre, unique);
            int fd = open(file, O_CREAT | O_EXCL | O_WRONLY, 0600);
            if (fd >= 0) { close(fd); break; }
            unique = 0;
        }
        if (!unique) return 0;
    }
    if (strlen(file) >= 260) return 0;
    utf8_to_utf16(file, name, 260);
    return unique;
}

int DeleteFileW(const uint16_t *fileName)
{
    char file[4096];
    utf16_to_utf8(fileName, file, sizeof file);
    return unlink(file) == 0;
}

/* Font resources added from files: the files registered, so that RemoveFontResourceW can take them back. */
static char **fontFiles;
static int fontCount;

int AddFontResourceW(const uint16_t *fileName)
{
    char file[4096];
    utf16_to_utf8(fileName, file, sizeof file);
    if (access(file, R_OK) != 0) return 0;
    fontFiles = realloc(fontFiles, (fontCount + 1) * sizeof *fontFiles);
    fontFiles[fontCount++] = strdup(file);
    return 1;
}

int RemoveFontResourceW(const uint16_t *fileName)
{
    char file[4096];
    utf16_to_utf8(fileName, file, sizeof file);
    for (int i = 0; i < fontCount; i++)
        if (strcmp(fontFiles[i], file) == 0) {
            free(fontFiles[i]);
            fontFiles[i] = fontFiles[--fontCount];
            return 1;
        }
    return 0;
}
