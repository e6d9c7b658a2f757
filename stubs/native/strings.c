/* Stand-in for the C runtime's wide-string calls (wcs*) on UTF-16: C# char* is 16-bit, C's wchar_t is not,
   so every string here is uint16_t. */
#include <stdlib.h>
#include <stdint.h>
#include "ltnative.h"

size_t Utf16Length(const uint16_t *s)
{
    size_t n = 0;
    if (s) while (s[n]) n++;
    return n;
}

/* The UTF-16 text (length units) as a 0-terminated UTF-8 string, malloc'ed. */
char *Utf16ToUtf8(const uint16_t *s, int length)
{
    char *out = malloc((size_t)length * 3 + 1), *p = out;
    if (!out) return NULL;
    for (int i = 0; i < length; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < length && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
        else { *p++ = (char)(0xF0 | c >> 18); *p++ = (char)(0x80 | (c >> 12 & 0x3F)); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
    }
    *p = 0;
    return out;
}

#define STRUNCATE_COUNT ((uint64_t)-1)

/* Copies at most count units of src into dest of size units; count = _TRUNCATE (-1) copies what fits.
   0 on success, 80 (STRUNCATE) when truncated, 22 (EINVAL) or 34 (ERANGE) with dest emptied. */
int wcsncpy_s(uint16_t *dest, uint64_t size, const uint16_t *src, uint64_t count)
{
    if (!dest || size == 0) return 22;
    if (!src) { dest[0] = 0; return 22; }
    uint64_t n = 0;
    while (src[n] && n < count) {
        if (n + 1 >= size) {
            if (count == STRUNCATE_COUNT) { dest[n] = 0; return 80; }
            dest[0] = 0;
            return 34;
        }
        dest[n] = src[n];
        n++;
    }
    dest[n] = 0;
    return 0;
}

/* Copies src into dest of size units: 0, or 34 (ERANGE) / 22 (EINVAL) with dest emptied. */
int wcscpy_s(uint16_t *dest, uint64_t size, const uint16_t *src)
{
    if (!dest || size == 0) return 22;
    if (!src) { dest[0] = 0; return 22; }
    size_t n = Utf16Length(src);
    if (n + 1 > size) { dest[0] = 0; return 34; }
    for (size_t i = 0; i <= n; i++) dest[i] = src[i];
    return 0;
}
