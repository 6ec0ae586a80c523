/*
 * Stand-in for Windows' user32.dll, for running under Mono on an X display with no window
 * manager. Only the functions that Win32.cs declares. A window handle is an X window id, as in
 * Mono's X11 driver; the "frame" of a window is its ancestor that is a child of the root,
 * which is where Mono puts each form's client window and where a plain X program's top-level
 * window stands. Windows' extended styles and window DCs have no X counterpart: GetWindowLong
 * gives 0 and GetWindowDC gives none. The mouse capture is Mono's own, set through its
 * embedding API (exported by the mono executable).
 *
 * Built by stubs/run: gcc -shared -fPIC -o stubs/libuser32.so stubs/user32.c -lX11
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <stdint.h>
#include <string.h>

typedef struct { int x, y; } POINT;
typedef struct { int left, top, right, bottom; } RECT;

#define RDW_ALLCHILDREN 0x0080
#define RDW_FRAME 0x0400

static Display *display;

static Display *dpy(void)
{
	if (!display)
		display = XOpenDisplay(NULL);
	return display;
}

static Window parent_of(Window w)
{
	Window root, parent, *children;
	unsigned int n;
	if (!XQueryTree(dpy(), w, &root, &parent, &children, &n))
		return None;
	if (children)
		XFree(children);
	return parent;
}

static Window frame_of(Window w)
{
	Window root = DefaultRootWindow(dpy()), parent;
	while (w != None && w != root && (parent = parent_of(w)) != root && parent != None)
		w = parent;
	return w;
}

uintptr_t WindowFromPoint(POINT pt)
{
	Window root = DefaultRootWindow(dpy()), w = root, child;
	int x, y;
	while (XTranslateCoordinates(dpy(), root, w, pt.x, pt.y, &x, &y, &child) && child != None)
		w = child;
	return w == root ? 0 : w;
}

int GetWindowLong(uintptr_t hWnd, int index)
{
	return 0;
}

uintptr_t GetParent(uintptr_t hWnd)
{
	Window parent = parent_of(hWnd);
	if (parent == None || frame_of(parent) == parent)
		return 0;
	return parent;
}

int BringWindowToTop(uintptr_t hWnd)
{
	XRaiseWindow(dpy(), frame_of(hWnd));
	XFlush(dpy());
	return 1;
}

int SetWindowPos(uintptr_t hWnd, uintptr_t after, int x, int y, int cx, int cy, unsigned int flags)
{
	XMoveResizeWindow(dpy(), frame_of(hWnd), x, y, cx, cy);
	XFlush(dpy());
	return 1;
}

int GetWindowRect(uintptr_t hWnd, RECT *rect)
{
	XWindowAttributes a;
	if (!XGetWindowAttributes(dpy(), frame_of(hWnd), &a))
		return 0;
	rect->left = a.x;
	rect->top = a.y;
	rect->right = a.x + a.width;
	rect->bottom = a.y + a.height;
	return 1;
}

static int copy_text(const char *text, char *buffer, int size)
{
	int n = text ? strlen(text) : 0;
	if (size <= 0)
		return 0;
	if (n >= size)
		n = size - 1;
	memcpy(buffer, text ? text : "", n);
	buffer[n] = '\0';
	return n;
}

int GetWindowText(uintptr_t hWnd, char *buffer, int size)
{
	char *name = NULL;
	int n;
	if (!XFetchName(dpy(), hWnd, &name))
		XFetchName(dpy(), frame_of(hWnd), &name);
	n = copy_text(name, buffer, size);
	if (name)
		XFree(name);
	return n;
}

int GetClassName(uintptr_t hWnd, char *buffer, int size)
{
	XClassHint hint = { NULL, NULL };
	int n;
	if (!XGetClassHint(dpy(), hWnd, &hint))
		XGetClassHint(dpy(), frame_of(hWnd), &hint);
	n = copy_text(hint.res_class, buffer, size);
	if (hint.res_name)
		XFree(hint.res_name);
	if (hint.res_class)
		XFree(hint.res_class);
	return n;
}

uintptr_t GetWindowDC(uintptr_t hWnd)
{
	return 0;
}

int ReleaseDC(uintptr_t hWnd, uintptr_t hDC)
{
	return hDC != 0;
}

static void repaint(Window w, int children)
{
	Window root, parent, *list;
	unsigned int i, n;
	XClearArea(dpy(), w, 0, 0, 0, 0, True);
	if (children && XQueryTree(dpy(), w, &root, &parent, &list, &n)) {
		for (i = 0; i < n; i++)
			repaint(list[i], children);
		if (list)
			XFree(list);
	}
}

int RedrawWindow(uintptr_t hWnd, void *rect, void *region, unsigned int flags)
{
	Window frame = frame_of(hWnd);
	repaint((flags & RDW_FRAME) && frame != hWnd ? frame : hWnd, flags & RDW_ALLCHILDREN);
	XFlush(dpy());
	return 1;
}

/* Mono's embedding API, from the running mono executable. */
typedef struct _MonoObject MonoObject;
extern void *mono_image_loaded(const char *name);
extern void *mono_class_from_name(void *image, const char *name_space, const char *name);
extern void *mono_class_get_method_from_name(void *klass, const char *name, int param_count);
extern MonoObject *mono_runtime_invoke(void *method, void *obj, void **params, MonoObject **exc);

static uintptr_t captured;

/* Control.FromHandle(hWnd).Capture = on */
static void set_capture(uintptr_t hWnd, unsigned char on)
{
	void *klass = mono_class_from_name(mono_image_loaded("System.Windows.Forms"),
		"System.Windows.Forms", "Control");
	void *args[1] = { &hWnd };
	MonoObject *exc = NULL;
	MonoObject *control = mono_runtime_invoke(
		mono_class_get_method_from_name(klass, "FromHandle", 1), NULL, args, &exc);
	if (!control || exc)
		return;
	args[0] = &on;
	mono_runtime_invoke(mono_class_get_method_from_name(klass, "set_Capture", 1), control, args, &exc);
}

uintptr_t SetCapture(uintptr_t hWnd)
{
	uintptr_t previous = captured;
	set_capture(hWnd, 1);
	captured = hWnd;
	return previous;
}

int ReleaseCapture(void)
{
	if (captured)
		set_capture(captured, 0);
	captured = 0;
	return 1;
}
