/*
 * Stand-in for Intel IPP 8.2 ippi-8.2.dll: memory, copy, set, conversion, compare, threshold,
 * mirror, LUT and swap functions (part of the stand-in library replacing the Intel native DLL).
 */
#include "ipp_standin.h"

/* ---- memory ---- */
static void *imalloc(int w, int h, int pixBytes, int *step)
{
	if (w <= 0 || h <= 0 || step == NULL) return NULL;
	int st = (w * pixBytes + 63) & ~63; /* rows aligned to 64 bytes */
	void *p = ipp_aligned_alloc((size_t)st * h);
	if (p) *step = st;
	return p;
}
IPPAPI void *ippiMalloc_8u_C1(int w, int h, int *step) { return imalloc(w, h, 1, step); }
IPPAPI void *ippiMalloc_8u_C3(int w, int h, int *step) { return imalloc(w, h, 3, step); }
IPPAPI void *ippiMalloc_8u_C4(int w, int h, int *step) { return imalloc(w, h, 4, step); }
IPPAPI void *ippiMalloc_16s_C1(int w, int h, int *step) { return imalloc(w, h, 2, step); }
IPPAPI void *ippiMalloc_16s_C3(int w, int h, int *step) { return imalloc(w, h, 6, step); }
IPPAPI void *ippiMalloc_16s_C4(int w, int h, int *step) { return imalloc(w, h, 8, step); }
IPPAPI void ippiFree(void *p) { free(p); }

typedef struct {
	int major, minor, majorBuild, build;
	char targetCpu[4];
	const char *Name, *Version, *BuildDate;
} IppLibraryVersion;
static const IppLibraryVersion ippiVersion = { 8, 2, 0, 0, { 'a', '6', '4', 0 }, "ippi stand-in", "8.2.0 stand-in", "2014" };
IPPAPI const IppLibraryVersion *ippiGetLibVersion(void) { return &ippiVersion; }

/* ---- copy ---- */
static IppStatus copy_rows(const void *s, int sts, void *d, int std, IppiSize r, int rowBytes)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) memmove(ROW(Ipp8u, d, std, y), ROW(const Ipp8u, s, sts, y), (size_t)rowBytes);
	return ippStsNoErr;
}
#define COPY(name, bytes) IPPAPI IppStatus name(const void *s, int sts, void *d, int std, IppiSize r) { return copy_rows(s, sts, d, std, r, r.width * (bytes)); }
COPY(ippiCopy_8u_C1R, 1) COPY(ippiCopy_8u_C3R, 3) COPY(ippiCopy_8u_C4R, 4)
COPY(ippiCopy_16s_C1R, 2) COPY(ippiCopy_16s_C3R, 6) COPY(ippiCopy_16s_C4R, 8)
COPY(ippiCopy_16u_C1R, 2) COPY(ippiCopy_16u_C3R, 6) COPY(ippiCopy_16u_C4R, 8)
COPY(ippiCopy_32s_C1R, 4) COPY(ippiCopy_32f_C1R, 4) COPY(ippiCopy_32f_C3R, 12)

static IppStatus copy_masked(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, const Ipp8u *m, int stm, int ch)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_PTR(m); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0 || stm <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y), *k = ROW(const Ipp8u, m, stm, y);
		Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width; x++) if (k[x]) memcpy(o + x * ch, a + x * ch, (size_t)ch);
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiCopy_8u_C1MR(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, const Ipp8u *m, int stm) { return copy_masked(s, sts, d, std, r, m, stm, 1); }
IPPAPI IppStatus ippiCopy_8u_C3MR(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, const Ipp8u *m, int stm) { return copy_masked(s, sts, d, std, r, m, stm, 3); }
IPPAPI IppStatus ippiCopy_8u_C4MR(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, const Ipp8u *m, int stm) { return copy_masked(s, sts, d, std, r, m, stm, 4); }

/* Channel moves: sch/dch channels per pixel, element size es; the pointer selects the channel. */
static IppStatus copy_channel(const Ipp8u *s, int sts, int sch, Ipp8u *d, int std, int dch, IppiSize r, int es)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y); Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width; x++) memcpy(o + (size_t)x * dch * es, a + (size_t)x * sch * es, (size_t)es);
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiCopy_8u_C1C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return copy_channel(s, sts, 1, d, std, 3, r, 1); }
IPPAPI IppStatus ippiCopy_16u_C1C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return copy_channel(s, sts, 1, d, std, 3, r, 2); }
IPPAPI IppStatus ippiCopy_32f_C3C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return copy_channel(s, sts, 3, d, std, 1, r, 4); }

static IppStatus planes(Ipp8u *const *p, int stp, Ipp8u *c, int stc, IppiSize r, int es, int toPixel)
{
	CHECK_PTR(p); CHECK_PTR(c); CHECK_PTR(p[0]); CHECK_PTR(p[1]); CHECK_PTR(p[2]);
	for (int k = 0; k < 3; k++) {
		IppStatus st = toPixel ? copy_channel(p[k], stp, 1, c + k * es, stc, 3, r, es)
			: copy_channel(c + k * es, stc, 3, p[k], stp, 1, r, es);
		if (st != ippStsNoErr) return st;
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiCopy_8u_P3C3R(Ipp8u *const src[3], int sts, Ipp8u *d, int std, IppiSize r) { return planes(src, sts, d, std, r, 1, 1); }
IPPAPI IppStatus ippiCopy_8u_C3P3R(Ipp8u *s, int sts, Ipp8u *const dst[3], int std, IppiSize r) { return planes(dst, std, s, sts, r, 1, 0); }
IPPAPI IppStatus ippiCopy_16u_P3C3R(Ipp8u *const src[3], int sts, Ipp8u *d, int std, IppiSize r) { return planes(src, sts, d, std, r, 2, 1); }
IPPAPI IppStatus ippiCopy_16u_C3P3R(Ipp8u *s, int sts, Ipp8u *const dst[3], int std, IppiSize r) { return planes(dst, std, s, sts, r, 2, 0); }

IPPAPI IppStatus ippiDup_8u_C1C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y); Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width; x++) o[3 * x] = o[3 * x + 1] = o[3 * x + 2] = a[x];
	}
	return ippStsNoErr;
}

/* Borders: the source ROI is placed at (left, top) in the destination and the rest is filled. */
enum { BRD_CONST, BRD_REPL, BRD_WRAP };
static IppStatus copy_border(const Ipp8u *s, int sts, IppiSize sr, Ipp8u *d, int std, IppiSize dr, int top, int left, int ch, int mode, int value)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(sr); CHECK_SIZE(dr);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	if (top < 0 || left < 0 || dr.width < sr.width + left || dr.height < sr.height + top) return ippStsSizeErr;
	for (int y = 0; y < dr.height; y++) {
		Ipp8u *o = ROW(Ipp8u, d, std, y);
		int sy = y - top;
		for (int x = 0; x < dr.width; x++) {
			int sx = x - left;
			int inside = sx >= 0 && sx < sr.width && sy >= 0 && sy < sr.height;
			if (!inside && mode == BRD_CONST) { for (int k = 0; k < ch; k++) o[x * ch + k] = (Ipp8u)value; continue; }
			int cx = sx, cy = sy;
			if (mode == BRD_REPL) {
				cx = cx < 0 ? 0 : cx >= sr.width ? sr.width - 1 : cx;
				cy = cy < 0 ? 0 : cy >= sr.height ? sr.height - 1 : cy;
			} else if (mode == BRD_WRAP) {
				cx = ((cx % sr.width) + sr.width) % sr.width;
				cy = ((cy % sr.height) + sr.height) % sr.height;
			}
			memcpy(o + x * ch, ROW(const Ipp8u, s, sts, cy) + cx * ch, (size_t)ch);
		}
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiCopyConstBorder_8u_C1R(const Ipp8u *s, int sts, IppiSize sr, Ipp8u *d, int std, IppiSize dr, int top, int left, int value)
{ return copy_border(s, sts, sr, d, std, dr, top, left, 1, BRD_CONST, value); }
/* The declaration passes one value for all three channels. */
IPPAPI IppStatus ippiCopyConstBorder_8u_C3R(const Ipp8u *s, int sts, IppiSize sr, Ipp8u *d, int std, IppiSize dr, int top, int left, int value)
{ return copy_border(s, sts, sr, d, std, dr, top, left, 3, BRD_CONST, value); }
IPPAPI IppStatus ippiCopyReplicateBorder_8u_C1R(const Ipp8u *s, int sts, IppiSize sr, Ipp8u *d, int std, IppiSize dr, int top, int left)
{ return copy_border(s, sts, sr, d, std, dr, top, left, 1, BRD_REPL, 0); }
IPPAPI IppStatus ippiCopyReplicateBorder_8u_C3R(const Ipp8u *s, int sts, IppiSize sr, Ipp8u *d, int std, IppiSize dr, int top, int left)
{ return copy_border(s, sts, sr, d, std, dr, top, left, 3, BRD_REPL, 0); }
IPPAPI IppStatus ippiCopyWrapBorder_8u_C1R(const Ipp8u *s, int sts, IppiSize sr, Ipp8u *d, int std, IppiSize dr, int top, int left)
{ return copy_border(s, sts, sr, d, std, dr, top, left, 1, BRD_WRAP, 0); }
IPPAPI IppStatus ippiCopyWrapBorder_8u_C3R(const Ipp8u *s, int sts, IppiSize sr, Ipp8u *d, int std, IppiSize dr, int top, int left)
{ return copy_border(s, sts, sr, d, std, dr, top, left, 3, BRD_WRAP, 0); }

/* ---- set ---- */
IPPAPI IppStatus ippiSet_8u_C1R(Ipp8u v, Ipp8u *d, int std, IppiSize r)
{
	CHECK_PTR(d); CHECK_SIZE(r); CHECK_STEP(std);
	for (int y = 0; y < r.height; y++) memset(ROW(Ipp8u, d, std, y), v, (size_t)r.width);
	return ippStsNoErr;
}
IPPAPI IppStatus ippiSet_8u_C3CR(Ipp8u v, Ipp8u *d, int std, IppiSize r)
{
	CHECK_PTR(d); CHECK_SIZE(r); CHECK_STEP(std);
	for (int y = 0; y < r.height; y++) { Ipp8u *o = ROW(Ipp8u, d, std, y); for (int x = 0; x < r.width; x++) o[3 * x] = v; }
	return ippStsNoErr;
}
IPPAPI IppStatus ippiSet_8u_C3R(const Ipp8u v[3], Ipp8u *d, int std, IppiSize r)
{
	CHECK_PTR(v); CHECK_PTR(d); CHECK_SIZE(r); CHECK_STEP(std);
	for (int y = 0; y < r.height; y++) { Ipp8u *o = ROW(Ipp8u, d, std, y); for (int x = 0; x < r.width; x++) memcpy(o + 3 * x, v, 3); }
	return ippStsNoErr;
}
IPPAPI IppStatus ippiSet_32f_C1R(Ipp32f v, Ipp32f *d, int std, IppiSize r)
{
	CHECK_PTR(d); CHECK_SIZE(r); CHECK_STEP(std);
	for (int y = 0; y < r.height; y++) { Ipp32f *o = ROW(Ipp32f, d, std, y); for (int x = 0; x < r.width; x++) o[x] = v; }
	return ippStsNoErr;
}

IPPAPI IppStatus ippiImageJaehne_8u_C1R(Ipp8u *d, int std, IppiSize r);
static IppStatus jaehne(Ipp8u *d, int std, IppiSize r, int ch)
{
	CHECK_PTR(d); CHECK_SIZE(r); CHECK_STEP(std);
	double a = M_PI / 2.0 / (double)(r.width > r.height ? r.width : r.height);
	for (int y = 0; y < r.height; y++) {
		Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width; x++) {
			double dx = x - (r.width - 1) / 2.0, dy = y - (r.height - 1) / 2.0;
			Ipp8u v = rsat8u(255.0 * (0.5 + 0.5 * sin(a * (dx * dx + dy * dy))));
			for (int k = 0; k < ch; k++) o[x * ch + k] = v;
		}
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiImageJaehne_8u_C1R(Ipp8u *d, int std, IppiSize r) { return jaehne(d, std, r, 1); }
IPPAPI IppStatus ippiImageJaehne_8u_C3R(Ipp8u *d, int std, IppiSize r) { return jaehne(d, std, r, 3); }

/* ---- conversion ---- */
#define CONVERT(name, TS, TD, ch, expr) \
IPPAPI IppStatus name(const TS *s, int sts, TD *d, int std, IppiSize r) \
{ \
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r); \
	if (sts <= 0 || std <= 0) return ippStsStepErr; \
	for (int y = 0; y < r.height; y++) { \
		const TS *a = ROW(const TS, s, sts, y); TD *o = ROW(TD, d, std, y); \
		for (int x = 0; x < r.width * (ch); x++) o[x] = expr; \
	} \
	return ippStsNoErr; \
}
CONVERT(ippiConvert_8u16u_C1R, Ipp8u, Ipp16u, 1, a[x])
CONVERT(ippiConvert_8u16u_C3R, Ipp8u, Ipp16u, 3, a[x])
CONVERT(ippiConvert_16u8u_C1R, Ipp16u, Ipp8u, 1, a[x] > 255 ? 255 : (Ipp8u)a[x])
CONVERT(ippiConvert_16u8u_C3R, Ipp16u, Ipp8u, 3, a[x] > 255 ? 255 : (Ipp8u)a[x])
CONVERT(ippiConvert_8u32f_C1R, Ipp8u, Ipp32f, 1, (Ipp32f)a[x])
CONVERT(ippiConvert_8u32f_C3R, Ipp8u, Ipp32f, 3, (Ipp32f)a[x])
/* 0..65535 mapped linearly onto 0..255 */
CONVERT(ippiScale_16u8u_C1R, Ipp16u, Ipp8u, 1, (Ipp8u)(((unsigned)a[x] * 255u + 32767u) / 65535u))

static IppStatus cvt32f8u(const Ipp32f *s, int sts, Ipp8u *d, int std, IppiSize r, int ch, int mode)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp32f *a = ROW(const Ipp32f, s, sts, y); Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width * ch; x++) o[x] = sat8u(mode == ippRndZero ? trunc(a[x]) : rne(a[x]));
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiConvert_32f8u_C1R(const Ipp32f *s, int sts, Ipp8u *d, int std, IppiSize r, int mode) { return cvt32f8u(s, sts, d, std, r, 1, mode); }
IPPAPI IppStatus ippiConvert_32f8u_C3R(const Ipp32f *s, int sts, Ipp8u *d, int std, IppiSize r, int mode) { return cvt32f8u(s, sts, d, std, r, 3, mode); }

IPPAPI IppStatus ippiScale_8u32f_C1R(const Ipp8u *s, int sts, Ipp32f *d, int std, IppiSize r, Ipp32f vMin, Ipp32f vMax)
{
	if (vMax <= vMin) return ippStsScaleRangeErr;
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y); Ipp32f *o = ROW(Ipp32f, d, std, y);
		for (int x = 0; x < r.width; x++) o[x] = (Ipp32f)(vMin + a[x] * ((double)vMax - vMin) / 255.0);
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiScale_32f8u_C1R(const Ipp32f *s, int sts, Ipp8u *d, int std, IppiSize r, Ipp32f vMin, Ipp32f vMax)
{
	if (vMax <= vMin) return ippStsScaleRangeErr;
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp32f *a = ROW(const Ipp32f, s, sts, y); Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width; x++) o[x] = rsat8u((a[x] - (double)vMin) * 255.0 / ((double)vMax - vMin));
	}
	return ippStsNoErr;
}

/* ---- compare: 255 where the relation holds (for all channels), else 0 ---- */
static IppStatus compare(const void *s1, int st1, const void *s2, int st2, Ipp8u *d, int std, IppiSize r, int ch, int isf, int op, double cval, int isConst)
{
	CHECK_PTR(s1); CHECK_PTR(d); CHECK_SIZE(r);
	if (!isConst) CHECK_PTR(s2);
	if (st1 <= 0 || std <= 0 || (!isConst && st2 <= 0)) return ippStsStepErr;
	if (op < ippCmpLess || op > ippCmpGreater) return ippStsNotSupportedModeErr;
	for (int y = 0; y < r.height; y++) {
		Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width; x++) {
			int all = 1;
			for (int k = 0; k < ch; k++) {
				int i = x * ch + k;
				double a = isf ? ROW(const Ipp32f, s1, st1, y)[i] : ROW(const Ipp8u, s1, st1, y)[i];
				double b = isConst ? cval : isf ? ROW(const Ipp32f, s2, st2, y)[i] : ROW(const Ipp8u, s2, st2, y)[i];
				all &= ipp_cmp(a, b, op);
			}
			o[x] = all ? 255 : 0;
		}
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiCompare_8u_C1R(const Ipp8u *s1, int st1, const Ipp8u *s2, int st2, Ipp8u *d, int std, IppiSize r, int op) { return compare(s1, st1, s2, st2, d, std, r, 1, 0, op, 0, 0); }
IPPAPI IppStatus ippiCompare_8u_C3R(const Ipp8u *s1, int st1, const Ipp8u *s2, int st2, Ipp8u *d, int std, IppiSize r, int op) { return compare(s1, st1, s2, st2, d, std, r, 3, 0, op, 0, 0); }
IPPAPI IppStatus ippiCompare_32f_C1R(const Ipp32f *s1, int st1, const Ipp32f *s2, int st2, Ipp8u *d, int std, IppiSize r, int op) { return compare(s1, st1, s2, st2, d, std, r, 1, 1, op, 0, 0); }
IPPAPI IppStatus ippiCompareC_8u_C1R(const Ipp8u *s, int sts, Ipp8u v, Ipp8u *d, int std, IppiSize r, int op) { return compare(s, sts, NULL, 0, d, std, r, 1, 0, op, v, 1); }
IPPAPI IppStatus ippiCompareC_32f_C1R(const Ipp32f *s, int sts, Ipp32f v, Ipp8u *d, int std, IppiSize r, int op) { return compare(s, sts, NULL, 0, d, std, r, 1, 1, op, v, 1); }
IPPAPI IppStatus ippiCompareEqualEps_32f_C1R(const Ipp32f *s1, int st1, const Ipp32f *s2, int st2, Ipp8u *d, int std, IppiSize r, Ipp32f eps)
{
	CHECK_PTR(s1); CHECK_PTR(s2); CHECK_PTR(d); CHECK_SIZE(r);
	if (st1 <= 0 || st2 <= 0 || std <= 0) return ippStsStepErr;
	if (eps < 0) return ippStsBadArgErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp32f *a = ROW(const Ipp32f, s1, st1, y), *b = ROW(const Ipp32f, s2, st2, y); Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width; x++) o[x] = fabsf(a[x] - b[x]) <= eps ? 255 : 0;
	}
	return ippStsNoErr;
}

/* ---- threshold ---- */
/* Per element: values below ltT become ltV (when hasLT), values above gtT become gtV (when hasGT). */
static IppStatus thresh8(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int ch,
	const Ipp8u *ltT, const Ipp8u *ltV, const Ipp8u *gtT, const Ipp8u *gtV)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	if (ltT && gtT) for (int k = 0; k < ch; k++) if (ltT[k] > gtT[k]) return ippStsThresholdErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y); Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width * ch; x++) {
			int k = x % ch; Ipp8u v = a[x];
			if (ltT && v < ltT[k]) v = ltV[k];
			else if (gtT && v > gtT[k]) v = gtV[k];
			o[x] = v;
		}
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiThreshold_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, Ipp8u t, Ipp8u op)
{
	if (op == ippCmpLess) return thresh8(s, sts, d, std, r, 1, &t, &t, NULL, NULL);
	if (op == ippCmpGreater) return thresh8(s, sts, d, std, r, 1, NULL, NULL, &t, &t);
	return ippStsNotSupportedModeErr;
}
static IppStatus thresh_val8(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, Ipp8u t, Ipp8u v, int op)
{
	if (op == ippCmpLess) return thresh8(s, sts, d, std, r, 1, &t, &v, NULL, NULL);
	if (op == ippCmpGreater) return thresh8(s, sts, d, std, r, 1, NULL, NULL, &t, &v);
	if (op != ippCmpEq) return ippStsNotSupportedModeErr;
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y); Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width; x++) o[x] = a[x] == t ? v : a[x];
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiThreshold_Val_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, Ipp8u t, Ipp8u v, int op) { return thresh_val8(s, sts, d, std, r, t, v, op); }
IPPAPI IppStatus ippiThreshold_Val_8u_C1IR(Ipp8u *sd, int st, IppiSize r, Ipp8u t, Ipp8u v, int op) { return thresh_val8(sd, st, sd, st, r, t, v, op); }
IPPAPI IppStatus ippiThreshold_LTVal_8u_C1IR(Ipp8u *sd, int st, IppiSize r, Ipp8u t, Ipp8u v) { return thresh8(sd, st, sd, st, r, 1, &t, &v, NULL, NULL); }
IPPAPI IppStatus ippiThreshold_LTVal_8u_C3IR(Ipp8u *sd, int st, IppiSize r, const Ipp8u *t, const Ipp8u *v) { CHECK_PTR(t); CHECK_PTR(v); return thresh8(sd, st, sd, st, r, 3, t, v, NULL, NULL); }
IPPAPI IppStatus ippiThreshold_GTVal_8u_C1IR(Ipp8u *sd, int st, IppiSize r, Ipp8u t, Ipp8u v) { return thresh8(sd, st, sd, st, r, 1, NULL, NULL, &t, &v); }
IPPAPI IppStatus ippiThreshold_GTVal_8u_C3IR(Ipp8u *sd, int st, IppiSize r, const Ipp8u *t, const Ipp8u *v) { CHECK_PTR(t); CHECK_PTR(v); return thresh8(sd, st, sd, st, r, 3, NULL, NULL, t, v); }
IPPAPI IppStatus ippiThreshold_LTValGTVal_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, Ipp8u lt, Ipp8u lv, Ipp8u gt, Ipp8u gv) { return thresh8(s, sts, d, std, r, 1, &lt, &lv, &gt, &gv); }
IPPAPI IppStatus ippiThreshold_LTValGTVal_8u_C1IR(Ipp8u *sd, int st, IppiSize r, Ipp8u lt, Ipp8u lv, Ipp8u gt, Ipp8u gv) { return thresh8(sd, st, sd, st, r, 1, &lt, &lv, &gt, &gv); }
IPPAPI IppStatus ippiThreshold_LTValGTVal_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, const Ipp8u *lt, const Ipp8u *lv, const Ipp8u *gt, const Ipp8u *gv)
{ CHECK_PTR(lt); CHECK_PTR(lv); CHECK_PTR(gt); CHECK_PTR(gv); return thresh8(s, sts, d, std, r, 3, lt, lv, gt, gv); }
IPPAPI IppStatus ippiThreshold_LTValGTVal_8u_C3IR(Ipp8u *sd, int st, IppiSize r, const Ipp8u *lt, const Ipp8u *lv, const Ipp8u *gt, const Ipp8u *gv)
{ CHECK_PTR(lt); CHECK_PTR(lv); CHECK_PTR(gt); CHECK_PTR(gv); return thresh8(sd, st, sd, st, r, 3, lt, lv, gt, gv); }

static IppStatus thresh_val32f(Ipp32f *sd, int st, IppiSize r, int ch, const Ipp32f *t, const Ipp32f *v, int op)
{
	CHECK_PTR(sd); CHECK_PTR(t); CHECK_PTR(v); CHECK_SIZE(r); CHECK_STEP(st);
	if (op != ippCmpLess && op != ippCmpGreater && op != ippCmpEq) return ippStsNotSupportedModeErr;
	for (int y = 0; y < r.height; y++) {
		Ipp32f *o = ROW(Ipp32f, sd, st, y);
		for (int x = 0; x < r.width * ch; x++) if (ipp_cmp(o[x], t[x % ch], op)) o[x] = v[x % ch];
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiThreshold_Val_32f_C1IR(Ipp32f *sd, int st, IppiSize r, Ipp32f t, Ipp32f v, int op) { return thresh_val32f(sd, st, r, 1, &t, &v, op); }
IPPAPI IppStatus ippiThreshold_Val_32f_C3IR(Ipp32f *sd, int st, IppiSize r, const Ipp32f *t, const Ipp32f *v, int op) { return thresh_val32f(sd, st, r, 3, t, v, op); }

/* Otsu: the level t that maximises the between-class variance of {v < t} and {v >= t}, so that
   the pixels below the threshold form the background class. Where several levels reach the
   maximum (empty histogram bins between the classes), the middle of those levels is taken. */
IPPAPI IppStatus ippiComputeThreshold_Otsu_8u_C1R(const Ipp8u *s, int sts, IppiSize r, Ipp8u *thr)
{
	CHECK_PTR(s); CHECK_PTR(thr); CHECK_SIZE(r); CHECK_STEP(sts);
	double h[256] = { 0 }, var[257] = { 0 }, n = (double)r.width * r.height, total = 0, best = 0;
	for (int y = 0; y < r.height; y++) { const Ipp8u *a = ROW(const Ipp8u, s, sts, y); for (int x = 0; x < r.width; x++) h[a[x]]++; }
	for (int i = 0; i < 256; i++) total += i * h[i];
	double w0 = 0, sum0 = 0;
	for (int t = 1; t < 256; t++) {
		w0 += h[t - 1]; sum0 += (t - 1) * h[t - 1];
		double w1 = n - w0;
		if (w0 == 0 || w1 == 0) continue;
		double m0 = sum0 / w0, m1 = (total - sum0) / w1;
		var[t] = w0 * w1 * (m0 - m1) * (m0 - m1);
		if (var[t] > best) best = var[t];
	}
	if (best == 0) { /* a single grey level */
		for (int t = 0; t < 256; t++) if (h[t] > 0) { *thr = (Ipp8u)t; break; }
		return ippStsNoErr;
	}
	double sumT = 0, cnt = 0;
	for (int t = 1; t < 256; t++) if (var[t] >= best * (1 - 1e-12)) { sumT += t; cnt++; }
	*thr = (Ipp8u)floor(sumT / cnt + 0.5);
	return ippStsNoErr;
}

/* ---- mirror ---- */
static IppStatus mirror(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int ch, int axis)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	if (axis < ippAxsHorizontal || axis > ippAxsBoth) return ippStsNotSupportedModeErr;
	size_t rb = (size_t)r.width * ch;
	Ipp8u *tmp = malloc(rb * r.height);
	if (!tmp) return ippStsNoMemErr;
	for (int y = 0; y < r.height; y++) memcpy(tmp + rb * y, ROW(const Ipp8u, s, sts, y), rb);
	for (int y = 0; y < r.height; y++) {
		int sy = (axis == ippAxsVertical) ? y : r.height - 1 - y;
		const Ipp8u *a = tmp + rb * sy; Ipp8u *o = ROW(Ipp8u, d, std, y);
		if (axis == ippAxsHorizontal) memcpy(o, a, rb);
		else for (int x = 0; x < r.width; x++) memcpy(o + x * ch, a + (size_t)(r.width - 1 - x) * ch, (size_t)ch);
	}
	free(tmp);
	return ippStsNoErr;
}
IPPAPI IppStatus ippiMirror_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int axis) { return mirror(s, sts, d, std, r, 1, axis); }
IPPAPI IppStatus ippiMirror_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int axis) { return mirror(s, sts, d, std, r, 3, axis); }
IPPAPI IppStatus ippiMirror_8u_C4R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int axis) { return mirror(s, sts, d, std, r, 4, axis); }
IPPAPI IppStatus ippiMirror_8u_C1IR(Ipp8u *sd, int st, IppiSize r, int axis) { return mirror(sd, st, sd, st, r, 1, axis); }
IPPAPI IppStatus ippiMirror_8u_C3IR(Ipp8u *sd, int st, IppiSize r, int axis) { return mirror(sd, st, sd, st, r, 3, axis); }
IPPAPI IppStatus ippiMirror_8u_C4IR(Ipp8u *sd, int st, IppiSize r, int axis) { return mirror(sd, st, sd, st, r, 4, axis); }

IPPAPI IppStatus ippiSwapChannels_8u_C3IR(Ipp8u *sd, int st, IppiSize r, const int order[3])
{
	CHECK_PTR(sd); CHECK_PTR(order); CHECK_SIZE(r); CHECK_STEP(st);
	for (int k = 0; k < 3; k++) if (order[k] < 0 || order[k] > 2) return ippStsChannelOrderErr;
	for (int y = 0; y < r.height; y++) {
		Ipp8u *o = ROW(Ipp8u, sd, st, y);
		for (int x = 0; x < r.width; x++) {
			Ipp8u p[3] = { o[3 * x], o[3 * x + 1], o[3 * x + 2] };
			for (int k = 0; k < 3; k++) o[3 * x + k] = p[order[k]];
		}
	}
	return ippStsNoErr;
}

/* ---- LUT with linear interpolation between levels ---- */
static IppStatus lut_linear(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int ch, const Ipp32s *const *vals, const Ipp32s *const *lev, const int *n)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	Ipp8u table[3][256];
	for (int k = 0; k < ch; k++) {
		CHECK_PTR(vals[k]); CHECK_PTR(lev[k]);
		if (n[k] < 2) return ippStsLUTNofLevelsErr;
		for (int v = 0; v < 256; v++) {
			table[k][v] = (Ipp8u)v;
			for (int i = 0; i < n[k] - 1; i++) {
				int l0 = lev[k][i], l1 = lev[k][i + 1];
				if (v >= l0 && v < l1) {
					table[k][v] = sat8u((double)vals[k][i] + (long long)(v - l0) * (vals[k][i + 1] - vals[k][i]) / (l1 - l0));
					break;
				}
			}
		}
	}
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y); Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width * ch; x++) o[x] = table[x % ch][a[x]];
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiLUT_Linear_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, const Ipp32s *v, const Ipp32s *l, int n) { return lut_linear(s, sts, d, std, r, 1, &v, &l, &n); }
IPPAPI IppStatus ippiLUT_Linear_8u_C1IR(Ipp8u *sd, int st, IppiSize r, const Ipp32s *v, const Ipp32s *l, int n) { return lut_linear(sd, st, sd, st, r, 1, &v, &l, &n); }
IPPAPI IppStatus ippiLUT_Linear_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, const Ipp32s *v[3], const Ipp32s *l[3], const int n[3])
{ CHECK_PTR(v); CHECK_PTR(l); CHECK_PTR(n); return lut_linear(s, sts, d, std, r, 3, v, l, n); }
IPPAPI IppStatus ippiLUT_Linear_8u_C3IR(Ipp8u *sd, int st, IppiSize r, const Ipp32s *v[3], const Ipp32s *l[3], const int n[3])
{ CHECK_PTR(v); CHECK_PTR(l); CHECK_PTR(n); return lut_linear(sd, st, sd, st, r, 3, v, l, n); }
