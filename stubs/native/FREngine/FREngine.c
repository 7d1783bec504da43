/*
 * Stand-in for FREngine.dll, the ABBYY FineReader Engine (not available on this platform, and licensed per runtime).
 * InitializeEngine loads an engine object (COM, dual interface IEngine) that answers its data folder (Path) and
 * creates a language database (ILanguageDatabase) that loads nothing. The engine recognises nothing: it holds no
 * recognition objects (pages, layouts, parameters), so every call that would open an image for text or barcode
 * recognition answers E_NOTIMPL and no text or barcode is read with it.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define S_OK 0
#define E_NOTIMPL ((int)0x80004001)
#define E_NOINTERFACE ((int)0x80004002)
#define E_POINTER ((int)0x80004003)
#define E_FAIL ((int)0x80004005)

typedef struct { uint32_t Data1; uint16_t Data2; uint16_t Data3; uint8_t Data4[8]; } GUID;

static const GUID IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IDispatch = { 0x00020400, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IEngine = { 0x12001031, 0x0000, 0x1056, { 0x97, 0x6E, 0x00, 0x80, 0x48, 0xD5, 0x3A, 0xE3 } };
static const GUID IID_ILanguageDatabase = { 0x12001055, 0x0000, 0x1056, { 0x97, 0x6E, 0x00, 0x80, 0x48, 0xD5, 0x3A, 0xE3 } };

typedef int (*Method)();

/* A COM object of the stand-in: its vtable, its interface and its reference count */
typedef struct {
	const Method *vtable;
	const GUID *iid;
	int refs;
} Object;

/* A BSTR: UTF-16 characters preceded by their length in bytes */
static uint16_t *bstr_copy(const uint16_t *source)
{
	uint32_t bytes = source != NULL ? ((const uint32_t *)source)[-1] : 0;
	char *block = malloc(4 + bytes + 2);
	if (block == NULL)
		return NULL;
	*(uint32_t *)block = bytes;
	if (bytes > 0)
		memcpy(block + 4, source, bytes);
	memset(block + 4 + bytes, 0, 2);
	return (uint16_t *)(block + 4);
}

static int QueryInterface(Object *self, const GUID *iid, void **result)
{
	if (result == NULL)
		return E_POINTER;
	if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) == 0 || memcmp(iid, &IID_IDispatch, sizeof(GUID)) == 0
		|| memcmp(iid, self->iid, sizeof(GUID)) == 0) {
		self->refs++;
		*result = self;
		return S_OK;
	}
	*result = NULL;
	return E_NOINTERFACE;
}

static int AddRef(Object *self)
{
	return ++self->refs;
}

static int Release(Object *self)
{
	return self->refs > 0 ? --self->refs : 0;
}

/* IDispatch: the callers bind early, through the vtable */
static int NotImplemented(void)
{
	return E_NOTIMPL;
}

static uint16_t *g_path = NULL;

static int Engine_get_Path(Object *self, uint16_t **path)
{
	if (path == NULL)
		return E_POINTER;
	*path = bstr_copy(g_path);
	return S_OK;
}

/* ILanguageDatabase: LoadFrom finds no user languages; no text language is created */
static int LanguageDatabase_LoadFrom(Object *self, const uint16_t *folder)
{
	return S_OK;
}

static const Method LanguageDatabaseVtable[] = {
	(Method)QueryInterface, (Method)AddRef, (Method)Release,
	NotImplemented, NotImplemented, NotImplemented, NotImplemented,
	(Method)LanguageDatabase_LoadFrom,	/* LoadFrom */
	NotImplemented,				/* CreateTextLanguage */
	NotImplemented				/* CreateCompoundTextLanguage */
};

static Object g_languageDatabase = { LanguageDatabaseVtable, &IID_ILanguageDatabase, 0 };

static int Engine_CreateLanguageDatabase(Object *self, Object **database)
{
	if (database == NULL)
		return E_POINTER;
	g_languageDatabase.refs++;
	*database = &g_languageDatabase;
	return S_OK;
}

static const Method EngineVtable[] = {
	(Method)QueryInterface, (Method)AddRef, (Method)Release,
	NotImplemented, NotImplemented, NotImplemented, NotImplemented,
	(Method)Engine_get_Path,		/* Path */
	NotImplemented,				/* PredefinedLanguages */
	NotImplemented,				/* AvailablePredefinedLanguages */
	NotImplemented,				/* CreatePageAnalysisParams */
	NotImplemented,				/* CreateSynthesisParamsForPage */
	NotImplemented,				/* CreateObjectsExtractionParams */
	NotImplemented,				/* CreatePrepareImageMode */
	NotImplemented,				/* CreateRegion */
	NotImplemented,				/* CreateImageModification */
	NotImplemented,				/* CreateCharParams */
	(Method)Engine_CreateLanguageDatabase,	/* CreateLanguageDatabase */
	NotImplemented,				/* CreateFRDocument */
	NotImplemented,				/* OpenBitmapBits */
	NotImplemented				/* StartLogging */
};

static Object g_engine = { EngineVtable, &IID_IEngine, 0 };

int InitializeEngine(const uint16_t *customerProjectId, const uint16_t *licensePath, const uint16_t *licensePassword,
	const uint16_t *dataFolder, const uint16_t *tempFolder, short isSharedCpuCoresMode, void **engine)
{
	if (engine == NULL)
		return E_POINTER;
	free(g_path != NULL ? (char *)g_path - 4 : NULL);
	g_path = bstr_copy(dataFolder);
	g_engine.refs++;
	*engine = &g_engine;
	return S_OK;
}

int DeinitializeEngine(void)
{
	return S_OK;
}
