/*
 * Stand-in for Windows' user32.dll, built as libuser32.so so that Mono finds it for
 * [DllImport("user32.dll")] on Linux. It holds only the functions SensiSync declares:
 *
 *   SystemParametersInfoW  the pointer speed and acceleration (WindowsMouse), the pointer effects
 *                          (PointerEffects) and SPI_SETCURSORS (CursorSchemes.Reload); values start
 *                          at Windows' defaults and keep what is set, for the life of the process.
 *   LoadCursorFromFileW, LoadImageW (LR_LOADFROMFILE), DestroyCursor
 *                          open and parse the file: a .cur (ICONDIR of type 2 with an image inside
 *                          the file) or a .ani (RIFF ACON with a LIST fram of icon chunks that are
 *                          such cursors); anything else gives a zero handle and a last error.
 *   LoadCursor             one fixed handle per system cursor id.
 *   GetCursorInfo          the X pointer's position (XQueryPointer), showing the arrow.
 *   SetWindowPos, ShowWindow
 *                          move, size, raise, show and hide the X11 window behind a WinForms handle,
 *                          and have Mono paint it as Windows would.
 *
 * The last error is errno: for a DllImport with SetLastError=true, Mono on Linux keeps errno as
 * it stands when the call returns, and Marshal.GetLastWin32Error gives it back.
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>

typedef int BOOL;
typedef uint32_t UINT;
typedef uint32_t DWORD;
typedef void *HANDLE;
typedef struct { int32_t x, y; } POINT;
typedef struct { DWORD cbSize; DWORD flags; HANDLE hCursor; POINT ptScreenPos; } CURSORINFO;

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_DATA 13
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INVALID_CURSOR_HANDLE 1402
#define ERROR_INVALID_WINDOW_HANDLE 1400
#define ERROR_RESOURCE_NAME_NOT_FOUND 1814
#define ERROR_NOT_SUPPORTED 50

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* ---------------- SystemParametersInfoW ---------------- */

/* Windows' defaults on a new account. */
static int mouse_speed = 10;
static int mouse_triple[3] = { 6, 10, 1 };  /* thresholds and "enhance pointer precision" on */
static int mouse_trails = 0;
static int wheel_lines = 3;
static int snap_to_default = 0;
static int cursor_shadow = 1;
static int mouse_sonar = 0;
static int click_lock = 0;
static int mouse_vanish = 1;

static BOOL fail(DWORD code) { errno = (int)code; return 0; }

/* A getter writes one int through pvParam. */
static BOOL get_int(int *value, void *pv)
{
    if (!pv) return 0;
    *(int *)pv = *value;
    return 1;
}

BOOL SystemParametersInfoW(UINT action, UINT ui, void *pv, UINT winIni)
{
    (void)winIni;  /* nothing to persist or broadcast beyond this process */
    BOOL ok = 1;
    pthread_mutex_lock(&lock);
    switch (action)
    {
    case 0x0003: /* SPI_GETMOUSE: int[3] */
        if (!pv) ok = 0; else memcpy(pv, mouse_triple, sizeof mouse_triple);
        break;
    case 0x0004: /* SPI_SETMOUSE: int[3] */
        if (!pv) ok = 0; else memcpy(mouse_triple, pv, sizeof mouse_triple);
        break;
    case 0x0070: ok = get_int(&mouse_speed, pv); break;          /* SPI_GETMOUSESPEED */
    case 0x0071: {                                              /* SPI_SETMOUSESPEED: value in pvParam */
        intptr_t v = (intptr_t)pv;
        if (v < 1 || v > 20) ok = 0; else mouse_speed = (int)v;
        break;
    }
    case 0x005E: ok = get_int(&mouse_trails, pv); break;         /* SPI_GETMOUSETRAILS */
    case 0x005D: mouse_trails = (int)ui; break;                 /* SPI_SETMOUSETRAILS: uiParam */
    case 0x005F: ok = get_int(&snap_to_default, pv); break;      /* SPI_GETSNAPTODEFBUTTON */
    case 0x0060: snap_to_default = ui != 0; break;              /* SPI_SETSNAPTODEFBUTTON: uiParam */
    case 0x0068: ok = get_int(&wheel_lines, pv); break;          /* SPI_GETWHEELSCROLLLINES */
    case 0x0069: wheel_lines = (int)ui; break;                  /* SPI_SETWHEELSCROLLLINES: uiParam */
    case 0x101A: ok = get_int(&cursor_shadow, pv); break;        /* SPI_GETCURSORSHADOW */
    case 0x101B: cursor_shadow = pv != NULL; break;             /* SPI_SETCURSORSHADOW: pvParam */
    case 0x101C: ok = get_int(&mouse_sonar, pv); break;          /* SPI_GETMOUSESONAR */
    case 0x101D: mouse_sonar = pv != NULL; break;               /* SPI_SETMOUSESONAR: pvParam */
    case 0x101E: ok = get_int(&click_lock, pv); break;           /* SPI_GETMOUSECLICKLOCK */
    case 0x101F: click_lock = pv != NULL; break;                /* SPI_SETMOUSECLICKLOCK: pvParam */
    case 0x1020: ok = get_int(&mouse_vanish, pv); break;         /* SPI_GETMOUSEVANISH */
    case 0x1021: mouse_vanish = pv != NULL; break;              /* SPI_SETMOUSEVANISH: pvParam */
    case 0x0057: break;  /* SPI_SETCURSORS: Windows reloads the pointers from the registry; nothing here draws them */
    default: ok = 0; break;
    }
    pthread_mutex_unlock(&lock);
    return ok ? 1 : fail(ERROR_INVALID_PARAMETER);
}

/* ---------------- cursor files ---------------- */

static uint16_t u16(const unsigned char *p) { return (uint16_t)(p[0] | p[1] << 8); }
static uint32_t u32(const unsigned char *p) { return (uint32_t)p[0] | (uint32_t)p[1] << 8 | (uint32_t)p[2] << 16 | (uint32_t)p[3] << 24; }

/* An image of a directory entry: a BITMAPINFOHEADER (colour and mask rows, height doubled) or a PNG. */
static int image_ok(const unsigned char *p, uint32_t n)
{
    static const unsigned char png[8] = { 0x89, 'P', 'N', 'G', '\r', '\n', 0x1A, '\n' };
    if (n >= 8 && memcmp(p, png, 8) == 0) return 1;
    if (n < 40 || u32(p) < 40) return 0;
    int32_t w = (int32_t)u32(p + 4), h = (int32_t)u32(p + 8);
    uint16_t bits = u16(p + 14);
    return w > 0 && h > 0 && (bits == 1 || bits == 4 || bits == 8 || bits == 24 || bits == 32);
}

/* A .cur in memory: reserved 0, type 2, a count, and at least one entry whose image lies inside. */
static int cur_frames(const unsigned char *p, size_t n)
{
    if (n < 6 || u16(p) != 0 || u16(p + 2) != 2) return 0;
    unsigned count = u16(p + 4), good = 0;
    if (count == 0 || 6 + 16 * (size_t)count > n) return 0;
    for (unsigned i = 0; i < count; i++)
    {
        const unsigned char *e = p + 6 + 16 * i;
        uint32_t size = u32(e + 8), off = u32(e + 12);
        if (size > 0 && off <= n && size <= n - off && image_ok(p + off, size)) good++;
    }
    return good > 0;
}

/* A .ani: RIFF ACON holding an anih header and a LIST fram whose icon chunks all are cursors. */
static int ani_frames(const unsigned char *p, size_t n)
{
    if (n < 12 || memcmp(p, "RIFF", 4) || memcmp(p + 8, "ACON", 4)) return 0;
    size_t end = 8 + (size_t)u32(p + 4);
    if (end > n) end = n;
    int header = 0, frames = 0;
    for (size_t pos = 12; pos + 8 <= end; )
    {
        size_t size = u32(p + pos + 4), body = pos + 8;
        if (size > end - body) return 0;
        if (!memcmp(p + pos, "anih", 4) && size >= 36) header = 1;
        if (!memcmp(p + pos, "LIST", 4) && size >= 4 && !memcmp(p + body, "fram", 4))
            for (size_t q = body + 4; q + 8 <= body + size; )
            {
                size_t s = u32(p + q + 4);
                if (s > body + size - (q + 8)) return 0;
                if (!memcmp(p + q, "icon", 4))
                {
                    if (!cur_frames(p + q + 8, s)) return 0;
                    frames++;
                }
                q += 8 + s + (s & 1);
            }
        pos = body + size + (size & 1);
    }
    return header && frames > 0;
}

/* Mono passes wide strings as UTF-16; the file system wants UTF-8. */
static char *utf8_path(const uint16_t *w)
{
    size_t len = 0;
    while (w[len]) len++;
    char *s = malloc(len * 3 + 1), *o = s;
    if (!s) return NULL;
    for (size_t i = 0; i < len; i++)
    {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < len && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) { *o++ = (char)(0xC0 | c >> 6); *o++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { *o++ = (char)(0xE0 | c >> 12); *o++ = (char)(0x80 | (c >> 6 & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
        else { *o++ = (char)(0xF0 | c >> 18); *o++ = (char)(0x80 | (c >> 12 & 0x3F)); *o++ = (char)(0x80 | (c >> 6 & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
    }
    *o = 0;
    return s;
}

/* A loaded cursor: the handle is the address of one of these, kept in a list so DestroyCursor can tell. */
typedef struct Loaded { struct Loaded *next; } Loaded;
static Loaded *loaded;

static HANDLE load_file(const uint16_t *name)
{
    if (!name) { errno = ERROR_INVALID_PARAMETER; return NULL; }
    char *path = utf8_path(name);
    FILE *f = path ? fopen(path, "rb") : NULL;
    int open_error = errno;
    free(path);
    if (!f) { errno = open_error == EACCES ? ERROR_ACCESS_DENIED : ERROR_FILE_NOT_FOUND; return NULL; }
    unsigned char *data = NULL;
    size_t n = 0, cap = 0, got;
    do
    {
        if (n == cap)
        {
            unsigned char *bigger = realloc(data, cap = cap ? cap * 2 : 65536);
            if (!bigger) break;
            data = bigger;
        }
        got = fread(data + n, 1, cap - n, f);
        n += got;
    } while (got > 0);
    fclose(f);
    int ok = data && (cur_frames(data, n) || ani_frames(data, n));
    free(data);
    Loaded *c = ok ? calloc(1, sizeof *c) : NULL;
    if (!c) { errno = ERROR_INVALID_DATA; return NULL; }
    pthread_mutex_lock(&lock);
    c->next = loaded;
    loaded = c;
    pthread_mutex_unlock(&lock);
    return c;
}

HANDLE LoadCursorFromFileW(const uint16_t *name) { return load_file(name); }

HANDLE LoadImageW(void *instance, const uint16_t *name, UINT type, int cx, int cy, UINT flags)
{
    (void)cx; (void)cy;  /* Windows picks the entry nearest the size; any good entry will do */
    if (instance || type != 2 /* IMAGE_CURSOR */ || !(flags & 0x10 /* LR_LOADFROMFILE */))
    {
        errno = ERROR_NOT_SUPPORTED;
        return NULL;
    }
    return load_file(name);
}

BOOL DestroyCursor(HANDLE cursor)
{
    pthread_mutex_lock(&lock);
    for (Loaded **at = &loaded; *at; at = &(*at)->next)
        if (*at == cursor)
        {
            *at = (*at)->next;
            pthread_mutex_unlock(&lock);
            free(cursor);
            return 1;
        }
    pthread_mutex_unlock(&lock);
    return fail(ERROR_INVALID_CURSOR_HANDLE);
}

/* ---------------- system cursors and the pointer ---------------- */

/* The shared system cursors, IDC_ARROW (32512) to IDC_PERSON (32672): one handle per id, never freed. */
HANDLE LoadCursor(void *instance, void *name)
{
    uintptr_t id = (uintptr_t)name;
    if (instance || id < 32512 || id > 32672) { errno = ERROR_RESOURCE_NAME_NOT_FOUND; return NULL; }
    return (HANDLE)(0x10000 + id);
}

static Display *display;

/* Our own connection to the server in $DISPLAY; window ids are the same for every client. */
static Display *x(void)
{
    if (!display) display = XOpenDisplay(NULL);
    return display;
}

BOOL GetCursorInfo(CURSORINFO *info)
{
    if (!info || info->cbSize != sizeof *info) return fail(ERROR_INVALID_PARAMETER);
    pthread_mutex_lock(&lock);
    Display *d = x();
    Window root, child;
    int rx, ry, wx, wy;
    unsigned mask;
    BOOL ok = d && XQueryPointer(d, DefaultRootWindow(d), &root, &child, &rx, &ry, &wx, &wy, &mask);
    pthread_mutex_unlock(&lock);
    if (!ok) return fail(ERROR_NOT_SUPPORTED);
    info->flags = 1;  /* CURSOR_SHOWING */
    info->hCursor = LoadCursor(NULL, (void *)(uintptr_t)32512);
    info->ptScreenPos.x = rx;
    info->ptScreenPos.y = ry;
    return 1;
}

/* A bad window id must not end the process through Xlib's default handler. */
static int x_failed;
static int on_x_error(Display *d, XErrorEvent *e) { (void)d; (void)e; x_failed = 1; return 0; }

/*
 * Under Mono's X11 driver a Control's Handle is its client window; the parent is the whole window
 * (the frame with any non-client area), which is what Windows moves, sizes and shows. The client
 * keeps its margins inside the frame.
 */
static int frame_of(Display *d, Window client, Window *frame, XWindowAttributes *fa, XWindowAttributes *ca)
{
    Window root, parent, *children = NULL;
    unsigned count;
    if (!XQueryTree(d, client, &root, &parent, &children, &count)) return 0;
    if (children) XFree(children);
    *frame = parent == root ? client : parent;
    return XGetWindowAttributes(d, *frame, fa) && XGetWindowAttributes(d, client, ca);
}

static void show(Display *d, Window frame, Window client)
{
    XMapWindow(d, frame);
    XMapWindow(d, client);
}

/*
 * Windows sends WM_PAINT to a window it shows, moves or sizes. Mono's X11 driver paints only the
 * windows it mapped itself and drops the Expose events of the others, but keeps their area as
 * invalid: WM_PAINT, posted the way the driver posts messages (a ClientMessage of its
 * _SWF_PostMessageAtom: hwnd, message, wParam, lParam), paints that area, the form's BackColor.
 */
static void post_paint(Display *d, Window client)
{
    XEvent e;
    memset(&e, 0, sizeof e);
    e.xclient.type = ClientMessage;
    e.xclient.window = client;
    e.xclient.message_type = XInternAtom(d, "_SWF_PostMessageAtom", False);
    e.xclient.format = 32;
    e.xclient.data.l[0] = (long)client;
    e.xclient.data.l[1] = 0x000F;  /* WM_PAINT */
    XSendEvent(d, client, False, NoEventMask, &e);
}

BOOL SetWindowPos(void *hwnd, void *after, int x_, int y_, int cx, int cy, UINT flags)
{
    pthread_mutex_lock(&lock);
    Display *d = x();
    if (!d) { pthread_mutex_unlock(&lock); return fail(ERROR_NOT_SUPPORTED); }
    int (*old)(Display *, XErrorEvent *) = XSetErrorHandler(on_x_error);
    x_failed = 0;
    Window client = (Window)(uintptr_t)hwnd, frame;
    XWindowAttributes fa, ca;
    BOOL ok = frame_of(d, client, &frame, &fa, &ca);
    if (ok)
    {
        if (!(flags & 0x0002 /* SWP_NOMOVE */)) XMoveWindow(d, frame, x_, y_);
        if (!(flags & 0x0001 /* SWP_NOSIZE */) && cx > 0 && cy > 0)
        {
            XResizeWindow(d, frame, (unsigned)cx, (unsigned)cy);
            if (frame != client)
            {
                int cw = cx - (fa.width - ca.width), ch = cy - (fa.height - ca.height);
                if (cw > 0 && ch > 0) XResizeWindow(d, client, (unsigned)cw, (unsigned)ch);
            }
        }
        if (flags & 0x0040 /* SWP_SHOWWINDOW */) show(d, frame, client);
        if (flags & 0x0080 /* SWP_HIDEWINDOW */) XUnmapWindow(d, frame);
        /* HWND_TOP (0) and HWND_TOPMOST (-1) raise; other positions keep the stacking order. */
        intptr_t z = (intptr_t)after;
        if (!(flags & 0x0004 /* SWP_NOZORDER */) && (z == 0 || z == -1)) XRaiseWindow(d, frame);
        XSync(d, False);
        ok = !x_failed;
        if (ok && !(flags & 0x0080)) { post_paint(d, client); XFlush(d); }
    }
    XSetErrorHandler(old);
    pthread_mutex_unlock(&lock);
    return ok ? 1 : fail(ERROR_INVALID_WINDOW_HANDLE);
}

/* Returns whether the window was visible before, as Windows does. */
BOOL ShowWindow(void *hwnd, int cmd)
{
    pthread_mutex_lock(&lock);
    Display *d = x();
    if (!d) { pthread_mutex_unlock(&lock); return 0; }
    int (*old)(Display *, XErrorEvent *) = XSetErrorHandler(on_x_error);
    x_failed = 0;
    Window client = (Window)(uintptr_t)hwnd, frame;
    XWindowAttributes fa, ca;
    BOOL was = 0;
    if (frame_of(d, client, &frame, &fa, &ca))
    {
        was = fa.map_state != IsUnmapped;
        if (cmd == 0 /* SW_HIDE */) XUnmapWindow(d, frame);
        else show(d, frame, client);
        XSync(d, False);
        if (cmd != 0) { post_paint(d, client); XFlush(d); }
    }
    XSetErrorHandler(old);
    pthread_mutex_unlock(&lock);
    return was;
}
