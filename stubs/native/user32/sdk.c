/*
 * Stand-in for user32.dll PostMessage on Linux, for the platform SDK's message window
 * (MiteTiaSessionMessageWindow). Mono's Windows Forms draw on X11: a window handle is the X window
 * of the control, and Mono's X11 driver posts a message to a window's thread as a ClientMessage
 * of type "_SWF_PostMessageAtom" carrying (hwnd, msg, wParam, lParam). This posts the same event
 * through the X server, so the message arrives in the message loop of the thread that owns the
 * window, as PostMessage does on Windows. libX11 is loaded at run time.
 */
#include <dlfcn.h>
#include <pthread.h>
#include <string.h>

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
} client_message_event;

typedef union {
	int type;
	client_message_event client;
	long pad[24];
} x_event;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static void *display;
static unsigned long post_atom;
static int (*x_send_event)(void *, unsigned long, int, long, x_event *);
static int (*x_flush)(void *);

static int open_display(void)
{
	void *x11;
	void *(*x_open_display)(const char *);
	unsigned long (*x_intern_atom)(void *, const char *, int);

	if (display != NULL)
		return 1;
	x11 = dlopen("libX11.so.6", RTLD_NOW | RTLD_GLOBAL);
	if (x11 == NULL)
		return 0;
	x_open_display = (void *(*)(const char *))dlsym(x11, "XOpenDisplay");
	x_intern_atom = (unsigned long (*)(void *, const char *, int))dlsym(x11, "XInternAtom");
	x_send_event = (int (*)(void *, unsigned long, int, long, x_event *))dlsym(x11, "XSendEvent");
	x_flush = (int (*)(void *))dlsym(x11, "XFlush");
	if (x_open_display == NULL || x_intern_atom == NULL || x_send_event == NULL || x_flush == NULL)
		return 0;
	display = x_open_display(NULL);
	if (display == NULL)
		return 0;
	post_atom = x_intern_atom(display, "_SWF_PostMessageAtom", 0);
	return 1;
}

int PostMessage(void *hwnd, unsigned int msg, void *wparam, void *lparam)
{
	x_event event;
	int sent = 0;

	if (hwnd == NULL)
		return 0;
	pthread_mutex_lock(&lock);
	if (open_display()) {
		memset(&event, 0, sizeof(event));
		event.client.type = CLIENT_MESSAGE;
		event.client.send_event = 1;
		event.client.display = display;
		event.client.window = (unsigned long)hwnd;
		event.client.message_type = post_atom;
		event.client.format = 32;
		event.client.data[0] = (long)hwnd;
		event.client.data[1] = (long)msg;
		event.client.data[2] = (long)wparam;
		event.client.data[3] = (long)lparam;
		sent = x_send_event(display, (unsigned long)hwnd, 0, 0, &event) != 0;
		x_flush(display);
	}
	pthread_mutex_unlock(&lock);
	return sent;
}
