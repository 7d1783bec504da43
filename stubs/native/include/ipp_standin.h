/*
 * Stand-in for the Intel IPP 8.2 image library (ippcore, ipps, ippi, ippcc, ippcv), shared header.
 * Written from the publicly documented IPP API: types, status codes and the ROI/step conventions
 * (steps are in bytes, ROI sizes in pixels). Only the functions that CaldaVel.Common.Imaging
 * declares are provided; their argument lists follow those P/Invoke declarations.
 */
#ifndef IPP_STANDIN_H
#define IPP_STANDIN_H

#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>

#define IPPAPI __attribute__((visibility("default")))

typedef uint8_t Ipp8u;
typedef int8_t Ipp8s;
typedef uint16_t Ipp16u;
typedef int16_t Ipp16s;
typedef int32_t Ipp32s;
typedef float Ipp32f;
typedef double Ipp64f;
typedef struct { Ipp32f re, im; } Ipp32fc;

typedef struct { int width, height; } IppiSize;
typedef struct { int x, y; } IppiPoint;
typedef struct { int x, y, width, height; } IppiRect;
typedef struct { Ipp32f rho, theta; } IppPointPolar;

typedef int IppStatus;
/* Status codes (negative: errors, positive: warnings). */
enum {
	ippStsNotSupportedModeErr = -9999,
	ippStsLUTNofLevelsErr = -106,
	ippStsCOIErr = -52,
	ippStsDataTypeErr = -12,
	ippStsOutOfRangeErr = -11,
	ippStsBorderErr = -225,
	ippStsNumChannelsErr = -53,
	ippStsHistoNofLevelsErr = -107,
	ippStsChannelOrderErr = -60,
	ippStsMaskSizeErr = -33,
	ippStsAnchorErr = -34,
	ippStsInterpolationErr = -22,
	ippStsResizeFactorErr = -23,
	ippStsQuadErr = -30,
	ippStsRectErr = -31,
	ippStsScaleRangeErr = -13,
	ippStsStepErr = -14,
	ippStsDivByZeroErr = -10,
	ippStsNoMemErr = -9,
	ippStsNullPtrErr = -8,
	ippStsRangeErr = -7,
	ippStsSizeErr = -6,
	ippStsBadArgErr = -5,
	ippStsFftOrderErr = -15,
	ippStsFftFlagErr = -16,
	ippStsThresholdErr = -19,
	ippStsErr = -2,
	ippStsNoErr = 0,
	ippStsNoOperation = 1,
	ippStsDivByZero = 6,
	ippStsLnZeroArg = 7,
	ippStsLnNegArg = 8,
	ippStsNoOperationInDstRect = 13,
	ippStsWrongIntersectROI = -135,
	ippStsWrongIntersectQuad = 39
};

enum { ippCmpLess, ippCmpLessEq, ippCmpEq, ippCmpGreaterEq, ippCmpGreater };
enum { ippAxsHorizontal, ippAxsVertical, ippAxsBoth };
enum { ippRndZero, ippRndNear };
enum { IPPI_INTER_NN = 1, IPPI_INTER_LINEAR = 2, IPPI_INTER_CUBIC = 4, IPPI_INTER_SUPER = 8, IPPI_INTER_LANCZOS = 16 };
enum { ippMskSize1x3 = 13, ippMskSize1x5 = 15, ippMskSize3x1 = 31, ippMskSize3x3 = 33, ippMskSize5x1 = 51, ippMskSize5x5 = 55 };
enum { ippBorderConst = 0, ippBorderRepl = 1, ippBorderWrap = 2, ippBorderMirror = 3, ippBorderInMem = 6 };
enum { ippiNormInf = 0, ippiNormL1 = 1, ippiNormL2 = 2, ippiNormFM = 3 };
enum { IPP_FFT_DIV_FWD_BY_N = 1, IPP_FFT_DIV_INV_BY_N = 2, IPP_FFT_DIV_BY_SQRTN = 4, IPP_FFT_NODIV_BY_ANY = 8 };

/* Pixel access: row y of an image whose rows are `step` bytes apart. */
#define ROW(T, p, step, y) ((T *)((Ipp8u *)(p) + (intptr_t)(y) * (step)))

/* Argument checks in the order IPP applies them. */
#define CHECK_PTR(p) do { if ((p) == NULL) return ippStsNullPtrErr; } while (0)
#define CHECK_SIZE(s) do { if ((s).width <= 0 || (s).height <= 0) return ippStsSizeErr; } while (0)
#define CHECK_STEP(st) do { if ((st) <= 0) return ippStsStepErr; } while (0)

static inline Ipp8u sat8u(double v) { return v <= 0 ? 0 : v >= 255 ? 255 : (Ipp8u)v; }
static inline Ipp16u sat16u(double v) { return v <= 0 ? 0 : v >= 65535 ? 65535 : (Ipp16u)v; }
static inline Ipp16s sat16s(double v) { return v <= -32768 ? -32768 : v >= 32767 ? 32767 : (Ipp16s)v; }
/* Round half to even (the rounding IPP uses for integer results). */
static inline double rne(double v) { return nearbyint(v); }
static inline Ipp8u rsat8u(double v) { return sat8u(rne(v)); }
static inline Ipp16u rsat16u(double v) { return sat16u(rne(v)); }
static inline Ipp16s rsat16s(double v) { return sat16s(rne(v)); }

/* Integer result scaling: value * 2^-sf, rounded half to even. */
static inline double scale_sf(double v, int sf)
{
	return rne(sf == 0 ? v : ldexp(v, -sf));
}

static inline int ipp_cmp(double a, double b, int op)
{
	switch (op) {
	case ippCmpLess: return a < b;
	case ippCmpLessEq: return a <= b;
	case ippCmpEq: return a == b;
	case ippCmpGreaterEq: return a >= b;
	case ippCmpGreater: return a > b;
	}
	return 0;
}

static inline void *ipp_aligned_alloc(size_t n)
{
	void *p = NULL;
	if (n == 0) n = 1;
	if (posix_memalign(&p, 64, n) != 0) return NULL;
	return p;
}

#endif
