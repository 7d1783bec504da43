/*
 * Stand-in for the strong-name check of mscoree.dll (Windows .NET runtime), for Mono on Linux.
 * StrongNameSignatureVerificationEx reports whether an assembly file carries a strong-name signature:
 * it reads the file's PE and CLI headers and answers TRUE when the CLI header has the
 * COMIMAGE_FLAGS_STRONGNAMESIGNED flag and a signature blob that is present and not all zeros
 * (a delay-signed assembly has an all-zero blob). It does not recompute the signature's hash.
 */
#include <stdio.h>
#include <stdint.h>
#include <string.h>
#include <stdlib.h>
#include "utf16.h"

#define COMIMAGE_FLAGS_STRONGNAMESIGNED 0x00000008u

static uint16_t rd16(const unsigned char *p) { return (uint16_t)(p[0] | (p[1] << 8)); }
static uint32_t rd32(const unsigned char *p) { return (uint32_t)p[0] | ((uint32_t)p[1] << 8) | ((uint32_t)p[2] << 16) | ((uint32_t)p[3] << 24); }

static unsigned char *read_file(const char *path, long *size)
{
	FILE *f = fopen(path, "rb");
	unsigned char *buf = NULL;
	if (!f) return NULL;
	if (fseek(f, 0, SEEK_END) == 0 && (*size = ftell(f)) > 0 && fseek(f, 0, SEEK_SET) == 0) {
		buf = malloc((size_t)*size);
		if (buf && fread(buf, 1, (size_t)*size, f) != (size_t)*size) { free(buf); buf = NULL; }
	}
	fclose(f);
	return buf;
}

/* Maps an RVA to a file offset through the section table; -1 when outside every section */
static long rva_to_offset(const unsigned char *img, long size, long sections, int count, uint32_t rva)
{
	int i;
	for (i = 0; i < count; i++) {
		const unsigned char *s = img + sections + i * 40;
		uint32_t va, vsize, raw, rawsize;
		if (sections + (i + 1) * 40 > size) return -1;
		va = rd32(s + 12); vsize = rd32(s + 8); rawsize = rd32(s + 16); raw = rd32(s + 20);
		if (vsize < rawsize) vsize = rawsize;
		if (rva >= va && rva < va + vsize) return (long)(rva - va + raw);
	}
	return -1;
}

/* 1 when the image is strong-name signed, 0 otherwise (not signed, delay-signed, not a CLI image) */
static int is_strong_name_signed(const unsigned char *img, long size)
{
	long pe, opt, sections, cli, sig;
	uint16_t magic, optsize;
	int nsections, dirs;
	uint32_t cli_rva, flags, sig_rva, sig_size, i;

	if (size < 0x40 || img[0] != 'M' || img[1] != 'Z') return 0;
	pe = rd32(img + 0x3C);
	if (pe < 0 || pe + 24 > size || memcmp(img + pe, "PE\0\0", 4) != 0) return 0;
	nsections = rd16(img + pe + 6);
	optsize = rd16(img + pe + 20);
	opt = pe + 24;
	sections = opt + optsize;
	if (sections > size) return 0;
	magic = rd16(img + opt);
	if (magic == 0x10b) dirs = 96; else if (magic == 0x20b) dirs = 112; else return 0;
	if (dirs + 15 * 8 > optsize) return 0;
	cli_rva = rd32(img + opt + dirs + 14 * 8);
	if (cli_rva == 0) return 0;
	cli = rva_to_offset(img, size, sections, nsections, cli_rva);
	if (cli < 0 || cli + 40 > size) return 0;
	flags = rd32(img + cli + 16);
	sig_rva = rd32(img + cli + 32);
	sig_size = rd32(img + cli + 36);
	if (!(flags & COMIMAGE_FLAGS_STRONGNAMESIGNED) || sig_rva == 0 || sig_size == 0) return 0;
	sig = rva_to_offset(img, size, sections, nsections, sig_rva);
	if (sig < 0 || sig + (long)sig_size > size) return 0;
	for (i = 0; i < sig_size; i++)
		if (img[sig + i] != 0) return 1;
	return 0;
}

int StrongNameSignatureVerificationEx(const uint16_t *wszFilePath, unsigned char fForceVerification, unsigned char *pfWasVerified)
{
	char *path;
	unsigned char *img;
	long size = 0;
	int signed_ = 0;
	(void)fForceVerification;

	if (pfWasVerified) *pfWasVerified = 0;
	if (!wszFilePath) return 0;
	path = utf16_to_utf8(wszFilePath);
	if (!path) return 0;
	img = read_file(path, &size);
	free(path);
	if (img) {
		signed_ = is_strong_name_signed(img, size);
		free(img);
	}
	if (pfWasVerified) *pfWasVerified = (unsigned char)signed_;
	return signed_;
}
