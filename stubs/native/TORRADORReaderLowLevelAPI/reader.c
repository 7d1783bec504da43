/*
 * Stand-in for the TORRADOR full-page reader SDK (TORRADORReaderLowLevelAPI.dll), which cannot be had.
 * It simulates one attached reader fed from the folder named by the environment variable TORRADOR_READER_DIR
 * (the reader is attached while the folder exists; the folder is also the reader directory):
 *   serial.txt                    the serial number (default AB1234567)
 *   firmware.txt                  the LCB part number, "<firmware id>-<rev>" (default FW00272-01, an AT10K)
 *   front-white.png, front-ir.png, front-uv.png   what the camera sees under each light at exposure 100;
 *                                 a snapshot scales the pixels by exposure / 100, as a camera does; a document
 *                                 lies on the window while front-white.png exists
 *   mrz.txt                       the codeline the OCR reads from an image
 * Snapshots are handed over as the SDK does: a C++ Gdiplus::Bitmap-like object (vtable slot, GpBitmap*,
 * two status words) built with libgdiplus. Only the entry points on the open, snapshot and close paths
 * of the TORRADOR driver do work; the others answer "not supported".
 */
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <pthread.h>

enum { NO_ERROR_OCCURRED = 0, UNKNOWN_ERROR_OCCURRED = 1, ERROR_FEATURE_NOT_SUPPORTED = 3, ERROR_NOT_INITIALISED = 4, ERROR_OPERATION_CANCELLED = 32 };
enum { DOC_ON_WINDOW = 0, DOC_REMOVED = 1 };
enum { DF_STRING = 0 };
enum { LIGHT_RED = 1, LIGHT_GREEN = 2, LIGHT_BLUE = 4, LIGHT_IRFULL = 8, LIGHT_IRPART = 16, LIGHT_UV = 32 };
enum { DF_IMAGE = 3 };

#pragma pack(push, 1)
typedef struct {
	float exp, scaleBrightness, gamma;
	int cmatrix, illuminationBanks, ambientRemoval, lightingProfile;
	unsigned char hardwareWBG, useAntiGlare, useGammaInSnapshot, useSequentialImaging;
} BrightnessSettings;

typedef struct {   /* the head of CameraSettings: the brightness of each light */
	BrightnessSettings uv, ir, irlow, red, green, blue, reserved1, reserved2, vis;
} CameraSettingsHead;

typedef struct {
	char lcbPartNum[20];
	int lcbVersion, lcbIssue, camWidth, camHeight;
	float debarrelConstant, debarrelZoomHorizontal, debarrelZoomVertical;
	unsigned char hasRF, hasUV, hasCoax, hasBankSwitching, hasShortIllumination, hasLongIllumination, hasRGBIllumination, usesUVTubes;
	int colourMatrix, trueColourMatrix;
	unsigned char calibratedByAutoCal, codelineOnly;
	int camXDPI, camYDPI;
	unsigned char isUSBPowered, isExternallyPowered, supportsAntiGlare, hasMotorFeed;
	int rearImageTypes;
	unsigned char isDoubleSidedImage, supportsImageScaling;
	int debarrelAlgorithm, debarrelColumnShift, debarrelRowShift;
	long long pcbRevision;
} HardwareConfig;
#pragma pack(pop)

typedef struct {   /* what the SDK hands over for an image (a Gdiplus::Bitmap object) */
	int32_t vTable;
	void *nativeImage;
	int32_t lastResult;
	int32_t loadStatus;
} CppBitmap;

typedef void (*DataDelegate)(void *param, int sequenceNum, int dataType, int dataLen, void *data);
typedef void (*EventDelegate)(void *param, int eventType);

static char s_ReaderDir[4096];
static char s_Selected[256];
static int s_CameraInitialised, s_ImageProcessingInitialised, s_SignalInitialised;
static volatile int s_Cancelled;
static HardwareConfig s_HardwareConfig;

/* libgdiplus, loaded on first use */
static int (*pGdiplusStartup)(unsigned long *, const void *, void *);
static int (*pGdipCreateBitmapFromFile)(const uint16_t *, void **);
static int (*pGdipGetImageWidth)(void *, unsigned int *);
static int (*pGdipGetImageHeight)(void *, unsigned int *);
static int (*pGdipBitmapGetPixel)(void *, int, int, uint32_t *);
static int (*pGdipBitmapSetPixel)(void *, int, int, uint32_t);
static int (*pGdipDisposeImage)(void *);
static int (*pGdipCreateBitmapFromScan0)(int, int, int, int, void *, void **);
static int (*pGdipGetImageHorizontalResolution)(void *, float *);
static int (*pGdipBitmapSetResolution)(void *, float, float);

static int LoadGdiplus(void)
{
	static int loaded;
	if (loaded) return loaded > 0;
	void *lib = dlopen("libgdiplus.so.0", RTLD_NOW);
	if (!lib) lib = dlopen("libgdiplus.so", RTLD_NOW);
	if (!lib) { loaded = -1; return 0; }
	pGdiplusStartup = dlsym(lib, "GdiplusStartup");
	pGdipCreateBitmapFromFile = dlsym(lib, "GdipCreateBitmapFromFile");
	pGdipGetImageWidth = dlsym(lib, "GdipGetImageWidth");
	pGdipGetImageHeight = dlsym(lib, "GdipGetImageHeight");
	pGdipBitmapGetPixel = dlsym(lib, "GdipBitmapGetPixel");
	pGdipBitmapSetPixel = dlsym(lib, "GdipBitmapSetPixel");
	pGdipDisposeImage = dlsym(lib, "GdipDisposeImage");
	pGdipCreateBitmapFromScan0 = dlsym(lib, "GdipCreateBitmapFromScan0");
	pGdipGetImageHorizontalResolution = dlsym(lib, "GdipGetImageHorizontalResolution");
	pGdipBitmapSetResolution = dlsym(lib, "GdipBitmapSetResolution");
	if (!pGdiplusStartup || !pGdipCreateBitmapFromFile || !pGdipBitmapGetPixel || !pGdipBitmapSetPixel || !pGdipDisposeImage
		|| !pGdipCreateBitmapFromScan0 || !pGdipGetImageHorizontalResolution || !pGdipBitmapSetResolution) { loaded = -1; return 0; }
	struct { uint32_t version; void *debugCallback; int suppressBackgroundThread; int suppressExternalCodecs; } input = { 1, NULL, 0, 0 };
	unsigned long token;
	pGdiplusStartup(&token, &input, NULL);
	loaded = 1;
	return 1;
}

static const char *Folder(void)
{
	const char *folder = getenv("TORRADOR_READER_DIR");
	struct stat st;
	if (!folder || !*folder || stat(folder, &st) != 0 || !S_ISDIR(st.st_mode)) return NULL;
	return folder;
}

static void ReadText(const char *name, const char *defaultValue, char *buffer, size_t size)
{
	char path[4352];
	snprintf(buffer, size, "%s", defaultValue);
	const char *folder = Folder();
	if (!folder) return;
	snprintf(path, sizeof path, "%s/%s", folder, name);
	FILE *f = fopen(path, "r");
	if (!f) return;
	if (fgets(buffer, (int)size, f)) buffer[strcspn(buffer, "\r\n")] = 0;
	fclose(f);
}

int TORRADORReader_EnableTwainScanners(unsigned char enabled) { return NO_ERROR_OCCURRED; }
int TORRADORReader_InitialiseLogging(void) { return NO_ERROR_OCCURRED; }
int TORRADORReader_ShutdownLogging(void) { return NO_ERROR_OCCURRED; }
void TORRADORReader_SetErrorHandler(void *callback, void *param) { }
void TORRADORReader_LL_SetWarningHandler(void *callback, void *param) { }

const char *TORRADORReader_LL_GetReaderDir(void)
{
	const char *folder = Folder();
	snprintf(s_ReaderDir, sizeof s_ReaderDir, "%s", folder ? folder : "");
	return s_ReaderDir;
}

const char *TORRADORReader_LL_GetConfigDir(void) { return TORRADORReader_LL_GetReaderDir(); }
const char *TORRADORReader_LL_GetPluginDir(void) { return TORRADORReader_LL_GetReaderDir(); }

int TORRADORReader_LL_GetConnectedScanners(char *serialNumbers, int length, int *numScanners)
{
	char serial[256];
	*numScanners = 0;
	if (length > 0) serialNumbers[0] = 0;
	if (!Folder()) return NO_ERROR_OCCURRED;
	ReadText("serial.txt", "AB1234567", serial, sizeof serial);
	snprintf(serialNumbers, (size_t)length, "%s", serial);
	*numScanners = 1;
	return NO_ERROR_OCCURRED;
}

int TORRADORReader_LL_SelectScanner(const char *serialNumber)
{
	if (!Folder()) return UNKNOWN_ERROR_OCCURRED;
	snprintf(s_Selected, sizeof s_Selected, "%s", serialNumber ? serialNumber : "");
	return NO_ERROR_OCCURRED;
}

int TORRADORReader_LL_GetSerialNumber(const char *readerDir, char *serial, int *length)
{
	char value[256];
	if (!Folder()) return UNKNOWN_ERROR_OCCURRED;
	ReadText("serial.txt", "AB1234567", value, sizeof value);
	if (serial && *length > 0) snprintf(serial, (size_t)*length + 1, "%s", value);
	*length = (int)strlen(value);
	return NO_ERROR_OCCURRED;
}

int TORRADORReader_LL_ResetSettingsData(void) { return NO_ERROR_OCCURRED; }

/* The factory settings: every light at exposure 100, brightness scale 1. */
int TORRADORReader_LL_LoadSettings(void *settings)
{
	if (!Folder()) return ERROR_NOT_INITIALISED;
	CameraSettingsHead *camera = (CameraSettingsHead *)settings;
	BrightnessSettings *lights[] = { &camera->uv, &camera->ir, &camera->irlow, &camera->red, &camera->green, &camera->blue, &camera->vis };
	for (size_t i = 0; i < sizeof lights / sizeof lights[0]; i++)
	{
		lights[i]->exp = 100.0f;
		lights[i]->scaleBrightness = 1.0f;
		lights[i]->gamma = 1.0f;
	}
	return NO_ERROR_OCCURRED;
}

int TORRADORReader_CameraInitialise(void *settings, const char *readerDir, unsigned char startSuspended)
{
	if (!Folder()) return ERROR_NOT_INITIALISED;
	s_CameraInitialised = 1;
	return NO_ERROR_OCCURRED;
}

unsigned char TORRADORReader_IsCameraInitialised(void) { return (unsigned char)s_CameraInitialised; }
int TORRADORReader_CameraShutdown(void) { s_CameraInitialised = 0; return NO_ERROR_OCCURRED; }
int TORRADORReader_CameraCancelQueue(void) { s_Cancelled = 1; return NO_ERROR_OCCURRED; }
int TORRADORReader_CameraUpdateSettings(void *settings) { return NO_ERROR_OCCURRED; }

int TORRADORReader_ImageProcessingInitialise(void *cameraSettings, const char *readerDir, void *dirtDetect, void *imageSettings)
{
	s_ImageProcessingInitialised = 1;
	return NO_ERROR_OCCURRED;
}

unsigned char TORRADORReader_IsImageProcessingInitialised(void) { return (unsigned char)s_ImageProcessingInitialised; }
int TORRADORReader_ImageProcessingShutdown(void) { s_ImageProcessingInitialised = 0; return NO_ERROR_OCCURRED; }
int TORRADORReader_ImageProcessingCancelQueue(void) { return NO_ERROR_OCCURRED; }

int TORRADORReader_SignalInitialise(const char *fileLocations, const char *wavFileLocation) { s_SignalInitialised = 1; return NO_ERROR_OCCURRED; }
unsigned char TORRADORReader_IsSignalInitialised(void) { return (unsigned char)s_SignalInitialised; }
int TORRADORReader_SignalShutdown(void) { s_SignalInitialised = 0; return NO_ERROR_OCCURRED; }
int TORRADORReader_LedEvent(void *ledSettings, int signal) { return s_SignalInitialised ? NO_ERROR_OCCURRED : ERROR_NOT_INITIALISED; }

unsigned char TORRADORReader_IsRFInitialised(void) { return 0; }
int TORRADORReader_RFIDCancelQueue(void) { return NO_ERROR_OCCURRED; }
int TORRADORReader_LL_RFAbort(void) { return NO_ERROR_OCCURRED; }
int TORRADORReader_RFShutdown(void) { return NO_ERROR_OCCURRED; }
int TORRADORReader_RFGetReaderCount(void) { return 0; }
int TORRADORReader_GetDocumentCount(void) { return 0; }
int TORRADORReader_DestroyCachedData(void) { return NO_ERROR_OCCURRED; }

/* The reader's hardware: no RF, UV lamps, calibrated by the host (V7 calibration files), single-sided. */
void *TORRADORReader_GetHardwareConfig(unsigned char updateUsbStatusMembers)
{
	char firmware[64];
	ReadText("firmware.txt", "FW00272-01", firmware, sizeof firmware);
	memset(&s_HardwareConfig, 0, sizeof s_HardwareConfig);
	snprintf(s_HardwareConfig.lcbPartNum, sizeof s_HardwareConfig.lcbPartNum, "%s", firmware);
	s_HardwareConfig.camWidth = 1280;
	s_HardwareConfig.camHeight = 960;
	s_HardwareConfig.hasUV = 1;
	s_HardwareConfig.hasRGBIllumination = 1;
	s_HardwareConfig.camXDPI = 300;
	s_HardwareConfig.camYDPI = 300;
	s_HardwareConfig.isUSBPowered = 1;
	return &s_HardwareConfig;
}

static const char *LightFile(int light)
{
	if (light & LIGHT_UV) return "front-uv.png";
	if (light & (LIGHT_IRFULL | LIGHT_IRPART)) return "front-ir.png";
	return "front-white.png";
}

static uint32_t Scale(uint32_t argb, double factor)
{
	uint32_t result = argb & 0xff000000u;
	for (int shift = 0; shift < 24; shift += 8)
	{
		double v = ((argb >> shift) & 0xff) * factor;
		result |= (uint32_t)(v > 255 ? 255 : v + 0.5) << shift;
	}
	return result;
}

/* Takes a snapshot under the light: the light's image, brightness scaled by the exposure. */
int TORRADORReader_CameraTakeSnapshot(unsigned char blocking, int light, int lightingBanks, BrightnessSettings *brightness,
	void *cameraSettings, DataDelegate callback, void *param, int sequenceNum, void *event)
{
	char path[4352];
	uint16_t widePath[4352];
	const char *folder = Folder();
	if (!folder || !s_CameraInitialised) return ERROR_NOT_INITIALISED;
	if (!LoadGdiplus()) return UNKNOWN_ERROR_OCCURRED;

	snprintf(path, sizeof path, "%s/%s", folder, LightFile(light));
	size_t i;
	for (i = 0; path[i] && i < sizeof widePath / sizeof widePath[0] - 1; i++) widePath[i] = (unsigned char)path[i];
	widePath[i] = 0;

	void *image = NULL;
	if (pGdipCreateBitmapFromFile(widePath, &image) != 0 || !image) return UNKNOWN_ERROR_OCCURRED;

	double factor = (brightness ? brightness->exp * (brightness->scaleBrightness > 0 ? brightness->scaleBrightness : 1.0f) : 100.0) / 100.0;
	unsigned int width = 0, height = 0;
	pGdipGetImageWidth(image, &width);
	pGdipGetImageHeight(image, &height);
	/* the camera's 24 bit colour (PixelFormat24bppRGB) at the file's resolution, whatever the file's pixel format */
	void *snapshot = NULL;
	float dpi = 0;
	if (pGdipCreateBitmapFromScan0((int)width, (int)height, 0, 0x00021808, NULL, &snapshot) != 0 || !snapshot) { pGdipDisposeImage(image); return UNKNOWN_ERROR_OCCURRED; }
	pGdipGetImageHorizontalResolution(image, &dpi);
	if (dpi > 0) pGdipBitmapSetResolution(snapshot, dpi, dpi);
	for (unsigned int y = 0; y < height; y++)
		for (unsigned int x = 0; x < width; x++)
		{
			uint32_t argb;
			if (pGdipBitmapGetPixel(image, (int)x, (int)y, &argb) == 0)
				pGdipBitmapSetPixel(snapshot, (int)x, (int)y, Scale(argb, factor));
		}
	pGdipDisposeImage(image);

	CppBitmap *bitmap = calloc(1, sizeof *bitmap);
	bitmap->nativeImage = snapshot;
	if (callback) callback(param, sequenceNum, DF_IMAGE, (int)sizeof *bitmap, bitmap);
	return NO_ERROR_OCCURRED;
}

int TORRADORReader_DestroyCachedObject(void *object)
{
	CppBitmap *bitmap = object;
	if (!bitmap) return NO_ERROR_OCCURRED;
	if (bitmap->nativeImage && LoadGdiplus()) pGdipDisposeImage(bitmap->nativeImage);
	free(bitmap);
	return NO_ERROR_OCCURRED;
}

int TORRADORReader_EnableUV(unsigned char blocking, unsigned char enabled, void *event) { return s_CameraInitialised ? NO_ERROR_OCCURRED : ERROR_NOT_INITIALISED; }
int TORRADORReader_InsertDocument(void) { return NO_ERROR_OCCURRED; }
int TORRADORReader_EjectDocument(void) { return NO_ERROR_OCCURRED; }
int TORRADORReader_DocumentProcessingComplete(void) { return NO_ERROR_OCCURRED; }

static int DocumentOnWindow(void)
{
	char path[4352];
	struct stat st;
	const char *folder = Folder();
	if (!folder) return 0;
	snprintf(path, sizeof path, "%s/front-white.png", folder);
	return stat(path, &st) == 0;
}

/* Is a document on the window? (the position is left to the host's cropping) */
int TORRADORReader_LocateDocumentEx(unsigned char useUV, unsigned char qa, void *docPosition, unsigned char *docFound, void *cameraSettings,
	void *ocrUserSettings, void *docDetectSettings, unsigned char blocking, void *event, void *docPositionSettings, void *imageSettings,
	void *image, unsigned char locateDocPos, unsigned char *darkObjectFound)
{
	if (!s_CameraInitialised) return ERROR_NOT_INITIALISED;
	*docFound = (unsigned char)DocumentOnWindow();
	if (darkObjectFound) *darkObjectFound = 0;
	return NO_ERROR_OCCURRED;
}

typedef struct { EventDelegate callback; void *param; } RemovalWatch;

/* The camera's removal monitor: reports DOC_REMOVED when the document leaves the window, unless cancelled. */
static void *WatchRemoval(void *arg)
{
	RemovalWatch watch = *(RemovalWatch *)arg;
	free(arg);
	while (!s_Cancelled && s_CameraInitialised && DocumentOnWindow())
	{
		struct timespec pause = { 0, 50 * 1000000L };
		nanosleep(&pause, NULL);
	}
	if (!s_Cancelled && s_CameraInitialised && watch.callback) watch.callback(watch.param, DOC_REMOVED);
	return NULL;
}

/*
 * Document detection. With no document on the window it waits until one is put there (DOC_ON_WINDOW) or the
 * queue is cancelled; with a document on the window it returns at once and the camera watches for the removal
 * (DOC_REMOVED), so the host can take snapshots meanwhile.
 */
int TORRADORReader_CameraDetectDocumentEx(unsigned char blocking, unsigned char useUV, unsigned char qa, void *docPosition, void *cameraSettings,
	void *ocrUserSettings, void *docDetectSettings, EventDelegate docFound, EventDelegate docRemoved, void *validatePosition, void *detectionStatus,
	unsigned char detectImage, void *param, void *event, void *docPositionSettings, void *imageSettings, int flashIllum, void *image,
	unsigned char locateDocPos, unsigned char *darkObjectFound)
{
	if (!s_CameraInitialised) return ERROR_NOT_INITIALISED;
	s_Cancelled = 0;
	if (DocumentOnWindow())
	{
		pthread_t thread;
		RemovalWatch *watch = malloc(sizeof *watch);
		watch->callback = docRemoved;
		watch->param = param;
		if (pthread_create(&thread, NULL, WatchRemoval, watch) != 0) { free(watch); return UNKNOWN_ERROR_OCCURRED; }
		pthread_detach(thread);
		return NO_ERROR_OCCURRED;
	}
	while (!s_Cancelled && !DocumentOnWindow())
	{
		struct timespec pause = { 0, 50 * 1000000L };
		nanosleep(&pause, NULL);
	}
	if (s_Cancelled) return ERROR_OPERATION_CANCELLED;
	if (docFound) docFound(param, DOC_ON_WINDOW);
	return NO_ERROR_OCCURRED;
}

/* Post-processing hands over the snapshot's image (the stand-in's images are already processed). */
int TORRADORReader_ImagePostProcessImage(unsigned char blocking, void *inputImage, int light, int lightingBanks, unsigned char colour, int operations,
	int quality, int correctionMatrix, float gamma, void *cameraSettings, void *docDetectSettings, void *docPosition, DataDelegate callback,
	void *param, int sequenceNum, void *event, void *docPositionSettings)
{
	static int (*pGdipCloneImage)(void *, void **);
	CppBitmap *input = inputImage;
	if (!input || !input->nativeImage || !LoadGdiplus()) return UNKNOWN_ERROR_OCCURRED;
	if (!pGdipCloneImage) pGdipCloneImage = dlsym(dlopen("libgdiplus.so.0", RTLD_NOW), "GdipCloneImage");
	CppBitmap *output = calloc(1, sizeof *output);
	if (!pGdipCloneImage || pGdipCloneImage(input->nativeImage, &output->nativeImage) != 0) { free(output); return UNKNOWN_ERROR_OCCURRED; }
	if (callback) callback(param, sequenceNum, DF_IMAGE, (int)sizeof *output, output);
	return NO_ERROR_OCCURRED;
}

/* Reads the codeline: the lines of mrz.txt, each ended by CR, as a NUL-terminated string. */
int TORRADORReader_ImageReadCodeline(unsigned char blocking, void *inputImage, unsigned char visibleLight, void *ocrSettings, void *ocrUserSettings,
	void *docPosition, unsigned char *tooLight, unsigned char *upsideDown, int *thresholdUsed, DataDelegate callback, void *param, int sequenceNum,
	void *event, void *imageSettings, void *docPositionSettings, int *dirtPosition)
{
	char path[4352], codeline[1024];
	const char *folder = Folder();
	if (!folder) return ERROR_NOT_INITIALISED;
	snprintf(path, sizeof path, "%s/mrz.txt", folder);
	FILE *f = fopen(path, "r");
	if (!f) return NO_ERROR_OCCURRED;
	size_t n = fread(codeline, 1, sizeof codeline - 2, f);
	fclose(f);
	while (n > 0 && (codeline[n - 1] == '\n' || codeline[n - 1] == '\r')) n--;
	for (size_t i = 0; i < n; i++) if (codeline[i] == '\n') codeline[i] = '\r';
	codeline[n++] = '\r';
	codeline[n] = 0;
	if (tooLight) *tooLight = 0;
	if (upsideDown) *upsideDown = 0;
	if (callback) callback(param, sequenceNum, DF_STRING, (int)n + 1, codeline);
	return NO_ERROR_OCCURRED;
}
