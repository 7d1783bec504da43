/*
 * Stand-in for the kernel32.dll calls of the installer custom actions on Linux: LocalFree frees the security
 * descriptors that the advapi32 stand-in's GetNamedSecurityInfo returns (allocated with malloc), as Mono's
 * NativeObjectSecurity does; FormatMessageW gives the system message of an error code (FORMAT_MESSAGE_FROM_SYSTEM,
 * inserts ignored), as the installer library (Microsoft.Deployment.WindowsInstaller) asks for the message of an
 * msi call's failure: the messages of the errors that the msi stand-in returns, in Windows' wording.
 */
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>

#define FORMAT_MESSAGE_FROM_SYSTEM 0x1000u
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_MR_MID_NOT_FOUND 317

void *LocalFree(void *memory)
{
	free(memory);
	return NULL;
}

static const struct { uint32_t code; const char *text; } system_messages[] = {
	{ 6, "The handle is invalid." },
	{ 87, "The parameter is incorrect." },
	{ 234, "More data is available." },
	{ 259, "No more data is available." },
	{ 1605, "This action is only valid for products that are currently installed." },
	{ 1608, "Unknown property." },
	{ 1615, "SQL query syntax invalid or unsupported." },
	{ 1627, "Function failed during execution." },
};

/* Copies the message (ending in CR LF, as Windows' do) into buffer, size characters long; returns its
 * length without the terminator, or 0 with the last error set when there is no such message or no room. */
uint32_t FormatMessageW(uint32_t flags, const void *source, uint32_t messageId, uint32_t languageId, uint16_t *buffer, uint32_t size, void *arguments)
{
	size_t i, n;
	const char *text = NULL;
	for (i = 0; i < sizeof(system_messages) / sizeof(system_messages[0]); i++)
		if ((flags & FORMAT_MESSAGE_FROM_SYSTEM) && system_messages[i].code == messageId)
			text = system_messages[i].text;
	if (text == NULL) { errno = ERROR_MR_MID_NOT_FOUND; return 0; }
	for (n = 0; text[n]; n++);
	if (buffer == NULL || size < n + 3) { errno = ERROR_INSUFFICIENT_BUFFER; return 0; }
	for (i = 0; i < n; i++) buffer[i] = (unsigned char)text[i];
	buffer[n] = '\r';
	buffer[n + 1] = '\n';
	buffer[n + 2] = 0;
	return (uint32_t)(n + 2);
}
