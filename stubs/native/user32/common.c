/*
 * Stand-in for user32.dll MsgWaitForMultipleObjects, for Mono on Linux (used by CaldaVel.Common's
 * AssignableWorkerThread when one of its workers pumps a window message queue).
 * The handles are Mono wait handles (SafeWaitHandle values), so the wait is Mono's own wait on them
 * (System.Threading.WaitHandle.Wait_internal, reached through the Mono embedding API).
 * Under Mono the window message queue is managed (System.Windows.Forms), and native code cannot see
 * when input arrives: while QS_* input is requested, the wait returns WAIT_OBJECT_0 + nCount
 * ("input available") once every INPUT_SLICE_MS on each thread, so the worker services its queue at
 * that pace; signalled handles and the caller's time-out are reported as on Windows.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <stddef.h>
#include <time.h>
#include <unistd.h>

#define WAIT_TIMEOUT 0x102u
#define WAIT_FAILED 0xFFFFFFFFu
#define INFINITE_WAIT (-1)
#define INPUT_SLICE_MS 50

typedef void *(*get_corlib_fn)(void);
typedef void *(*class_from_name_fn)(void *, const char *, const char *);
typedef void *(*method_from_name_fn)(void *, const char *, int);
typedef void *(*runtime_invoke_fn)(void *, void *, void **, void **);
typedef void *(*object_unbox_fn)(void *);

static void *s_wait_method;
static runtime_invoke_fn s_invoke;
static object_unbox_fn s_unbox;

/* Finds WaitHandle.Wait_internal(IntPtr*, int, bool, int) in the running Mono */
static int init_mono_wait(void)
{
	get_corlib_fn get_corlib;
	class_from_name_fn class_from_name;
	method_from_name_fn method_from_name;
	void *klass;

	if (s_wait_method) return 1;
	get_corlib = (get_corlib_fn)dlsym(RTLD_DEFAULT, "mono_get_corlib");
	class_from_name = (class_from_name_fn)dlsym(RTLD_DEFAULT, "mono_class_from_name");
	method_from_name = (method_from_name_fn)dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
	s_invoke = (runtime_invoke_fn)dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
	s_unbox = (object_unbox_fn)dlsym(RTLD_DEFAULT, "mono_object_unbox");
	if (!get_corlib || !class_from_name || !method_from_name || !s_invoke || !s_unbox) return 0;
	klass = class_from_name(get_corlib(), "System.Threading", "WaitHandle");
	if (!klass) return 0;
	s_wait_method = method_from_name(klass, "Wait_internal", 4);
	return s_wait_method != NULL;
}

/* Mono's wait on its handles: index of the signalled handle, WAIT_TIMEOUT, or WAIT_FAILED */
static uint32_t mono_wait(void **handles, int32_t count, int32_t wait_all, int32_t ms)
{
	void *exc = NULL;
	void *result;
	unsigned char all = wait_all ? 1 : 0;
	void *args[4];

	args[0] = handles;	/* a pointer parameter is passed as the pointer itself */
	args[1] = &count;
	args[2] = &all;
	args[3] = &ms;
	result = s_invoke(s_wait_method, NULL, args, &exc);
	if (exc || !result) return WAIT_FAILED;
	return (uint32_t)*(int32_t *)s_unbox(result);
}

static int64_t now_ms(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (int64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

/* Waits for the handles; with no handle, only the time passes */
static uint32_t wait_handles(void **handles, int32_t count, int32_t wait_all, int32_t ms)
{
	if (count > 0) return mono_wait(handles, count, wait_all, ms);
	if (ms > 0) usleep((useconds_t)ms * 1000);
	return WAIT_TIMEOUT;
}

/* When this thread last reported input */
static __thread int64_t t_last_input;

uint32_t MsgWaitForMultipleObjects(int32_t nCount, void **pHandles, int32_t bWaitAll, int32_t dwMilliseconds, int32_t dwWakeMask)
{
	int64_t since;
	int32_t wait;
	uint32_t result;

	if (nCount < 0 || (nCount > 0 && !pHandles) || !init_mono_wait()) return WAIT_FAILED;
	if (dwWakeMask == 0) return wait_handles(pHandles, nCount, bWaitAll, dwMilliseconds);

	/* Input is due: report it, unless a handle is already signalled */
	since = now_ms() - t_last_input;
	if (since >= INPUT_SLICE_MS) {
		result = wait_handles(pHandles, nCount, bWaitAll, 0);
		if (result != WAIT_TIMEOUT) return result;
		t_last_input = now_ms();
		return (uint32_t)nCount;
	}

	/* Wait for the handles until input is due or the caller's time-out elapses, whichever comes first */
	wait = INPUT_SLICE_MS - (int32_t)since;
	if (dwMilliseconds != INFINITE_WAIT && dwMilliseconds < wait) wait = dwMilliseconds;
	result = wait_handles(pHandles, nCount, bWaitAll, wait);
	if (result != WAIT_TIMEOUT || (dwMilliseconds != INFINITE_WAIT && dwMilliseconds <= wait)) return result;
	t_last_input = now_ms();
	return (uint32_t)nCount;
}
