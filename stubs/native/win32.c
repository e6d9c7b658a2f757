/* Stand-in for the Win32 calls the parts reach, and the Windows C runtime's own names (_isnan, _time64). */
#include <math.h>
#include <stdint.h>
#include <time.h>
#include "ltnative.h"

/* The system colours, COLORREF 0x00BBGGRR, of a light desktop scheme: text black, windows white. */
uint32_t GetSysColor(int index)
{
    switch (index) {
    case 5:  /* COLOR_WINDOW */
    case 4:  /* COLOR_MENU */
    case 14: /* COLOR_HIGHLIGHTTEXT */
        return 0xFFFFFF;
    case 7:  /* COLOR_MENUTEXT */
    case 8:  /* COLOR_WINDOWTEXT */
    case 9:  /* COLOR_CAPTIONTEXT */
    case 18: /* COLOR_BTNTEXT */
    case 23: /* COLOR_INFOTEXT */
        return 0x000000;
    case 13: /* COLOR_HIGHLIGHT */
        return 0xD77800;
    case 17: /* COLOR_GRAYTEXT */
        return 0x808080;
    default: /* faces, borders and backgrounds */
        return 0xF0F0F0;
    }
}

int _isnan(double value) { return isnan(value) ? 1 : 0; }

int64_t _time64(int64_t *t)
{
    int64_t now = (int64_t)time(NULL);
    if (t) *t = now;
    return now;
}
