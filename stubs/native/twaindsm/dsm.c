/*
 * Stand-in for the TWAIN data source manager (twaindsm.dll) with one data source, written from the public
 * TWAIN specification. The source simulates a card scanner fed from the folder named by the environment
 * variable TWAIN_SOURCE_DIR (the source is installed while the folder exists):
 *   product.txt          the source's product name (default "CaldaVel Virtual Scanner")
 *   serial.txt           CAP_SERIALNUMBER (default 1)
 *   front-white.png, back-white.png, front-ir.png, back-ir.png   the images of a scan, transferred in this
 *                        order (native transfer, 24 bit DIB); the feeder is loaded while front-white.png exists
 *   magstripe.txt        the custom data of the source (magnetic stripe), read after the transfer
 * When the application enables the source with a document loaded, the source posts a message to the
 * application's window (through the user32 stand-in beside this library) and reports MSG_XFERREADY when the
 * application hands that message over with MSG_PROCESSEVENT, as a Windows source does. Images are read with
 * libgdiplus. Memory handles are fixed blocks, as the kernel32 stand-in's GlobalAlloc gives.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

enum { TWRC_SUCCESS = 0, TWRC_FAILURE = 1, TWRC_CANCEL = 3, TWRC_DSEVENT = 4, TWRC_NOTDSEVENT = 5, TWRC_XFERDONE = 6, TWRC_ENDOFLIST = 7 };
enum { TWCC_SUCCESS = 0, TWCC_BUMMER = 1, TWCC_NODS = 3, TWCC_BADPROTOCOL = 9, TWCC_BADVALUE = 10, TWCC_SEQERROR = 11, TWCC_CAPUNSUPPORTED = 13 };
enum { DAT_CAPABILITY = 1, DAT_EVENT = 2, DAT_IDENTITY = 3, DAT_PARENT = 4, DAT_PENDINGXFERS = 5, DAT_STATUS = 8, DAT_USERINTERFACE = 9,
	DAT_CUSTOMDSDATA = 12, DAT_PASSTHRU = 15, DAT_IMAGEINFO = 0x101, DAT_IMAGELAYOUT = 0x102, DAT_IMAGENATIVEXFER = 0x104 };
enum { MSG_GET = 1, MSG_GETCURRENT = 2, MSG_GETDEFAULT = 3, MSG_GETFIRST = 4, MSG_GETNEXT = 5, MSG_SET = 6, MSG_RESET = 7, MSG_QUERYSUPPORT = 8,
	MSG_XFERREADY = 0x101, MSG_OPENDSM = 0x301, MSG_CLOSEDSM = 0x302, MSG_OPENDS = 0x401, MSG_CLOSEDS = 0x402,
	MSG_DISABLEDS = 0x501, MSG_ENABLEDS = 0x502, MSG_PROCESSEVENT = 0x601, MSG_ENDXFER = 0x701 };
enum { TWON_ONEVALUE = 5 };
enum { TWTY_UINT16 = 4, TWTY_BOOL = 6, TWTY_STR255 = 12 };
enum { TWQC_GET = 1, TWQC_SET = 2, TWQC_GETCURRENT = 8 };
enum { CAP_XFERCOUNT = 0x0001, CAP_FEEDERLOADED = 0x1003, CAP_DEVICEONLINE = 0x100f, CAP_SERIALNUMBER = 0x1024 };
#define WM_USER 0x0400

#pragma pack(push, 2)
typedef struct { uint16_t MajorNum, MinorNum, Language, Country; char Info[34]; } TW_VERSION;
typedef struct {
	uint32_t Id; TW_VERSION Version; uint16_t ProtocolMajor, ProtocolMinor; int32_t SupportedGroups;
	char Manufacturer[34], ProductFamily[34], ProductName[34];
} TW_IDENTITY;
typedef struct { uint16_t Cap, ConType; void *Handle; } TW_CAPABILITY;
typedef struct { uint16_t ItemType; int32_t Item; } TW_ONEVALUE;
typedef struct { uint16_t ItemType; char Item[256]; } TW_ONEVALUE_STR255;
typedef struct { int16_t ShowUI, ModalUI; void *hParent; } TW_USERINTERFACE;
typedef struct { uint16_t ConditionCode, Reserved; } TW_STATUS;
typedef struct { int16_t Count; int32_t EOJ; } TW_PENDINGXFERS;
typedef struct { int16_t Whole; uint16_t Frac; } TW_FIX32;
typedef struct {
	TW_FIX32 XResolution, YResolution; int32_t ImageWidth, ImageLength; int16_t SamplesPerPixel, BitsPerSample[8], BitsPerPixel, Planar, PixelType;
	uint16_t Compression;
} TW_IMAGEINFO;
typedef struct { void *pEvent; int16_t TWMessage; } TW_EVENT;
typedef struct { int32_t InfoLength; void *hData; } TW_CUSTOMDSDATA;
typedef struct {
	int32_t biSize, biWidth, biHeight; int16_t biPlanes, biBitCount;
	int32_t biCompression, biSizeImage, biXPelsPerMeter, biYPelsPerMeter, biClrUsed, biClrImportant;
} BITMAPINFOHEADER;
#pragma pack(pop)

static const char *ImageFiles[] = { "front-white.png", "back-white.png", "front-ir.png", "back-ir.png" };
#define IMAGE_COUNT (int)(sizeof ImageFiles / sizeof ImageFiles[0])

static int s_DsmOpen, s_SourceOpen, s_Enabled, s_XferReady, s_Enumerated;
static int s_Pending[IMAGE_COUNT], s_PendingCount, s_Current = -1;
static uint16_t s_ConditionCode;
static void *s_Parent;

static int (*pGdiplusStartup)(unsigned long *, const void *, void *);
static int (*pGdipCreateBitmapFromFile)(const uint16_t *, void **);
static int (*pGdipGetImageWidth)(void *, unsigned int *);
static int (*pGdipGetImageHeight)(void *, unsigned int *);
static int (*pGdipBitmapGetPixel)(void *, int, int, uint32_t *);
static int (*pGdipDisposeImage)(void *);
static int (*pPostMessage)(void *, unsigned int, void *, void *);

static const char *Folder(void)
{
	const char *folder = getenv("TWAIN_SOURCE_DIR");
	struct stat st;
	if (!folder || !*folder || stat(folder, &st) != 0 || !S_ISDIR(st.st_mode)) return NULL;
	return folder;
}

static int FileExists(const char *name)
{
	char path[4352];
	struct stat st;
	const char *folder = Folder();
	if (!folder) return 0;
	snprintf(path, sizeof path, "%s/%s", folder, name);
	return stat(path, &st) == 0;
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
	size_t n = fread(buffer, 1, size - 1, f);
	buffer[n] = 0;
	fclose(f);
	while (n > 0 && (buffer[n - 1] == '\n' || buffer[n - 1] == '\r')) buffer[--n] = 0;
}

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
	pGdipDisposeImage = dlsym(lib, "GdipDisposeImage");
	if (!pGdiplusStartup || !pGdipCreateBitmapFromFile || !pGdipBitmapGetPixel) { loaded = -1; return 0; }
	struct { uint32_t version; void *debugCallback; int suppressBackgroundThread; int suppressExternalCodecs; } input = { 1, NULL, 0, 0 };
	unsigned long token;
	pGdiplusStartup(&token, &input, NULL);
	loaded = 1;
	return 1;
}

/* The user32 stand-in (PostMessage to a Mono Windows Forms window), loaded from beside this library. */
static int LoadPostMessage(void)
{
	if (pPostMessage) return 1;
	Dl_info info;
	char path[4352];
	if (!dladdr((void *)LoadPostMessage, &info) || !info.dli_fname) return 0;
	snprintf(path, sizeof path, "%s", info.dli_fname);
	char *slash = strrchr(path, '/');
	if (slash) snprintf(slash + 1, sizeof path - (size_t)(slash + 1 - path), "libuser32.so");
	void *lib = dlopen(path, RTLD_NOW);
	if (!lib) lib = dlopen("libuser32.so", RTLD_NOW);
	if (lib) pPostMessage = dlsym(lib, "PostMessage");
	return pPostMessage != NULL;
}

static void *LoadImage(int index)
{
	char path[4352];
	uint16_t widePath[4352];
	void *image = NULL;
	if (!LoadGdiplus()) return NULL;
	snprintf(path, sizeof path, "%s/%s", Folder(), ImageFiles[index]);
	size_t i;
	for (i = 0; path[i] && i < sizeof widePath / sizeof widePath[0] - 1; i++) widePath[i] = (unsigned char)path[i];
	widePath[i] = 0;
	if (pGdipCreateBitmapFromFile(widePath, &image) != 0) return NULL;
	return image;
}

static void FillIdentity(TW_IDENTITY *id)
{
	char product[64];
	ReadText("product.txt", "CaldaVel Virtual Scanner", product, sizeof product);
	memset(id, 0, sizeof *id);
	id->Id = 2;
	id->Version.MajorNum = 1;
	id->Version.MinorNum = 0;
	snprintf(id->Version.Info, sizeof id->Version.Info, "1.0");
	id->ProtocolMajor = 2;
	id->ProtocolMinor = 1;
	id->SupportedGroups = 3;
	snprintf(id->Manufacturer, sizeof id->Manufacturer, "CaldaVel");
	snprintf(id->ProductFamily, sizeof id->ProductFamily, "Virtual");
	snprintf(id->ProductName, sizeof id->ProductName, "%s", product);
}

static uint16_t Fail(uint16_t conditionCode)
{
	s_ConditionCode = conditionCode;
	return TWRC_FAILURE;
}

static uint16_t OneValue(TW_CAPABILITY *cap, uint16_t type, int32_t value)
{
	TW_ONEVALUE *one = calloc(1, sizeof *one);
	one->ItemType = type;
	one->Item = value;
	cap->ConType = TWON_ONEVALUE;
	cap->Handle = one;
	return TWRC_SUCCESS;
}

static uint16_t Capability(uint16_t msg, TW_CAPABILITY *cap)
{
	int supported = cap->Cap == CAP_XFERCOUNT || cap->Cap == CAP_FEEDERLOADED || cap->Cap == CAP_DEVICEONLINE || cap->Cap == CAP_SERIALNUMBER;
	if (!supported) return Fail(TWCC_CAPUNSUPPORTED);
	switch (msg)
	{
	case MSG_QUERYSUPPORT:
		return OneValue(cap, TWTY_UINT16, cap->Cap == CAP_XFERCOUNT ? (TWQC_GET | TWQC_SET | TWQC_GETCURRENT) : (TWQC_GET | TWQC_GETCURRENT));
	case MSG_SET:
		/* CAP_XFERCOUNT takes -1 (all) or 1 to 32767 transfers */
		if (cap->Cap == CAP_XFERCOUNT && (int16_t)((TW_ONEVALUE *)cap->Handle)->Item == 0) return Fail(TWCC_BADVALUE);
		/* fall through */
	case MSG_RESET:
		return cap->Cap == CAP_XFERCOUNT ? TWRC_SUCCESS : Fail(TWCC_CAPUNSUPPORTED);
	case MSG_GET:
	case MSG_GETCURRENT:
	case MSG_GETDEFAULT:
		switch (cap->Cap)
		{
		case CAP_DEVICEONLINE: return OneValue(cap, TWTY_BOOL, 1);
		case CAP_FEEDERLOADED: return OneValue(cap, TWTY_BOOL, FileExists(ImageFiles[0]));
		case CAP_XFERCOUNT: return OneValue(cap, TWTY_UINT16, -1);
		case CAP_SERIALNUMBER:
		{
			TW_ONEVALUE_STR255 *str = calloc(1, sizeof *str);
			str->ItemType = TWTY_STR255;
			ReadText("serial.txt", "1", str->Item, sizeof str->Item);
			cap->ConType = TWON_ONEVALUE;
			cap->Handle = str;
			return TWRC_SUCCESS;
		}
		}
	}
	return Fail(TWCC_BADPROTOCOL);
}

/* The images of the scan in transfer order. */
static void PrepareTransfers(void)
{
	s_PendingCount = 0;
	for (int i = 0; i < IMAGE_COUNT; i++)
		if (FileExists(ImageFiles[i])) s_Pending[s_PendingCount++] = i;
	s_Current = 0;
}

static uint16_t ImageInfo(TW_IMAGEINFO *info)
{
	if (s_Current < 0 || s_Current >= s_PendingCount) return Fail(TWCC_SEQERROR);
	void *image = LoadImage(s_Pending[s_Current]);
	if (!image) return Fail(TWCC_BUMMER);
	unsigned int width = 0, height = 0;
	pGdipGetImageWidth(image, &width);
	pGdipGetImageHeight(image, &height);
	pGdipDisposeImage(image);
	memset(info, 0, sizeof *info);
	info->XResolution.Whole = 300;
	info->YResolution.Whole = 300;
	info->ImageWidth = (int32_t)width;
	info->ImageLength = (int32_t)height;
	info->SamplesPerPixel = 3;
	info->BitsPerSample[0] = info->BitsPerSample[1] = info->BitsPerSample[2] = 8;
	info->BitsPerPixel = 24;
	info->PixelType = 2;
	return TWRC_SUCCESS;
}

/* Native transfer: a packed 24 bit bottom-up DIB in a global handle. */
static uint16_t NativeTransfer(void **handle)
{
	if (s_Current < 0 || s_Current >= s_PendingCount) return Fail(TWCC_SEQERROR);
	void *image = LoadImage(s_Pending[s_Current]);
	if (!image) return Fail(TWCC_BUMMER);
	unsigned int width = 0, height = 0;
	pGdipGetImageWidth(image, &width);
	pGdipGetImageHeight(image, &height);
	int stride = (int)((width * 3 + 3) & ~3u);
	BITMAPINFOHEADER *dib = calloc(1, sizeof(BITMAPINFOHEADER) + (size_t)stride * height);
	dib->biSize = sizeof(BITMAPINFOHEADER);
	dib->biWidth = (int32_t)width;
	dib->biHeight = (int32_t)height;
	dib->biPlanes = 1;
	dib->biBitCount = 24;
	dib->biSizeImage = stride * (int32_t)height;
	dib->biXPelsPerMeter = dib->biYPelsPerMeter = 11811;
	unsigned char *bits = (unsigned char *)(dib + 1);
	for (unsigned int y = 0; y < height; y++)
	{
		unsigned char *row = bits + (size_t)(height - 1 - y) * (size_t)stride;
		for (unsigned int x = 0; x < width; x++)
		{
			uint32_t argb = 0;
			pGdipBitmapGetPixel(image, (int)x, (int)y, &argb);
			row[x * 3] = (unsigned char)argb;
			row[x * 3 + 1] = (unsigned char)(argb >> 8);
			row[x * 3 + 2] = (unsigned char)(argb >> 16);
		}
	}
	pGdipDisposeImage(image);
	*handle = dib;
	return TWRC_XFERDONE;
}

static uint16_t ToSource(uint16_t dat, uint16_t msg, void *data)
{
	if (!s_SourceOpen) return Fail(TWCC_SEQERROR);
	switch (dat)
	{
	case DAT_CAPABILITY:
		return Capability(msg, data);
	case DAT_USERINTERFACE:
		if (msg == MSG_ENABLEDS)
		{
			TW_USERINTERFACE *ui = data;
			s_Enabled = 1;
			s_Parent = ui->hParent ? ui->hParent : s_Parent;
			if (!FileExists(ImageFiles[0])) return Fail(TWCC_BUMMER);
			PrepareTransfers();
			s_XferReady = 1;
			if (s_Parent && LoadPostMessage()) pPostMessage(s_Parent, WM_USER, NULL, NULL);
			return TWRC_SUCCESS;
		}
		if (msg == MSG_DISABLEDS) { s_Enabled = 0; s_XferReady = 0; return TWRC_SUCCESS; }
		return Fail(TWCC_BADPROTOCOL);
	case DAT_EVENT:
		if (msg != MSG_PROCESSEVENT) return Fail(TWCC_BADPROTOCOL);
		if (s_Enabled && s_XferReady)
		{
			s_XferReady = 0;
			((TW_EVENT *)data)->TWMessage = MSG_XFERREADY;
			return TWRC_DSEVENT;
		}
		((TW_EVENT *)data)->TWMessage = 0;
		return TWRC_NOTDSEVENT;
	case DAT_IMAGEINFO:
		return ImageInfo(data);
	case DAT_IMAGENATIVEXFER:
		return NativeTransfer(data);
	case DAT_PENDINGXFERS:
	{
		TW_PENDINGXFERS *pending = data;
		if (msg == MSG_ENDXFER && s_Current >= 0 && s_Current < s_PendingCount) s_Current++;
		else if (msg == MSG_RESET) s_Current = s_PendingCount;
		pending->Count = (int16_t)(s_Current >= 0 ? s_PendingCount - s_Current : 0);
		return TWRC_SUCCESS;
	}
	case DAT_CUSTOMDSDATA:
	{
		TW_CUSTOMDSDATA *custom = data;
		char text[4096];
		ReadText("magstripe.txt", "", text, sizeof text);
		size_t length = strlen(text) + 1;
		char *block = malloc(length);
		memcpy(block, text, length);
		custom->InfoLength = (int32_t)length;
		custom->hData = block;
		return TWRC_SUCCESS;
	}
	case DAT_IMAGELAYOUT:
		return TWRC_SUCCESS;
	case DAT_PASSTHRU:
		return Fail(TWCC_BADPROTOCOL);
	case DAT_STATUS:
		((TW_STATUS *)data)->ConditionCode = s_ConditionCode;
		s_ConditionCode = TWCC_SUCCESS;
		return TWRC_SUCCESS;
	}
	return Fail(TWCC_BADPROTOCOL);
}

uint16_t DSM_Entry(TW_IDENTITY *origin, TW_IDENTITY *dest, uint32_t dg, uint16_t dat, uint16_t msg, void *data)
{
	if (dest && dest->Id != 0)
		return ToSource(dat, msg, data);

	switch (dat)
	{
	case DAT_PARENT:
		if (msg == MSG_OPENDSM)
		{
			s_DsmOpen = 1;
			s_Parent = data ? *(void **)data : NULL;
			if (origin) origin->Id = 1;
			return TWRC_SUCCESS;
		}
		if (msg == MSG_CLOSEDSM) { s_DsmOpen = 0; s_SourceOpen = 0; return TWRC_SUCCESS; }
		break;
	case DAT_IDENTITY:
	{
		TW_IDENTITY *source = data;
		if (!s_DsmOpen) return Fail(TWCC_SEQERROR);
		if (msg == MSG_GETFIRST || msg == MSG_GETNEXT)
		{
			if (msg == MSG_GETFIRST) s_Enumerated = 0;
			if (s_Enumerated || !Folder()) return TWRC_ENDOFLIST;
			s_Enumerated = 1;
			FillIdentity(source);
			return TWRC_SUCCESS;
		}
		if (msg == MSG_OPENDS)
		{
			if (!Folder()) return Fail(TWCC_NODS);
			if (s_SourceOpen) return Fail(TWCC_SEQERROR);
			FillIdentity(source);
			s_SourceOpen = 1;
			return TWRC_SUCCESS;
		}
		if (msg == MSG_CLOSEDS) { s_SourceOpen = 0; s_Enabled = 0; return TWRC_SUCCESS; }
		break;
	}
	case DAT_STATUS:
		((TW_STATUS *)data)->ConditionCode = s_ConditionCode;
		s_ConditionCode = TWCC_SUCCESS;
		return TWRC_SUCCESS;
	}
	return Fail(TWCC_BADPROTOCOL);
}
