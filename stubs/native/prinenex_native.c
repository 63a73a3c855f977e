/*
 * Stand-in for the Windows system libraries (user32.dll, gdi32.dll) that the product calls
 * through P/Invoke, for running on Mono/Linux. Only the functions the product calls, each doing
 * the plain thing: a no-op with the result Windows gives when nothing is there to act on, or the
 * value the caller needs to go on. Mapped with <dllmap> (see native.targets).
 */
#include <dlfcn.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

typedef struct { int32_t left, top, right, bottom; } RECT;

/* user32: under Mono a window handle is its X window. The scrolled rectangle (within the clip
 * rectangle; the whole window without one) is exposed through an own connection to the display,
 * libX11 being loaded at run time: Mono then repaints it with the new picture, as Windows shows
 * the moved pixels and repaints the uncovered part. Fails (0) without a display. */
typedef int (*XClearAreaFn)(void *, unsigned long, int, int, unsigned int, unsigned int, int);
int32_t ScrollWindow(void *hwnd, int32_t dx, int32_t dy, RECT *scroll, RECT *clip)
{
    static void *display;
    static XClearAreaFn clear_area;
    static int (*flush)(void *);
    RECT r = { 0, 0, 0, 0 };
    if (!display) {
        void *x11 = dlopen("libX11.so.6", RTLD_LAZY);
        void *(*open_display)(const char *) = x11 ? (void *(*)(const char *))dlsym(x11, "XOpenDisplay") : 0;
        clear_area = x11 ? (XClearAreaFn)dlsym(x11, "XClearArea") : 0;
        flush = x11 ? (int (*)(void *))dlsym(x11, "XFlush") : 0;
        display = open_display && clear_area && flush ? open_display(0) : 0;
        if (!display)
            return 0;
    }
    if (scroll)
        r = *scroll;
    if (clip) {
        if (!scroll)
            r = *clip;
        if (clip->left > r.left) r.left = clip->left;
        if (clip->top > r.top) r.top = clip->top;
        if (clip->right < r.right) r.right = clip->right;
        if (clip->bottom < r.bottom) r.bottom = clip->bottom;
    }
    /* A width and height of 0 reach to the window's edges, so without rectangles all is exposed. */
    if (!scroll && !clip)
        clear_area(display, (unsigned long)hwnd, 0, 0, 0, 0, 1);
    else if (r.right > r.left && r.bottom > r.top)
        clear_area(display, (unsigned long)hwnd, r.left, r.top, r.right - r.left, r.bottom - r.top, 1);
    flush(display);
    return 1;
}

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
