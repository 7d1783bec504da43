/*
 * Stand-in for msi.dll (Windows Installer) on Linux: the calls that WiX DTF (Microsoft.Deployment.
 * WindowsInstaller) makes for the installer custom actions of CaldaVel.MiteTia.Install.CustomActions.
 * Windows Installer is the host that loads custom actions; here a host program creates an install
 * session with MsiStandInCreateSession, declares the database tables it needs with
 * MsiStandInCreateTable and the installed products with MsiStandInSetProductInfo, and hands the
 * session handle to DTF (Session.FromHandle). The session holds properties, one in-memory database
 * (tables of rows, queried through views with "SELECT * FROM T [WHERE [T.]Column=?]"), records, and
 * a log file that the session's messages are written to, as msiexec /l writes its log.
 * MsiStandInGetPropertyName lists the session's properties to the host after an action.
 * Strings cross the interface as UTF-16 (DTF imports these functions with CharSet.Unicode).
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "utf16.h"

typedef uint16_t wchar;

#define ERROR_SUCCESS 0u
#define ERROR_INVALID_HANDLE 6u
#define ERROR_INVALID_PARAMETER 87u
#define ERROR_MORE_DATA 234u
#define ERROR_NO_MORE_ITEMS 259u
#define ERROR_UNKNOWN_PRODUCT 1605u
#define ERROR_UNKNOWN_PROPERTY 1608u
#define ERROR_BAD_QUERY_SYNTAX 1615u
#define ERROR_FUNCTION_FAILED 1627u
#define MSI_NULL_INTEGER ((int32_t)0x80000000)
#define INSTALLSTATE_UNKNOWN (-1)
#define INSTALLSTATE_DEFAULT 5

enum { H_FREE, H_SESSION, H_DATABASE, H_VIEW, H_RECORD };
enum { F_NULL, F_INT, F_STRING };

typedef struct { int kind; int32_t value; wchar *text; } field;
typedef struct { unsigned count; field *fields; } record;		/* fields[0] .. fields[count] */
typedef struct prop { char *name; wchar *value; struct prop *next; } prop;
typedef struct { char *name; char *type; } column;
typedef struct { int deleted; field *fields; } row;			/* fields[1] .. fields[columns] */
typedef struct table { char *name; unsigned columns; column *column; unsigned rows, capacity; row **row; struct table *next; } table;
typedef struct { table *tables; } database;
typedef struct { prop *properties; database *db; FILE *log; } session;
typedef struct { database *db; table *t; unsigned where; row **result; unsigned results, next; } view;
typedef struct product { char *code; prop *info; struct product *next; } product;
typedef struct { int type; void *object; } handle;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static handle *handles;
static unsigned handle_count;
static product *products;

/* ---- strings ---- */

static size_t wlen(const wchar *s) { size_t n = 0; if (s) while (s[n]) n++; return n; }

static wchar *wdup(const wchar *s)
{
	size_t n = wlen(s);
	wchar *d = malloc((n + 1) * sizeof(wchar));
	if (n) memcpy(d, s, n * sizeof(wchar));
	d[n] = 0;
	return d;
}

static int wequal(const wchar *a, const wchar *b) { size_t n = wlen(a); return n == wlen(b) && (n == 0 || !memcmp(a, b, n * sizeof(wchar))); }

static wchar *from_ascii(const char *s)
{
	size_t n = strlen(s), i;
	wchar *d = malloc((n + 1) * sizeof(wchar));
	for (i = 0; i <= n; i++) d[i] = (unsigned char)s[i];
	return d;
}

/* Copies a value into a caller's buffer with the Windows Installer convention: the size counts
 * characters without the terminator; a buffer that is too small gets ERROR_MORE_DATA. */
static unsigned copy_out(const wchar *value, wchar *buffer, uint32_t *size)
{
	size_t n = wlen(value);
	unsigned result = ERROR_SUCCESS;
	if (size == NULL)
		return buffer == NULL ? ERROR_SUCCESS : ERROR_INVALID_PARAMETER;
	if (buffer == NULL || *size <= n) {
		if (buffer != NULL && *size > 0) {
			memcpy(buffer, value, (*size - 1) * sizeof(wchar));
			buffer[*size - 1] = 0;
		}
		result = buffer == NULL ? ERROR_SUCCESS : ERROR_MORE_DATA;
	} else {
		if (n) memcpy(buffer, value, n * sizeof(wchar));
		buffer[n] = 0;
	}
	*size = (uint32_t)n;
	return result;
}

/* ---- handles ---- */

static int32_t new_handle(int type, void *object)
{
	unsigned i;
	for (i = 1; i < handle_count; i++)
		if (handles[i].type == H_FREE)
			break;
	if (i >= handle_count) {
		unsigned count = handle_count ? handle_count * 2 : 64;
		handles = realloc(handles, count * sizeof(handle));
		memset(handles + handle_count, 0, (count - handle_count) * sizeof(handle));
		handle_count = count;
		if (i == 0) i = 1;
	}
	handles[i].type = type;
	handles[i].object = object;
	return (int32_t)i;
}

static void *get(int32_t h, int type)
{
	if (h <= 0 || (unsigned)h >= handle_count || handles[h].type != type)
		return NULL;
	return handles[h].object;
}

/* ---- properties ---- */

static prop **find_prop(prop **list, const char *name)
{
	for (; *list; list = &(*list)->next)
		if (!strcmp((*list)->name, name))
			return list;
	return list;
}

static const wchar *prop_get(prop *list, const char *name)
{
	prop **p = find_prop(&list, name);
	return *p ? (*p)->value : NULL;
}

static void prop_set(prop **list, const char *name, const wchar *value)
{
	prop **p = find_prop(list, name);
	if (value == NULL || value[0] == 0) {		/* an empty value removes the property */
		if (*p) { prop *gone = *p; *p = gone->next; free(gone->name); free(gone->value); free(gone); }
		return;
	}
	if (*p == NULL) {
		*p = calloc(1, sizeof(prop));
		(*p)->name = strdup(name);
	} else
		free((*p)->value);
	(*p)->value = wdup(value);
}

/* ---- fields and records ---- */

static void field_clear(field *f) { free(f->text); f->text = NULL; f->kind = F_NULL; f->value = 0; }

static void field_copy(field *to, const field *from)
{
	field_clear(to);
	to->kind = from->kind;
	to->value = from->value;
	to->text = from->text ? wdup(from->text) : NULL;
}

static record *record_new(unsigned count)
{
	record *r = calloc(1, sizeof(record));
	r->count = count;
	r->fields = calloc(count + 1, sizeof(field));
	return r;
}

static void record_free(record *r)
{
	unsigned i;
	for (i = 0; i <= r->count; i++) field_clear(&r->fields[i]);
	free(r->fields);
	free(r);
}

static int parse_int(const wchar *s, int32_t *value)
{
	char *text = utf16_to_utf8(s), *end;
	long v = strtol(text, &end, 10);
	int ok = *text != 0 && *end == 0;
	free(text);
	if (ok) *value = (int32_t)v;
	return ok;
}

static wchar *field_text(const field *f)
{
	char number[16];
	if (f->kind == F_STRING) return wdup(f->text);
	if (f->kind == F_INT) { snprintf(number, sizeof(number), "%d", f->value); return from_ascii(number); }
	return from_ascii("");
}

static int field_equal(const field *a, const field *b)
{
	wchar *x, *y;
	int equal;
	if (a->kind == F_NULL || b->kind == F_NULL) return a->kind == b->kind;
	if (a->kind == F_INT && b->kind == F_INT) return a->value == b->value;
	x = field_text(a); y = field_text(b);
	equal = wequal(x, y);
	free(x); free(y);
	return equal;
}

/* Formats a record as Windows Installer does for messages: field 0 is the template, [n] is field n
 * and [Name] is a session property; without a template the fields are listed as "n: value". */
static wchar *format_record(session *s, record *r)
{
	size_t cap = 256, len = 0, i;
	wchar *out = malloc(cap * sizeof(wchar));
	const wchar *t = r->fields[0].kind == F_STRING ? r->fields[0].text : NULL;
#define PUT(c) do { if (len + 1 >= cap) out = realloc(out, (cap *= 2) * sizeof(wchar)); out[len++] = (c); } while (0)
	if (t == NULL) {
		for (i = 1; i <= r->count; i++) {
			char head[16];
			wchar *v = field_text(&r->fields[i]);
			size_t k;
			snprintf(head, sizeof(head), "%s%u: ", i > 1 ? " " : "", (unsigned)i);
			for (k = 0; head[k]; k++) PUT((wchar)head[k]);
			for (k = 0; v[k]; k++) PUT(v[k]);
			free(v);
		}
	} else {
		for (i = 0; t[i]; i++) {
			size_t end = i + 1;
			while (t[i] == '[' && t[end] && t[end] != ']' && t[end] != '[') end++;
			if (t[i] == '[' && t[end] == ']' && end > i + 1) {
				wchar *name = malloc((end - i) * sizeof(wchar)), *v = NULL;
				const wchar *pv;
				char *key;
				int32_t n;
				memcpy(name, t + i + 1, (end - i - 1) * sizeof(wchar));
				name[end - i - 1] = 0;
				key = utf16_to_utf8(name);
				if (parse_int(name, &n)) { if (n >= 0 && (unsigned)n <= r->count) v = field_text(&r->fields[n]); }
				else if (s != NULL && (pv = prop_get(s->properties, key)) != NULL) v = wdup(pv);
				if (v) { size_t k; for (k = 0; v[k]; k++) PUT(v[k]); free(v); }
				free(key); free(name);
				i = end;
			} else
				PUT(t[i]);
		}
	}
	out[len] = 0;
#undef PUT
	return out;
}

/* ---- tables and views ---- */

static table *find_table(database *db, const char *name)
{
	table *t;
	for (t = db->tables; t; t = t->next)
		if (!strcmp(t->name, name))
			return t;
	return NULL;
}

static unsigned find_column(table *t, const char *name)
{
	unsigned i;
	for (i = 0; i < t->columns; i++)
		if (!strcmp(t->column[i].name, name))
			return i + 1;
	return 0;
}

/* The first column is the primary key. */
static int find_row(table *t, const field *key)
{
	unsigned i;
	for (i = 0; i < t->rows; i++)
		if (field_equal(&t->row[i]->fields[1], key))
			return (int)i;
	return -1;
}

/* Reads one name, possibly `quoted`, from a query. */
static const char *read_name(const char *p, char *name, size_t size)
{
	size_t n = 0;
	int quoted;
	while (*p == ' ') p++;
	quoted = *p == '`';
	if (quoted) p++;
	while (*p && (quoted ? *p != '`' : (*p != ' ' && *p != '=' && *p != ',')) && n + 1 < size)
		name[n++] = *p++;
	if (quoted && *p == '`') p++;
	name[n] = 0;
	return p;
}

static int keyword(const char **p, const char *word)
{
	size_t n = strlen(word);
	while (**p == ' ') (*p)++;
	if (strncasecmp(*p, word, n) || ((*p)[n] && (*p)[n] != ' ')) return 0;
	*p += n;
	return 1;
}

/* ---- host side: sessions, tables, installed products ---- */

/* Creates an install session with an empty database; its messages are appended to logFile (may be null). */
int32_t MsiStandInCreateSession(const wchar *logFile)
{
	session *s = calloc(1, sizeof(session));
	int32_t h;
	s->db = calloc(1, sizeof(database));
	if (logFile != NULL && logFile[0]) {
		char *path = utf16_to_utf8(logFile);
		s->log = fopen(path, "a");
		free(path);
	}
	pthread_mutex_lock(&lock);
	h = new_handle(H_SESSION, s);
	pthread_mutex_unlock(&lock);
	return h;
}

/* Declares a table: columns is "Name type" pairs separated by tabs, types as in the _Columns table
 * (s72, S38, L255, i2, I2, ...); the first column is the primary key. */
uint32_t MsiStandInCreateTable(int32_t hDatabase, const wchar *name, const wchar *columns)
{
	database *db;
	table *t;
	char *spec, *item, *save = NULL;
	pthread_mutex_lock(&lock);
	db = get(hDatabase, H_DATABASE);
	if (db == NULL) { pthread_mutex_unlock(&lock); return ERROR_INVALID_HANDLE; }
	t = calloc(1, sizeof(table));
	t->name = utf16_to_utf8(name);
	spec = utf16_to_utf8(columns);
	for (item = strtok_r(spec, "\t", &save); item; item = strtok_r(NULL, "\t", &save)) {
		char *space = strchr(item, ' ');
		t->column = realloc(t->column, (t->columns + 1) * sizeof(column));
		t->column[t->columns].type = strdup(space ? space + 1 : "s255");
		if (space) *space = 0;
		t->column[t->columns++].name = strdup(item);
	}
	free(spec);
	t->next = db->tables;
	db->tables = t;
	pthread_mutex_unlock(&lock);
	return ERROR_SUCCESS;
}

/* Records a property of an installed product (VersionString, ProductName, ...); the product is then installed. */
uint32_t MsiStandInSetProductInfo(const wchar *productCode, const wchar *property, const wchar *value)
{
	char *code = utf16_to_utf8(productCode), *name = utf16_to_utf8(property);
	product *p;
	pthread_mutex_lock(&lock);
	for (p = products; p && strcasecmp(p->code, code); p = p->next);
	if (p == NULL) { p = calloc(1, sizeof(product)); p->code = strdup(code); p->next = products; products = p; }
	prop_set(&p->info, name, value);
	pthread_mutex_unlock(&lock);
	free(code); free(name);
	return ERROR_SUCCESS;
}

/* Copies the name of the session's property at index (in the order the properties were first set) into
 * buffer; ERROR_NO_MORE_ITEMS past the last one, as MsiEnum... functions do. */
uint32_t MsiStandInGetPropertyName(int32_t hInstall, uint32_t index, wchar *buffer, uint32_t *size)
{
	session *s;
	prop *p;
	wchar *name;
	unsigned result = ERROR_NO_MORE_ITEMS;
	pthread_mutex_lock(&lock);
	s = get(hInstall, H_SESSION);
	if (s == NULL) { pthread_mutex_unlock(&lock); return ERROR_INVALID_HANDLE; }
	for (p = s->properties; p && index; p = p->next, index--);
	if (p != NULL) {
		name = from_ascii(p->name);
		result = copy_out(name, buffer, size);
		free(name);
	}
	pthread_mutex_unlock(&lock);
	return result;
}

/* ---- handles, properties, messages ---- */

uint32_t MsiCloseHandle(int32_t h)
{
	pthread_mutex_lock(&lock);
	if (h > 0 && (unsigned)h < handle_count) {
		if (handles[h].type == H_RECORD) record_free(handles[h].object);
		else if (handles[h].type == H_VIEW) { free(((view *)handles[h].object)->result); free(handles[h].object); }
		handles[h].type = H_FREE;
		handles[h].object = NULL;
	}
	pthread_mutex_unlock(&lock);
	return ERROR_SUCCESS;
}

uint32_t MsiGetPropertyW(int32_t hInstall, const wchar *name, wchar *buffer, uint32_t *size)
{
	session *s;
	char *key;
	unsigned result;
	pthread_mutex_lock(&lock);
	s = get(hInstall, H_SESSION);
	if (s == NULL) { pthread_mutex_unlock(&lock); return ERROR_INVALID_HANDLE; }
	key = utf16_to_utf8(name);
	result = copy_out(prop_get(s->properties, key), buffer, size);
	free(key);
	pthread_mutex_unlock(&lock);
	return result;
}

uint32_t MsiSetPropertyW(int32_t hInstall, const wchar *name, const wchar *value)
{
	session *s;
	char *key;
	pthread_mutex_lock(&lock);
	s = get(hInstall, H_SESSION);
	if (s == NULL || name == NULL || name[0] == 0) { pthread_mutex_unlock(&lock); return s ? ERROR_INVALID_PARAMETER : ERROR_INVALID_HANDLE; }
	key = utf16_to_utf8(name);
	prop_set(&s->properties, key, value);
	free(key);
	pthread_mutex_unlock(&lock);
	return ERROR_SUCCESS;
}

/* The session runs immediate custom actions only: no run mode (scheduled, rollback, commit) is set. */
int32_t MsiGetMode(int32_t hInstall, uint32_t mode) { return 0; }
uint32_t MsiSetMode(int32_t hInstall, uint32_t mode, int32_t state) { return ERROR_SUCCESS; }
uint16_t MsiGetLanguage(int32_t hInstall) { return 1033; }

int32_t MsiProcessMessage(int32_t hInstall, uint32_t type, int32_t hRecord)
{
	session *s;
	record *r;
	pthread_mutex_lock(&lock);
	s = get(hInstall, H_SESSION);
	r = get(hRecord, H_RECORD);
	if (s == NULL || r == NULL) { pthread_mutex_unlock(&lock); return -1; }
	if (s->log != NULL) {
		wchar *text = format_record(s, r);
		char *line = utf16_to_utf8(text);
		fprintf(s->log, "MSI (s) (%02X): %s\n", (unsigned)(type >> 24), line);
		fflush(s->log);
		free(line); free(text);
	}
	pthread_mutex_unlock(&lock);
	return 1;		/* IDOK */
}

uint32_t MsiFormatRecordW(int32_t hInstall, int32_t hRecord, wchar *buffer, uint32_t *size)
{
	record *r;
	wchar *text;
	unsigned result;
	pthread_mutex_lock(&lock);
	r = get(hRecord, H_RECORD);
	if (r == NULL) { pthread_mutex_unlock(&lock); return ERROR_INVALID_HANDLE; }
	text = format_record(get(hInstall, H_SESSION), r);
	result = copy_out(text, buffer, size);
	free(text);
	pthread_mutex_unlock(&lock);
	return result;
}

int32_t MsiGetLastErrorRecord(void) { return 0; }

/* ---- records ---- */

int32_t MsiCreateRecord(uint32_t count)
{
	int32_t h;
	pthread_mutex_lock(&lock);
	h = new_handle(H_RECORD, record_new(count));
	pthread_mutex_unlock(&lock);
	return h;
}

static field *record_field(int32_t h, uint32_t i)
{
	record *r = get(h, H_RECORD);
	return r != NULL && i <= r->count ? &r->fields[i] : NULL;
}

uint32_t MsiRecordGetFieldCount(int32_t h)
{
	record *r;
	uint32_t n;
	pthread_mutex_lock(&lock);
	r = get(h, H_RECORD);
	n = r ? r->count : (uint32_t)-1;
	pthread_mutex_unlock(&lock);
	return n;
}

int32_t MsiRecordIsNull(int32_t h, uint32_t i)
{
	field *f;
	int32_t null;
	pthread_mutex_lock(&lock);
	f = record_field(h, i);
	null = f == NULL || f->kind == F_NULL;
	pthread_mutex_unlock(&lock);
	return null;
}

uint32_t MsiRecordDataSize(int32_t h, uint32_t i)
{
	field *f;
	uint32_t n = 0;
	pthread_mutex_lock(&lock);
	f = record_field(h, i);
	if (f != NULL) n = f->kind == F_INT ? sizeof(int32_t) : (uint32_t)wlen(f->text);
	pthread_mutex_unlock(&lock);
	return n;
}

int32_t MsiRecordGetInteger(int32_t h, uint32_t i)
{
	field *f;
	int32_t v = MSI_NULL_INTEGER;
	pthread_mutex_lock(&lock);
	f = record_field(h, i);
	if (f != NULL && f->kind == F_INT) v = f->value;
	else if (f != NULL && f->kind == F_STRING && !parse_int(f->text, &v)) v = MSI_NULL_INTEGER;
	pthread_mutex_unlock(&lock);
	return v;
}

uint32_t MsiRecordGetStringW(int32_t h, uint32_t i, wchar *buffer, uint32_t *size)
{
	field *f;
	wchar *text;
	unsigned result;
	pthread_mutex_lock(&lock);
	if (get(h, H_RECORD) == NULL) { pthread_mutex_unlock(&lock); return ERROR_INVALID_HANDLE; }
	f = record_field(h, i);
	text = f ? field_text(f) : from_ascii("");
	result = copy_out(text, buffer, size);
	free(text);
	pthread_mutex_unlock(&lock);
	return result;
}

uint32_t MsiRecordSetInteger(int32_t h, uint32_t i, int32_t value)
{
	field *f;
	pthread_mutex_lock(&lock);
	f = record_field(h, i);
	if (f != NULL) { field_clear(f); if (value != MSI_NULL_INTEGER) { f->kind = F_INT; f->value = value; } }
	pthread_mutex_unlock(&lock);
	return f ? ERROR_SUCCESS : ERROR_INVALID_PARAMETER;
}

uint32_t MsiRecordSetStringW(int32_t h, uint32_t i, const wchar *value)
{
	field *f;
	pthread_mutex_lock(&lock);
	f = record_field(h, i);
	if (f != NULL) { field_clear(f); if (value != NULL && value[0]) { f->kind = F_STRING; f->text = wdup(value); } }
	pthread_mutex_unlock(&lock);
	return f ? ERROR_SUCCESS : ERROR_INVALID_PARAMETER;
}

uint32_t MsiRecordClearData(int32_t h)
{
	record *r;
	unsigned i;
	pthread_mutex_lock(&lock);
	r = get(h, H_RECORD);
	if (r) for (i = 0; i <= r->count; i++) field_clear(&r->fields[i]);
	pthread_mutex_unlock(&lock);
	return r ? ERROR_SUCCESS : ERROR_INVALID_HANDLE;
}

/* ---- database and views ---- */

int32_t MsiGetActiveDatabase(int32_t hInstall)
{
	session *s;
	int32_t h = 0;
	pthread_mutex_lock(&lock);
	s = get(hInstall, H_SESSION);
	if (s) h = new_handle(H_DATABASE, s->db);
	pthread_mutex_unlock(&lock);
	return h;
}

uint32_t MsiDatabaseOpenViewW(int32_t hDatabase, const wchar *query, int32_t *hView)
{
	database *db;
	char *sql, name[128], column[128];
	const char *p;
	table *t;
	view *v;
	unsigned where = 0;
	pthread_mutex_lock(&lock);
	db = get(hDatabase, H_DATABASE);
	if (db == NULL) { pthread_mutex_unlock(&lock); return ERROR_INVALID_HANDLE; }
	sql = utf16_to_utf8(query);
	p = sql;
	if (!keyword(&p, "SELECT") || !keyword(&p, "*") || !keyword(&p, "FROM")) goto bad;
	p = read_name(p, name, sizeof(name));
	if ((t = find_table(db, name)) == NULL) goto bad;
	if (keyword(&p, "WHERE")) {
		char *dot;
		p = read_name(p, column, sizeof(column));
		dot = strchr(column, '.');
		if (dot != NULL && (size_t)(dot - column) == strlen(name) && !strncmp(column, name, strlen(name)))
			memmove(column, dot + 1, strlen(dot));
		while (*p == ' ') p++;
		if (*p++ != '=' || (where = find_column(t, column)) == 0) goto bad;
		while (*p == ' ') p++;
		if (*p++ != '?') goto bad;
	}
	while (*p == ' ') p++;
	if (*p) goto bad;
	free(sql);
	v = calloc(1, sizeof(view));
	v->db = db;
	v->t = t;
	v->where = where;
	*hView = new_handle(H_VIEW, v);
	pthread_mutex_unlock(&lock);
	return ERROR_SUCCESS;
bad:
	free(sql);
	pthread_mutex_unlock(&lock);
	return ERROR_BAD_QUERY_SYNTAX;
}

uint32_t MsiViewExecute(int32_t hView, int32_t hRecord)
{
	view *v;
	record *params;
	unsigned i;
	pthread_mutex_lock(&lock);
	v = get(hView, H_VIEW);
	params = get(hRecord, H_RECORD);
	if (v == NULL || (v->where && (params == NULL || params->count < 1))) { pthread_mutex_unlock(&lock); return v ? ERROR_INVALID_PARAMETER : ERROR_INVALID_HANDLE; }
	free(v->result);
	v->result = malloc((v->t->rows + 1) * sizeof(row *));
	v->results = v->next = 0;
	for (i = 0; i < v->t->rows; i++)
		if (!v->where || field_equal(&v->t->row[i]->fields[v->where], &params->fields[1]))
			v->result[v->results++] = v->t->row[i];
	pthread_mutex_unlock(&lock);
	return ERROR_SUCCESS;
}

uint32_t MsiViewFetch(int32_t hView, int32_t *hRecord)
{
	view *v;
	record *r;
	unsigned i;
	pthread_mutex_lock(&lock);
	v = get(hView, H_VIEW);
	if (v == NULL) { pthread_mutex_unlock(&lock); return ERROR_INVALID_HANDLE; }
	while (v->next < v->results && v->result[v->next]->deleted) v->next++;
	if (v->next >= v->results) { pthread_mutex_unlock(&lock); return ERROR_NO_MORE_ITEMS; }
	r = record_new(v->t->columns);
	for (i = 1; i <= v->t->columns; i++) field_copy(&r->fields[i], &v->result[v->next]->fields[i]);
	v->next++;
	*hRecord = new_handle(H_RECORD, r);
	pthread_mutex_unlock(&lock);
	return ERROR_SUCCESS;
}

/* Modify modes: -1 seek, 0 refresh, 1 insert, 2 update, 3 assign, 4 replace, 5 merge, 6 delete, 7 insert temporary. */
uint32_t MsiViewModify(int32_t hView, int32_t mode, int32_t hRecord)
{
	view *v;
	record *r;
	table *t;
	int at;
	unsigned i, result = ERROR_SUCCESS;
	pthread_mutex_lock(&lock);
	v = get(hView, H_VIEW);
	r = get(hRecord, H_RECORD);
	if (v == NULL || r == NULL) { pthread_mutex_unlock(&lock); return ERROR_INVALID_HANDLE; }
	t = v->t;
	if (r->count < 1) { pthread_mutex_unlock(&lock); return ERROR_INVALID_PARAMETER; }
	at = find_row(t, &r->fields[1]);
	switch (mode) {
	case -1: case 0:
		if (at < 0) { result = ERROR_FUNCTION_FAILED; break; }
		for (i = 1; i <= t->columns && i <= r->count; i++) field_copy(&r->fields[i], &t->row[at]->fields[i]);
		break;
	case 1: case 7: case 3: case 4: case 5: case 2:
		if ((mode == 1 || mode == 7) && at >= 0) { result = ERROR_FUNCTION_FAILED; break; }
		if (mode == 2 && at < 0) { result = ERROR_FUNCTION_FAILED; break; }
		if (at < 0) {
			if (t->rows == t->capacity) t->row = realloc(t->row, (t->capacity = t->capacity ? t->capacity * 2 : 16) * sizeof(row *));
			t->row[t->rows] = calloc(1, sizeof(row));
			t->row[t->rows]->fields = calloc(t->columns + 1, sizeof(field));
			at = (int)t->rows++;
		}
		for (i = 1; i <= t->columns; i++) {
			if (i <= r->count) field_copy(&t->row[at]->fields[i], &r->fields[i]);
			else field_clear(&t->row[at]->fields[i]);
		}
		break;
	case 6:
		if (at < 0) { result = ERROR_FUNCTION_FAILED; break; }
		t->row[at]->deleted = 1;		/* views that fetched it skip it; the row stays allocated for them */
		memmove(&t->row[at], &t->row[at + 1], (t->rows - at - 1) * sizeof(row *));
		t->rows--;
		break;
	default:
		result = ERROR_INVALID_PARAMETER;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

int32_t MsiViewGetErrorW(int32_t hView, wchar *buffer, uint32_t *size)
{
	wchar empty = 0;
	copy_out(&empty, buffer, size);
	return 0;		/* MSIDBERROR_NOERROR */
}

/* Column info: 0 names, 1 types. */
uint32_t MsiViewGetColumnInfo(int32_t hView, uint32_t kind, int32_t *hRecord)
{
	view *v;
	record *r;
	unsigned i;
	pthread_mutex_lock(&lock);
	v = get(hView, H_VIEW);
	if (v == NULL || kind > 1) { pthread_mutex_unlock(&lock); return v ? ERROR_INVALID_PARAMETER : ERROR_INVALID_HANDLE; }
	r = record_new(v->t->columns);
	for (i = 1; i <= v->t->columns; i++) {
		r->fields[i].kind = F_STRING;
		r->fields[i].text = from_ascii(kind == 0 ? v->t->column[i - 1].name : v->t->column[i - 1].type);
	}
	*hRecord = new_handle(H_RECORD, r);
	pthread_mutex_unlock(&lock);
	return ERROR_SUCCESS;
}

/* ---- installed products ---- */

static product *find_product(const wchar *productCode)
{
	char *code = utf16_to_utf8(productCode);
	product *p;
	for (p = products; p && strcasecmp(p->code, code); p = p->next);
	free(code);
	return p;
}

int32_t MsiQueryProductStateW(const wchar *productCode)
{
	int32_t state;
	pthread_mutex_lock(&lock);
	state = find_product(productCode) ? INSTALLSTATE_DEFAULT : INSTALLSTATE_UNKNOWN;
	pthread_mutex_unlock(&lock);
	return state;
}

uint32_t MsiGetProductInfoW(const wchar *productCode, const wchar *property, wchar *buffer, uint32_t *size)
{
	product *p;
	char *name;
	const wchar *value;
	unsigned result;
	pthread_mutex_lock(&lock);
	p = find_product(productCode);
	if (p == NULL) { pthread_mutex_unlock(&lock); return ERROR_UNKNOWN_PRODUCT; }
	name = utf16_to_utf8(property);
	value = prop_get(p->info, name);
	free(name);
	result = value ? copy_out(value, buffer, size) : ERROR_UNKNOWN_PROPERTY;
	pthread_mutex_unlock(&lock);
	return result;
}

uint32_t MsiGetProductInfoExW(const wchar *productCode, const wchar *userSid, int32_t context, const wchar *property, wchar *buffer, uint32_t *size)
{
	return MsiGetProductInfoW(productCode, property, buffer, size);
}
