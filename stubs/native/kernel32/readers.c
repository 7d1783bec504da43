/*
 * Stand-in for the kernel32.dll global memory calls of the TWAIN layer (GlobalAlloc, GlobalLock,
 * GlobalUnlock, GlobalFree, GetLastError). A global handle is the address of a fixed block, as with
 * GMEM_FIXED; the TWAIN data source manager stand-in (twaindsm) allocates the handles it returns the same way.
 */
#include <stdlib.h>
#include <string.h>

#define GMEM_ZEROINIT 0x0040

void *GlobalAlloc(int flags, int size)
{
	return (flags & GMEM_ZEROINIT) ? calloc(1, (size_t)(size > 0 ? size : 1)) : malloc((size_t)(size > 0 ? size : 1));
}

void *GlobalLock(void *handle)
{
	return handle;
}

int GlobalUnlock(void *handle)
{
	return 0;   /* no lock count is kept: the block is unlocked */
}

void *GlobalFree(void *handle)
{
	free(handle);
	return NULL;
}

int GetLastError(void)
{
	return 0;
}
