/*
 * Stand-in for Intel IPP 8.2: template matching and image proximity measures shared by the
 * ippi (CrossCorr*, SqrDistance*) and ippcv (MatchTemplate*) stand-in libraries.
 */
#ifndef IPP_MATCH_H
#define IPP_MATCH_H
#include "ipp_standin.h"

enum { PX_FULL, PX_SAME, PX_VALID };
enum { PX_SQDIFF, PX_SQDIFF_NORM, PX_CORR, PX_CORR_NORM, PX_COEFF, PX_COEFF_NORM };

/* Measure of the template (t, tw x th) against the image (i, iw x ih, zero outside) for each
   output position; channel c of ch. Results are handed to put(). */
static IppStatus ipp_proximity(const Ipp8u *img, int ist, IppiSize isz, const Ipp8u *tpl, int tst, IppiSize tsz,
	int ch, int c, int shape, int method, void (*put)(void *ctx, int x, int y, double v), void *ctx)
{
	CHECK_PTR(img); CHECK_PTR(tpl); CHECK_SIZE(isz); CHECK_SIZE(tsz);
	if (ist <= 0 || tst <= 0) return ippStsStepErr;
	int ow, oh, offx, offy;
	if (shape == PX_FULL) { ow = isz.width + tsz.width - 1; oh = isz.height + tsz.height - 1; offx = -(tsz.width - 1); offy = -(tsz.height - 1); }
	else if (shape == PX_SAME) { ow = isz.width; oh = isz.height; offx = -(tsz.width / 2); offy = -(tsz.height / 2); }
	else {
		ow = isz.width - tsz.width + 1; oh = isz.height - tsz.height + 1; offx = offy = 0;
		if (ow <= 0 || oh <= 0) return ippStsSizeErr;
	}
	double n = (double)tsz.width * tsz.height, st = 0, stt = 0;
	for (int j = 0; j < tsz.height; j++)
		for (int i = 0; i < tsz.width; i++) { double t = ROW(const Ipp8u, tpl, tst, j)[i * ch + c]; st += t; stt += t * t; }
	for (int y = 0; y < oh; y++)
		for (int x = 0; x < ow; x++) {
			double si = 0, sii = 0, sit = 0;
			for (int j = 0; j < tsz.height; j++) {
				int iy = y + offy + j;
				if (iy < 0 || iy >= isz.height) continue;
				const Ipp8u *irow = ROW(const Ipp8u, img, ist, iy), *trow = ROW(const Ipp8u, tpl, tst, j);
				for (int i = 0; i < tsz.width; i++) {
					int ix = x + offx + i;
					if (ix < 0 || ix >= isz.width) continue;
					double a = irow[ix * ch + c], t = trow[i * ch + c];
					si += a; sii += a * a; sit += a * t;
				}
			}
			double v, d;
			switch (method) {
			case PX_SQDIFF: v = sii - 2 * sit + stt; break;
			case PX_SQDIFF_NORM: d = sqrt(sii * stt); v = d > 0 ? (sii - 2 * sit + stt) / d : 0; break;
			case PX_CORR: v = sit; break;
			case PX_CORR_NORM: d = sqrt(sii * stt); v = d > 0 ? sit / d : 0; break;
			case PX_COEFF: v = sit - si * st / n; break;
			default: {
				double vi = sii - si * si / n, vt = stt - st * st / n;
				d = sqrt((vi > 0 ? vi : 0) * (vt > 0 ? vt : 0));
				v = d > 1e-9 ? (sit - si * st / n) / d : 0;
			}
			}
			put(ctx, x, y, v);
		}
	return ippStsNoErr;
}

typedef struct { void *dst; int step, ch, c, sf, is8u; } PxOut;
static void px_put(void *ctx, int x, int y, double v)
{
	PxOut *o = ctx;
	if (o->is8u) ROW(Ipp8u, o->dst, o->step, y)[x * o->ch + o->c] = sat8u(scale_sf(v, o->sf));
	else ROW(Ipp32f, o->dst, o->step, y)[x * o->ch + o->c] = (Ipp32f)v;
}
static IppStatus ipp_proximity_img(const Ipp8u *img, int ist, IppiSize isz, const Ipp8u *tpl, int tst, IppiSize tsz,
	void *dst, int dstStep, int ch, int shape, int method, int is8u, int sf)
{
	CHECK_PTR(dst);
	if (dstStep <= 0) return ippStsStepErr;
	for (int c = 0; c < ch; c++) {
		PxOut o = { dst, dstStep, ch, c, sf, is8u };
		IppStatus s = ipp_proximity(img, ist, isz, tpl, tst, tsz, ch, c, shape, method, px_put, &o);
		if (s != ippStsNoErr) return s;
	}
	return ippStsNoErr;
}
#endif
