/*
 * Stand-in for WSQDll.dll, the vendor WSQ (fingerprint) decoder that Reveal ID's WsqDecoder calls.
 * No served package decodes WSQ, so this plain stand-in does not decode the wavelet data: it reads the
 * image size from the WSQ frame header (SOI FFA0, SOF FFA2) and hands back a blank (white) 8-bit
 * grayscale BMP of that size, so the caller's chip-details job runs on.
 * Returns 0 on success, -1 when the data is not WSQ or the output buffer is too small.
 */
#include <stdint.h>
#include <string.h>

static void put16(unsigned char *p, unsigned v) { p[0] = v & 0xff; p[1] = (v >> 8) & 0xff; }
static void put32(unsigned char *p, unsigned v) { put16(p, v & 0xffff); put16(p + 2, v >> 16); }

int WsqDecoder(const unsigned char *wsq, int len, unsigned char *bmp, int *width, int *height,
               int *bitWidth, int *ppi, int *lossyflag)
{
	int i, w = 0, h = 0;
	if (wsq == NULL || bmp == NULL || len < 4 || wsq[0] != 0xFF || wsq[1] != 0xA0)
		return -1;
	for (i = 2; i + 10 < len; i++) {
		if (wsq[i] == 0xFF && wsq[i + 1] == 0xA2) {
			/* SOF: length(2) black(1) white(1) height(2) width(2) ... */
			h = (wsq[i + 6] << 8) | wsq[i + 7];
			w = (wsq[i + 8] << 8) | wsq[i + 9];
			break;
		}
	}
	if (w <= 0 || h <= 0)
		return -1;
	{
		unsigned stride = (unsigned)((w + 3) & ~3);
		unsigned offset = 14 + 40 + 256 * 4;
		unsigned size = offset + stride * (unsigned)h;
		if (size > (unsigned)len * 100u)
			return -1;
		memset(bmp, 0, offset);
		bmp[0] = 'B'; bmp[1] = 'M';
		put32(bmp + 2, size); put32(bmp + 10, offset);
		put32(bmp + 14, 40); put32(bmp + 18, (unsigned)w); put32(bmp + 22, (unsigned)h);
		put16(bmp + 26, 1); put16(bmp + 28, 8); put32(bmp + 34, stride * (unsigned)h);
		put32(bmp + 38, 19685); put32(bmp + 42, 19685); /* 500 ppi */
		put32(bmp + 46, 256);
		for (i = 0; i < 256; i++) {
			unsigned char *c = bmp + 54 + i * 4;
			c[0] = c[1] = c[2] = (unsigned char)i;
		}
		memset(bmp + offset, 0xFF, stride * (unsigned)h);
	}
	*width = w; *height = h; *bitWidth = 8; *ppi = 500; *lossyflag = 1;
	return 0;
}
