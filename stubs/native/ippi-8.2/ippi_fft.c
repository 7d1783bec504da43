/*
 * Stand-in for Intel IPP 8.2 ippi-8.2.dll: two-dimensional real FFT in the RCPack2D layout,
 * packed-spectrum helpers, and the CrossCorr / SqrDistance proximity measures.
 * Part of the stand-in library replacing the Intel native DLL.
 */
#include "ipp_standin.h"
#include "ipp_match.h"

typedef struct { int orderX, orderY, flag; } FFTSpec;
typedef struct { double re, im; } cplx;

IPPAPI int ippiFFTInitAlloc_R_32f(FFTSpec **spec, int orderX, int orderY, int flag, int hint)
{
	(void)hint;
	CHECK_PTR(spec);
	*spec = NULL;
	if (orderX < 0 || orderY < 0 || orderX > 20 || orderY > 20) return ippStsFftOrderErr;
	if (flag != IPP_FFT_DIV_FWD_BY_N && flag != IPP_FFT_DIV_INV_BY_N && flag != IPP_FFT_DIV_BY_SQRTN && flag != IPP_FFT_NODIV_BY_ANY)
		return ippStsFftFlagErr;
	FFTSpec *s = malloc(sizeof *s);
	if (!s) return ippStsNoMemErr;
	s->orderX = orderX; s->orderY = orderY; s->flag = flag;
	*spec = s;
	return ippStsNoErr;
}
IPPAPI int ippiFFTFree_R_32f(FFTSpec *spec) { CHECK_PTR(spec); free(spec); return ippStsNoErr; }

/* In-place radix-2 transform of n values spaced by stride; sign -1 forward, +1 inverse. */
static void fft1(cplx *a, int n, int stride, int sign)
{
	for (int i = 1, j = 0; i < n; i++) {
		int bit = n >> 1;
		for (; j & bit; bit >>= 1) j ^= bit;
		j ^= bit;
		if (i < j) { cplx t = a[i * stride]; a[i * stride] = a[j * stride]; a[j * stride] = t; }
	}
	for (int len = 2; len <= n; len <<= 1) {
		double ang = sign * 2 * M_PI / len;
		for (int i = 0; i < n; i += len)
			for (int k = 0; k < len / 2; k++) {
				double wr = cos(ang * k), wi = sin(ang * k);
				cplx *u = &a[(i + k) * stride], *v = &a[(i + k + len / 2) * stride];
				double tr = v->re * wr - v->im * wi, ti = v->re * wi + v->im * wr;
				v->re = u->re - tr; v->im = u->im - ti;
				u->re += tr; u->im += ti;
			}
	}
}
static void fft2(cplx *a, int w, int h, int sign)
{
	for (int y = 0; y < h; y++) fft1(a + (size_t)y * w, w, 1, sign);
	for (int x = 0; x < w; x++) fft1(a + x, h, w, sign);
}

/* Packed element positions: value (v, u) with u in 0..W/2 (v in 0..H/2 for u = 0 and u = W/2). */
static void pack(const cplx *F, int w, int h, float *dst, int dstStep, int ch, int c)
{
#define P(x, y) ROW(Ipp32f, dst, dstStep, y)[(x) * ch + c]
	int cols[2] = { 0, w / 2 }, ncol = w > 1 ? 2 : 1;
	for (int k = 0; k < ncol; k++) {
		int u = cols[k], x = k == 0 ? 0 : w - 1;
		P(x, 0) = (float)F[u].re;
		for (int v = 1; v < (h + 1) / 2; v++) { P(x, 2 * v - 1) = (float)F[(size_t)v * w + u].re; P(x, 2 * v) = (float)F[(size_t)v * w + u].im; }
		if (h > 1) P(x, h - 1) = (float)F[(size_t)(h / 2) * w + u].re;
	}
	for (int y = 0; y < h; y++)
		for (int u = 1; u < w / 2; u++) { P(2 * u - 1, y) = (float)F[(size_t)y * w + u].re; P(2 * u, y) = (float)F[(size_t)y * w + u].im; }
#undef P
}
static void unpack(const float *src, int srcStep, int w, int h, int ch, int c, cplx *F)
{
#define P(x, y) ROW(const Ipp32f, src, srcStep, y)[(x) * ch + c]
	int cols[2] = { 0, w / 2 }, ncol = w > 1 ? 2 : 1;
	for (int k = 0; k < ncol; k++) {
		int u = cols[k], x = k == 0 ? 0 : w - 1;
		F[u].re = P(x, 0); F[u].im = 0;
		for (int v = 1; v < (h + 1) / 2; v++) {
			cplx z = { P(x, 2 * v - 1), P(x, 2 * v) };
			F[(size_t)v * w + u] = z;
			F[(size_t)(h - v) * w + u].re = z.re; F[(size_t)(h - v) * w + u].im = -z.im;
		}
		if (h > 1) { F[(size_t)(h / 2) * w + u].re = P(x, h - 1); F[(size_t)(h / 2) * w + u].im = 0; }
	}
	for (int y = 0; y < h; y++)
		for (int u = 1; u < w / 2; u++) {
			cplx z = { P(2 * u - 1, y), P(2 * u, y) };
			F[(size_t)y * w + u] = z;
			F[(size_t)((h - y) % h) * w + (w - u)].re = z.re; F[(size_t)((h - y) % h) * w + (w - u)].im = -z.im;
		}
#undef P
}
static double fft_scale(int flag, int n, int forward)
{
	if (flag == IPP_FFT_DIV_BY_SQRTN) return 1.0 / sqrt((double)n);
	if (flag == IPP_FFT_DIV_FWD_BY_N) return forward ? 1.0 / n : 1.0;
	if (flag == IPP_FFT_DIV_INV_BY_N) return forward ? 1.0 : 1.0 / n;
	return 1.0;
}
static int fft_fwd(const Ipp32f *src, int sts, Ipp32f *dst, int std, const FFTSpec *spec, int ch)
{
	CHECK_PTR(src); CHECK_PTR(dst); CHECK_PTR(spec);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	int w = 1 << spec->orderX, h = 1 << spec->orderY;
	cplx *F = malloc(sizeof(cplx) * w * h);
	if (!F) return ippStsNoMemErr;
	double k = fft_scale(spec->flag, w * h, 1);
	for (int c = 0; c < ch; c++) {
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++) { F[(size_t)y * w + x].re = ROW(const Ipp32f, src, sts, y)[x * ch + c]; F[(size_t)y * w + x].im = 0; }
		fft2(F, w, h, -1);
		for (int i = 0; i < w * h; i++) { F[i].re *= k; F[i].im *= k; }
		pack(F, w, h, dst, std, ch, c);
	}
	free(F);
	return ippStsNoErr;
}
IPPAPI int ippiFFTFwd_RToPack_32f_C1R(const Ipp32f *s, int sts, Ipp32f *d, int std, const FFTSpec *spec, Ipp8u *buf) { (void)buf; return fft_fwd(s, sts, d, std, spec, 1); }
IPPAPI int ippiFFTFwd_RToPack_32f_C3R(const Ipp32f *s, int sts, Ipp32f *d, int std, const FFTSpec *spec, Ipp8u *buf) { (void)buf; return fft_fwd(s, sts, d, std, spec, 3); }
IPPAPI int ippiFFTInv_PackToR_32f_C1R(const Ipp32f *src, int sts, Ipp32f *dst, int std, const FFTSpec *spec, Ipp8u *buf)
{
	(void)buf;
	CHECK_PTR(src); CHECK_PTR(dst); CHECK_PTR(spec);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	int w = 1 << spec->orderX, h = 1 << spec->orderY;
	cplx *F = malloc(sizeof(cplx) * w * h);
	if (!F) return ippStsNoMemErr;
	unpack(src, sts, w, h, 1, 0, F);
	fft2(F, w, h, 1);
	double k = fft_scale(spec->flag, w * h, 0);
	for (int y = 0; y < h; y++)
		for (int x = 0; x < w; x++) ROW(Ipp32f, dst, std, y)[x] = (Ipp32f)(F[(size_t)y * w + x].re * k);
	free(F);
	return ippStsNoErr;
}

static int mag_pack(const Ipp32f *src, int sts, Ipp32f *dst, int std, IppiSize r, int ch)
{
	CHECK_PTR(src); CHECK_PTR(dst); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	int w = r.width, h = r.height;
	cplx *F = malloc(sizeof(cplx) * w * h);
	if (!F) return ippStsNoMemErr;
	for (int c = 0; c < ch; c++) {
		unpack(src, sts, w, h, ch, c, F);
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++) { cplx z = F[(size_t)y * w + x]; ROW(Ipp32f, dst, std, y)[x * ch + c] = (Ipp32f)sqrt(z.re * z.re + z.im * z.im); }
	}
	free(F);
	return ippStsNoErr;
}
IPPAPI int ippiMagnitudePack_32f_C1R(const Ipp32f *s, int sts, Ipp32f *d, int std, IppiSize r) { return mag_pack(s, sts, d, std, r, 1); }
IPPAPI int ippiMagnitudePack_32f_C3R(const Ipp32f *s, int sts, Ipp32f *d, int std, IppiSize r) { return mag_pack(s, sts, d, std, r, 3); }

IPPAPI int ippiMagnitude_32fc32f_C1R(const Ipp32fc *s, int sts, Ipp32f *d, int std, IppiSize r)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp32fc *a = ROW(const Ipp32fc, s, sts, y); Ipp32f *o = ROW(Ipp32f, d, std, y);
		for (int x = 0; x < r.width; x++) o[x] = sqrtf(a[x].re * a[x].re + a[x].im * a[x].im);
	}
	return ippStsNoErr;
}

IPPAPI int ippiPackToCplxExtend_32f32fc_C1R(const Ipp32f *src, IppiSize r, int sts, Ipp32fc *dst, int std)
{
	CHECK_PTR(src); CHECK_PTR(dst); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	cplx *F = malloc(sizeof(cplx) * r.width * r.height);
	if (!F) return ippStsNoMemErr;
	unpack(src, sts, r.width, r.height, 1, 0, F);
	for (int y = 0; y < r.height; y++)
		for (int x = 0; x < r.width; x++) {
			Ipp32fc *o = &ROW(Ipp32fc, dst, std, y)[x];
			o->re = (Ipp32f)F[(size_t)y * r.width + x].re; o->im = (Ipp32f)F[(size_t)y * r.width + x].im;
		}
	free(F);
	return ippStsNoErr;
}
IPPAPI int ippiCplxExtendToPack_32fc32f_C1R(const Ipp32fc *src, int sts, IppiSize r, Ipp32f *dst, int std)
{
	CHECK_PTR(src); CHECK_PTR(dst); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	cplx *F = malloc(sizeof(cplx) * r.width * r.height);
	if (!F) return ippStsNoMemErr;
	for (int y = 0; y < r.height; y++)
		for (int x = 0; x < r.width; x++) {
			const Ipp32fc *a = &ROW(const Ipp32fc, src, sts, y)[x];
			F[(size_t)y * r.width + x].re = a->re; F[(size_t)y * r.width + x].im = a->im;
		}
	pack(F, r.width, r.height, dst, std, 1, 0);
	free(F);
	return ippStsNoErr;
}

/* ---- CrossCorr / SqrDistance ---- */
#define PROX_SFS(name, ch, shape, method) \
IPPAPI IppStatus name(const Ipp8u *s1, int st1, IppiSize sz1, const Ipp8u *s2, int st2, IppiSize sz2, Ipp8u *d, int std, int sf) \
{ return ipp_proximity_img(s1, st1, sz1, s2, st2, sz2, d, std, ch, shape, method, 1, sf); }
#define PROX_32F(name, ch, shape, method) \
IPPAPI IppStatus name(const Ipp8u *s1, int st1, IppiSize sz1, const Ipp8u *s2, int st2, IppiSize sz2, Ipp32f *d, int std) \
{ return ipp_proximity_img(s1, st1, sz1, s2, st2, sz2, d, std, ch, shape, method, 0, 0); }
#define PROX_SET(kind, shape, method) \
	PROX_SFS(ippiCrossCorr##kind##_8u_C1RSfs, 1, shape, method) PROX_SFS(ippiCrossCorr##kind##_8u_C3RSfs, 3, shape, method) \
	PROX_32F(ippiCrossCorr##kind##_8u32f_C1R, 1, shape, method) PROX_32F(ippiCrossCorr##kind##_8u32f_C3R, 3, shape, method)
PROX_SET(Full_Norm, PX_FULL, PX_CORR_NORM)
PROX_SET(Same_Norm, PX_SAME, PX_CORR_NORM)
PROX_SET(Valid_Norm, PX_VALID, PX_CORR_NORM)
PROX_SET(Full_NormLevel, PX_FULL, PX_COEFF_NORM)
PROX_SET(Same_NormLevel, PX_SAME, PX_COEFF_NORM)
PROX_SET(Valid_NormLevel, PX_VALID, PX_COEFF_NORM)
PROX_SFS(ippiSqrDistanceFull_Norm_8u_C1RSfs, 1, PX_FULL, PX_SQDIFF_NORM)
PROX_SFS(ippiSqrDistanceSame_Norm_8u_C1RSfs, 1, PX_SAME, PX_SQDIFF_NORM)
PROX_SFS(ippiSqrDistanceValid_Norm_8u_C1RSfs, 1, PX_VALID, PX_SQDIFF_NORM)
