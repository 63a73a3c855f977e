/*
 * Stand-in for the Windows system libraries (user32.dll, gdi32.dll) that the product calls
 * through P/Invoke, for running on Mono/Linux. Only the functions the product calls, each doing
 * the plain thing: a no-op with the result Windows gives when nothing is there to act on, or the
 * value the caller needs to go on. Mapped with <dllmap> (see native.targets).
 */
#include <stdint.h>
#include <string.h>
#include <unistd.h>

typedef struct { int32_t left, top, right, bottom; } RECT;

/* user32: the window is repainted by Mono itself; nothing is moved here. */
int32_t ScrollWindow(void *hwnd, int32_t dx, int32_t dy, RECT *scroll, RECT *clip) { return 1; }

/* user32: no native window rectangle is known; reports failure with an empty rectangle. */
int32_t GetWindowRect(void *hwnd, RECT *rect) { if (rect) memset(rect, 0, sizeof(RECT)); return 0; }

/* user32: no native device context; callers skip drawing on a null DC. */
void *GetWindowDC(void *hwnd) { return 0; }
void *GetDCEx(void *hwnd, void *clip, int32_t flags) { return 0; }
int32_t ReleaseDC(void *hwnd, void *hdc) { return 0; }

/* user32: system parameters are unknown; reports failure, so callers keep their defaults. */
int32_t SystemParametersInfoW(int32_t action, int32_t param, void *value, int32_t winini) { return 0; }
int32_t SystemParametersInfo(int32_t action, int32_t param, void *value, int32_t winini) { return 0; }

/* user32: window state and ownership are handled by Mono; nothing to change here. */
int32_t ShowWindow(void *hwnd, int32_t cmd) { return 0; }
intptr_t SetWindowLong(void *hwnd, int32_t index, intptr_t value) { return 0; }
intptr_t SetWindowLongW(void *hwnd, int32_t index, intptr_t value) { return 0; }
void *GetCapture(void) { return 0; }
int32_t ReleaseCapture(void) { return 1; }
intptr_t SendMessage(void *hwnd, int32_t msg, intptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessageW(void *hwnd, int32_t msg, intptr_t wparam, intptr_t lparam) { return 0; }

/* user32: nothing to wait for; sleeps a little and reports the time-out (WAIT_TIMEOUT). */
int32_t MsgWaitForMultipleObjects(int32_t count, void *handles, int32_t waitAll, int32_t ms, int32_t mask)
{
    usleep((ms > 20 ? 20 : ms) * 1000);
    return 0x102;
}

/* gdi32: a device with no hard margins: no physical offset, 100 pixels per inch on a 100-inch
 * square, so the printable area is the whole page. */
int32_t GetDeviceCaps(void *hdc, int32_t index)
{
    switch (index) {
    case 4:   /* HORZSIZE, mm */
    case 6:   /* VERTSIZE, mm */
        return 2540;
    case 8:   /* HORZRES, pixels */
    case 10:  /* VERTRES, pixels */
        return 10000;
    case 88:  /* LOGPIXELSX */
    case 90:  /* LOGPIXELSY */
        return 96;
    default:  /* PHYSICALOFFSETX/Y and anything else */
        return 0;
    }
}
