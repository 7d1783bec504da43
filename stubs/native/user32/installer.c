/*
 * Stand-in for user32.dll FindWindow and SendMessage(WM_CLOSE) on Linux, for the installer custom
 * action that stops a program (ATS_StopProcess). Windows are X11 windows (Mono's Windows Forms draw
 * on X11): FindWindow looks through the window tree of the display for a window of that title, and
 * WM_CLOSE is sent as the window manager's WM_DELETE_WINDOW request, which Mono's X11 driver turns
 * into WM_CLOSE for the window. Without a display there is no window. libX11 is loaded at run time.
 */
#include <dlfcn.h>
#include <pthread.h>
#include <string.h>

#define WM_CLOSE 0x10
#define CLIENT_MESSAGE 33

typedef struct {
	int type;
	unsigned long serial;
	int send_event;
	void *display;
	unsigned long window;
	unsigned long message_type;
	int format;
	long data[5];
} close_event;

typedef union {
	int type;
	close_event client;
	long pad[24];
} any_event;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static void *display;
static int (*query_tree)(void *, unsigned long, unsigned long *, unsigned long *, unsigned long **, unsigned int *);
static int (*fetch_name)(void *, unsigned long, char **);
static int (*x_free)(void *);
static unsigned long (*intern_atom)(void *, const char *, int);
static int (*send_event)(void *, unsigned long, int, long, any_event *);
static int (*x_flush)(void *);

static int open_display(void)
{
	void *x11;
	void *(*open)(const char *);

	if (display != NULL)
		return 1;
	x11 = dlopen("libX11.so.6", RTLD_NOW | RTLD_GLOBAL);
	if (x11 == NULL)
		return 0;
	open = (void *(*)(const char *))dlsym(x11, "XOpenDisplay");
	query_tree = (int (*)(void *, unsigned long, unsigned long *, unsigned long *, unsigned long **, unsigned int *))dlsym(x11, "XQueryTree");
	fetch_name = (int (*)(void *, unsigned long, char **))dlsym(x11, "XFetchName");
	x_free = (int (*)(void *))dlsym(x11, "XFree");
	intern_atom = (unsigned long (*)(void *, const char *, int))dlsym(x11, "XInternAtom");
	send_event = (int (*)(void *, unsigned long, int, long, any_event *))dlsym(x11, "XSendEvent");
	x_flush = (int (*)(void *))dlsym(x11, "XFlush");
	if (!open || !query_tree || !fetch_name || !x_free || !intern_atom || !send_event || !x_flush)
		return 0;
	display = open(NULL);
	return display != NULL;
}

static unsigned long find(unsigned long window, const char *title)
{
	unsigned long root, parent, *children = NULL, found = 0;
	unsigned int count = 0, i;
	char *name = NULL;

	if (fetch_name(display, window, &name) && name != NULL) {
		if (!strcmp(name, title))
			found = window;
		x_free(name);
	}
	if (!found && query_tree(display, window, &root, &parent, &children, &count)) {
		for (i = 0; i < count && !found; i++)
			found = find(children[i], title);
		if (children != NULL)
			x_free(children);
	}
	return found;
}

void *FindWindowA(const char *className, const char *windowName)
{
	unsigned long window = 0;
	unsigned long (*root_window)(void *, int);

	if (windowName == NULL)
		return NULL;
	pthread_mutex_lock(&lock);
	if (open_display()) {
		root_window = (unsigned long (*)(void *, int))dlsym(RTLD_DEFAULT, "XRootWindow");
		if (root_window != NULL)
			window = find(root_window(display, 0), windowName);
	}
	pthread_mutex_unlock(&lock);
	return (void *)window;
}

void *SendMessageA(void *hwnd, unsigned int msg, void *wparam, void *lparam)
{
	any_event event;

	if (hwnd == NULL || msg != WM_CLOSE)
		return NULL;
	pthread_mutex_lock(&lock);
	if (open_display()) {
		memset(&event, 0, sizeof(event));
		event.client.type = CLIENT_MESSAGE;
		event.client.send_event = 1;
		event.client.display = display;
		event.client.window = (unsigned long)hwnd;
		event.client.message_type = intern_atom(display, "WM_PROTOCOLS", 0);
		event.client.format = 32;
		event.client.data[0] = (long)intern_atom(display, "WM_DELETE_WINDOW", 0);
		send_event(display, (unsigned long)hwnd, 0, 0, &event);
		x_flush(display);
	}
	pthread_mutex_unlock(&lock);
	return NULL;
}
