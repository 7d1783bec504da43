/*
 * Stand-in for ePassApi2Native.dll, the native API of the Calrefen ePass chip reader SDK (a device).
 * It simulates one chip reader, the Penta scanner's ("PENTA_SCANNER_RFID_READER 0"), holding one chip whose files come from the
 * folder named by the environment variable EPASS_CHIP_FOLDER: DG1.bin ... DG16.bin and COM.bin, SOD.bin,
 * CVCA.bin, CardSecurity.bin, CardAccess.bin, ChipSecurity.bin, ComIdl.bin, SodIdl.bin (the bytes of
 * each file, tag and length included), and optionally CAN.txt (the card access number). No folder, or
 * an empty one, means no chip on the reader.
 * Access control is checked against the chip's own DG1: BAC/BAP/PACE succeed with the chip's MRZ or
 * its key string (document number, birth date and expiry date, each with its check digit), PACE with
 * the CAN too; until then data groups are refused with CardErrorAccessDenied. Certificates, revocation
 * lists and master lists are kept as blobs in memory (and in the certificate database file). What needs
 * the chip's cryptography or the vendor's decoders (active, chip, terminal and passive authentication,
 * image conversion, DG11/DG12 and driving licence decoding, SAM cards) answers NotSupported.
 * Result codes are those of Calrefen.EPass.Types.Result. Buffers handed out are freed with EPassFree.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <stdint.h>

enum {
	R_SUCCESS = 0, R_FUNCTION_FAILED = 1, R_NOT_SUPPORTED = 2, R_NOT_INITIALIZED = 4, R_INVALID_PARAMETER = 5,
	R_INVALID_REFERENCE = 6, R_FILE_NOT_FOUND = 10, R_WRITE_FAILED = 11, R_DECODING_FAILED = 12,
	R_CARD_ERROR_COMMUNICATION = 21, R_CARD_ERROR_ACCESS_DENIED = 26, R_INVALID_KEY_REFERENCE = 33, R_NO_SUPPORTED_DEVICE = 201
};

#define READER_NAME "PENTA_SCANNER_RFID_READER 0"
#define PASSPORT_ID "PENTA_SCANNER_RFID_READER 0/0"

typedef void (*logging_callback)(const char *message);

static int g_initialized;
static logging_callback g_log;
static char g_last_error[256] = "";

typedef struct {
	int authenticated;
	int protocol;
	int max_apdu;
} passport_t;

static int fail(int result, const char *what)
{
	snprintf(g_last_error, sizeof g_last_error, "%s (result %d)", what, result);
	if (g_log) g_log(g_last_error);
	return result;
}

static const char *chip_folder(void)
{
	const char *folder = getenv("EPASS_CHIP_FOLDER");
	return (folder && *folder) ? folder : NULL;
}

/* Reads <folder>/<name>; returns a malloc'ed buffer or NULL. */
static unsigned char *read_chip_file(const char *name, int *size)
{
	const char *folder = chip_folder();
	char path[4096];
	FILE *f;
	long n;
	unsigned char *data;
	if (!folder) return NULL;
	snprintf(path, sizeof path, "%s/%s", folder, name);
	f = fopen(path, "rb");
	if (!f) return NULL;
	fseek(f, 0, SEEK_END);
	n = ftell(f);
	fseek(f, 0, SEEK_SET);
	data = malloc(n > 0 ? (size_t)n : 1);
	if (data && fread(data, 1, (size_t)n, f) != (size_t)n) { free(data); data = NULL; }
	fclose(f);
	if (data) *size = (int)n;
	return data;
}

static int chip_file_exists(const char *name)
{
	int size;
	unsigned char *data = read_chip_file(name, &size);
	free(data);
	return data != NULL;
}

static int chip_present(void)
{
	static const char *files[] = { "COM.bin", "SOD.bin", "DG1.bin", "ComIdl.bin", "CardAccess.bin" };
	size_t i;
	for (i = 0; i < sizeof files / sizeof files[0]; i++)
		if (chip_file_exists(files[i])) return 1;
	return 0;
}

/* Reads a BER tag and length at *p; returns the value length or -1. */
static int read_tlv(const unsigned char **p, const unsigned char *end, unsigned *tag)
{
	unsigned t;
	int len;
	if (*p >= end) return -1;
	t = *(*p)++;
	if ((t & 0x1F) == 0x1F) { if (*p >= end) return -1; t = (t << 8) | *(*p)++; }
	if (*p >= end) return -1;
	len = *(*p)++;
	if (len == 0x81) { if (*p >= end) return -1; len = *(*p)++; }
	else if (len == 0x82) { if (*p + 1 >= end) return -1; len = ((*p)[0] << 8) | (*p)[1]; *p += 2; }
	else if (len > 0x82) return -1;
	if (*p + len > end) return -1;
	*tag = t;
	return len;
}

/* Extracts the MRZ (tag 5F1F) from DG1 bytes into out; returns its length or -1. */
static int mrz_from_dg1(const unsigned char *dg1, int size, char *out, int capacity)
{
	const unsigned char *p = dg1, *end = dg1 + size;
	unsigned tag;
	int len = read_tlv(&p, end, &tag);
	if (len < 0 || tag != 0x61) return -1;
	end = p + len;
	while (p < end) {
		len = read_tlv(&p, end, &tag);
		if (len < 0) return -1;
		if (tag == 0x5F1F) {
			if (len >= capacity) return -1;
			memcpy(out, p, (size_t)len);
			out[len] = 0;
			return len;
		}
		p += len;
	}
	return -1;
}

/* The BAC key string of an MRZ: document number, birth date and expiry date, each with its check digit. */
static int mrz_key(const char *mrz, int len, char *key)
{
	if (len == 88) { /* TD3 */
		memcpy(key, mrz + 44, 10); memcpy(key + 10, mrz + 57, 7); memcpy(key + 17, mrz + 65, 7);
	} else if (len == 72) { /* TD2 */
		memcpy(key, mrz + 36, 10); memcpy(key + 10, mrz + 49, 7); memcpy(key + 17, mrz + 57, 7);
	} else if (len == 90) { /* TD1 */
		memcpy(key, mrz + 5, 10); memcpy(key + 10, mrz + 30, 7); memcpy(key + 17, mrz + 38, 7);
	} else return 0;
	key[24] = 0;
	return 1;
}

static void strip_spaces(const char *in, char *out, int capacity)
{
	int n = 0;
	for (; in && *in && n < capacity - 1; in++)
		if (!isspace((unsigned char)*in)) out[n++] = *in;
	out[n] = 0;
}

/* Checks an access secret (full MRZ or MRZ key string) against the chip's DG1. */
static int check_mrz_secret(const char *secret)
{
	unsigned char *dg1;
	int size, len, ok = 0;
	char mrz[128], key[32], given[256];
	dg1 = read_chip_file("DG1.bin", &size);
	if (!dg1) return fail(R_FILE_NOT_FOUND, "The chip has no DG1");
	len = mrz_from_dg1(dg1, size, mrz, sizeof mrz);
	free(dg1);
	if (len < 0 || !mrz_key(mrz, len, key)) return fail(R_DECODING_FAILED, "DG1 holds no MRZ");
	strip_spaces(secret, given, sizeof given);
	ok = strcmp(given, mrz) == 0 || strcmp(given, key) == 0;
	return ok ? R_SUCCESS : fail(R_CARD_ERROR_ACCESS_DENIED, "Access key refused by the chip");
}

#define CHECK_INIT() do { if (!g_initialized) return fail(R_NOT_INITIALIZED, "Framework not initialized"); } while (0)
#define CHECK_PASSPORT(p) do { CHECK_INIT(); if (!(p)) return fail(R_INVALID_REFERENCE, "Invalid passport reference"); } while (0)

/* Hands out a copy of data; the copy is its own data handle. */
static int hand_out(const void *data, int size, int *out_size, void **out_data, void **handle)
{
	void *copy = malloc(size > 0 ? (size_t)size : 1);
	if (!copy) return fail(R_FUNCTION_FAILED, "Out of memory");
	if (size > 0) memcpy(copy, data, (size_t)size);
	if (out_size) *out_size = size;
	*out_data = copy;
	if (handle) *handle = copy;
	return R_SUCCESS;
}

/* Hands out an array of strings in one block (pointers first, then the characters). */
static int hand_out_strings(const char **strings, int count, int *out_count, void **out_array, void **handle)
{
	size_t bytes = sizeof(char *) * (size_t)(count > 0 ? count : 1);
	int i;
	char **block;
	char *text;
	for (i = 0; i < count; i++) bytes += strlen(strings[i]) + 1;
	block = malloc(bytes);
	if (!block) return fail(R_FUNCTION_FAILED, "Out of memory");
	text = (char *)(block + (count > 0 ? count : 1));
	for (i = 0; i < count; i++) {
		block[i] = text;
		strcpy(text, strings[i]);
		text += strlen(strings[i]) + 1;
	}
	*out_count = count;
	*out_array = block;
	*handle = block;
	return R_SUCCESS;
}

/* ---- Framework ---- */

int EPassFrameworkInit(logging_callback callback, int loggingOptions, int settings)
{
	(void)loggingOptions; (void)settings;
	g_log = callback;
	g_initialized = 1;
	return R_SUCCESS;
}

int EPassFrameworkDestroy(void)
{
	CHECK_INIT();
	g_initialized = 0;
	g_log = NULL;
	return R_SUCCESS;
}

int EPassGetPassportReaders(int *count, void **readers, void **dataHandle)
{
	const char *names[] = { READER_NAME };
	CHECK_INIT();
	return hand_out_strings(names, 1, count, readers, dataHandle);
}

int EPassGetPassports(const char *reader, int shareMode, int useShortFieldIdentifiers, int *count, void **passportIDs, void **dataHandle)
{
	const char *ids[] = { PASSPORT_ID };
	(void)shareMode; (void)useShortFieldIdentifiers;
	CHECK_INIT();
	if (!reader || strcmp(reader, READER_NAME) != 0) return fail(R_NO_SUPPORTED_DEVICE, "Unknown reader");
	return hand_out_strings(ids, chip_present() ? 1 : 0, count, passportIDs, dataHandle);
}

int EPassFree(void *ptr)
{
	free(ptr);
	return R_SUCCESS;
}

int EPassFreePassport(void *passport, int disconnectMode)
{
	(void)disconnectMode;
	CHECK_PASSPORT(passport);
	free(passport);
	return R_SUCCESS;
}

int EPassFreeSAMCard(void *samcard) { (void)samcard; return fail(R_NOT_SUPPORTED, "No SAM card reader"); }

void EPassGetErrorString(int errorCode, const char **errorString)
{
	switch (errorCode) {
	case R_SUCCESS: *errorString = "Success"; break;
	case R_FUNCTION_FAILED: *errorString = "Function failed"; break;
	case R_NOT_SUPPORTED: *errorString = "Not supported"; break;
	case R_NOT_INITIALIZED: *errorString = "Not initialized"; break;
	case R_INVALID_PARAMETER: *errorString = "Invalid parameter"; break;
	case R_INVALID_REFERENCE: *errorString = "Invalid reference"; break;
	case R_FILE_NOT_FOUND: *errorString = "File not found"; break;
	case R_DECODING_FAILED: *errorString = "Decoding failed"; break;
	case R_CARD_ERROR_ACCESS_DENIED: *errorString = "Card error: access denied"; break;
	case R_NO_SUPPORTED_DEVICE: *errorString = "No supported device"; break;
	default: *errorString = "Error"; break;
	}
}

void EPassGetLastErrorDescription(const char **errorMessage) { *errorMessage = g_last_error; }

int EPassActivateAntenna(const char *reader)
{
	CHECK_INIT();
	return (reader && strcmp(reader, READER_NAME) == 0) ? R_SUCCESS : fail(R_NO_SUPPORTED_DEVICE, "Unknown reader");
}

int EPassDeactivateAntenna(const char *reader) { return EPassActivateAntenna(reader); }

int EPassSendAPDU(const char *reader, const unsigned char *apdu, int size, const char *description)
{
	(void)reader; (void)apdu; (void)size; (void)description;
	return fail(R_NOT_SUPPORTED, "Raw APDUs are not simulated");
}

/* ---- Passport ---- */

int EPassInitPassport(const char *passportID, int shareMode, int useShortFieldIdentifiers, void **passport)
{
	passport_t *p;
	(void)shareMode; (void)useShortFieldIdentifiers;
	CHECK_INIT();
	if (!passportID || strcmp(passportID, PASSPORT_ID) != 0 || !chip_present())
		return fail(R_CARD_ERROR_COMMUNICATION, "No chip with this identifier");
	p = calloc(1, sizeof *p);
	p->max_apdu = 231;
	*passport = p;
	return R_SUCCESS;
}

int EPassInitSAMCard(const char *reader, void **samcard) { (void)reader; (void)samcard; return fail(R_NO_SUPPORTED_DEVICE, "No SAM card reader"); }

int EPassPerformBac(void *passport, const char *mrz)
{
	int result;
	CHECK_PASSPORT(passport);
	result = check_mrz_secret(mrz);
	if (result == R_SUCCESS) { ((passport_t *)passport)->authenticated = 1; ((passport_t *)passport)->protocol = 1; }
	return result;
}

int EPassPerformPace(void *passport, const char *secret, int secretType)
{
	int result, size;
	CHECK_PASSPORT(passport);
	if (secretType == 0) {
		result = check_mrz_secret(secret);
	} else {
		char can[64], given[64];
		unsigned char *data = read_chip_file("CAN.txt", &size);
		if (!data) return fail(R_NOT_SUPPORTED, "The chip has no card access number");
		if (size >= (int)sizeof can) size = sizeof can - 1;
		memcpy(can, data, (size_t)size);
		can[size] = 0;
		free(data);
		strip_spaces(can, can, sizeof can);
		strip_spaces(secret, given, sizeof given);
		result = strcmp(can, given) == 0 ? R_SUCCESS : fail(R_CARD_ERROR_ACCESS_DENIED, "Card access number refused by the chip");
	}
	if (result == R_SUCCESS) { ((passport_t *)passport)->authenticated = 1; ((passport_t *)passport)->protocol = 2; }
	return result;
}

int EPassPerformBap(void *passport, const char *mrz, int euIdl)
{
	int result;
	(void)euIdl;
	CHECK_PASSPORT(passport);
	result = check_mrz_secret(mrz);
	if (result == R_SUCCESS) { ((passport_t *)passport)->authenticated = 1; ((passport_t *)passport)->protocol = 3; }
	return result;
}

int EPassPerformEIDSAM(void *samcard, void *passport) { (void)samcard; (void)passport; return fail(R_NO_SUPPORTED_DEVICE, "No SAM card reader"); }

/* Flags: 1 = active authentication supported (DG15), 2 = extended access control supported (DG14). */
int EPassGetPassportInfo(void *passport, int *flags, int *eacVersion, int *accessProtocol, void **dataHandle)
{
	CHECK_PASSPORT(passport);
	*flags = (chip_file_exists("DG15.bin") ? 1 : 0) | (chip_file_exists("DG14.bin") ? 2 : 0);
	*eacVersion = chip_file_exists("DG14.bin") ? 1 : 0;
	*accessProtocol = ((passport_t *)passport)->protocol;
	*dataHandle = NULL;
	return R_SUCCESS;
}

int EPassGetATR(void *passport, const char **atr)
{
	CHECK_PASSPORT(passport);
	/* The generic ATR of an ISO 14443 contactless card seen through a PC/SC reader. */
	*atr = "3B8080010101";
	return R_SUCCESS;
}

int EPassSetMaxAPDUSize(void *passport, int size)
{
	CHECK_PASSPORT(passport);
	if (size < 1 || size > 65536) return fail(R_INVALID_PARAMETER, "Invalid APDU size");
	((passport_t *)passport)->max_apdu = size;
	return R_SUCCESS;
}

int EPassGetMaxAPDUSize(void *passport, int *size)
{
	CHECK_PASSPORT(passport);
	*size = ((passport_t *)passport)->max_apdu;
	return R_SUCCESS;
}

int EPassPerformActiveAuthentication(void *passport) { CHECK_PASSPORT(passport); return fail(R_NOT_SUPPORTED, "Active authentication is not simulated"); }
int EPassPerformChipAuthentication(void *passport) { CHECK_PASSPORT(passport); return fail(R_NOT_SUPPORTED, "Chip authentication is not simulated"); }

static int dg_mask(void)
{
	int mask = 0, n;
	char name[16];
	for (n = 1; n <= 16; n++) {
		snprintf(name, sizeof name, "DG%d.bin", n);
		if (chip_file_exists(name)) mask |= 1 << n;
	}
	return mask;
}

int EPassGetDatagroups(void *passport, int source, int *datagroupMask)
{
	(void)source;
	CHECK_PASSPORT(passport);
	*datagroupMask = dg_mask();
	return R_SUCCESS;
}

/* True when the data group list of EF.COM names exactly the data groups on the chip. */
int EPassCompareEFIndex(void *passport)
{
	static const unsigned char tags[17] = { 0, 0x61, 0x75, 0x63, 0x76, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6A, 0x6B, 0x6C, 0x6D, 0x6E, 0x6F, 0x70 };
	unsigned char *com;
	const unsigned char *p, *end;
	unsigned tag;
	int size, len, mask = 0, i, n;
	if (!g_initialized || !passport) return 0;
	com = read_chip_file("COM.bin", &size);
	if (!com) return 0;
	p = com; end = com + size;
	len = read_tlv(&p, end, &tag);
	if (len >= 0 && tag == 0x60) {
		end = p + len;
		while (p < end && (len = read_tlv(&p, end, &tag)) >= 0) {
			if (tag == 0x5C)
				for (i = 0; i < len; i++)
					for (n = 1; n <= 16; n++)
						if (p[i] == tags[n]) mask |= 1 << n;
			p += len;
		}
	}
	free(com);
	return mask != 0 && mask == dg_mask();
}

static const char *file_name(int type)
{
	static const char *names[] = { NULL, "SOD.bin", "COM.bin", "CVCA.bin", "CardSecurity.bin", "CardAccess.bin", "ChipSecurity.bin", "ComIdl.bin", "SodIdl.bin" };
	return (type > 0 && type < (int)(sizeof names / sizeof names[0])) ? names[type] : NULL;
}

static int hand_out_chip_file(void *passport, const char *name, int needs_access, int *bufferSize, void **data, void **dataHandle)
{
	unsigned char *bytes;
	int size, result;
	if (needs_access && !((passport_t *)passport)->authenticated)
		return fail(R_CARD_ERROR_ACCESS_DENIED, "Access control has not been performed");
	bytes = read_chip_file(name, &size);
	if (!bytes) return fail(R_FILE_NOT_FOUND, "The chip has no such file");
	result = hand_out(bytes, size, bufferSize, data, dataHandle);
	free(bytes);
	return result;
}

int EPassGetFile(void *passport, int type, int *bufferSize, void **data, void **dataHandle)
{
	const char *name = file_name(type);
	CHECK_PASSPORT(passport);
	if (!name) return fail(R_INVALID_PARAMETER, "Unknown file type");
	/* EF.CardAccess is readable before access control. */
	return hand_out_chip_file(passport, name, type != 5, bufferSize, data, dataHandle);
}

int EPassGetDatagroup(void *passport, int datagroup, int *bufferSize, void **data, void **dataHandle)
{
	char name[16];
	CHECK_PASSPORT(passport);
	if (datagroup < 1 || datagroup > 16) return fail(R_INVALID_PARAMETER, "Unknown data group");
	snprintf(name, sizeof name, "DG%d.bin", datagroup);
	return hand_out_chip_file(passport, name, 1, bufferSize, data, dataHandle);
}

/* ---- Passive and terminal authentication ---- */

int EPassInitPassiveAuthenticationLocalStorage(void) { CHECK_INIT(); return R_SUCCESS; }
int EPassClearPassiveAuthenticationInterface(void) { CHECK_INIT(); return R_SUCCESS; }

int EPassCheckFileSignature(void *passport, int file, int fetchCSCACertificate, int *a, int *b, int *c, int *d, int *e, int *f)
{
	(void)file; (void)fetchCSCACertificate; (void)a; (void)b; (void)c; (void)d; (void)e; (void)f;
	CHECK_PASSPORT(passport);
	return fail(R_NOT_SUPPORTED, "Passive authentication is not simulated");
}

int EPassCheckFileSignatureWithCSCACertificates(void *passport, int fileType, int certificateCount, void *dataBuffers, const int *bufferSizes, int *a, int *b, int *c, int *d, int *e, int *f)
{
	(void)fileType; (void)certificateCount; (void)dataBuffers; (void)bufferSizes; (void)a; (void)b; (void)c; (void)d; (void)e; (void)f;
	CHECK_PASSPORT(passport);
	return fail(R_NOT_SUPPORTED, "Passive authentication is not simulated");
}

int EPassGetDocumentSignerCertificate(void *passport, int fileType, int *certificateBufferSize, void **certificate, int *signerIDSize, void **signerID)
{
	(void)fileType; (void)certificateBufferSize; (void)certificate; (void)signerIDSize; (void)signerID;
	CHECK_PASSPORT(passport);
	return fail(R_NOT_SUPPORTED, "Passive authentication is not simulated");
}

int EPassCheckDatagroupHash(void *passport, int datagroup, int *result)
{
	(void)datagroup; (void)result;
	CHECK_PASSPORT(passport);
	return fail(R_NOT_SUPPORTED, "Passive authentication is not simulated");
}

int EPassInitTerminalAuthenticationLocalStorage(void) { CHECK_INIT(); return R_SUCCESS; }
int EPassClearTerminalAuthenticationInterface(void) { CHECK_INIT(); return R_SUCCESS; }
int EPassPerformTerminalAuthentication(void *passport) { CHECK_PASSPORT(passport); return fail(R_NOT_SUPPORTED, "Terminal authentication is not simulated"); }

/* ---- Data group decoding ---- */

int EPassGetMRZ(int bufferSize, const unsigned char *buffer, void **mrz, void **dataHandle)
{
	char text[128];
	int len;
	CHECK_INIT();
	if (!buffer || bufferSize <= 0) return fail(R_INVALID_PARAMETER, "No data");
	len = mrz_from_dg1(buffer, bufferSize, text, sizeof text);
	if (len < 0) return fail(R_DECODING_FAILED, "DG1 holds no MRZ");
	return hand_out(text, len + 1, NULL, mrz, dataHandle);
}

#define NOT_DECODED(name) int name() { return fail(R_NOT_SUPPORTED, #name " is not simulated"); }
NOT_DECODED(EPassGetImage)
NOT_DECODED(EPassGetAdditionalImage)
NOT_DECODED(EPassGetAdditionalPersonalDetails)
NOT_DECODED(EPassGetAdditionalDocumentDetails)
NOT_DECODED(EPassGetIDLMandatoryTextElements)
NOT_DECODED(EPassGetEUIdlTextElements)
NOT_DECODED(EPassGetIDLOptionalLicenseHolderDetails)
NOT_DECODED(EPassGetIDLOptionalIssuingAuthorityDetails)
NOT_DECODED(EPassGetEIDSAMPersonalDetails)
NOT_DECODED(EPassGetIDLImages)
NOT_DECODED(EPassGetAdditionalIDLImage)
NOT_DECODED(EPassConvertImage)
NOT_DECODED(EPassGetCVCertificateInfo)
NOT_DECODED(EPassGetX509CertificateInfo)
NOT_DECODED(EPassGetMasterListInfo)

/* ---- Certificates, revocation lists and master lists (blobs) ---- */

enum { KIND_CV = 1, KIND_X509 = 2, KIND_CRL = 3, KIND_MASTER_LIST = 4 };

typedef struct blob {
	struct blob *next;
	int kind;
	int size;
	unsigned char *data;
	int key_size;
	unsigned char *key;
} blob_t;

static blob_t *g_blobs;

static blob_t *add_blob(int kind, const unsigned char *data, int size)
{
	blob_t *b = calloc(1, sizeof *b), **tail = &g_blobs;
	b->kind = kind;
	b->size = size;
	b->data = malloc(size > 0 ? (size_t)size : 1);
	if (size > 0) memcpy(b->data, data, (size_t)size);
	while (*tail) tail = &(*tail)->next;
	*tail = b;
	return b;
}

static blob_t *find_blob(void *reference, int kind)
{
	blob_t *b;
	for (b = g_blobs; b; b = b->next)
		if (b == reference && (kind == 0 || b->kind == kind)) return b;
	return NULL;
}

static blob_t *blob_at(int kind, int index)
{
	blob_t *b;
	for (b = g_blobs; b; b = b->next)
		if (b->kind == kind && index-- == 0) return b;
	return NULL;
}

static int count_blobs(int kind)
{
	int n = 0;
	blob_t *b;
	for (b = g_blobs; b; b = b->next) if (b->kind == kind) n++;
	return n;
}

static int remove_blob(void *reference, int kind)
{
	blob_t **p;
	for (p = &g_blobs; *p; p = &(*p)->next)
		if (*p == reference && (kind == 0 || (*p)->kind == kind)) {
			blob_t *b = *p;
			*p = b->next;
			free(b->data); free(b->key); free(b);
			return R_SUCCESS;
		}
	return fail(R_INVALID_REFERENCE, "Unknown reference");
}

static int add(int kind, const unsigned char *data, int size, void **reference)
{
	CHECK_INIT();
	if (!data || size <= 0) return fail(R_INVALID_PARAMETER, "No data");
	*reference = add_blob(kind, data, size);
	return R_SUCCESS;
}

static int raw(void *reference, int kind, void **data, int *size, void **dataHandle)
{
	blob_t *b;
	CHECK_INIT();
	b = find_blob(reference, kind);
	if (!b) return fail(R_INVALID_REFERENCE, "Unknown reference");
	return hand_out(b->data, b->size, size, data, dataHandle);
}

/* The database file holds records of kind (1 byte), size (4 bytes, little endian) and bytes. */
int EPassLoadCertificateDatabase(const char *filename)
{
	FILE *f;
	unsigned char head[5], *data;
	int size;
	CHECK_INIT();
	f = fopen(filename, "rb");
	if (!f) return fail(R_FILE_NOT_FOUND, "No certificate database");
	while (fread(head, 1, 5, f) == 5) {
		size = head[1] | (head[2] << 8) | (head[3] << 16) | (head[4] << 24);
		data = malloc(size > 0 ? (size_t)size : 1);
		if (size < 0 || fread(data, 1, (size_t)size, f) != (size_t)size) { free(data); fclose(f); return fail(R_DECODING_FAILED, "Damaged certificate database"); }
		add_blob(head[0], data, size);
		free(data);
	}
	fclose(f);
	return R_SUCCESS;
}

int EPassSaveCertificateDatabase(const char *filename)
{
	FILE *f;
	blob_t *b;
	unsigned char head[5];
	CHECK_INIT();
	f = fopen(filename, "wb");
	if (!f) return fail(R_WRITE_FAILED, "Cannot write the certificate database");
	for (b = g_blobs; b; b = b->next) {
		head[0] = (unsigned char)b->kind;
		head[1] = b->size & 0xFF; head[2] = (b->size >> 8) & 0xFF; head[3] = (b->size >> 16) & 0xFF; head[4] = (b->size >> 24) & 0xFF;
		fwrite(head, 1, 5, f);
		fwrite(b->data, 1, (size_t)b->size, f);
	}
	fclose(f);
	return R_SUCCESS;
}

int EPassAddCVCertificate(const unsigned char *data, int size, void **reference) { return add(KIND_CV, data, size, reference); }

int EPassSetCVCertificateKey(void *reference, const unsigned char *key, int keySize)
{
	blob_t *b;
	CHECK_INIT();
	b = find_blob(reference, KIND_CV);
	if (!b) return fail(R_INVALID_REFERENCE, "Unknown certificate");
	if (!key || keySize <= 0) return fail(R_INVALID_PARAMETER, "No key");
	free(b->key);
	b->key = malloc((size_t)keySize);
	memcpy(b->key, key, (size_t)keySize);
	b->key_size = keySize;
	return R_SUCCESS;
}

/* No certificate chains are built: a certificate has no children. */
int EPassGetCVCertificateCount(void *parent, int *count)
{
	CHECK_INIT();
	if (parent && !find_blob(parent, KIND_CV)) return fail(R_INVALID_REFERENCE, "Unknown certificate");
	*count = parent ? 0 : count_blobs(KIND_CV);
	return R_SUCCESS;
}

int EPassGetCVCertificate(void *parent, int index, void **certificate)
{
	CHECK_INIT();
	*certificate = parent ? NULL : blob_at(KIND_CV, index);
	return *certificate ? R_SUCCESS : fail(R_INVALID_PARAMETER, "No certificate at this index");
}

int EPassAddX509Certificate(const unsigned char *data, int size, void **reference) { return add(KIND_X509, data, size, reference); }

int EPassGetX509CertificateCount(void *parent, int *count)
{
	CHECK_INIT();
	if (parent && !find_blob(parent, KIND_X509)) return fail(R_INVALID_REFERENCE, "Unknown certificate");
	*count = parent ? 0 : count_blobs(KIND_X509);
	return R_SUCCESS;
}

int EPassGetX509Certificate(void *parent, int index, void **certificate)
{
	CHECK_INIT();
	*certificate = parent ? NULL : blob_at(KIND_X509, index);
	return *certificate ? R_SUCCESS : fail(R_INVALID_PARAMETER, "No certificate at this index");
}

int EPassRemoveCertificate(void *certificate) { CHECK_INIT(); return remove_blob(certificate, 0); }

int EPassGetRawCertificate(void *certificate, void **data, int *size, void **dataHandle) { return raw(certificate, 0, data, size, dataHandle); }

int EPassGetPrivateKey(void *certificate, void **data, int *size, void **dataHandle)
{
	blob_t *b;
	CHECK_INIT();
	b = find_blob(certificate, 0);
	if (!b) return fail(R_INVALID_REFERENCE, "Unknown certificate");
	if (!b->key) return fail(R_INVALID_KEY_REFERENCE, "The certificate has no private key");
	return hand_out(b->key, b->key_size, size, data, dataHandle);
}

int EPassAddRevocationList(const unsigned char *data, int size, void **reference) { return add(KIND_CRL, data, size, reference); }
int EPassGetRevocationListCount(int *count) { CHECK_INIT(); *count = count_blobs(KIND_CRL); return R_SUCCESS; }

int EPassGetRevocationList(int index, void **list)
{
	CHECK_INIT();
	*list = blob_at(KIND_CRL, index);
	return *list ? R_SUCCESS : fail(R_INVALID_PARAMETER, "No revocation list at this index");
}

int EPassRemoveRevocationList(void *list) { CHECK_INIT(); return remove_blob(list, KIND_CRL); }
int EPassGetRawRevocationList(void *list, void **data, int *size, void **dataHandle) { return raw(list, KIND_CRL, data, size, dataHandle); }

int EPassAddMasterList(const unsigned char *data, int size, void **reference) { return add(KIND_MASTER_LIST, data, size, reference); }
int EPassGetMasterListCount(int *count) { CHECK_INIT(); *count = count_blobs(KIND_MASTER_LIST); return R_SUCCESS; }

int EPassGetMasterList(int index, void **list)
{
	CHECK_INIT();
	*list = blob_at(KIND_MASTER_LIST, index);
	return *list ? R_SUCCESS : fail(R_INVALID_PARAMETER, "No master list at this index");
}

int EPassRemoveMasterList(void *list) { CHECK_INIT(); return remove_blob(list, KIND_MASTER_LIST); }
int EPassGetRawMasterList(void *list, void **data, int *size, void **dataHandle) { return raw(list, KIND_MASTER_LIST, data, size, dataHandle); }
