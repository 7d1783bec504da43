/*
 * Stand-in for Intel IPP 8.2 ippcc-8.2.dll (colour conversion): RGB to gray, HLS, HSV, YCbCr and
 * CIE Lab, and bit reduction. Replaces the Intel native library; the formulas are the ones IPP
 * documents (8u channels use the full 0..255 range, hue is scaled from 0..360 to 0..255).
 */
#include "ipp_standin.h"

typedef void (*PixFn)(const Ipp8u *in, void *out, const void *ctx);

static IppStatus per_pixel(const Ipp8u *s, int sts, void *d, int std, IppiSize r, int inCh, int outBytes, PixFn fn, const void *ctx)
{
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y); Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width; x++) fn(a + x * inCh, o + (size_t)x * outBytes, ctx);
	}
	return ippStsNoErr;
}

static void gray_fn(const Ipp8u *p, void *o, const void *ctx)
{
	const Ipp32f *c = ctx;
	*(Ipp8u *)o = rsat8u(c[0] * p[0] + c[1] * p[1] + c[2] * p[2]);
}
IPPAPI IppStatus ippiRGBToGray_8u_C3C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r)
{
	static const Ipp32f c[3] = { 0.299f, 0.587f, 0.114f };
	return per_pixel(s, sts, d, std, r, 3, 1, gray_fn, c);
}
IPPAPI IppStatus ippiColorToGray_8u_C3C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r, const Ipp32f coeffs[3])
{
	CHECK_PTR(coeffs);
	return per_pixel(s, sts, d, std, r, 3, 1, gray_fn, coeffs);
}

/* Hue in degrees from normalised r, g, b with max mx and min mn (mx > mn). */
static double hue(double R, double G, double B, double mx, double mn)
{
	double d = mx - mn, h;
	double cr = (mx - R) / d, cg = (mx - G) / d, cb = (mx - B) / d;
	if (R == mx) h = cb - cg;
	else if (G == mx) h = 2 + cr - cb;
	else h = 4 + cg - cr;
	h *= 60;
	if (h < 0) h += 360;
	return h;
}
static void rgb2hls(const Ipp8u *p, void *out, const void *ctx)
{
	(void)ctx;
	Ipp8u *o = out;
	double R = p[0] / 255.0, G = p[1] / 255.0, B = p[2] / 255.0;
	double mx = fmax(R, fmax(G, B)), mn = fmin(R, fmin(G, B)), L = (mx + mn) / 2, S = 0, H = 0;
	if (mx != mn) {
		S = L <= 0.5 ? (mx - mn) / (mx + mn) : (mx - mn) / (2 - mx - mn);
		H = hue(R, G, B, mx, mn);
	}
	o[0] = rsat8u(H * 255.0 / 360.0); o[1] = rsat8u(L * 255.0); o[2] = rsat8u(S * 255.0);
}
static double hls_val(double n1, double n2, double h)
{
	while (h < 0) h += 360;
	while (h >= 360) h -= 360;
	if (h < 60) return n1 + (n2 - n1) * h / 60;
	if (h < 180) return n2;
	if (h < 240) return n1 + (n2 - n1) * (240 - h) / 60;
	return n1;
}
static void hls2rgb(const Ipp8u *p, void *out, const void *ctx)
{
	(void)ctx;
	Ipp8u *o = out;
	double H = p[0] * 360.0 / 255.0, L = p[1] / 255.0, S = p[2] / 255.0, R, G, B;
	if (S == 0) R = G = B = L;
	else {
		double m2 = L <= 0.5 ? L * (1 + S) : L + S - L * S, m1 = 2 * L - m2;
		R = hls_val(m1, m2, H + 120); G = hls_val(m1, m2, H); B = hls_val(m1, m2, H - 120);
	}
	o[0] = rsat8u(R * 255.0); o[1] = rsat8u(G * 255.0); o[2] = rsat8u(B * 255.0);
}
static void rgb2hsv(const Ipp8u *p, void *out, const void *ctx)
{
	(void)ctx;
	Ipp8u *o = out;
	double R = p[0], G = p[1], B = p[2];
	double mx = fmax(R, fmax(G, B)), mn = fmin(R, fmin(G, B)), S = 0, H = 0;
	if (mx > 0) S = (mx - mn) / mx;
	if (mx != mn) H = hue(R, G, B, mx, mn);
	o[0] = rsat8u(H * 255.0 / 360.0); o[1] = rsat8u(S * 255.0); o[2] = (Ipp8u)mx;
}
static void rgb2ycbcr(const Ipp8u *p, void *out, const void *ctx)
{
	(void)ctx;
	Ipp8u *o = out;
	double R = p[0], G = p[1], B = p[2];
	o[0] = rsat8u(0.257 * R + 0.504 * G + 0.098 * B + 16);
	o[1] = rsat8u(-0.148 * R - 0.291 * G + 0.439 * B + 128);
	o[2] = rsat8u(0.439 * R - 0.368 * G - 0.071 * B + 128);
}
static void ycbcr2rgb(const Ipp8u *p, void *out, const void *ctx)
{
	(void)ctx;
	Ipp8u *o = out;
	double Y = 1.164 * (p[0] - 16.0), Cb = p[1] - 128.0, Cr = p[2] - 128.0;
	o[0] = rsat8u(Y + 1.596 * Cr);
	o[1] = rsat8u(Y - 0.813 * Cr - 0.392 * Cb);
	o[2] = rsat8u(Y + 2.017 * Cb);
}
IPPAPI IppStatus ippiRGBToHLS_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return per_pixel(s, sts, d, std, r, 3, 3, rgb2hls, NULL); }
IPPAPI IppStatus ippiHLSToRGB_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return per_pixel(s, sts, d, std, r, 3, 3, hls2rgb, NULL); }
IPPAPI IppStatus ippiRGBToHSV_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return per_pixel(s, sts, d, std, r, 3, 3, rgb2hsv, NULL); }
IPPAPI IppStatus ippiRGBToYCbCr_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return per_pixel(s, sts, d, std, r, 3, 3, rgb2ycbcr, NULL); }
IPPAPI IppStatus ippiYCbCrToRGB_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return per_pixel(s, sts, d, std, r, 3, 3, ycbcr2rgb, NULL); }

/* CIE Lab from BGR, D65 white point. */
static double lab_f(double t) { return t > 0.008856 ? cbrt(t) : 7.787 * t + 16.0 / 116.0; }
static void bgr2lab(const Ipp8u *p, double *L, double *a, double *b)
{
	double B = p[0] / 255.0, G = p[1] / 255.0, R = p[2] / 255.0;
	double X = 0.412453 * R + 0.357580 * G + 0.180423 * B;
	double Y = 0.212671 * R + 0.715160 * G + 0.072169 * B;
	double Z = 0.019334 * R + 0.119193 * G + 0.950227 * B;
	X /= 0.950455; Z /= 1.088753;
	*L = Y > 0.008856 ? 116.0 * cbrt(Y) - 16.0 : 903.3 * Y;
	*a = 500.0 * (lab_f(X) - lab_f(Y));
	*b = 200.0 * (lab_f(Y) - lab_f(Z));
}
static void lab8(const Ipp8u *p, void *out, const void *ctx)
{
	(void)ctx;
	Ipp8u *o = out; double L, a, b;
	bgr2lab(p, &L, &a, &b);
	o[0] = rsat8u(L * 255.0 / 100.0); o[1] = rsat8u(a + 128.0); o[2] = rsat8u(b + 128.0);
}
static void lab16(const Ipp8u *p, void *out, const void *ctx)
{
	(void)ctx;
	Ipp16u o[3]; double L, a, b;
	bgr2lab(p, &L, &a, &b);
	o[0] = rsat16u(L * 65535.0 / 100.0); o[1] = rsat16u((a + 128.0) * 255.0); o[2] = rsat16u((b + 128.0) * 255.0);
	memcpy(out, o, sizeof o);
}
IPPAPI IppStatus ippiBGRToLab_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return per_pixel(s, sts, d, std, r, 3, 3, lab8, NULL); }
IPPAPI IppStatus ippiBGRToLab_8u16u_C3R(const Ipp8u *s, int sts, Ipp16u *d, int std, IppiSize r) { return per_pixel(s, sts, d, std, r, 3, 6, lab16, NULL); }

/* 16s to 8u with `levels` output levels over 0..255 (negative values clip to 0, values above
   32767 cannot occur); dithering: none, Floyd-Steinberg error diffusion or 4x4 Bayer order. */
IPPAPI IppStatus ippiReduceBits_16s8u_C1R(const Ipp16s *s, int sts, Ipp8u *d, int std, IppiSize r, int noise, int dither, int levels)
{
	(void)noise;
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	if (levels < 2 || levels > 256) return ippStsBadArgErr;
	if (dither < 0 || dither > 4) return ippStsNotSupportedModeErr;
	static const int bayer[4][4] = { { 0, 8, 2, 10 }, { 12, 4, 14, 6 }, { 3, 11, 1, 9 }, { 15, 7, 13, 5 } };
	double q = 255.0 / (levels - 1);
	double *err = calloc((size_t)(r.width + 2) * 2, sizeof(double));
	if (!err) return ippStsNoMemErr;
	double *cur = err + 1, *nxt = err + r.width + 3;
	for (int y = 0; y < r.height; y++) {
		const Ipp16s *a = ROW(const Ipp16s, s, sts, y); Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width; x++) {
			double v = a[x] >> 7; /* 16s range 0..32767 onto 0..255 */
			if (v < 0) v = 0;
			double outv;
			if (dither >= 1 && dither <= 3) { /* JJN and Stucki diffuse like Floyd-Steinberg here */
				v += cur[x];
				outv = fmin(255, fmax(0, rne(v / q) * q));
				double e = v - outv;
				cur[x + 1] += e * 7 / 16; nxt[x - 1] += e * 3 / 16; nxt[x] += e * 5 / 16; nxt[x + 1] += e / 16;
			} else if (dither == 4) outv = floor(v / q + (bayer[y & 3][x & 3] + 0.5) / 16.0) * q;
			else outv = rne(v / q) * q;
			o[x] = rsat8u(outv);
		}
		if (dither >= 1 && dither <= 3) { memcpy(cur - 1, nxt - 1, sizeof(double) * (r.width + 2)); memset(nxt - 1, 0, sizeof(double) * (r.width + 2)); }
	}
	free(err);
	return ippStsNoErr;
}
