/*
 * Stand-in for Intel IPP 8.2 ippi-8.2.dll: image statistics (min, max, mean, sum, histogram,
 * count in range). Part of the stand-in library replacing the Intel native DLL.
 */
#include "ipp_standin.h"

#define PIX(T, s, st, x, y) (ROW(const T, s, st, y)[x])
#define STAT_CHECK(s, sts, r) CHECK_PTR(s); CHECK_SIZE(r); CHECK_STEP(sts)

/* Minimum/maximum of one channel k of ch with their first positions (row-major scan). */
#define MINMAX_FN(T, nm) \
static void minmax_##nm(const T *s, int sts, IppiSize r, int ch, int k, double *mn, int *mnx, int *mny, double *mx, int *mxx, int *mxy) \
{ \
	*mn = *mx = PIX(T, s, sts, k, 0); *mnx = *mny = *mxx = *mxy = 0; \
	for (int y = 0; y < r.height; y++) { \
		const T *a = ROW(const T, s, sts, y); \
		for (int x = 0; x < r.width; x++) { \
			double v = a[x * ch + k]; \
			if (v < *mn) { *mn = v; *mnx = x; *mny = y; } \
			if (v > *mx) { *mx = v; *mxx = x; *mxy = y; } \
		} \
	} \
}
MINMAX_FN(Ipp8u, 8u)
MINMAX_FN(Ipp32f, 32f)

IPPAPI IppStatus ippiMin_8u_C1R(const Ipp8u *s, int sts, IppiSize r, Ipp8u *mn)
{ STAT_CHECK(s, sts, r); CHECK_PTR(mn); double a, b; int i[4]; minmax_8u(s, sts, r, 1, 0, &a, i, i + 1, &b, i + 2, i + 3); *mn = (Ipp8u)a; return ippStsNoErr; }
IPPAPI IppStatus ippiMax_8u_C1R(const Ipp8u *s, int sts, IppiSize r, Ipp8u *mx)
{ STAT_CHECK(s, sts, r); CHECK_PTR(mx); double a, b; int i[4]; minmax_8u(s, sts, r, 1, 0, &a, i, i + 1, &b, i + 2, i + 3); *mx = (Ipp8u)b; return ippStsNoErr; }
IPPAPI IppStatus ippiMinMax_8u_C1R(const Ipp8u *s, int sts, IppiSize r, Ipp8u *mn, Ipp8u *mx)
{ STAT_CHECK(s, sts, r); CHECK_PTR(mn); CHECK_PTR(mx); double a, b; int i[4]; minmax_8u(s, sts, r, 1, 0, &a, i, i + 1, &b, i + 2, i + 3); *mn = (Ipp8u)a; *mx = (Ipp8u)b; return ippStsNoErr; }
IPPAPI IppStatus ippiMin_8u_C3R(const Ipp8u *s, int sts, IppiSize r, Ipp8u mn[3])
{ STAT_CHECK(s, sts, r); CHECK_PTR(mn); for (int k = 0; k < 3; k++) { double a, b; int i[4]; minmax_8u(s, sts, r, 3, k, &a, i, i + 1, &b, i + 2, i + 3); mn[k] = (Ipp8u)a; } return ippStsNoErr; }
IPPAPI IppStatus ippiMax_8u_C3R(const Ipp8u *s, int sts, IppiSize r, Ipp8u mx[3])
{ STAT_CHECK(s, sts, r); CHECK_PTR(mx); for (int k = 0; k < 3; k++) { double a, b; int i[4]; minmax_8u(s, sts, r, 3, k, &a, i, i + 1, &b, i + 2, i + 3); mx[k] = (Ipp8u)b; } return ippStsNoErr; }
IPPAPI IppStatus ippiMinMax_8u_C3R(const Ipp8u *s, int sts, IppiSize r, Ipp8u mn[3], Ipp8u mx[3])
{ STAT_CHECK(s, sts, r); CHECK_PTR(mn); CHECK_PTR(mx); for (int k = 0; k < 3; k++) { double a, b; int i[4]; minmax_8u(s, sts, r, 3, k, &a, i, i + 1, &b, i + 2, i + 3); mn[k] = (Ipp8u)a; mx[k] = (Ipp8u)b; } return ippStsNoErr; }
IPPAPI IppStatus ippiMinIndx_8u_C1R(const Ipp8u *s, int sts, IppiSize r, Ipp8u *mn, int *ix, int *iy)
{ STAT_CHECK(s, sts, r); CHECK_PTR(mn); CHECK_PTR(ix); CHECK_PTR(iy); double a, b; int i[2]; minmax_8u(s, sts, r, 1, 0, &a, ix, iy, &b, i, i + 1); *mn = (Ipp8u)a; return ippStsNoErr; }
IPPAPI IppStatus ippiMaxIndx_8u_C1R(const Ipp8u *s, int sts, IppiSize r, Ipp8u *mx, int *ix, int *iy)
{ STAT_CHECK(s, sts, r); CHECK_PTR(mx); CHECK_PTR(ix); CHECK_PTR(iy); double a, b; int i[2]; minmax_8u(s, sts, r, 1, 0, &a, i, i + 1, &b, ix, iy); *mx = (Ipp8u)b; return ippStsNoErr; }
IPPAPI IppStatus ippiMaxIndx_8u_C3R(const Ipp8u *s, int sts, IppiSize r, Ipp8u mx[3], int ix[3], int iy[3])
{ STAT_CHECK(s, sts, r); CHECK_PTR(mx); CHECK_PTR(ix); CHECK_PTR(iy); for (int k = 0; k < 3; k++) { double a, b; int i[2]; minmax_8u(s, sts, r, 3, k, &a, i, i + 1, &b, ix + k, iy + k); mx[k] = (Ipp8u)b; } return ippStsNoErr; }
IPPAPI IppStatus ippiMin_32f_C1R(const Ipp32f *s, int sts, IppiSize r, Ipp32f *mn)
{ STAT_CHECK(s, sts, r); CHECK_PTR(mn); double a, b; int i[4]; minmax_32f(s, sts, r, 1, 0, &a, i, i + 1, &b, i + 2, i + 3); *mn = (Ipp32f)a; return ippStsNoErr; }
IPPAPI IppStatus ippiMax_32f_C1R(const Ipp32f *s, int sts, IppiSize r, Ipp32f *mx)
{ STAT_CHECK(s, sts, r); CHECK_PTR(mx); double a, b; int i[4]; minmax_32f(s, sts, r, 1, 0, &a, i, i + 1, &b, i + 2, i + 3); *mx = (Ipp32f)b; return ippStsNoErr; }
IPPAPI IppStatus ippiMax_32f_C3R(const Ipp32f *s, int sts, IppiSize r, Ipp32f mx[3])
{ STAT_CHECK(s, sts, r); CHECK_PTR(mx); for (int k = 0; k < 3; k++) { double a, b; int i[4]; minmax_32f(s, sts, r, 3, k, &a, i, i + 1, &b, i + 2, i + 3); mx[k] = (Ipp32f)b; } return ippStsNoErr; }
IPPAPI IppStatus ippiMinMax_32f_C1R(const Ipp32f *s, int sts, IppiSize r, Ipp32f *mn, Ipp32f *mx)
{ STAT_CHECK(s, sts, r); CHECK_PTR(mn); CHECK_PTR(mx); double a, b; int i[4]; minmax_32f(s, sts, r, 1, 0, &a, i, i + 1, &b, i + 2, i + 3); *mn = (Ipp32f)a; *mx = (Ipp32f)b; return ippStsNoErr; }
IPPAPI IppStatus ippiMinIndx_32f_C1R(const Ipp32f *s, int sts, IppiSize r, Ipp32f *mn, int *ix, int *iy)
{ STAT_CHECK(s, sts, r); CHECK_PTR(mn); CHECK_PTR(ix); CHECK_PTR(iy); double a, b; int i[2]; minmax_32f(s, sts, r, 1, 0, &a, ix, iy, &b, i, i + 1); *mn = (Ipp32f)a; return ippStsNoErr; }
IPPAPI IppStatus ippiMaxIndx_32f_C1R(const Ipp32f *s, int sts, IppiSize r, Ipp32f *mx, int *ix, int *iy)
{ STAT_CHECK(s, sts, r); CHECK_PTR(mx); CHECK_PTR(ix); CHECK_PTR(iy); double a, b; int i[2]; minmax_32f(s, sts, r, 1, 0, &a, i, i + 1, &b, ix, iy); *mx = (Ipp32f)b; return ippStsNoErr; }
/* The declaration passes the three results as `out` arrays, i.e. pointers to array pointers;
   results are written where those point (a null array gives ippStsNullPtrErr). */
IPPAPI IppStatus ippiMaxIndx_32f_C3R(const Ipp32f *s, int sts, IppiSize r, Ipp32f **mx, int **ix, int **iy)
{
	STAT_CHECK(s, sts, r); CHECK_PTR(mx); CHECK_PTR(ix); CHECK_PTR(iy); CHECK_PTR(*mx); CHECK_PTR(*ix); CHECK_PTR(*iy);
	for (int k = 0; k < 3; k++) { double a, b; int i[2]; minmax_32f(s, sts, r, 3, k, &a, i, i + 1, &b, *ix + k, *iy + k); (*mx)[k] = (Ipp32f)b; }
	return ippStsNoErr;
}

static double sum8(const Ipp8u *s, int sts, IppiSize r, int ch, int k)
{
	double t = 0;
	for (int y = 0; y < r.height; y++) { const Ipp8u *a = ROW(const Ipp8u, s, sts, y); for (int x = 0; x < r.width; x++) t += a[x * ch + k]; }
	return t;
}
IPPAPI IppStatus ippiSum_8u_C1R(const Ipp8u *s, int sts, IppiSize r, Ipp64f *sum)
{ STAT_CHECK(s, sts, r); CHECK_PTR(sum); *sum = sum8(s, sts, r, 1, 0); return ippStsNoErr; }
IPPAPI IppStatus ippiMean_8u_C1R(const Ipp8u *s, int sts, IppiSize r, Ipp64f *mean)
{ STAT_CHECK(s, sts, r); CHECK_PTR(mean); *mean = sum8(s, sts, r, 1, 0) / ((double)r.width * r.height); return ippStsNoErr; }
/* The declaration has room for a single double: the mean over all three channels. */
IPPAPI IppStatus ippiMean_8u_C3R(const Ipp8u *s, int sts, IppiSize r, Ipp64f *mean)
{
	STAT_CHECK(s, sts, r); CHECK_PTR(mean);
	*mean = (sum8(s, sts, r, 3, 0) + sum8(s, sts, r, 3, 1) + sum8(s, sts, r, 3, 2)) / (3.0 * r.width * r.height);
	return ippStsNoErr;
}

/* Histogram with evenly spaced levels: levels[k] = lower + k * (upper - lower) / (n - 1);
   bin k counts lower[k] <= v < levels[k+1]. */
static IppStatus hist_even(const Ipp8u *s, int sts, IppiSize r, int ch, int k, Ipp32s *hist, Ipp32s *levels, int n, int lo, int hi)
{
	CHECK_PTR(hist); CHECK_PTR(levels);
	if (n < 2) return ippStsHistoNofLevelsErr;
	for (int i = 0; i < n; i++) levels[i] = lo + (int)((long long)i * (hi - lo) / (n - 1));
	for (int i = 0; i < n - 1; i++) hist[i] = 0;
	int bin[256];
	for (int v = 0; v < 256; v++) {
		bin[v] = -1;
		for (int i = 0; i < n - 1; i++) if (v >= levels[i] && v < levels[i + 1]) { bin[v] = i; break; }
	}
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y);
		for (int x = 0; x < r.width; x++) { int b = bin[a[x * ch + k]]; if (b >= 0) hist[b]++; }
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiHistogramEven_8u_C1R(const Ipp8u *s, int sts, IppiSize r, Ipp32s *hist, Ipp32s *levels, int n, int lo, int hi)
{ STAT_CHECK(s, sts, r); return hist_even(s, sts, r, 1, 0, hist, levels, n, lo, hi); }
IPPAPI IppStatus ippiHistogramEven_8u_C3R(const Ipp8u *s, int sts, IppiSize r, Ipp32s *hist[3], Ipp32s *levels[3], const int n[3], const int lo[3], const int hi[3])
{
	STAT_CHECK(s, sts, r); CHECK_PTR(hist); CHECK_PTR(levels); CHECK_PTR(n); CHECK_PTR(lo); CHECK_PTR(hi);
	for (int k = 0; k < 3; k++) {
		IppStatus st = hist_even(s, sts, r, 3, k, hist[k], levels[k], n[k], lo[k], hi[k]);
		if (st != ippStsNoErr) return st;
	}
	return ippStsNoErr;
}

static IppStatus count_in_range(const Ipp8u *s, int sts, IppiSize r, int ch, int *counts, const Ipp8u *lo, const Ipp8u *hi)
{
	STAT_CHECK(s, sts, r); CHECK_PTR(counts);
	for (int k = 0; k < ch; k++) if (lo[k] > hi[k]) return ippStsRangeErr;
	for (int k = 0; k < ch; k++) counts[k] = 0;
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y);
		for (int x = 0; x < r.width * ch; x++) { int k = x % ch; if (a[x] >= lo[k] && a[x] <= hi[k]) counts[k]++; }
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiCountInRange_8u_C1R(const Ipp8u *s, int sts, IppiSize r, int *counts, Ipp8u lo, Ipp8u hi)
{ return count_in_range(s, sts, r, 1, counts, &lo, &hi); }
IPPAPI IppStatus ippiCountInRange_8u_C3R(const Ipp8u *s, int sts, IppiSize r, int counts[3], const Ipp8u lo[3], const Ipp8u hi[3])
{ CHECK_PTR(lo); CHECK_PTR(hi); return count_in_range(s, sts, r, 3, counts, lo, hi); }
