/*
 * Stand-in for shell32.dll SHGetSpecialFolderPath on Linux, for the installer custom actions
 * (ATS_GetSpecialFolder), which ask for the folders .NET does not name. CSIDL_COMMON_DOCUMENTS
 * ("All Users\Documents", the documents shared by every user) is the XDG public share folder:
 * $XDG_PUBLICSHARE_DIR, else $HOME/Public. Other folders are not known here and are refused.
 */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define CSIDL_COMMON_DOCUMENTS 46
#define MAX_PATH 260

int SHGetSpecialFolderPathA(void *owner, char *path, int folder, int create)
{
	const char *value;
	char buffer[MAX_PATH];

	if (path == NULL)
		return 0;
	path[0] = 0;
	if (folder != CSIDL_COMMON_DOCUMENTS)
		return 0;
	value = getenv("XDG_PUBLICSHARE_DIR");
	if (value == NULL || value[0] == 0) {
		const char *home = getenv("HOME");
		if (home == NULL)
			return 0;
		snprintf(buffer, sizeof(buffer), "%s/Public", home);
		value = buffer;
	}
	if (strlen(value) >= MAX_PATH)
		return 0;
	if (create && mkdir(value, 0755) != 0 && errno != EEXIST)
		return 0;
	strcpy(path, value);
	return 1;
}
