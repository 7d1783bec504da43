/*
 * Stand-in for FREngine.dll, the ABBYY FineReader Engine (not available on this platform, and licensed per runtime).
 * InitializeEngine always fails, so the engine is reported as not loaded and no text or barcode is read with it.
 */
#include <stddef.h>

#define E_FAIL ((int)0x80004005)
#define S_OK 0

int InitializeEngine(const void *customerProjectId, const void *licensePath, const void *licensePassword,
	const void *dataFolder, const void *tempFolder, short isSharedCpuCoresMode, void **engine)
{
	if (engine != NULL)
		*engine = NULL;
	return E_FAIL;
}

int DeinitializeEngine(void)
{
	return S_OK;
}
