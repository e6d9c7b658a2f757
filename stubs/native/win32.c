/* Stand-in for the few Win32 and C runtime calls the parts reach: the clock and the random numbers
   of the Microsoft C runtime (rand gives 0..32767, as there). */
#include <stdint.h>
#include <time.h>
#include "ltnative.h"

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
