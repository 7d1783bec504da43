/*
 * Stand-in for advapi32.dll on Linux: the service control manager and the service security calls that
 * Mono's ServiceController (Win32ServiceController) and NativeObjectSecurity make, for the installer
 * custom actions that start, stop and secure a service (ATS_StartService, ATS_StopService,
 * ATS_ModifyServiceAcl). The services are the entries of the folder named by WINDOWS_SERVICES_DIR: the
 * first line of "<name>.service" is the service's command line (its binary path on Windows; quotes and
 * variables as in the shell, no command substitution). StartService runs it as a process of its own
 * session, with no console, and keeps its process id in "<name>.pid"; the service runs while that
 * process lives. ControlService(SERVICE_CONTROL_STOP) sends SIGTERM to its process group (mono-service
 * stops a service on SIGTERM: run it with --no-daemon). A service's display name is its name. The
 * security descriptor of a service is kept in self-relative form in "<name>.security"; without one,
 * SYSTEM owns the service and SYSTEM and Administrators have all access, as for a newly created service.
 * Strings cross the interface as UTF-16 (Mono imports these functions with CharSet.Unicode); errors are
 * left in errno, where Mono reads the last error from on Linux.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <signal.h>
#include <spawn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>
#include <wordexp.h>
#include "utf16.h"

typedef uint16_t wchar;

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_BAD_FORMAT 11
#define ERROR_NOT_SUPPORTED 50
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_NAME 123
#define ERROR_INVALID_LEVEL 124
#define ERROR_INVALID_SERVICE_CONTROL 1052
#define ERROR_SERVICE_ALREADY_RUNNING 1056
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_SERVICE_NOT_ACTIVE 1062
#define ERROR_DATABASE_DOES_NOT_EXIST 1065

#define SERVICE_WIN32_OWN_PROCESS 0x10
#define SERVICE_STOPPED 1
#define SERVICE_STOP_PENDING 3
#define SERVICE_RUNNING 4
#define SERVICE_ACCEPT_STOP 1
#define SERVICE_CONTROL_STOP 1
#define SE_SERVICE 2

extern char **environ;

static int fail(int error) { errno = error; return 0; }

/* ---- service entries ---- */

/* "<folder>/<name>" of the service (UTF-16 name), or NULL with the error in errno. */
static char *service_base(const wchar *name)
{
	const char *folder = getenv("WINDOWS_SERVICES_DIR");
	char *utf8, *base = NULL;

	if (folder == NULL || folder[0] == 0)
		return fail(ERROR_DATABASE_DOES_NOT_EXIST), NULL;
	utf8 = utf16_to_utf8(name);
	if (utf8 == NULL)
		return NULL;
	if (utf8[0] == 0 || strpbrk(utf8, "/\\") != NULL)
		fail(ERROR_INVALID_NAME);
	else if (asprintf(&base, "%s/%s", folder, utf8) < 0)
		base = NULL;
	free(utf8);
	return base;
}

/* Reads "<base><suffix>" into buffer (NUL-terminated); the byte count, or -1. */
static long read_entry(const char *base, const char *suffix, void *buffer, size_t size)
{
	char path[PATH_MAX];
	FILE *f;
	size_t n;

	snprintf(path, sizeof(path), "%s%s", base, suffix);
	if ((f = fopen(path, "rb")) == NULL)
		return -1;
	n = fread(buffer, 1, size - 1, f);
	fclose(f);
	((char *)buffer)[n] = 0;
	return (long)n;
}

static int write_entry(const char *base, const char *suffix, const void *data, size_t size)
{
	char path[PATH_MAX];
	FILE *f;
	int ok;

	snprintf(path, sizeof(path), "%s%s", base, suffix);
	if ((f = fopen(path, "wb")) == NULL)
		return 0;
	ok = fwrite(data, 1, size, f) == size;
	return fclose(f) == 0 && ok;
}

static int exists(const char *base)
{
	char path[PATH_MAX];
	snprintf(path, sizeof(path), "%s.service", base);
	return access(path, F_OK) == 0;
}

/* The process id of the running service, or 0 when it is stopped. */
static pid_t service_pid(const char *base)
{
	char text[64], *state;
	long pid;

	if (read_entry(base, ".pid", text, sizeof(text)) <= 0 || (pid = strtol(text, NULL, 10)) <= 0)
		return 0;
	waitpid((pid_t)pid, NULL, WNOHANG);	/* a service this process started is reaped when it ends */
	snprintf(text, sizeof(text), "/proc/%ld/stat", pid);
	if (read_entry(text, "", text, sizeof(text)) <= 0 || (state = strrchr(text, ')')) == NULL)
		return 0;
	return state[1] == ' ' && state[2] != 'Z' && state[2] != 'X' ? (pid_t)pid : 0;
}

/* ---- service control manager ---- */

void *OpenSCManagerW(const wchar *machine, const wchar *database, uint32_t rights)
{
	const char *folder = getenv("WINDOWS_SERVICES_DIR");

	if (folder == NULL || folder[0] == 0 || access(folder, F_OK) != 0)
		return fail(ERROR_DATABASE_DOES_NOT_EXIST), NULL;
	return strdup(folder);
}

void *OpenServiceW(void *manager, const wchar *name, uint32_t rights)
{
	char *base;

	if (manager == NULL)
		return fail(ERROR_INVALID_HANDLE), NULL;
	if ((base = service_base(name)) == NULL)
		return NULL;
	if (!exists(base)) {
		free(base);
		return fail(ERROR_SERVICE_DOES_NOT_EXIST), NULL;
	}
	return base;
}

int CloseServiceHandle(void *handle)
{
	if (handle == NULL)
		return fail(ERROR_INVALID_HANDLE);
	free(handle);
	return 1;
}

/* The key name and the display name of a service are its name. */
static int copy_name(void *manager, const wchar *name, wchar *buffer, uint32_t *length)
{
	char *base = service_base(name);
	uint32_t n = 0;
	int found;

	if (base == NULL)
		return 0;
	found = exists(base);
	free(base);
	if (!found)
		return fail(ERROR_SERVICE_DOES_NOT_EXIST);
	while (name[n])
		n++;
	if (buffer == NULL || *length <= n) {
		*length = n;
		return fail(ERROR_INSUFFICIENT_BUFFER);
	}
	memcpy(buffer, name, (n + 1) * sizeof(wchar));
	*length = n;
	return 1;
}

int GetServiceKeyNameW(void *manager, const wchar *displayName, wchar *buffer, uint32_t *length)
{
	return copy_name(manager, displayName, buffer, length);
}

int GetServiceDisplayNameW(void *manager, const wchar *serviceName, wchar *buffer, uint32_t *length)
{
	return copy_name(manager, serviceName, buffer, length);
}

int QueryServiceStatusEx(void *service, int level, uint32_t *status, int size, int *needed)
{
	pid_t pid;

	if (service == NULL)
		return fail(ERROR_INVALID_HANDLE);
	if (level != 0)
		return fail(ERROR_INVALID_LEVEL);
	*needed = 9 * sizeof(uint32_t);
	if (status == NULL || size < *needed)
		return fail(ERROR_INSUFFICIENT_BUFFER);
	pid = service_pid(service);
	memset(status, 0, 9 * sizeof(uint32_t));
	status[0] = SERVICE_WIN32_OWN_PROCESS;
	status[1] = pid ? SERVICE_RUNNING : SERVICE_STOPPED;
	status[2] = pid ? SERVICE_ACCEPT_STOP : 0;
	status[7] = (uint32_t)pid;
	return 1;
}

/* The arguments are for the service's main function, which a process run from a command line has not. */
int StartServiceW(void *service, int argc, void **argv)
{
	char command[4096], text[32];
	posix_spawn_file_actions_t files;
	posix_spawnattr_t attributes;
	wordexp_t words;
	pid_t pid;
	int error;

	if (service == NULL)
		return fail(ERROR_INVALID_HANDLE);
	if (service_pid(service))
		return fail(ERROR_SERVICE_ALREADY_RUNNING);
	if (read_entry(service, ".service", command, sizeof(command)) < 0)
		return fail(ERROR_SERVICE_DOES_NOT_EXIST);
	command[strcspn(command, "\r\n")] = 0;
	if (wordexp(command, &words, WRDE_NOCMD) != 0)
		return fail(ERROR_BAD_FORMAT);
	if (words.we_wordc == 0) {
		wordfree(&words);
		return fail(ERROR_BAD_FORMAT);
	}
	posix_spawn_file_actions_init(&files);
	posix_spawn_file_actions_addopen(&files, 0, "/dev/null", O_RDWR, 0);
	posix_spawn_file_actions_adddup2(&files, 0, 1);
	posix_spawn_file_actions_adddup2(&files, 0, 2);
	posix_spawnattr_init(&attributes);
	posix_spawnattr_setflags(&attributes, POSIX_SPAWN_SETSID);
	error = posix_spawnp(&pid, words.we_wordv[0], &files, &attributes, words.we_wordv, environ);
	posix_spawnattr_destroy(&attributes);
	posix_spawn_file_actions_destroy(&files);
	wordfree(&words);
	if (error != 0)
		return fail(ERROR_FILE_NOT_FOUND);
	snprintf(text, sizeof(text), "%d\n", (int)pid);
	write_entry(service, ".pid", text, strlen(text));
	return 1;
}

int ControlService(void *service, uint32_t control, uint32_t *status)
{
	pid_t pid;

	if (service == NULL)
		return fail(ERROR_INVALID_HANDLE);
	if (control != SERVICE_CONTROL_STOP)
		return fail(ERROR_INVALID_SERVICE_CONTROL);
	if ((pid = service_pid(service)) == 0)
		return fail(ERROR_SERVICE_NOT_ACTIVE);
	kill(-pid, SIGTERM);	/* the service leads its own session and process group */
	memset(status, 0, 7 * sizeof(uint32_t));
	status[0] = SERVICE_WIN32_OWN_PROCESS;
	status[1] = SERVICE_STOP_PENDING;
	return 1;
}

/* ---- service security ---- */

#define OWNER_SECURITY_INFORMATION 1
#define GROUP_SECURITY_INFORMATION 2
#define DACL_SECURITY_INFORMATION 4
#define SACL_SECURITY_INFORMATION 8
#define PROTECTED_DACL_SECURITY_INFORMATION 0x80000000u
#define PROTECTED_SACL_SECURITY_INFORMATION 0x40000000u
#define UNPROTECTED_DACL_SECURITY_INFORMATION 0x20000000u
#define UNPROTECTED_SACL_SECURITY_INFORMATION 0x10000000u
#define SE_DACL_PRESENT 0x0004
#define SE_SACL_PRESENT 0x0010
#define SE_DACL_PROTECTED 0x1000
#define SE_SACL_PROTECTED 0x2000
#define SE_SELF_RELATIVE 0x8000

/* Parts of a self-relative security descriptor, in the order of their offsets in its header. */
enum { OWNER, GROUP, SACL, DACL, PARTS };
static const uint32_t part_information[PARTS] = { OWNER_SECURITY_INFORMATION, GROUP_SECURITY_INFORMATION, SACL_SECURITY_INFORMATION, DACL_SECURITY_INFORMATION };

static const uint8_t default_descriptor[] = {
	1, 0, 0x04, 0x80, 20, 0, 0, 0, 32, 0, 0, 0, 0, 0, 0, 0, 44, 0, 0, 0,		/* self-relative, DACL present */
	1, 1, 0, 0, 0, 0, 0, 5, 18, 0, 0, 0,						/* owner S-1-5-18 (SYSTEM) */
	1, 1, 0, 0, 0, 0, 0, 5, 18, 0, 0, 0,						/* group S-1-5-18 */
	2, 0, 52, 0, 2, 0, 0, 0,							/* DACL: 52 bytes, 2 entries */
	0, 0, 20, 0, 0xFF, 0x01, 0x0F, 0, 1, 1, 0, 0, 0, 0, 0, 5, 18, 0, 0, 0,		/* allow SERVICE_ALL_ACCESS to SYSTEM */
	0, 0, 24, 0, 0xFF, 0x01, 0x0F, 0, 1, 2, 0, 0, 0, 0, 0, 5, 32, 0, 0, 0, 0x20, 2, 0, 0	/* and to BUILTIN\Administrators */
};

static uint32_t u32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
static void put32(uint8_t *p, uint32_t v) { p[0] = (uint8_t)v; p[1] = (uint8_t)(v >> 8); p[2] = (uint8_t)(v >> 16); p[3] = (uint8_t)(v >> 24); }

/* Length of a SID (owner, group) or an ACL (SACL, DACL). */
static size_t part_length(int part, const uint8_t *p)
{
	return part == OWNER || part == GROUP ? 8 + 4 * (size_t)p[1] : (size_t)(p[2] | p[3] << 8);
}

static const uint8_t *part_of(const uint8_t *descriptor, int part)
{
	uint32_t offset = u32(descriptor + 4 + 4 * part);
	return offset ? descriptor + offset : NULL;
}

/* A self-relative descriptor of the given parts (NULL ones left out) and control flags; malloc'ed. */
static uint8_t *compose(const uint8_t *parts[PARTS], uint16_t control)
{
	size_t size = 20, length;
	uint8_t *descriptor;
	int i;

	for (i = 0; i < PARTS; i++)
		if (parts[i])
			size += part_length(i, parts[i]);
	if ((descriptor = calloc(1, size)) == NULL)
		return NULL;
	descriptor[0] = 1;
	control = (uint16_t)(control | SE_SELF_RELATIVE);
	descriptor[2] = (uint8_t)control;
	descriptor[3] = (uint8_t)(control >> 8);
	for (i = 0, size = 20; i < PARTS; i++)
		if (parts[i]) {
			put32(descriptor + 4 + 4 * i, (uint32_t)size);
			memcpy(descriptor + size, parts[i], length = part_length(i, parts[i]));
			size += length;
		}
	return descriptor;
}

/* The service's stored descriptor (or the default one) into buffer; 0 or an error code. */
static uint32_t load_descriptor(const wchar *name, int type, char **base, uint8_t *buffer, size_t size)
{
	if (type != SE_SERVICE)
		return ERROR_NOT_SUPPORTED;
	if ((*base = service_base(name)) == NULL)
		return (uint32_t)errno;
	if (!exists(*base)) {
		free(*base);
		return ERROR_SERVICE_DOES_NOT_EXIST;
	}
	if (read_entry(*base, ".security", buffer, size) < 20)
		memcpy(buffer, default_descriptor, sizeof(default_descriptor));
	return 0;
}

int IsValidSecurityDescriptor(const uint8_t *descriptor)
{
	return descriptor != NULL && descriptor[0] == 1 && (descriptor[3] << 8 & SE_SELF_RELATIVE);
}

uint32_t GetSecurityDescriptorLength(const uint8_t *descriptor)
{
	size_t length = 20, end;
	int i;

	for (i = 0; i < PARTS; i++)
		if (part_of(descriptor, i) && (end = (size_t)(part_of(descriptor, i) - descriptor) + part_length(i, part_of(descriptor, i))) > length)
			length = end;
	return (uint32_t)length;
}

uint32_t GetNamedSecurityInfoW(const wchar *name, int type, uint32_t information, const uint8_t **owner, const uint8_t **group,
	const uint8_t **dacl, const uint8_t **sacl, uint8_t **descriptor)
{
	uint8_t stored[65536];
	const uint8_t *parts[PARTS];
	char *base;
	uint32_t error = load_descriptor(name, type, &base, stored, sizeof(stored));
	uint8_t *result;
	uint16_t control;
	int i;

	if (error)
		return error;
	free(base);
	for (i = 0; i < PARTS; i++)
		parts[i] = information & part_information[i] ? part_of(stored, i) : NULL;
	control = (uint16_t)(stored[2] | stored[3] << 8);
	if (!(information & DACL_SECURITY_INFORMATION)) control &= (uint16_t)~(SE_DACL_PRESENT | SE_DACL_PROTECTED);
	if (!(information & SACL_SECURITY_INFORMATION)) control &= (uint16_t)~(SE_SACL_PRESENT | SE_SACL_PROTECTED);
	if ((result = compose(parts, control)) == NULL)
		return ERROR_NOT_SUPPORTED;
	if (owner) *owner = part_of(result, OWNER);
	if (group) *group = part_of(result, GROUP);
	if (dacl) *dacl = part_of(result, DACL);
	if (sacl) *sacl = part_of(result, SACL);
	if (descriptor) *descriptor = result;
	else free(result);
	return 0;
}

uint32_t SetNamedSecurityInfoW(const wchar *name, int type, uint32_t information, const uint8_t *owner, const uint8_t *group,
	const uint8_t *dacl, const uint8_t *sacl)
{
	uint8_t stored[65536], *result;
	const uint8_t *given[PARTS] = { owner, group, sacl, dacl }, *parts[PARTS];
	char *base;
	uint32_t error = load_descriptor(name, type, &base, stored, sizeof(stored));
	uint16_t control;
	int i, ok;

	if (error)
		return error;
	for (i = 0; i < PARTS; i++)
		parts[i] = information & part_information[i] ? given[i] : part_of(stored, i);
	control = (uint16_t)(stored[2] | stored[3] << 8);
	if (information & DACL_SECURITY_INFORMATION)
		control = (uint16_t)(dacl ? control | SE_DACL_PRESENT : control & ~SE_DACL_PRESENT);
	if (information & SACL_SECURITY_INFORMATION)
		control = (uint16_t)(sacl ? control | SE_SACL_PRESENT : control & ~SE_SACL_PRESENT);
	if (information & PROTECTED_DACL_SECURITY_INFORMATION) control |= SE_DACL_PROTECTED;
	if (information & UNPROTECTED_DACL_SECURITY_INFORMATION) control &= (uint16_t)~SE_DACL_PROTECTED;
	if (information & PROTECTED_SACL_SECURITY_INFORMATION) control |= SE_SACL_PROTECTED;
	if (information & UNPROTECTED_SACL_SECURITY_INFORMATION) control &= (uint16_t)~SE_SACL_PROTECTED;
	if ((result = compose(parts, control)) == NULL) {
		free(base);
		return ERROR_NOT_SUPPORTED;
	}
	ok = write_entry(base, ".security", result, GetSecurityDescriptorLength(result));
	free(result);
	free(base);
	return ok ? 0 : ERROR_INVALID_PARAMETER;
}
