/*
 * Stand-in for Intel IPP 8.2: rank filters shared by the ippi and ippcv stand-in libraries
 * (box, min, max, median and masked morphology).
 */
#ifndef IPP_RANK_H
#define IPP_RANK_H
#include "ipp_standin.h"

/* ---- rank filters over the mask cells (x - ax + i, y - ay + j) ---- */
enum { RK_BOX, RK_MIN, RK_MAX, RK_MEDIAN };
static int cmp_u8(const void *a, const void *b) { return *(const Ipp8u *)a - *(const Ipp8u *)b; }
/* mask may be NULL (all cells); clampRoi replicates the ROI's edge pixels instead of reading outside. */
static IppStatus ipp_rank8u(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int ch, IppiSize m, IppiPoint anc, const Ipp8u *mask, int kind, int clampRoi)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (m.width <= 0 || m.height <= 0) return ippStsMaskSizeErr;
	if (anc.x < 0 || anc.x >= m.width || anc.y < 0 || anc.y >= m.height) return ippStsAnchorErr;
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	size_t rb = (size_t)r.width * ch;
	Ipp8u *out = malloc(rb * r.height), *vals = malloc((size_t)m.width * m.height);
	if (!out || !vals) { free(out); free(vals); return ippStsNoMemErr; }
	for (int y = 0; y < r.height; y++)
		for (int x = 0; x < r.width; x++)
			for (int c = 0; c < ch; c++) {
				int n = 0; long sum = 0; int mn = 255, mx = 0;
				for (int j = 0; j < m.height; j++)
					for (int i = 0; i < m.width; i++) {
						if (mask && !mask[j * m.width + i]) continue;
						int sx = x - anc.x + i, sy = y - anc.y + j;
						if (clampRoi) {
							sx = sx < 0 ? 0 : sx >= r.width ? r.width - 1 : sx;
							sy = sy < 0 ? 0 : sy >= r.height ? r.height - 1 : sy;
						}
						Ipp8u v = ROW(const Ipp8u, s, sts, sy)[sx * ch + c];
						vals[n++] = v; sum += v;
						if (v < mn) mn = v;
						if (v > mx) mx = v;
					}
				Ipp8u res;
				if (n == 0) res = ROW(const Ipp8u, s, sts, y)[x * ch + c];
				else if (kind == RK_BOX) res = rsat8u((double)sum / n);
				else if (kind == RK_MIN) res = (Ipp8u)mn;
				else if (kind == RK_MAX) res = (Ipp8u)mx;
				else { qsort(vals, (size_t)n, 1, cmp_u8); res = vals[n / 2]; }
				out[rb * y + (size_t)x * ch + c] = res;
			}
	for (int y = 0; y < r.height; y++) memcpy(ROW(Ipp8u, d, std, y), out + rb * y, rb);
	free(out); free(vals);
	return ippStsNoErr;
}
#endif
