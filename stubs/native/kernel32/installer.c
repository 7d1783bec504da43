/*
 * Stand-in for kernel32.dll LocalFree on Linux: frees the security descriptors that the advapi32
 * stand-in's GetNamedSecurityInfo returns (allocated with malloc), as Mono's NativeObjectSecurity does.
 */
#include <stdlib.h>

void *LocalFree(void *memory)
{
	free(memory);
	return NULL;
}
