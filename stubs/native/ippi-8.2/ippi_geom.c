/*
 * Stand-in for Intel IPP 8.2 ippi-8.2.dll: geometric transforms (resize, rotate, perspective warp).
 * Part of the stand-in library replacing the Intel native DLL. Every destination pixel inside the
 * destination ROI is mapped back into the source; pixels whose source point falls outside the
 * source ROI are left untouched, as IPP does.
 */
#include "ipp_standin.h"

#define EDGE_EPS 1e-6

typedef struct { const Ipp8u *p; int step, ch; IppiRect roi; } Src;

static inline double px(const Src *s, int x, int y, int c)
{
	if (x < s->roi.x) x = s->roi.x;
	if (x > s->roi.x + s->roi.width - 1) x = s->roi.x + s->roi.width - 1;
	if (y < s->roi.y) y = s->roi.y;
	if (y > s->roi.y + s->roi.height - 1) y = s->roi.y + s->roi.height - 1;
	return ROW(const Ipp8u, s->p, s->step, y)[x * s->ch + c];
}
static inline double cubic_w(double t)
{
	const double a = -0.5;
	t = fabs(t);
	if (t <= 1) return ((a + 2) * t - (a + 3)) * t * t + 1;
	if (t < 2) return ((a * t - 5 * a) * t + 8 * a) * t - 4 * a;
	return 0;
}
/* Sample the source at (x, y) in pixel coordinates (integer = pixel centre). */
static double sample(const Src *s, double x, double y, int c, int interp)
{
	if (interp == IPPI_INTER_NN) return px(s, (int)floor(x + 0.5), (int)floor(y + 0.5), c);
	int x0 = (int)floor(x), y0 = (int)floor(y);
	double fx = x - x0, fy = y - y0;
	if (interp == IPPI_INTER_CUBIC || interp == IPPI_INTER_LANCZOS) {
		double acc = 0;
		for (int j = -1; j <= 2; j++) {
			double wy = cubic_w(j - fy), row = 0;
			for (int i = -1; i <= 2; i++) row += cubic_w(i - fx) * px(s, x0 + i, y0 + j, c);
			acc += wy * row;
		}
		return acc;
	}
	return (1 - fy) * ((1 - fx) * px(s, x0, y0, c) + fx * px(s, x0 + 1, y0, c))
		+ fy * ((1 - fx) * px(s, x0, y0 + 1, c) + fx * px(s, x0 + 1, y0 + 1, c));
}
static int valid_interp(int interp)
{
	interp &= 0x7fffffff; /* the smooth-edge flag is accepted */
	return interp == IPPI_INTER_NN || interp == IPPI_INTER_LINEAR || interp == IPPI_INTER_CUBIC
		|| interp == IPPI_INTER_SUPER || interp == IPPI_INTER_LANCZOS;
}
static int clip_roi(IppiSize size, IppiRect *roi)
{
	int x0 = roi->x < 0 ? 0 : roi->x, y0 = roi->y < 0 ? 0 : roi->y;
	int x1 = roi->x + roi->width, y1 = roi->y + roi->height;
	if (x1 > size.width) x1 = size.width;
	if (y1 > size.height) y1 = size.height;
	roi->x = x0; roi->y = y0; roi->width = x1 - x0; roi->height = y1 - y0;
	return roi->width > 0 && roi->height > 0;
}

/* ---- resize: x_dst = xFactor * x_src + xShift on pixel edges (centres at +0.5) ---- */
static IppStatus resize(const Ipp8u *ps, IppiSize ssz, int sts, IppiRect sroi, Ipp8u *pd, int std, IppiRect droi,
	double xf, double yf, double xs, double ys, int interp, int ch)
{
	CHECK_PTR(ps); CHECK_PTR(pd);
	if (ssz.width <= 0 || ssz.height <= 0 || droi.width <= 0 || droi.height <= 0) return ippStsSizeErr;
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	if (xf <= 0 || yf <= 0) return ippStsResizeFactorErr;
	if (!valid_interp(interp)) return ippStsInterpolationErr;
	interp &= 0x7fffffff;
	if (!clip_roi(ssz, &sroi)) return ippStsWrongIntersectROI;
	Src s = { ps, sts, ch, sroi };
	double sx0 = sroi.x - 0.5, sx1 = sroi.x + sroi.width - 0.5, sy0 = sroi.y - 0.5, sy1 = sroi.y + sroi.height - 0.5;
	for (int Y = droi.y; Y < droi.y + droi.height; Y++) {
		double sy = (Y + 0.5 - ys) / yf - 0.5;
		if (sy < sy0 - EDGE_EPS || sy >= sy1 - EDGE_EPS) continue;
		Ipp8u *o = ROW(Ipp8u, pd, std, Y);
		for (int X = droi.x; X < droi.x + droi.width; X++) {
			double sx = (X + 0.5 - xs) / xf - 0.5;
			if (sx < sx0 - EDGE_EPS || sx >= sx1 - EDGE_EPS) continue;
			for (int c = 0; c < ch; c++) {
				double v;
				if (interp == IPPI_INTER_SUPER) {
					/* average of the source area covered by the destination pixel */
					double ax0 = (X - xs) / xf, ax1 = (X + 1 - xs) / xf, ay0 = (Y - ys) / yf, ay1 = (Y + 1 - ys) / yf;
					double acc = 0, wsum = 0;
					for (int j = (int)floor(ay0); j < (int)ceil(ay1); j++) {
						double wy = fmin(ay1, j + 1) - fmax(ay0, j);
						if (wy <= 0) continue;
						for (int i = (int)floor(ax0); i < (int)ceil(ax1); i++) {
							double wx = fmin(ax1, i + 1) - fmax(ax0, i);
							if (wx <= 0) continue;
							acc += wx * wy * px(&s, i, j, c); wsum += wx * wy;
						}
					}
					v = wsum > 0 ? acc / wsum : px(&s, (int)sx, (int)sy, c);
				} else v = sample(&s, sx, sy, c, interp);
				o[X * ch + c] = rsat8u(v);
			}
		}
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiResizeSqrPixel_8u_C1R(const Ipp8u *ps, IppiSize ssz, int sts, IppiRect sroi, Ipp8u *pd, int std, IppiRect droi,
	double xf, double yf, double xs, double ys, int interp, Ipp8u *buf)
{ (void)buf; return resize(ps, ssz, sts, sroi, pd, std, droi, xf, yf, xs, ys, interp, 1); }
IPPAPI IppStatus ippiResizeSqrPixel_8u_C3R(const Ipp8u *ps, IppiSize ssz, int sts, IppiRect sroi, Ipp8u *pd, int std, IppiRect droi,
	double xf, double yf, double xs, double ys, int interp, Ipp8u *buf)
{ (void)buf; return resize(ps, ssz, sts, sroi, pd, std, droi, xf, yf, xs, ys, interp, 3); }

IPPAPI IppStatus ippiResizeGetBufSize(IppiRect sroi, IppiRect droi, int nChannel, int interp, int *size)
{
	CHECK_PTR(size);
	if (sroi.width <= 0 || sroi.height <= 0 || droi.width <= 0 || droi.height <= 0) return ippStsSizeErr;
	if (nChannel != 1 && nChannel != 3 && nChannel != 4) return ippStsNumChannelsErr;
	if (!valid_interp(interp)) return ippStsInterpolationErr;
	*size = 64; /* the stand-in needs no work buffer */
	return ippStsNoErr;
}

IPPAPI IppStatus ippiGetResizeRect(IppiRect sroi, IppiRect *dst, double xf, double yf, double xs, double ys, int interp)
{
	CHECK_PTR(dst);
	if (sroi.width <= 0 || sroi.height <= 0) return ippStsSizeErr;
	if (xf <= 0 || yf <= 0) return ippStsResizeFactorErr;
	if (!valid_interp(interp)) return ippStsInterpolationErr;
	int x0 = (int)ceil(xf * sroi.x + xs - 0.5 - EDGE_EPS), x1 = (int)ceil(xf * (sroi.x + sroi.width) + xs - 0.5 - EDGE_EPS);
	int y0 = (int)ceil(yf * sroi.y + ys - 0.5 - EDGE_EPS), y1 = (int)ceil(yf * (sroi.y + sroi.height) + ys - 0.5 - EDGE_EPS);
	dst->x = x0; dst->y = y0; dst->width = x1 - x0; dst->height = y1 - y0;
	return ippStsNoErr;
}

/* ---- rotate: x' = x cos a + y sin a + xShift, y' = -x sin a + y cos a + yShift (a in degrees) ---- */
static void cos_sin(double angle, double *c, double *s)
{
	double a = fmod(angle, 360.0);
	if (a < 0) a += 360.0;
	if (a == 0) { *c = 1; *s = 0; }
	else if (a == 90) { *c = 0; *s = 1; }
	else if (a == 180) { *c = -1; *s = 0; }
	else if (a == 270) { *c = 0; *s = -1; }
	else { *c = cos(a * M_PI / 180.0); *s = sin(a * M_PI / 180.0); }
}
static IppStatus rotate(const Ipp8u *ps, IppiSize ssz, int sts, IppiRect sroi, Ipp8u *pd, int std, IppiRect droi,
	double angle, double xs, double ys, int interp, int ch)
{
	CHECK_PTR(ps); CHECK_PTR(pd);
	if (ssz.width <= 0 || ssz.height <= 0 || droi.width <= 0 || droi.height <= 0) return ippStsSizeErr;
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	if (!valid_interp(interp) || (interp & 0x7fffffff) == IPPI_INTER_SUPER) return ippStsInterpolationErr;
	interp &= 0x7fffffff;
	if (!clip_roi(ssz, &sroi)) return ippStsWrongIntersectROI;
	double c, s;
	cos_sin(angle, &c, &s);
	Src src = { ps, sts, ch, sroi };
	double x0 = sroi.x, x1 = sroi.x + sroi.width - 1, y0 = sroi.y, y1 = sroi.y + sroi.height - 1;
	int any = 0;
	for (int Y = droi.y; Y < droi.y + droi.height; Y++) {
		Ipp8u *o = ROW(Ipp8u, pd, std, Y);
		for (int X = droi.x; X < droi.x + droi.width; X++) {
			double u = X - xs, v = Y - ys;
			double sx = u * c - v * s, sy = u * s + v * c;
			double lim = interp == IPPI_INTER_NN ? 0.5 : EDGE_EPS;
			if (sx < x0 - lim || sx > x1 + lim || sy < y0 - lim || sy > y1 + lim) continue;
			any = 1;
			for (int k = 0; k < ch; k++) o[X * ch + k] = rsat8u(sample(&src, sx, sy, k, interp));
		}
	}
	return any ? ippStsNoErr : ippStsWrongIntersectQuad;
}
#define ROT(name, ch) \
IPPAPI IppStatus name(const Ipp8u *ps, IppiSize ssz, int sts, IppiRect sroi, Ipp8u *pd, int std, IppiRect droi, double a, double xs, double ys, int interp) \
{ return rotate(ps, ssz, sts, sroi, pd, std, droi, a, xs, ys, interp, ch); }
ROT(ippiRotate_8u_C1R, 1)
ROT(ippiRotate_8u_C3R, 3)

IPPAPI IppStatus ippiGetRotateShift(double xc, double yc, double angle, double *xs, double *ys)
{
	CHECK_PTR(xs); CHECK_PTR(ys);
	double c, s;
	cos_sin(angle, &c, &s);
	*xs = xc - (xc * c + yc * s);
	*ys = yc - (-xc * s + yc * c);
	return ippStsNoErr;
}
#define ROTC(name, ch) \
IPPAPI IppStatus name(const Ipp8u *ps, IppiSize ssz, int sts, IppiRect sroi, Ipp8u *pd, int std, IppiRect droi, double a, double xc, double yc, int interp) \
{ double xs, ys; ippiGetRotateShift(xc, yc, a, &xs, &ys); return rotate(ps, ssz, sts, sroi, pd, std, droi, a, xs, ys, interp, ch); }
ROTC(ippiRotateCenter_8u_C1R, 1)
ROTC(ippiRotateCenter_8u_C3R, 3)

/* Bounding box of the rotated ROI: bound[0] = (xmin, ymin), bound[1] = (xmax, ymax). */
IPPAPI IppStatus ippiGetRotateBound(IppiRect roi, double bound[2][2], double angle, double xs, double ys)
{
	CHECK_PTR(bound);
	if (roi.width <= 0 || roi.height <= 0) return ippStsSizeErr;
	double c, s;
	cos_sin(angle, &c, &s);
	double cx[4] = { roi.x, roi.x + roi.width - 1, roi.x, roi.x + roi.width - 1 };
	double cy[4] = { roi.y, roi.y, roi.y + roi.height - 1, roi.y + roi.height - 1 };
	for (int i = 0; i < 4; i++) {
		double X = cx[i] * c + cy[i] * s + xs, Y = -cx[i] * s + cy[i] * c + ys;
		if (i == 0 || X < bound[0][0]) bound[0][0] = X;
		if (i == 0 || Y < bound[0][1]) bound[0][1] = Y;
		if (i == 0 || X > bound[1][0]) bound[1][0] = X;
		if (i == 0 || Y > bound[1][1]) bound[1][1] = Y;
	}
	return ippStsNoErr;
}

/* ---- perspective warp of a quadrangle onto a quadrangle ---- */
/* Coefficients h (h[8] = 1) of the map from quad a to quad b. */
static int homography(const double a[4][2], const double b[4][2], double h[9])
{
	double M[8][9];
	for (int i = 0; i < 4; i++) {
		double x = a[i][0], y = a[i][1], u = b[i][0], v = b[i][1];
		double r1[9] = { x, y, 1, 0, 0, 0, -u * x, -u * y, u }, r2[9] = { 0, 0, 0, x, y, 1, -v * x, -v * y, v };
		memcpy(M[2 * i], r1, sizeof r1); memcpy(M[2 * i + 1], r2, sizeof r2);
	}
	for (int c = 0; c < 8; c++) {
		int p = c;
		for (int r = c + 1; r < 8; r++) if (fabs(M[r][c]) > fabs(M[p][c])) p = r;
		if (fabs(M[p][c]) < 1e-12) return 0;
		if (p != c) for (int k = 0; k < 9; k++) { double t = M[c][k]; M[c][k] = M[p][k]; M[p][k] = t; }
		for (int r = 0; r < 8; r++) {
			if (r == c) continue;
			double f = M[r][c] / M[c][c];
			for (int k = c; k < 9; k++) M[r][k] -= f * M[c][k];
		}
	}
	for (int i = 0; i < 8; i++) h[i] = M[i][8] / M[i][i];
	h[8] = 1;
	return 1;
}
static int convex_quad(const double q[4][2])
{
	int sign = 0;
	for (int i = 0; i < 4; i++) {
		const double *p0 = q[i], *p1 = q[(i + 1) % 4], *p2 = q[(i + 2) % 4];
		double cr = (p1[0] - p0[0]) * (p2[1] - p1[1]) - (p1[1] - p0[1]) * (p2[0] - p1[0]);
		int sg = cr > 0 ? 1 : cr < 0 ? -1 : 0;
		if (sg == 0) return 0;
		if (sign == 0) sign = sg; else if (sg != sign) return 0;
	}
	return sign;
}
static int inside_quad(const double q[4][2], double x, double y, int sign)
{
	for (int i = 0; i < 4; i++) {
		const double *p0 = q[i], *p1 = q[(i + 1) % 4];
		double cr = (p1[0] - p0[0]) * (y - p0[1]) - (p1[1] - p0[1]) * (x - p0[0]);
		if (cr * sign < -1e-9) return 0;
	}
	return 1;
}
IPPAPI IppStatus ippiWarpPerspectiveQuad_8u_C3R(const Ipp8u *ps, IppiSize ssz, int sts, IppiRect sroi, const double sq[4][2],
	Ipp8u *pd, int std, IppiRect droi, const double dq[4][2], int interp)
{
	CHECK_PTR(ps); CHECK_PTR(pd); CHECK_PTR(sq); CHECK_PTR(dq);
	if (ssz.width <= 0 || ssz.height <= 0 || droi.width <= 0 || droi.height <= 0) return ippStsSizeErr;
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	if (!valid_interp(interp) || (interp & 0x7fffffff) == IPPI_INTER_SUPER) return ippStsInterpolationErr;
	interp &= 0x7fffffff;
	if (!clip_roi(ssz, &sroi)) return ippStsWrongIntersectROI;
	int sign = convex_quad(dq);
	double h[9];
	if (!sign || !convex_quad(sq) || !homography(dq, sq, h)) return ippStsQuadErr;
	Src src = { ps, sts, 3, sroi };
	for (int Y = droi.y; Y < droi.y + droi.height; Y++) {
		Ipp8u *o = ROW(Ipp8u, pd, std, Y);
		for (int X = droi.x; X < droi.x + droi.width; X++) {
			if (!inside_quad(dq, X, Y, sign)) continue;
			double w = h[6] * X + h[7] * Y + h[8];
			double sx = (h[0] * X + h[1] * Y + h[2]) / w, sy = (h[3] * X + h[4] * Y + h[5]) / w;
			if (sx < sroi.x - 0.5 || sx > sroi.x + sroi.width - 0.5 || sy < sroi.y - 0.5 || sy > sroi.y + sroi.height - 0.5) continue;
			for (int k = 0; k < 3; k++) o[X * 3 + k] = rsat8u(sample(&src, sx, sy, k, interp));
		}
	}
	return ippStsNoErr;
}
