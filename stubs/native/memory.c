/* Stand-in for the LEADTOOLS memory calls: real memory work on the C heap. */
#include <stdlib.h>
#include <string.h>
#include "ltnative.h"

void *L_MemoryCopy(void *dest, const void *src, uint64_t count) { return memmove(dest, src, (size_t)count); }

void L_MemorySet(void *dest, int c, uint64_t count) { memset(dest, c, (size_t)count); }

/* count items of size bytes each; the line and file arguments name the caller for LEADTOOLS' debugging. */
void *L_LocalAlloc(uint64_t count, uint64_t size, int line, const char *file) { return calloc((size_t)count, (size_t)size); }

void *L_LocalRealloc(void *p, uint64_t size, int line, const char *file) { return realloc(p, (size_t)size); }

void L_LocalFree(void *p, int line, const char *file) { free(p); }
