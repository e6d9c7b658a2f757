/* Stand-in for the LEADTOOLS kernel calls the parts reach: resource directories, the resource (leak)
   tracker and the start-up buffers; and the C++ runtime's sized operator delete. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include "ltnative.h"

/* The directory of LEADTOOLS' resources (L_LEAD_OEM: its own assemblies): the program's own directory (the
   one this library was copied to, next to the program), as UTF-16, or NULL when it cannot be found. */
const uint16_t *L_IntGetResourceDirectory(int which)
{
    static uint16_t directory[PATH_MAX];
    char path[PATH_MAX];
    Dl_info info;
    if (!dladdr((void *)L_IntGetResourceDirectory, &info) || !info.dli_fname || !realpath(info.dli_fname, path)) return NULL;
    char *slash = strrchr(path, '/');
    if (!slash) return NULL;
    *slash = 0;
    size_t i;
    for (i = 0; path[i] && i + 1 < PATH_MAX; i++) directory[i] = (unsigned char)path[i];
    directory[i] = 0;
    return directory;
}

/* The tracker of resources the filters allocate: the stand-in tracks nothing, so removing is a no-op. */
void L_ResourceRemove(int type, void *resource, int line, const uint16_t *file) { }

/* 004 calls it where 003 calls L_IsSupportLocked, before the same bi-level effect: the same licence check under
   another name. No unlock key here: locked (1), the caller leaves the effect out. */
int L_IntFlushStartupBuffers(unsigned int flags) { return 1; }

/* C++ operator delete(void*, size_t). */
void delete(void *p, uint64_t size) { free(p); }

/* C++ operator new(size_t), on the heap delete frees. */
void *new(uint64_t size) { return calloc(1, (size_t)size); }

/* The tracker's other half: adding is a no-op too. */
void L_ResourceAdd(int type, void *resource, int line, const uint16_t *file) { }
