/*
 * Stand-in for the kernel32.dll memory calls of the imaging code under the names it imports
 * (RtlMoveMemory, RtlFillMemory); Mono maps only CopyMemory, MoveMemory, ZeroMemory and FillMemory itself.
 */
#include <string.h>

void RtlMoveMemory(void *destination, const void *source, int length)
{
	memmove(destination, source, (size_t)length);
}

void RtlFillMemory(void *destination, int length, unsigned char fill)
{
	memset(destination, fill, (size_t)length);
}
