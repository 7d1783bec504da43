/*
 * Stand-in for rsdll.dll, the RS OCR character recognition engine (not available on this platform).
 * The engine opens its document file, inverts character images (RS_bim_neg) for real,
 * and recognises no characters: RS_ocr_process returns an empty result list.
 */
#include <stdio.h>
#include <string.h>

#define RS_OK 1
#define RS_ERROR 0

/* Bitmap image of the engine: rows x cols 1-bit pixels, bpline bytes per line */
typedef struct {
	short rows;
	short cols;
	unsigned char *pix;
	short bpline;
	unsigned short nbytes;
} BIM;

/* One recognised character with its first and second choice */
typedef struct {
	unsigned char c1; short x1; short y1; short q1; short s1;
	unsigned char c2; short x2; short y2; short q2; short s2;
} ORESULT;

static int g_open = 0;

short RS_ocr_open(const char *docfile)
{
	FILE *f = docfile ? fopen(docfile, "r") : NULL;
	if (f == NULL)
		return RS_ERROR;
	fclose(f);
	g_open = 1;
	return RS_OK;
}

short RS_ocr_close(void)
{
	g_open = 0;
	return RS_OK;
}

short RS_ocr_process(BIM *bim, ORESULT *ores)
{
	if (!g_open || bim == NULL || bim->pix == NULL || ores == NULL)
		return RS_ERROR;
	memset(&ores[0], 0, sizeof(ORESULT)); /* c1 == 0 ends the list */
	return RS_OK;
}

short RS_bim_neg(BIM *bim)
{
	if (bim == NULL || bim->pix == NULL)
		return RS_ERROR;
	for (long i = 0; i < (long)bim->rows * bim->bpline; i++)
		bim->pix[i] = (unsigned char)~bim->pix[i];
	return RS_OK;
}
