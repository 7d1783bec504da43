/*
 * Stand-in for Intel IPP 8.2 ippcv-8.2.dll (computer vision): absolute difference, weighted
 * accumulation, Canny, border-replicating morphology, marker labelling and watershed / gradient
 * segmentation, template matching, mean and standard deviation, Gaussian pyramids, Hough lines,
 * line sampling, Sobel with borders and the integral image. Replaces the Intel native library.
 */
#include "ipp_standin.h"
#include "ipp_rank.h"
#include "ipp_match.h"

/* ---- absolute difference ---- */
#define ABSDIFF(name, T, ch) \
IPPAPI IppStatus name(const T *s1, int st1, const T *s2, int st2, T *d, int std, IppiSize r) \
{ \
	CHECK_PTR(s1); CHECK_PTR(s2); CHECK_PTR(d); CHECK_SIZE(r); \
	if (st1 <= 0 || st2 <= 0 || std <= 0) return ippStsStepErr; \
	for (int y = 0; y < r.height; y++) { \
		const T *a = ROW(const T, s1, st1, y), *b = ROW(const T, s2, st2, y); T *o = ROW(T, d, std, y); \
		for (int x = 0; x < r.width * (ch); x++) o[x] = (T)(a[x] > b[x] ? a[x] - b[x] : b[x] - a[x]); \
	} \
	return ippStsNoErr; \
}
ABSDIFF(ippiAbsDiff_8u_C1R, Ipp8u, 1)
ABSDIFF(ippiAbsDiff_8u_C3R, Ipp8u, 3)
ABSDIFF(ippiAbsDiff_16u_C1R, Ipp16u, 1)
#define ABSDIFFC(name, T, VT, SAT) \
IPPAPI IppStatus name(const T *s, int sts, T *d, int std, IppiSize r, VT v) \
{ \
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r); \
	if (sts <= 0 || std <= 0) return ippStsStepErr; \
	for (int y = 0; y < r.height; y++) { \
		const T *a = ROW(const T, s, sts, y); T *o = ROW(T, d, std, y); \
		for (int x = 0; x < r.width; x++) o[x] = (T)SAT(fabs((double)a[x] - (double)v)); \
	} \
	return ippStsNoErr; \
}
#define NOSAT(v) (v)
ABSDIFFC(ippiAbsDiffC_8u_C1R, Ipp8u, int, sat8u)
ABSDIFFC(ippiAbsDiffC_16u_C1R, Ipp16u, int, sat16u)
ABSDIFFC(ippiAbsDiffC_32f_C1R, Ipp32f, Ipp32f, NOSAT)

/* srcDst = srcDst * (1 - alpha) + src * alpha */
IPPAPI IppStatus ippiAddWeighted_8u32f_C1IR(const Ipp8u *s, int sts, Ipp32f *sd, int stsd, IppiSize r, Ipp32f alpha)
{
	CHECK_PTR(s); CHECK_PTR(sd); CHECK_SIZE(r);
	if (sts <= 0 || stsd <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y); Ipp32f *o = ROW(Ipp32f, sd, stsd, y);
		for (int x = 0; x < r.width; x++) o[x] = o[x] * (1.0f - alpha) + a[x] * alpha;
	}
	return ippStsNoErr;
}

/* ---- Canny edge detector on given derivatives (L1 gradient magnitude) ---- */
IPPAPI IppStatus ippiCannyGetSize(IppiSize r, int *size)
{
	CHECK_PTR(size); CHECK_SIZE(r);
	*size = r.width * r.height * 5 + 64;
	return ippStsNoErr;
}
IPPAPI IppStatus ippiCanny_16s8u_C1R(const Ipp16s *dx, int dxs, const Ipp16s *dy, int dys, Ipp8u *d, int std, IppiSize r, Ipp32f lo, Ipp32f hi, Ipp8u *buf)
{
	(void)buf;
	CHECK_PTR(dx); CHECK_PTR(dy); CHECK_PTR(d); CHECK_SIZE(r);
	if (dxs <= 0 || dys <= 0 || std <= 0) return ippStsStepErr;
	if (lo < 0 || hi < lo) return ippStsBadArgErr;
	int w = r.width, h = r.height;
	float *mag = malloc(sizeof(float) * w * h);
	Ipp8u *state = calloc((size_t)w * h, 1); /* 0 none, 1 weak, 2 strong */
	int *stack = malloc(sizeof(int) * w * h);
	if (!mag || !state || !stack) { free(mag); free(state); free(stack); return ippStsNoMemErr; }
	for (int y = 0; y < h; y++)
		for (int x = 0; x < w; x++) mag[y * w + x] = (float)(abs(ROW(const Ipp16s, dx, dxs, y)[x]) + abs(ROW(const Ipp16s, dy, dys, y)[x]));
#define MAG(x, y) (((x) < 0 || (y) < 0 || (x) >= w || (y) >= h) ? 0.0f : mag[(y) * w + (x)])
	int sp = 0;
	for (int y = 0; y < h; y++)
		for (int x = 0; x < w; x++) {
			float m = mag[y * w + x];
			if (m <= lo) continue;
			int gx = ROW(const Ipp16s, dx, dxs, y)[x], gy = ROW(const Ipp16s, dy, dys, y)[x];
			double ax = abs(gx), ay = abs(gy);
			float n1, n2;
			if (ay <= ax * 0.4142135623730951) { n1 = MAG(x - 1, y); n2 = MAG(x + 1, y); }
			else if (ay >= ax * 2.414213562373095) { n1 = MAG(x, y - 1); n2 = MAG(x, y + 1); }
			else if ((gx > 0) == (gy > 0)) { n1 = MAG(x - 1, y - 1); n2 = MAG(x + 1, y + 1); }
			else { n1 = MAG(x + 1, y - 1); n2 = MAG(x - 1, y + 1); }
			if (m > n1 && m >= n2) {
				if (m > hi) { state[y * w + x] = 2; stack[sp++] = y * w + x; }
				else state[y * w + x] = 1;
			}
		}
#undef MAG
	while (sp > 0) { /* hysteresis: weak pixels joined to strong ones become strong */
		int p = stack[--sp], px = p % w, py = p / w;
		for (int j = -1; j <= 1; j++)
			for (int i = -1; i <= 1; i++) {
				int qx = px + i, qy = py + j;
				if (qx < 0 || qy < 0 || qx >= w || qy >= h) continue;
				if (state[qy * w + qx] == 1) { state[qy * w + qx] = 2; stack[sp++] = qy * w + qx; }
			}
	}
	for (int y = 0; y < h; y++) { Ipp8u *o = ROW(Ipp8u, d, std, y); for (int x = 0; x < w; x++) o[x] = state[y * w + x] == 2 ? 255 : 0; }
	free(mag); free(state); free(stack);
	return ippStsNoErr;
}

/* ---- morphology with a state holding the mask, replicating the ROI border ---- */
typedef struct { int roiWidth, ch; IppiSize size; IppiPoint anchor; Ipp8u *mask; } MorphState;
static IppStatus morph_init(int roiWidth, const Ipp8u *mask, IppiSize ms, IppiPoint anc, MorphState **state, int ch)
{
	CHECK_PTR(mask); CHECK_PTR(state);
	*state = NULL;
	if (roiWidth <= 0) return ippStsSizeErr;
	if (ms.width <= 0 || ms.height <= 0) return ippStsMaskSizeErr;
	if (anc.x < 0 || anc.x >= ms.width || anc.y < 0 || anc.y >= ms.height) return ippStsAnchorErr;
	MorphState *s = malloc(sizeof *s);
	if (!s) return ippStsNoMemErr;
	s->mask = malloc((size_t)ms.width * ms.height);
	if (!s->mask) { free(s); return ippStsNoMemErr; }
	memcpy(s->mask, mask, (size_t)ms.width * ms.height);
	s->roiWidth = roiWidth; s->ch = ch; s->size = ms; s->anchor = anc;
	*state = s;
	return ippStsNoErr;
}
IPPAPI IppStatus ippiMorphologyInitAlloc_8u_C1R(int w, const Ipp8u *mask, IppiSize ms, IppiPoint anc, MorphState **st) { return morph_init(w, mask, ms, anc, st, 1); }
IPPAPI IppStatus ippiMorphologyInitAlloc_8u_C3R(int w, const Ipp8u *mask, IppiSize ms, IppiPoint anc, MorphState **st) { return morph_init(w, mask, ms, anc, st, 3); }
IPPAPI IppStatus ippiMorphologyFree(MorphState *s) { CHECK_PTR(s); free(s->mask); free(s); return ippStsNoErr; }
static IppStatus morph_apply(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int border, const MorphState *st, int ch, int kind)
{
	CHECK_PTR(st);
	if (border != ippBorderRepl) return ippStsBadArgErr;
	if (r.width > st->roiWidth) return ippStsSizeErr;
	return ipp_rank8u(s, sts, d, std, r, ch, st->size, st->anchor, st->mask, kind, 1);
}
IPPAPI IppStatus ippiDilateBorderReplicate_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int b, const MorphState *st) { return morph_apply(s, sts, d, std, r, b, st, 1, RK_MAX); }
IPPAPI IppStatus ippiDilateBorderReplicate_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int b, const MorphState *st) { return morph_apply(s, sts, d, std, r, b, st, 3, RK_MAX); }
IPPAPI IppStatus ippiErodeBorderReplicate_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int b, const MorphState *st) { return morph_apply(s, sts, d, std, r, b, st, 1, RK_MIN); }
IPPAPI IppStatus ippiErodeBorderReplicate_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int b, const MorphState *st) { return morph_apply(s, sts, d, std, r, b, st, 3, RK_MIN); }

/* ---- markers and segmentation ---- */
static int nb_count(int norm) { return norm == ippiNormL1 ? 4 : 8; }
static const int NBX[8] = { -1, 1, 0, 0, -1, 1, -1, 1 }, NBY[8] = { 0, 0, -1, 1, -1, -1, 1, 1 };

IPPAPI IppStatus ippiLabelMarkersGetBufferSize_8u_C1R(IppiSize r, int *size)
{ CHECK_PTR(size); CHECK_SIZE(r); *size = r.width * r.height * 4 + 64; return ippStsNoErr; }

/* Each connected set of non-zero pixels gets the next label from minLabel (at most maxLabel). */
IPPAPI IppStatus ippiLabelMarkers_8u_C1IR(Ipp8u *m, int stm, IppiSize r, int minLabel, int maxLabel, int norm, int *number, Ipp8u *buf)
{
	(void)buf;
	CHECK_PTR(m); CHECK_PTR(number); CHECK_SIZE(r); CHECK_STEP(stm);
	if (minLabel < 1 || maxLabel > 254 || minLabel > maxLabel) return ippStsBadArgErr;
	if (norm != ippiNormInf && norm != ippiNormL1) return ippStsNotSupportedModeErr;
	int w = r.width, h = r.height, nn = nb_count(norm), count = 0;
	Ipp8u *done = calloc((size_t)w * h, 1);
	int *stack = malloc(sizeof(int) * w * h);
	if (!done || !stack) { free(done); free(stack); return ippStsNoMemErr; }
	for (int y = 0; y < h; y++)
		for (int x = 0; x < w; x++) {
			if (done[y * w + x] || ROW(Ipp8u, m, stm, y)[x] == 0) continue;
			int label = minLabel + count < maxLabel ? minLabel + count : maxLabel;
			count++;
			int sp = 0;
			stack[sp++] = y * w + x; done[y * w + x] = 1;
			while (sp > 0) {
				int p = stack[--sp], px = p % w, py = p / w;
				ROW(Ipp8u, m, stm, py)[px] = (Ipp8u)label;
				for (int k = 0; k < nn; k++) {
					int qx = px + NBX[k], qy = py + NBY[k];
					if (qx < 0 || qy < 0 || qx >= w || qy >= h || done[qy * w + qx] || ROW(Ipp8u, m, stm, qy)[qx] == 0) continue;
					done[qy * w + qx] = 1; stack[sp++] = qy * w + qx;
				}
			}
		}
	*number = count;
	free(done); free(stack);
	return ippStsNoErr;
}

/* Pixels that touch a pixel of another value become the border value. */
IPPAPI IppStatus ippiBoundSegments_8u_C1IR(Ipp8u *m, int stm, IppiSize r, Ipp8u val, int norm)
{
	CHECK_PTR(m); CHECK_SIZE(r); CHECK_STEP(stm);
	if (norm != ippiNormInf && norm != ippiNormL1) return ippStsNotSupportedModeErr;
	int w = r.width, h = r.height, nn = nb_count(norm);
	Ipp8u *c = malloc((size_t)w * h);
	if (!c) return ippStsNoMemErr;
	for (int y = 0; y < h; y++) memcpy(c + (size_t)y * w, ROW(Ipp8u, m, stm, y), (size_t)w);
	for (int y = 0; y < h; y++)
		for (int x = 0; x < w; x++) {
			Ipp8u v = c[y * w + x];
			for (int k = 0; k < nn; k++) {
				int qx = x + NBX[k], qy = y + NBY[k];
				if (qx < 0 || qy < 0 || qx >= w || qy >= h) continue;
				if (c[qy * w + qx] > v) { ROW(Ipp8u, m, stm, y)[x] = val; break; }
			}
		}
	free(c);
	return ippStsNoErr;
}

#define SEG_BORDER4 0x40
#define SEG_BORDER8 0x80
IPPAPI IppStatus ippiSegmentWatershedGetBufferSize_8u_C1R(IppiSize r, int *size)
{ CHECK_PTR(size); CHECK_SIZE(r); *size = r.width * r.height * 8 + 1024; return ippStsNoErr; }
IPPAPI IppStatus ippiSegmentGradientGetBufferSize_8u_C1R(IppiSize r, int *size)
{ CHECK_PTR(size); CHECK_SIZE(r); *size = r.width * r.height * 8 + 1024; return ippStsNoErr; }

/* Flood the zero marker pixels from the seeds in order of the priority image (lowest first). */
static IppStatus flood(const Ipp8u *prio, int w, int h, Ipp8u *m, int stm, int norm, int flags)
{
	int nn = nb_count(norm), total = w * h;
	int *next = malloc(sizeof(int) * total), head[256], tail[256];
	Ipp8u *queued = calloc((size_t)total, 1);
	if (!next || !queued) { free(next); free(queued); return ippStsNoMemErr; }
	for (int i = 0; i < 256; i++) head[i] = tail[i] = -1;
#define PUSH(p, lv) do { int l_ = (lv); next[p] = -1; if (tail[l_] < 0) head[l_] = (p); else next[tail[l_]] = (p); tail[l_] = (p); queued[p] = 1; } while (0)
	for (int p = 0; p < total; p++) if (ROW(Ipp8u, m, stm, p / w)[p % w] != 0) PUSH(p, prio[p]);
	for (int lv = 0; lv < 256; lv++) {
		while (head[lv] >= 0) {
			int p = head[lv];
			head[lv] = next[p];
			if (head[lv] < 0) tail[lv] = -1;
			int px = p % w, py = p / w;
			Ipp8u label = ROW(Ipp8u, m, stm, py)[px];
			for (int k = 0; k < nn; k++) {
				int qx = px + NBX[k], qy = py + NBY[k];
				if (qx < 0 || qy < 0 || qx >= w || qy >= h) continue;
				int q = qy * w + qx;
				if (queued[q]) continue;
				ROW(Ipp8u, m, stm, qy)[qx] = label;
				PUSH(q, prio[q] > lv ? prio[q] : lv);
			}
		}
	}
#undef PUSH
	if (flags & (SEG_BORDER4 | SEG_BORDER8)) {
		int bn = (flags & SEG_BORDER8) ? 8 : 4;
		Ipp8u *c = (Ipp8u *)next; /* reuse as a copy of the labels */
		for (int y = 0; y < h; y++) memcpy(c + (size_t)y * w, ROW(Ipp8u, m, stm, y), (size_t)w);
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++)
				for (int k = 0; k < bn; k++) {
					int qx = x + NBX[k], qy = y + NBY[k];
					if (qx < 0 || qy < 0 || qx >= w || qy >= h) continue;
					if (c[qy * w + qx] > c[y * w + x]) { ROW(Ipp8u, m, stm, y)[x] = 255; break; }
				}
	}
	free(next); free(queued);
	return ippStsNoErr;
}
static IppStatus segment(const Ipp8u *s, int sts, Ipp8u *m, int stm, IppiSize r, int norm, int flags, int gradient)
{
	CHECK_PTR(s); CHECK_PTR(m); CHECK_SIZE(r);
	if (sts <= 0 || stm <= 0) return ippStsStepErr;
	if (norm != ippiNormInf && norm != ippiNormL1 && norm != ippiNormL2 && norm != ippiNormFM) return ippStsNotSupportedModeErr;
	int w = r.width, h = r.height;
	Ipp8u *prio = malloc((size_t)w * h);
	if (!prio) return ippStsNoMemErr;
	for (int y = 0; y < h; y++)
		for (int x = 0; x < w; x++) {
			if (!gradient) { prio[y * w + x] = ROW(const Ipp8u, s, sts, y)[x]; continue; }
			int mn = 255, mx = 0; /* morphological gradient over the 3x3 neighbourhood */
			for (int j = -1; j <= 1; j++)
				for (int i = -1; i <= 1; i++) {
					int qx = x + i, qy = y + j;
					if (qx < 0 || qy < 0 || qx >= w || qy >= h) continue;
					int v = ROW(const Ipp8u, s, sts, qy)[qx];
					if (v < mn) mn = v;
					if (v > mx) mx = v;
				}
			prio[y * w + x] = (Ipp8u)(mx - mn);
		}
	IppStatus st = flood(prio, w, h, m, stm, norm == ippiNormL1 ? ippiNormL1 : ippiNormInf, flags);
	free(prio);
	return st;
}
IPPAPI IppStatus ippiSegmentWatershed_8u_C1IR(const Ipp8u *s, int sts, Ipp8u *m, int stm, IppiSize r, int norm, int flags, Ipp8u *buf)
{ (void)buf; return segment(s, sts, m, stm, r, norm, flags, 0); }
IPPAPI IppStatus ippiSegmentGradient_8u_C1IR(const Ipp8u *s, int sts, Ipp8u *m, int stm, IppiSize r, int norm, int flags, Ipp8u *buf)
{ (void)buf; return segment(s, sts, m, stm, r, norm, flags, 1); }

/* ---- template matching: result of the template at every valid position ---- */
#define MATCH(name, method) \
IPPAPI IppStatus name(const Ipp8u *s, int sts, IppiSize ssz, const Ipp8u *t, int tst, IppiSize tsz, Ipp32f *d, int std, Ipp8u *buf) \
{ (void)buf; return ipp_proximity_img(s, sts, ssz, t, tst, tsz, d, std, 1, PX_VALID, method, 0, 0); }
MATCH(ippiMatchTemplate_SqDiff_8u32f_C1R, PX_SQDIFF)
MATCH(ippiMatchTemplate_SqDiffNormed_8u32f_C1R, PX_SQDIFF_NORM)
MATCH(ippiMatchTemplate_Corr_8u32f_C1R, PX_CORR)
MATCH(ippiMatchTemplate_CorrNormed_8u32f_C1R, PX_CORR_NORM)
MATCH(ippiMatchTemplate_Coeff_8u32f_C1R, PX_COEFF)
MATCH(ippiMatchTemplate_CoeffNormed_8u32f_C1R, PX_COEFF_NORM)
#define MATCH_BUF(name) \
IPPAPI IppStatus name(IppiSize s, IppiSize t, int dataType, int *size) \
{ \
	CHECK_PTR(size); CHECK_SIZE(s); CHECK_SIZE(t); \
	if (dataType != 1 && dataType != 9) return ippStsDataTypeErr; \
	*size = (s.width + 1) * (s.height + 1) * 8 + 64; \
	return ippStsNoErr; \
}
MATCH_BUF(ippiMatchTemplateGetBufSize_SqDiff)
MATCH_BUF(ippiMatchTemplateGetBufSize_SqDiffNorm)
MATCH_BUF(ippiMatchTemplateGetBufSize_Corr)
MATCH_BUF(ippiMatchTemplateGetBufSize_CorrNormed)
MATCH_BUF(ippiMatchTemplateGetBufSize_Coeff)
MATCH_BUF(ippiMatchTemplateGetBufSize_CoeffNormed)

/* ---- mean and standard deviation (population), optionally under a mask and for one channel ---- */
static IppStatus mean_std(const Ipp8u *s, int sts, const Ipp8u *m, int stm, IppiSize r, int ch, int coi, double *mean, double *sd)
{
	CHECK_PTR(s); CHECK_SIZE(r);
	if (sts <= 0 || (m && stm <= 0)) return ippStsStepErr;
	if (ch == 3 && (coi < 1 || coi > 3)) return ippStsCOIErr;
	int c = ch == 3 ? coi - 1 : 0;
	double n = 0, sum = 0, sq = 0;
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y);
		const Ipp8u *k = m ? ROW(const Ipp8u, m, stm, y) : NULL;
		for (int x = 0; x < r.width; x++) {
			if (k && !k[x]) continue;
			double v = a[x * ch + c];
			n++; sum += v; sq += v * v;
		}
	}
	double mu = n > 0 ? sum / n : 0, var = n > 0 ? sq / n - mu * mu : 0;
	if (mean) *mean = mu;
	if (sd) *sd = sqrt(var > 0 ? var : 0);
	return ippStsNoErr;
}
IPPAPI IppStatus ippiMean_StdDev_8u_C1R(const Ipp8u *s, int sts, IppiSize r, double *mean, double *sd) { return mean_std(s, sts, NULL, 0, r, 1, 0, mean, sd); }
IPPAPI IppStatus ippiMean_StdDev_8u_C3CR(const Ipp8u *s, int sts, IppiSize r, int coi, double *mean, double *sd) { return mean_std(s, sts, NULL, 0, r, 3, coi, mean, sd); }
IPPAPI IppStatus ippiMean_StdDev_8u_C1MR(const Ipp8u *s, int sts, const Ipp8u *m, int stm, IppiSize r, double *mean, double *sd) { CHECK_PTR(m); return mean_std(s, sts, m, stm, r, 1, 0, mean, sd); }
IPPAPI IppStatus ippiMean_StdDev_8u_C3CMR(const Ipp8u *s, int sts, const Ipp8u *m, int stm, IppiSize r, int coi, double *mean, double *sd) { CHECK_PTR(m); return mean_std(s, sts, m, stm, r, 3, coi, mean, sd); }

/* ---- Gaussian pyramid (5x5 kernel 1 4 6 4 1 / 16 in each direction, mirrored borders) ---- */
IPPAPI IppStatus ippiPyrUpGetBufSize_Gauss5x5(int width, int dataType, int channels, int *size)
{ CHECK_PTR(size); if (width <= 0) return ippStsSizeErr; if (channels != 1 && channels != 3) return ippStsNumChannelsErr; (void)dataType; *size = width * channels * 64 + 64; return ippStsNoErr; }
IPPAPI IppStatus ippiPyrDownGetBufSize_Gauss5x5(int width, int dataType, int channels, int *size)
{ CHECK_PTR(size); if (width <= 0) return ippStsSizeErr; if (channels != 1 && channels != 3) return ippStsNumChannelsErr; (void)dataType; *size = width * channels * 64 + 64; return ippStsNoErr; }
static const int G5[5] = { 1, 4, 6, 4, 1 };
static inline int reflect(int i, int n) { if (n == 1) return 0; while (i < 0 || i >= n) { if (i < 0) i = -i; if (i >= n) i = 2 * n - 2 - i; } return i; }
static IppStatus pyr_down(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int ch)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	int dw = (r.width + 1) / 2, dh = (r.height + 1) / 2;
	for (int y = 0; y < dh; y++)
		for (int x = 0; x < dw; x++)
			for (int c = 0; c < ch; c++) {
				int acc = 0;
				for (int j = 0; j < 5; j++)
					for (int i = 0; i < 5; i++)
						acc += G5[j] * G5[i] * ROW(const Ipp8u, s, sts, reflect(2 * y + j - 2, r.height))[reflect(2 * x + i - 2, r.width) * ch + c];
				ROW(Ipp8u, d, std, y)[x * ch + c] = (Ipp8u)((acc + 128) >> 8);
			}
	return ippStsNoErr;
}
static IppStatus pyr_up(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int ch)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	int dw = r.width * 2, dh = r.height * 2;
	for (int y = 0; y < dh; y++)
		for (int x = 0; x < dw; x++)
			for (int c = 0; c < ch; c++) {
				int acc = 0; /* zero-interleaved upsampling, kernel scaled by 4 */
				for (int j = 0; j < 5; j++) {
					int yy = y + j - 2;
					if (yy & 1) continue;
					for (int i = 0; i < 5; i++) {
						int xx = x + i - 2;
						if (xx & 1) continue;
						acc += G5[j] * G5[i] * ROW(const Ipp8u, s, sts, reflect(yy / 2 - (yy < 0 && yy % 2), r.height))[reflect(xx / 2 - (xx < 0 && xx % 2), r.width) * ch + c];
					}
				}
				ROW(Ipp8u, d, std, y)[x * ch + c] = sat8u((acc + 32) >> 6);
			}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiPyrDown_Gauss5x5_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, Ipp8u *b) { (void)b; return pyr_down(s, sts, d, std, r, 1); }
IPPAPI IppStatus ippiPyrDown_Gauss5x5_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, Ipp8u *b) { (void)b; return pyr_down(s, sts, d, std, r, 3); }
IPPAPI IppStatus ippiPyrUp_Gauss5x5_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, Ipp8u *b) { (void)b; return pyr_up(s, sts, d, std, r, 1); }
IPPAPI IppStatus ippiPyrUp_Gauss5x5_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, Ipp8u *b) { (void)b; return pyr_up(s, sts, d, std, r, 3); }

/* ---- pixels along a line (Bresenham), from pt1 to pt2 inclusive ---- */
IPPAPI IppStatus ippiSampleLine_8u_C1R(const Ipp8u *s, int sts, IppiSize r, Ipp8u *d, IppiPoint p1, IppiPoint p2)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r); CHECK_STEP(sts);
	if (p1.x < 0 || p1.y < 0 || p2.x < 0 || p2.y < 0 || p1.x >= r.width || p2.x >= r.width || p1.y >= r.height || p2.y >= r.height)
		return ippStsOutOfRangeErr;
	int dx = abs(p2.x - p1.x), dy = abs(p2.y - p1.y), sx = p1.x < p2.x ? 1 : -1, sy = p1.y < p2.y ? 1 : -1;
	int err = dx - dy, x = p1.x, y = p1.y, n = 0;
	for (;;) {
		d[n++] = ROW(const Ipp8u, s, sts, y)[x];
		if (x == p2.x && y == p2.y) break;
		int e2 = 2 * err;
		if (e2 > -dy) { err -= dy; x += sx; }
		if (e2 < dx) { err += dx; y += sy; }
	}
	return ippStsNoErr;
}

/* ---- Sobel with border handling (kernels as ippiFilterSobelHoriz/Vert) ---- */
IPPAPI IppStatus ippiFilterSobelHorizGetBufferSize_8u16s_C1R(IppiSize r, int m, int *size)
{ CHECK_PTR(size); CHECK_SIZE(r); if (m != ippMskSize3x3 && m != ippMskSize5x5) return ippStsMaskSizeErr; *size = r.width * 8 + 64; return ippStsNoErr; }
IPPAPI IppStatus ippiFilterSobelVertGetBufferSize_8u16s_C1R(IppiSize r, int m, int *size)
{ CHECK_PTR(size); CHECK_SIZE(r); if (m != ippMskSize3x3 && m != ippMskSize5x5) return ippStsMaskSizeErr; *size = r.width * 8 + 64; return ippStsNoErr; }
static const int sH3[9] = { 1, 2, 1, 0, 0, 0, -1, -2, -1 }, sV3[9] = { -1, 0, 1, -2, 0, 2, -1, 0, 1 };
static const int sH5[25] = { 1, 4, 6, 4, 1, 2, 8, 12, 8, 2, 0, 0, 0, 0, 0, -2, -8, -12, -8, -2, -1, -4, -6, -4, -1 };
static const int sV5[25] = { -1, -2, 0, 2, 1, -4, -8, 0, 8, 4, -6, -12, 0, 12, 6, -4, -8, 0, 8, 4, -1, -2, 0, 2, 1 };
static IppStatus sobel_border(const Ipp8u *s, int sts, Ipp16s *d, int std, IppiSize r, int m, int border, Ipp8u bval, const int *K3, const int *K5)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	int n = m == ippMskSize3x3 ? 3 : m == ippMskSize5x5 ? 5 : 0;
	if (!n) return ippStsMaskSizeErr;
	int bt = border & 0xf;
	if (bt != ippBorderConst && bt != ippBorderRepl && bt != ippBorderMirror && bt != ippBorderInMem) return ippStsBorderErr;
	const int *K = n == 3 ? K3 : K5;
	int a = n / 2;
	for (int y = 0; y < r.height; y++)
		for (int x = 0; x < r.width; x++) {
			long acc = 0;
			for (int j = 0; j < n; j++)
				for (int i = 0; i < n; i++) {
					int sx = x + a - i, sy = y + a - j, v;
					int out = sx < 0 || sy < 0 || sx >= r.width || sy >= r.height;
					if (!out || bt == ippBorderInMem) v = ROW(const Ipp8u, s, sts, sy)[sx];
					else if (bt == ippBorderConst) v = bval;
					else if (bt == ippBorderRepl) {
						sx = sx < 0 ? 0 : sx >= r.width ? r.width - 1 : sx; sy = sy < 0 ? 0 : sy >= r.height ? r.height - 1 : sy;
						v = ROW(const Ipp8u, s, sts, sy)[sx];
					} else v = ROW(const Ipp8u, s, sts, reflect(sy, r.height))[reflect(sx, r.width)];
					acc += (long)K[j * n + i] * v;
				}
			ROW(Ipp16s, d, std, y)[x] = sat16s((double)acc);
		}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiFilterSobelHorizBorder_8u16s_C1R(const Ipp8u *s, int sts, Ipp16s *d, int std, IppiSize r, int m, int b, Ipp8u bv, Ipp8u *buf)
{ (void)buf; return sobel_border(s, sts, d, std, r, m, b, bv, sH3, sH5); }
IPPAPI IppStatus ippiFilterSobelVertBorder_8u16s_C1R(const Ipp8u *s, int sts, Ipp16s *d, int std, IppiSize r, int m, int b, Ipp8u bv, Ipp8u *buf)
{ (void)buf; return sobel_border(s, sts, d, std, r, m, b, bv, sV3, sV5); }

/* Integral image: dst is (w+1) x (h+1), dst(x, y) = val + sum of src over [0, x) x [0, y). */
IPPAPI IppStatus ippiIntegral_8u32s_C1R(const Ipp8u *s, int sts, Ipp32s *d, int std, IppiSize r, int val)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int x = 0; x <= r.width; x++) ROW(Ipp32s, d, std, 0)[x] = val;
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y);
		Ipp32s *prev = ROW(Ipp32s, d, std, y), *o = ROW(Ipp32s, d, std, y + 1);
		Ipp32s rowsum = 0;
		o[0] = val;
		for (int x = 0; x < r.width; x++) { rowsum += a[x]; o[x + 1] = prev[x + 1] + rowsum; }
	}
	return ippStsNoErr;
}

/* ---- Hough transform ---- */
typedef struct { Ipp32f drho, dtheta; int nrho, ntheta; } HoughSpec;
static void hough_dims(IppiSize r, IppPointPolar delta, int *nrho, int *ntheta)
{
	/* rho in [-D, D] in steps centred on 0, theta in [0, pi) */
	double maxr = sqrt((double)r.width * r.width + (double)r.height * r.height);
	*nrho = 2 * (int)ceil(maxr / delta.rho) + 1;
	*ntheta = (int)ceil(M_PI / delta.theta - 1e-4);
}
IPPAPI IppStatus ippiHoughLineGetSize_8u_C1R(IppiSize r, IppPointPolar delta, int maxLines, int *size)
{
	CHECK_PTR(size); CHECK_SIZE(r);
	if (delta.rho <= 0 || delta.theta <= 0 || maxLines <= 0) return ippStsOutOfRangeErr;
	int nr, nt; hough_dims(r, delta, &nr, &nt);
	*size = nr * nt * 4 + 64;
	return ippStsNoErr;
}
/* Votes per (rho, theta) cell; lines are the local maxima with at least `threshold` votes. */
static int hough_lines(const Ipp8u *s, int sts, IppiSize r, IppPointPolar delta, int threshold, IppPointPolar *out, int maxn, int *count)
{
	int nr, nt; hough_dims(r, delta, &nr, &nt);
	int half = (nr - 1) / 2;
	int *acc = calloc((size_t)nr * nt, sizeof(int));
	if (!acc) return ippStsNoMemErr;
	for (int y = 0; y < r.height; y++)
		for (int x = 0; x < r.width; x++) {
			if (!ROW(const Ipp8u, s, sts, y)[x]) continue;
			for (int t = 0; t < nt; t++) {
				double th = t * delta.theta, rho = x * cos(th) + y * sin(th);
				int ri = (int)floor(rho / delta.rho + 0.5) + half;
				if (ri >= 0 && ri < nr) acc[t * nr + ri]++;
			}
		}
	int n = 0;
	for (int t = 0; t < nt && n < maxn; t++)
		for (int ri = 0; ri < nr && n < maxn; ri++) {
			int v = acc[t * nr + ri];
			if (v < threshold) continue;
			/* local maximum; on a plateau the first cell counts */
			if ((ri > 0 && acc[t * nr + ri - 1] >= v) || (ri < nr - 1 && acc[t * nr + ri + 1] > v)
				|| (t > 0 && acc[(t - 1) * nr + ri] >= v) || (t < nt - 1 && acc[(t + 1) * nr + ri] > v)) continue;
			out[n].rho = (Ipp32f)((ri - half) * delta.rho);
			out[n].theta = (Ipp32f)(t * delta.theta);
			n++;
		}
	*count = n;
	free(acc);
	return ippStsNoErr;
}
IPPAPI IppStatus ippiHoughLine_8u32f_C1R(const Ipp8u *s, int sts, IppiSize r, IppPointPolar delta, int threshold, IppPointPolar *lines, int maxn, int *count, Ipp8u *buf)
{
	(void)buf;
	CHECK_PTR(s); CHECK_PTR(lines); CHECK_PTR(count); CHECK_SIZE(r); CHECK_STEP(sts);
	if (delta.rho <= 0 || delta.theta <= 0 || threshold <= 0 || maxn <= 0) return ippStsOutOfRangeErr;
	return hough_lines(s, sts, r, delta, threshold, lines, maxn, count);
}
IPPAPI IppStatus ippiHoughProbLineGetSize_8u_C1R(IppiSize r, IppPointPolar delta, int *specSize, int *bufSize)
{
	CHECK_PTR(specSize); CHECK_PTR(bufSize); CHECK_SIZE(r);
	if (delta.rho <= 0 || delta.theta <= 0) return ippStsOutOfRangeErr;
	int nr, nt; hough_dims(r, delta, &nr, &nt);
	*specSize = (int)sizeof(HoughSpec);
	*bufSize = nr * nt * 4 + 64;
	return ippStsNoErr;
}
IPPAPI IppStatus ippiHoughProbLineInit_8u32f_C1R(IppiSize r, IppPointPolar delta, int hint, HoughSpec *spec)
{
	(void)hint;
	CHECK_PTR(spec); CHECK_SIZE(r);
	if (delta.rho <= 0 || delta.theta <= 0) return ippStsOutOfRangeErr;
	spec->drho = delta.rho; spec->dtheta = delta.theta;
	hough_dims(r, delta, &spec->nrho, &spec->ntheta);
	return ippStsNoErr;
}
/* Segments along the detected lines: runs of set pixels at least lineLength long with gaps of at
   most lineGap; each result is two IppiPoint (start, end). */
IPPAPI IppStatus ippiHoughProbLine_8u32f_C1R(const Ipp8u *s, int sts, IppiSize r, int threshold, int lineLength, int lineGap,
	IppiPoint *lines, int maxn, int *count, Ipp8u *buf, const HoughSpec *spec)
{
	(void)buf;
	CHECK_PTR(s); CHECK_PTR(lines); CHECK_PTR(count); CHECK_PTR(spec); CHECK_SIZE(r); CHECK_STEP(sts);
	if (threshold <= 0 || lineLength <= 0 || lineGap < 0 || maxn <= 0) return ippStsOutOfRangeErr;
	IppPointPolar delta = { spec->drho, spec->dtheta };
	int cap = 4096, nl = 0, n = 0;
	IppPointPolar *pl = malloc(sizeof(IppPointPolar) * cap);
	if (!pl) return ippStsNoMemErr;
	IppStatus st = hough_lines(s, sts, r, delta, threshold, pl, cap, &nl);
	for (int k = 0; st == ippStsNoErr && k < nl && n < maxn; k++) {
		double c = cos(pl[k].theta), sn = sin(pl[k].theta), rho = pl[k].rho;
		/* walk the line across the image, one pixel per step along its direction */
		double x0 = rho * c, y0 = rho * sn, dx = -sn, dy = c;
		double lim = sqrt((double)r.width * r.width + (double)r.height * r.height) + 2;
		int inrun = 0, gap = 0; IppiPoint a = { 0, 0 }, b = { 0, 0 };
		for (double t = -lim; t <= lim + 1 && n < maxn; t += 1.0) {
			int x = (int)floor(x0 + t * dx + 0.5), y = (int)floor(y0 + t * dy + 0.5);
			int on = x >= 0 && y >= 0 && x < r.width && y < r.height && ROW(const Ipp8u, s, sts, y)[x];
			if (on) { if (!inrun) { inrun = 1; a.x = x; a.y = y; } b.x = x; b.y = y; gap = 0; }
			else if (inrun && ++gap > lineGap) {
				if (hypot(b.x - a.x, b.y - a.y) >= lineLength) { lines[2 * n] = a; lines[2 * n + 1] = b; n++; }
				inrun = 0; gap = 0;
			}
		}
		if (inrun && n < maxn && hypot(b.x - a.x, b.y - a.y) >= lineLength) { lines[2 * n] = a; lines[2 * n + 1] = b; n++; }
	}
	free(pl);
	*count = n;
	return st;
}
