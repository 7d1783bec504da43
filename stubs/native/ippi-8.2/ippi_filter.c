/*
 * Stand-in for Intel IPP 8.2 ippi-8.2.dll: linear, rank and morphology filters and gamma.
 * Part of the stand-in library replacing the Intel native DLL. As in IPP, filters read the
 * source pixels around the ROI (the caller provides the border); fixed kernels are given as
 * IPP lists them and applied as a convolution (kernel rotated by 180 degrees).
 */
#include "ipp_standin.h"

/* dst(x,y) = sum K[j][i] * src(x + ax - i, y + ay - j), divided by div, per channel. */
static IppStatus conv_i(const Ipp8u *s, int sts, void *d, int std, IppiSize r, int ch,
	const int *K, int kw, int kh, int ax, int ay, int div, int out16s)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		for (int x = 0; x < r.width; x++) {
			for (int c = 0; c < ch; c++) {
				long acc = 0;
				for (int j = 0; j < kh; j++) {
					const Ipp8u *row = ROW(const Ipp8u, s, sts, y + ay - j);
					for (int i = 0; i < kw; i++) acc += (long)K[j * kw + i] * row[(x + ax - i) * ch + c];
				}
				if (out16s) ROW(Ipp16s, d, std, y)[x * ch + c] = sat16s((double)acc);
				else ROW(Ipp8u, d, std, y)[x * ch + c] = rsat8u((double)acc / div);
			}
		}
	}
	return ippStsNoErr;
}

static const int kGauss3[9] = { 1, 2, 1, 2, 4, 2, 1, 2, 1 };
static const int kGauss5[25] = { 2, 7, 12, 7, 2, 7, 31, 52, 31, 7, 12, 52, 127, 52, 12, 7, 31, 52, 31, 7, 2, 7, 12, 7, 2 };
static const int kHipass3[9] = { -1, -1, -1, -1, 8, -1, -1, -1, -1 };
static const int kLaplace5[25] = { -1, -3, -4, -3, -1, -3, 0, 6, 0, -3, -4, 6, 20, 6, -4, -3, 0, 6, 0, -3, -1, -3, -4, -3, -1 };
static const int kOnes5[25] = { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
static const int kPrewittH[9] = { 1, 1, 1, 0, 0, 0, -1, -1, -1 };
static const int kPrewittV[9] = { -1, 0, 1, -1, 0, 1, -1, 0, 1 };
static const int kSobelH[9] = { 1, 2, 1, 0, 0, 0, -1, -2, -1 };
static const int kSobelV[9] = { -1, 0, 1, -2, 0, 2, -1, 0, 1 };
static const int kScharrH[9] = { 3, 10, 3, 0, 0, 0, -3, -10, -3 };
static const int kScharrV[9] = { -3, 0, 3, -10, 0, 10, -3, 0, 3 };
static const int kRobertsDown[9] = { 0, 0, 0, 0, 1, 0, 0, 0, -1 };
static const int kRobertsUp[9] = { 0, 0, 0, 0, 1, 0, -1, 0, 0 };
static const int kSharpen[9] = { -1, -1, -1, -1, 16, -1, -1, -1, -1 };
static const int kSobelH5[25] = { 1, 4, 6, 4, 1, 2, 8, 12, 8, 2, 0, 0, 0, 0, 0, -2, -8, -12, -8, -2, -1, -4, -6, -4, -1 };
static const int kSobelV5[25] = { -1, -2, 0, 2, 1, -4, -8, 0, 8, 4, -6, -12, 0, 12, 6, -4, -8, 0, 8, 4, -1, -2, 0, 2, 1 };

static IppStatus fixed3(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int ch, const int *K, int div)
{ return conv_i(s, sts, d, std, r, ch, K, 3, 3, 1, 1, div, 0); }
static IppStatus fixedN(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int ch, int msk, const int *K3, int div3, const int *K5, int div5)
{
	if (msk == ippMskSize3x3) return conv_i(s, sts, d, std, r, ch, K3, 3, 3, 1, 1, div3, 0);
	if (msk == ippMskSize5x5) return conv_i(s, sts, d, std, r, ch, K5, 5, 5, 2, 2, div5, 0);
	return ippStsMaskSizeErr;
}
static int hipass5[25];
static const int *hipass5k(void) { for (int i = 0; i < 25; i++) hipass5[i] = i == 12 ? 24 : -1; return hipass5; }

#define FIXED_PAIR(base, K, div) \
IPPAPI IppStatus base##_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return fixed3(s, sts, d, std, r, 1, K, div); } \
IPPAPI IppStatus base##_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return fixed3(s, sts, d, std, r, 3, K, div); }
FIXED_PAIR(ippiFilterPrewittHoriz, kPrewittH, 1)
FIXED_PAIR(ippiFilterPrewittVert, kPrewittV, 1)
FIXED_PAIR(ippiFilterSobelHoriz, kSobelH, 1)
FIXED_PAIR(ippiFilterSobelVert, kSobelV, 1)
FIXED_PAIR(ippiFilterScharrHoriz, kScharrH, 1)
FIXED_PAIR(ippiFilterScharrVert, kScharrV, 1)
FIXED_PAIR(ippiFilterRobertsDown, kRobertsDown, 1)
FIXED_PAIR(ippiFilterRobertsUp, kRobertsUp, 1)
FIXED_PAIR(ippiFilterSharpen, kSharpen, 8)

#define FIXED_SIZED(base, K3, d3, K5, d5) \
IPPAPI IppStatus base##_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int m) { return fixedN(s, sts, d, std, r, 1, m, K3, d3, K5, d5); } \
IPPAPI IppStatus base##_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int m) { return fixedN(s, sts, d, std, r, 3, m, K3, d3, K5, d5); }
FIXED_SIZED(ippiFilterGauss, kGauss3, 16, kGauss5, 571)
FIXED_SIZED(ippiFilterLaplace, kHipass3, 1, kLaplace5, 1)
FIXED_SIZED(ippiFilterLowpass, kOnes5, 9, kOnes5, 25)
FIXED_SIZED(ippiFilterHipass, kHipass3, 1, hipass5k(), 1)

static IppStatus sobel16s(const Ipp8u *s, int sts, Ipp16s *d, int std, IppiSize r, int m, const int *K3, const int *K5)
{
	if (m == ippMskSize3x3) return conv_i(s, sts, d, std, r, 1, K3, 3, 3, 1, 1, 1, 1);
	if (m == ippMskSize5x5) return conv_i(s, sts, d, std, r, 1, K5, 5, 5, 2, 2, 1, 1);
	return ippStsMaskSizeErr;
}
IPPAPI IppStatus ippiFilterSobelHoriz_8u16s_C1R(const Ipp8u *s, int sts, Ipp16s *d, int std, IppiSize r, int m) { return sobel16s(s, sts, d, std, r, m, kSobelH, kSobelH5); }
IPPAPI IppStatus ippiFilterSobelVert_8u16s_C1R(const Ipp8u *s, int sts, Ipp16s *d, int std, IppiSize r, int m) { return sobel16s(s, sts, d, std, r, m, kSobelV, kSobelV5); }

/* General float kernel, same convolution form; result rounded and saturated. */
IPPAPI IppStatus ippiFilter32f_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, const Ipp32f *K, IppiSize ks, IppiPoint anc)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_PTR(K); CHECK_SIZE(r);
	if (ks.width <= 0 || ks.height <= 0) return ippStsSizeErr;
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width; x++) {
			double acc = 0;
			for (int j = 0; j < ks.height; j++) {
				const Ipp8u *row = ROW(const Ipp8u, s, sts, y + anc.y - j);
				for (int i = 0; i < ks.width; i++) acc += K[j * ks.width + i] * (double)row[x + anc.x - i];
			}
			o[x] = rsat8u(acc);
		}
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiFilterRow_32f_C1R(const Ipp32f *s, int sts, Ipp32f *d, int std, IppiSize r, const Ipp32f *K, int n, int ax)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_PTR(K); CHECK_SIZE(r);
	if (n <= 0) return ippStsSizeErr;
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp32f *a = ROW(const Ipp32f, s, sts, y); Ipp32f *o = ROW(Ipp32f, d, std, y);
		for (int x = 0; x < r.width; x++) { double acc = 0; for (int i = 0; i < n; i++) acc += K[i] * (double)a[x + ax - i]; o[x] = (Ipp32f)acc; }
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiFilterColumn_32f_C1R(const Ipp32f *s, int sts, Ipp32f *d, int std, IppiSize r, const Ipp32f *K, int n, int ay)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_PTR(K); CHECK_SIZE(r);
	if (n <= 0) return ippStsSizeErr;
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		Ipp32f *o = ROW(Ipp32f, d, std, y);
		for (int x = 0; x < r.width; x++) { double acc = 0; for (int j = 0; j < n; j++) acc += K[j] * (double)ROW(const Ipp32f, s, sts, y + ay - j)[x]; o[x] = (Ipp32f)acc; }
	}
	return ippStsNoErr;
}

#include "ipp_rank.h"

#define RANK(name, ch, kind) \
IPPAPI IppStatus name(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, IppiSize m, IppiPoint a) { return ipp_rank8u(s, sts, d, std, r, ch, m, a, NULL, kind, 0); }
RANK(ippiFilterBox_8u_C1R, 1, RK_BOX) RANK(ippiFilterBox_8u_C3R, 3, RK_BOX)
RANK(ippiFilterMin_8u_C1R, 1, RK_MIN) RANK(ippiFilterMin_8u_C3R, 3, RK_MIN)
RANK(ippiFilterMax_8u_C1R, 1, RK_MAX) RANK(ippiFilterMax_8u_C3R, 3, RK_MAX)
IPPAPI IppStatus ippiFilterMedian_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, IppiSize m, IppiPoint a)
{
	if (m.width % 2 == 0 || m.height % 2 == 0) return ippStsMaskSizeErr;
	return ipp_rank8u(s, sts, d, std, r, 1, m, a, NULL, RK_MEDIAN, 0);
}
IPPAPI IppStatus ippiFilterMedian_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, IppiSize m, IppiPoint a)
{
	if (m.width % 2 == 0 || m.height % 2 == 0) return ippStsMaskSizeErr;
	return ipp_rank8u(s, sts, d, std, r, 3, m, a, NULL, RK_MEDIAN, 0);
}

/* Morphology: dilate = maximum, erode = minimum over the non-zero mask cells. */
static const IppiSize m3 = { 3, 3 };
static const IppiPoint a3 = { 1, 1 };
IPPAPI IppStatus ippiDilate3x3_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return ipp_rank8u(s, sts, d, std, r, 1, m3, a3, NULL, RK_MAX, 0); }
IPPAPI IppStatus ippiDilate3x3_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return ipp_rank8u(s, sts, d, std, r, 3, m3, a3, NULL, RK_MAX, 0); }
IPPAPI IppStatus ippiErode3x3_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return ipp_rank8u(s, sts, d, std, r, 1, m3, a3, NULL, RK_MIN, 0); }
IPPAPI IppStatus ippiErode3x3_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return ipp_rank8u(s, sts, d, std, r, 3, m3, a3, NULL, RK_MIN, 0); }
#define MORPH(name, ch, kind) \
IPPAPI IppStatus name(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, const Ipp8u *mask, IppiSize m, IppiPoint a) \
{ CHECK_PTR(mask); return ipp_rank8u(s, sts, d, std, r, ch, m, a, mask, kind, 0); }
MORPH(ippiDilate_8u_C1R, 1, RK_MAX) MORPH(ippiDilate_8u_C3R, 3, RK_MAX)
MORPH(ippiErode_8u_C1R, 1, RK_MIN) MORPH(ippiErode_8u_C3R, 3, RK_MIN)

/* Gamma correction of RGB values (ITU-R BT.709 transfer function). */
static IppStatus gamma8(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, int fwd)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	Ipp8u t[256];
	for (int v = 0; v < 256; v++) {
		double e = v / 255.0, g;
		if (fwd) g = e < 0.018 ? 4.5 * e : 1.099 * pow(e, 0.45) - 0.099;
		else g = e < 0.0812 ? e / 4.5 : pow((e + 0.099) / 1.099, 1.0 / 0.45);
		t[v] = rsat8u(g * 255.0);
	}
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y); Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width * 3; x++) o[x] = t[a[x]];
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiGammaFwd_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return gamma8(s, sts, d, std, r, 1); }
IPPAPI IppStatus ippiGammaInv_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return gamma8(s, sts, d, std, r, 0); }
