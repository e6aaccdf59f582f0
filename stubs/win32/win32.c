/*
 * Stand-in for the Windows DLLs (user32, shell32, kernel32, comctl32) under Mono.
 *
 * Windows is the host of the Allemex library and is not rebuilt here: this file exports the
 * functions that the library's P/Invoke declarations call at run time, each with a plain
 * behaviour, so that the library's own code runs under Mono on Linux. Allemex.dll.config maps
 * the Windows DLL names to the library built from this file. Nothing of it is used on Windows.
 *
 * Under Mono a window handle is the X window id; libX11 and libgdiplus are loaded with dlopen.
 */
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

typedef int BOOL;
typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int cbSize; RECT rcMonitor; RECT rcWork; int dwFlags; } MONITORINFO;
typedef BOOL (*MONITORENUMPROC)(MONITORINFO *monitor, void *hdc, RECT *rect, intptr_t data);

typedef struct {
    int cbSize;
    unsigned int fMask;
    void *hwnd;
    const char *lpVerb;
    const char *lpFile;
    /* the rest of SHELLEXECUTEINFO is not read */
} SHELLEXECUTEINFO;

#define MAX_PATH 260
#define SPI_GETNONCLIENTMETRICS 0x0029
#define CAPTION_HEIGHT 23
#define MAX_NOTIFY 64

static void *display;

static void *symbol(const char *library, const char *name)
{
    void *handle = dlopen(library, RTLD_LAZY | RTLD_GLOBAL);
    return handle ? dlsym(handle, name) : NULL;
}

/* One Xlib display for the process, synchronous so that every drawing reaches the screen. */
static void *x_display(void)
{
    if (!display) {
        void *(*open_display)(const char *) = symbol("libX11.so.6", "XOpenDisplay");
        int (*synchronize)(void *, int) = symbol("libX11.so.6", "XSynchronize");
        if (open_display && (display = open_display(NULL)) && synchronize)
            synchronize(display, 1);
    }
    return display;
}

/* kernel32 */

static unsigned int error_mode;

unsigned int SetErrorMode(unsigned int mode)
{
    unsigned int previous = error_mode;
    error_mode = mode;
    return previous;
}

/* user32 */

/* A libgdiplus graphics for the window's drawable: what Mono's Graphics.FromHdc accepts. */
void *GetWindowDC(uintptr_t hwnd)
{
    int (*create)(uintptr_t, void *, void **) = symbol("libgdiplus.so.0", "GdipCreateFromXDrawable_linux");
    void *graphics = NULL;
    if (create && x_display() && create(hwnd, display, &graphics) != 0)
        graphics = NULL;
    return graphics;
}

/* Frees the graphics that GetWindowDC made. */
int ReleaseDC(uintptr_t hwnd, void *dc)
{
    (void)hwnd;
    int (*delete_graphics)(void *) = symbol("libgdiplus.so.0", "GdipDeleteGraphics");
    return dc && delete_graphics && delete_graphics(dc) == 0;
}

short GetKeyState(int key)
{
    (void)key;
    return 0;
}

BOOL EnumDisplayMonitors(void *hdc, RECT *clip, MONITORENUMPROC callback, intptr_t data)
{
    (void)hdc;
    (void)clip;
    int (*default_screen)(void *) = symbol("libX11.so.6", "XDefaultScreen");
    int (*width)(void *, int) = symbol("libX11.so.6", "XDisplayWidth");
    int (*height)(void *, int) = symbol("libX11.so.6", "XDisplayHeight");
    if (!callback || !default_screen || !width || !height || !x_display())
        return 0;

    int screen = default_screen(display);
    MONITORINFO monitor = { sizeof(MONITORINFO), { 0, 0, width(display, screen), height(display, screen) }, { 0 }, 1 };
    monitor.rcWork = monitor.rcMonitor;
    RECT rect = monitor.rcMonitor;
    callback(&monitor, NULL, &rect, data);
    return 1;
}

BOOL SystemParametersInfo(unsigned int action, unsigned int param, void *value, unsigned int winIni)
{
    (void)param;
    (void)winIni;
    if (action != SPI_GETNONCLIENTMETRICS || !value)
        return 0;
    /* NONCLIENTMETRICS: cbSize, iBorderWidth, iScrollWidth, iScrollHeight, iCaptionWidth, iCaptionHeight */
    ((int *)value)[5] = CAPTION_HEIGHT;
    return 1;
}

intptr_t SendMessage(void *hwnd, unsigned int msg, intptr_t wParam, intptr_t lParam)
{
    (void)hwnd;
    (void)msg;
    (void)wParam;
    (void)lParam;
    return 0;
}

/* shell32 */

BOOL ShellExecuteEx(SHELLEXECUTEINFO *info)
{
    if (info && info->lpFile && access(info->lpFile, F_OK) == 0)
        return 1;
    errno = ENOENT;
    return 0;
}

static unsigned int next_notify_id = 1;
static unsigned int notify_ids[MAX_NOTIFY];

unsigned int SHChangeNotifyRegister(void *hwnd, int sources, int events, unsigned int msg, int entries, void *entry)
{
    (void)hwnd;
    (void)sources;
    (void)events;
    (void)msg;
    (void)entries;
    (void)entry;
    for (int i = 0; i < MAX_NOTIFY; i++) {
        if (notify_ids[i] == 0) {
            notify_ids[i] = next_notify_id++;
            return notify_ids[i];
        }
    }
    return 0;
}

BOOL SHChangeNotifyDeregister(unsigned int id)
{
    for (int i = 0; id != 0 && i < MAX_NOTIFY; i++) {
        if (notify_ids[i] == id) {
            notify_ids[i] = 0;
            return 1;
        }
    }
    return 0;
}

/* Here an item id list is a pointer to a null-terminated path. */
BOOL SHGetPathFromIDList(const char *pidl, char *path)
{
    if (!pidl || !path)
        return 0;
    strncpy(path, pidl, MAX_PATH - 1);
    path[MAX_PATH - 1] = '\0';
    return 1;
}

/* A non-zero handle for each system image list size (SHIL_LARGE, SHIL_SMALL, SHIL_EXTRALARGE). */
int SHGetImageList(int size, void *iid, void **list)
{
    (void)iid;
    if (!list || size < 0 || size > 2)
        return (int)0x80070057; /* E_INVALIDARG */
    *list = (void *)(intptr_t)(0x1000 + size);
    return 0;
}

/* comctl32: the drag image is not shown. */

BOOL ImageList_BeginDrag(void *list, int index, int x, int y)
{
    (void)list;
    (void)index;
    (void)x;
    (void)y;
    return 1;
}

BOOL ImageList_DragEnter(void *hwnd, int x, int y)
{
    (void)hwnd;
    (void)x;
    (void)y;
    return 1;
}

BOOL ImageList_DragMove(int x, int y)
{
    (void)x;
    (void)y;
    return 1;
}

BOOL ImageList_DragLeave(void *hwnd)
{
    (void)hwnd;
    return 1;
}

BOOL ImageList_EndDrag(void)
{
    return 1;
}
