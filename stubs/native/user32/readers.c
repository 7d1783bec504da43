/*
 * Stand-in for the user32.dll message information calls of the TWAIN layer (GetMessagePos, GetMessageTime),
 * which copies them into the window message it hands to the TWAIN source. The messages reach the program
 * through Mono's managed message queue, which keeps neither: the time is the system's uptime in
 * milliseconds, as on Windows, and the position is the origin.
 */
#include <stdint.h>
#include <time.h>

int32_t GetMessageTime(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (int32_t)((int64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000);
}

uint32_t GetMessagePos(void)
{
	return 0;
}
