/*
 * Stand-in for Intel IPP 8.2 ippi-8.2.dll: arithmetic and logic on images (part of the stand-in library
 * replacing the Intel native DLL). Two-operand functions follow IPP's operand order: Sub gives
 * src2 - src1 and Div gives src2 / src1; in-place forms use the source as src1 and srcDst as src2.
 * Integer results are scaled by 2^-scaleFactor, rounded half to even and saturated.
 */
#include "ipp_standin.h"

enum { OP_ADD, OP_SUB, OP_MUL, OP_DIV, OP_MULSCALE, OP_AND, OP_OR, OP_XOR, OP_LSHIFT, OP_RSHIFT };
enum { UN_EXP, UN_LN, UN_SQR, UN_SQRT, UN_NOT };

/* One element of a two-operand operation; a is src1 (or the constant side), b is src2. */
static double binop(double a, double b, int op, int sf, double maxv, int *warn)
{
	switch (op) {
	case OP_ADD: return scale_sf(a + b, sf);
	case OP_SUB: return scale_sf(b - a, sf);
	case OP_MUL: return scale_sf(a * b, sf);
	case OP_DIV:
		if (a == 0) { *warn = ippStsDivByZero; return b == 0 ? 0 : maxv; }
		return scale_sf(b / a, sf);
	case OP_MULSCALE: return rne(a * b / maxv);
	case OP_AND: return (double)((unsigned)a & (unsigned)b);
	case OP_OR: return (double)((unsigned)a | (unsigned)b);
	case OP_XOR: return (double)((unsigned)a ^ (unsigned)b);
	}
	return 0;
}

#define DEFINE_BIN(T, SAT, MAXV) \
static IppStatus bin_##T(const T *s1, int st1, const T *s2, int st2, T *d, int std, IppiSize r, int ch, int op, int sf) \
{ \
	CHECK_PTR(s1); CHECK_PTR(s2); CHECK_PTR(d); CHECK_SIZE(r); \
	if (st1 <= 0 || st2 <= 0 || std <= 0) return ippStsStepErr; \
	int warn = ippStsNoErr; \
	for (int y = 0; y < r.height; y++) { \
		const T *a = ROW(const T, s1, st1, y), *b = ROW(const T, s2, st2, y); T *o = ROW(T, d, std, y); \
		for (int x = 0; x < r.width * ch; x++) o[x] = SAT(binop(a[x], b[x], op, sf, MAXV, &warn)); \
	} \
	return warn; \
} \
/* constant operand: o = src OP c (c is the first operand of binop for Sub/Div reversed) */ \
static IppStatus binc_##T(const T *s, int sts, const double *c, T *d, int std, IppiSize r, int ch, int op, int sf) \
{ \
	CHECK_PTR(s); CHECK_PTR(c); CHECK_PTR(d); CHECK_SIZE(r); \
	if (sts <= 0 || std <= 0) return ippStsStepErr; \
	if (op == OP_DIV) for (int k = 0; k < ch; k++) if (c[k] == 0) return ippStsDivByZeroErr; \
	int warn = ippStsNoErr; \
	for (int y = 0; y < r.height; y++) { \
		const T *a = ROW(const T, s, sts, y); T *o = ROW(T, d, std, y); \
		for (int x = 0; x < r.width; x++) for (int k = 0; k < ch; k++) \
			o[x * ch + k] = SAT(binop(c[k], a[x * ch + k], op, sf, MAXV, &warn)); \
	} \
	return warn; \
}

#define SAT8(v) sat8u(v)
#define SAT16(v) sat16u(v)
DEFINE_BIN(Ipp8u, SAT8, 255.0)
DEFINE_BIN(Ipp16u, SAT16, 65535.0)

/* Sub with a constant is src - c, which is binop(c, src, OP_SUB) */

#define RSFS(name, T, ch, op) \
IPPAPI IppStatus name(const T *s1, int st1, const T *s2, int st2, T *d, int std, IppiSize r, int sf) \
{ return bin_##T(s1, st1, s2, st2, d, std, r, ch, op, sf); }
#define IRSFS(name, T, ch, op) \
IPPAPI IppStatus name(const T *s, int sts, T *sd, int stsd, IppiSize r, int sf) \
{ return bin_##T(s, sts, sd, stsd, sd, stsd, r, ch, op, sf); }

RSFS(ippiAdd_8u_C1RSfs, Ipp8u, 1, OP_ADD)   RSFS(ippiAdd_8u_C3RSfs, Ipp8u, 3, OP_ADD)
IRSFS(ippiAdd_8u_C1IRSfs, Ipp8u, 1, OP_ADD) IRSFS(ippiAdd_8u_C3IRSfs, Ipp8u, 3, OP_ADD)
RSFS(ippiSub_8u_C1RSfs, Ipp8u, 1, OP_SUB)   RSFS(ippiSub_8u_C3RSfs, Ipp8u, 3, OP_SUB)
IRSFS(ippiSub_8u_C1IRSfs, Ipp8u, 1, OP_SUB) IRSFS(ippiSub_8u_C3IRSfs, Ipp8u, 3, OP_SUB)
RSFS(ippiMul_8u_C1RSfs, Ipp8u, 1, OP_MUL)   RSFS(ippiMul_8u_C3RSfs, Ipp8u, 3, OP_MUL)
IRSFS(ippiMul_8u_C1IRSfs, Ipp8u, 1, OP_MUL) IRSFS(ippiMul_8u_C3IRSfs, Ipp8u, 3, OP_MUL)
RSFS(ippiDiv_8u_C1RSfs, Ipp8u, 1, OP_DIV)   RSFS(ippiDiv_8u_C3RSfs, Ipp8u, 3, OP_DIV)
IRSFS(ippiDiv_8u_C1IRSfs, Ipp8u, 1, OP_DIV) IRSFS(ippiDiv_8u_C3IRSfs, Ipp8u, 3, OP_DIV)
RSFS(ippiAdd_16u_C1RSfs, Ipp16u, 1, OP_ADD)   RSFS(ippiAdd_16u_C3RSfs, Ipp16u, 3, OP_ADD)
IRSFS(ippiAdd_16u_C1IRSfs, Ipp16u, 1, OP_ADD) IRSFS(ippiAdd_16u_C3IRSfs, Ipp16u, 3, OP_ADD)
RSFS(ippiMul_16u_C1RSfs, Ipp16u, 1, OP_MUL)   RSFS(ippiMul_16u_C3RSfs, Ipp16u, 3, OP_MUL)
IRSFS(ippiMul_16u_C1IRSfs, Ipp16u, 1, OP_MUL) IRSFS(ippiMul_16u_C3IRSfs, Ipp16u, 3, OP_MUL)

#define R0(name, op) \
IPPAPI IppStatus name(const Ipp8u *s1, int st1, const Ipp8u *s2, int st2, Ipp8u *d, int std, IppiSize r) \
{ return bin_Ipp8u(s1, st1, s2, st2, d, std, r, CH, op, 0); }
#define IR0(name, op) \
IPPAPI IppStatus name(const Ipp8u *s, int sts, Ipp8u *sd, int stsd, IppiSize r) \
{ return bin_Ipp8u(s, sts, sd, stsd, sd, stsd, r, CH, op, 0); }
#define CH 1
R0(ippiMulScale_8u_C1R, OP_MULSCALE) IR0(ippiMulScale_8u_C1IR, OP_MULSCALE)
R0(ippiAnd_8u_C1R, OP_AND) IR0(ippiAnd_8u_C1IR, OP_AND)
R0(ippiOr_8u_C1R, OP_OR)   IR0(ippiOr_8u_C1IR, OP_OR)
R0(ippiXor_8u_C1R, OP_XOR) IR0(ippiXor_8u_C1IR, OP_XOR)
#undef CH
#define CH 3
R0(ippiMulScale_8u_C3R, OP_MULSCALE) IR0(ippiMulScale_8u_C3IR, OP_MULSCALE)
R0(ippiAnd_8u_C3R, OP_AND) IR0(ippiAnd_8u_C3IR, OP_AND)
R0(ippiOr_8u_C3R, OP_OR)   IR0(ippiOr_8u_C3IR, OP_OR)
R0(ippiXor_8u_C3R, OP_XOR) IR0(ippiXor_8u_C3IR, OP_XOR)
#undef CH

/* Constant forms: 8u values (C1: one value, C3: array of three). */
#define C8_C1R(name, op, sf_arg, sf_val) \
IPPAPI IppStatus name(const Ipp8u *s, int sts, Ipp8u v, Ipp8u *d, int std, IppiSize r sf_arg) \
{ double c = v; return binc_Ipp8u(s, sts, &c, d, std, r, 1, op, sf_val); }
#define C8_C1IR(name, op, sf_arg, sf_val) \
IPPAPI IppStatus name(Ipp8u v, Ipp8u *sd, int stsd, IppiSize r sf_arg) \
{ double c = v; return binc_Ipp8u(sd, stsd, &c, sd, stsd, r, 1, op, sf_val); }
#define C8_C3R(name, op, sf_arg, sf_val) \
IPPAPI IppStatus name(const Ipp8u *s, int sts, const Ipp8u *v, Ipp8u *d, int std, IppiSize r sf_arg) \
{ CHECK_PTR(v); double c[3] = { v[0], v[1], v[2] }; return binc_Ipp8u(s, sts, c, d, std, r, 3, op, sf_val); }
#define C8_C3IR(name, op, sf_arg, sf_val) \
IPPAPI IppStatus name(const Ipp8u *v, Ipp8u *sd, int stsd, IppiSize r sf_arg) \
{ CHECK_PTR(v); double c[3] = { v[0], v[1], v[2] }; return binc_Ipp8u(sd, stsd, c, sd, stsd, r, 3, op, sf_val); }
#define SFA , int sf
#define C8_ALL(base, op) \
	C8_C1R(base##_8u_C1RSfs, op, SFA, sf) C8_C1IR(base##_8u_C1IRSfs, op, SFA, sf) \
	C8_C3R(base##_8u_C3RSfs, op, SFA, sf) C8_C3IR(base##_8u_C3IRSfs, op, SFA, sf)
#define C8_LOGIC(base, op) \
	C8_C1R(base##_8u_C1R, op, , 0) C8_C1IR(base##_8u_C1IR, op, , 0) \
	C8_C3R(base##_8u_C3R, op, , 0) C8_C3IR(base##_8u_C3IR, op, , 0)

C8_ALL(ippiAddC, OP_ADD)
C8_ALL(ippiMulC, OP_MUL)
C8_ALL(ippiDivC, OP_DIV)
C8_LOGIC(ippiAndC, OP_AND)
C8_LOGIC(ippiOrC, OP_OR)
C8_LOGIC(ippiXorC, OP_XOR)
C8_LOGIC(ippiMulCScale, OP_MULSCALE)

/* SubC is src - value */
static IppStatus subc8(const Ipp8u *s, int sts, const Ipp8u *v, Ipp8u *d, int std, IppiSize r, int ch, int sf)
{
	CHECK_PTR(s); CHECK_PTR(v); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y); Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width * ch; x++) o[x] = sat8u(scale_sf((double)a[x] - v[x % ch], sf));
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiSubC_8u_C1RSfs(const Ipp8u *s, int sts, Ipp8u v, Ipp8u *d, int std, IppiSize r, int sf) { return subc8(s, sts, &v, d, std, r, 1, sf); }
IPPAPI IppStatus ippiSubC_8u_C1IRSfs(Ipp8u v, Ipp8u *sd, int st, IppiSize r, int sf) { return subc8(sd, st, &v, sd, st, r, 1, sf); }
IPPAPI IppStatus ippiSubC_8u_C3RSfs(const Ipp8u *s, int sts, const Ipp8u *v, Ipp8u *d, int std, IppiSize r, int sf) { return subc8(s, sts, v, d, std, r, 3, sf); }
IPPAPI IppStatus ippiSubC_8u_C3IRSfs(const Ipp8u *v, Ipp8u *sd, int st, IppiSize r, int sf) { return subc8(sd, st, v, sd, st, r, 3, sf); }

/* 16u constants: the declarations pass AddC values as bytes and MulC values as 16-bit words. */
IPPAPI IppStatus ippiAddC_16u_C1RSfs(const Ipp16u *s, int sts, Ipp8u v, Ipp16u *d, int std, IppiSize r, int sf)
{ double c = v; return binc_Ipp16u(s, sts, &c, d, std, r, 1, OP_ADD, sf); }
IPPAPI IppStatus ippiAddC_16u_C1IRSfs(Ipp8u v, Ipp16u *sd, int st, IppiSize r, int sf)
{ double c = v; return binc_Ipp16u(sd, st, &c, sd, st, r, 1, OP_ADD, sf); }
IPPAPI IppStatus ippiAddC_16u_C3RSfs(const Ipp16u *s, int sts, const Ipp8u *v, Ipp16u *d, int std, IppiSize r, int sf)
{ CHECK_PTR(v); double c[3] = { v[0], v[1], v[2] }; return binc_Ipp16u(s, sts, c, d, std, r, 3, OP_ADD, sf); }
IPPAPI IppStatus ippiAddC_16u_C3IRSfs(const Ipp8u *v, Ipp16u *sd, int st, IppiSize r, int sf)
{ CHECK_PTR(v); double c[3] = { v[0], v[1], v[2] }; return binc_Ipp16u(sd, st, c, sd, st, r, 3, OP_ADD, sf); }
IPPAPI IppStatus ippiMulC_16u_C1RSfs(const Ipp16u *s, int sts, Ipp16u v, Ipp16u *d, int std, IppiSize r, int sf)
{ double c = v; return binc_Ipp16u(s, sts, &c, d, std, r, 1, OP_MUL, sf); }
IPPAPI IppStatus ippiMulC_16u_C1IRSfs(Ipp16u v, Ipp16u *sd, int st, IppiSize r, int sf)
{ double c = v; return binc_Ipp16u(sd, st, &c, sd, st, r, 1, OP_MUL, sf); }
IPPAPI IppStatus ippiMulC_16u_C3RSfs(const Ipp16u *s, int sts, const Ipp16u *v, Ipp16u *d, int std, IppiSize r, int sf)
{ CHECK_PTR(v); double c[3] = { v[0], v[1], v[2] }; return binc_Ipp16u(s, sts, c, d, std, r, 3, OP_MUL, sf); }
IPPAPI IppStatus ippiMulC_16u_C3IRSfs(const Ipp16u *v, Ipp16u *sd, int st, IppiSize r, int sf)
{ CHECK_PTR(v); double c[3] = { v[0], v[1], v[2] }; return binc_Ipp16u(sd, st, c, sd, st, r, 3, OP_MUL, sf); }

IPPAPI IppStatus ippiAddC_16s_C1IRSfs(Ipp16u value, Ipp16s *sd, int st, IppiSize r, int sf)
{
	CHECK_PTR(sd); CHECK_SIZE(r); CHECK_STEP(st);
	Ipp16s v = (Ipp16s)value;
	for (int y = 0; y < r.height; y++) {
		Ipp16s *o = ROW(Ipp16s, sd, st, y);
		for (int x = 0; x < r.width; x++) o[x] = sat16s(scale_sf((double)o[x] + v, sf));
	}
	return ippStsNoErr;
}

IPPAPI IppStatus ippiXorC_16u_C1IR(Ipp16u v, Ipp16u *sd, int st, IppiSize r)
{
	CHECK_PTR(sd); CHECK_SIZE(r); CHECK_STEP(st);
	for (int y = 0; y < r.height; y++) {
		Ipp16u *o = ROW(Ipp16u, sd, st, y);
		for (int x = 0; x < r.width; x++) o[x] ^= v;
	}
	return ippStsNoErr;
}

/* Shifts by a constant count per channel */
static IppStatus shift8(const Ipp8u *s, int sts, const int *v, Ipp8u *d, int std, IppiSize r, int ch, int left)
{
	CHECK_PTR(s); CHECK_PTR(v); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp8u *a = ROW(const Ipp8u, s, sts, y); Ipp8u *o = ROW(Ipp8u, d, std, y);
		for (int x = 0; x < r.width * ch; x++) {
			unsigned n = (unsigned)v[x % ch];
			o[x] = n > 7 ? 0 : (Ipp8u)(left ? (unsigned)a[x] << n : (unsigned)a[x] >> n);
		}
	}
	return ippStsNoErr;
}
IPPAPI IppStatus ippiLShiftC_8u_C1R(const Ipp8u *s, int sts, int v, Ipp8u *d, int std, IppiSize r) { return shift8(s, sts, &v, d, std, r, 1, 1); }
IPPAPI IppStatus ippiLShiftC_8u_C1IR(int v, Ipp8u *sd, int st, IppiSize r) { return shift8(sd, st, &v, sd, st, r, 1, 1); }
IPPAPI IppStatus ippiLShiftC_8u_C3R(const Ipp8u *s, int sts, const int *v, Ipp8u *d, int std, IppiSize r) { return shift8(s, sts, v, d, std, r, 3, 1); }
IPPAPI IppStatus ippiLShiftC_8u_C3IR(const int *v, Ipp8u *sd, int st, IppiSize r) { return shift8(sd, st, v, sd, st, r, 3, 1); }
IPPAPI IppStatus ippiRShiftC_8u_C1R(const Ipp8u *s, int sts, int v, Ipp8u *d, int std, IppiSize r) { return shift8(s, sts, &v, d, std, r, 1, 0); }
IPPAPI IppStatus ippiRShiftC_8u_C1IR(int v, Ipp8u *sd, int st, IppiSize r) { return shift8(sd, st, &v, sd, st, r, 1, 0); }
IPPAPI IppStatus ippiRShiftC_8u_C3R(const Ipp8u *s, int sts, const int *v, Ipp8u *d, int std, IppiSize r) { return shift8(s, sts, v, d, std, r, 3, 0); }
IPPAPI IppStatus ippiRShiftC_8u_C3IR(const int *v, Ipp8u *sd, int st, IppiSize r) { return shift8(sd, st, v, sd, st, r, 3, 0); }

/* One-operand functions */
#define DEFINE_UN(T, SAT) \
static IppStatus un_##T(const T *s, int sts, T *d, int std, IppiSize r, int ch, int op, int sf) \
{ \
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r); \
	if (sts <= 0 || std <= 0) return ippStsStepErr; \
	int warn = ippStsNoErr; \
	for (int y = 0; y < r.height; y++) { \
		const T *a = ROW(const T, s, sts, y); T *o = ROW(T, d, std, y); \
		for (int x = 0; x < r.width * ch; x++) { \
			double v = a[x], res = 0; \
			switch (op) { \
			case UN_EXP: res = scale_sf(exp(v), sf); break; \
			case UN_LN: if (v == 0) { warn = ippStsLnZeroArg; res = 0; } else res = scale_sf(log(v), sf); break; \
			case UN_SQR: res = scale_sf(v * v, sf); break; \
			case UN_SQRT: res = scale_sf(sqrt(v), sf); break; \
			case UN_NOT: res = (T)~a[x]; break; \
			} \
			o[x] = SAT(res); \
		} \
	} \
	return warn; \
}
DEFINE_UN(Ipp8u, SAT8)
DEFINE_UN(Ipp16u, SAT16)

#define UN_R(name, T, ch, op) IPPAPI IppStatus name(const T *s, int sts, T *d, int std, IppiSize r, int sf) { return un_##T(s, sts, d, std, r, ch, op, sf); }
#define UN_IR(name, T, ch, op) IPPAPI IppStatus name(T *sd, int st, IppiSize r, int sf) { return un_##T(sd, st, sd, st, r, ch, op, sf); }
#define UN_ALL(base, T, op) UN_R(base##_C1RSfs, T, 1, op) UN_R(base##_C3RSfs, T, 3, op) UN_IR(base##_C1IRSfs, T, 1, op) UN_IR(base##_C3IRSfs, T, 3, op)
UN_ALL(ippiExp_8u, Ipp8u, UN_EXP)
UN_ALL(ippiLn_8u, Ipp8u, UN_LN)
UN_ALL(ippiSqr_8u, Ipp8u, UN_SQR)
UN_ALL(ippiSqrt_8u, Ipp8u, UN_SQRT)
UN_ALL(ippiSqr_16u, Ipp16u, UN_SQR)
UN_ALL(ippiSqrt_16u, Ipp16u, UN_SQRT)

IPPAPI IppStatus ippiNot_8u_C1R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return un_Ipp8u(s, sts, d, std, r, 1, UN_NOT, 0); }
IPPAPI IppStatus ippiNot_8u_C3R(const Ipp8u *s, int sts, Ipp8u *d, int std, IppiSize r) { return un_Ipp8u(s, sts, d, std, r, 3, UN_NOT, 0); }
IPPAPI IppStatus ippiNot_8u_C1IR(Ipp8u *sd, int st, IppiSize r) { return un_Ipp8u(sd, st, sd, st, r, 1, UN_NOT, 0); }
IPPAPI IppStatus ippiNot_8u_C3IR(Ipp8u *sd, int st, IppiSize r) { return un_Ipp8u(sd, st, sd, st, r, 3, UN_NOT, 0); }

/* 32f arithmetic */
#define F32_LOOP2(s, sts, d, std, r, ch, expr) \
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r); \
	if ((sts) <= 0 || (std) <= 0) return ippStsStepErr; \
	for (int y = 0; y < (r).height; y++) { \
		const Ipp32f *a = ROW(const Ipp32f, s, sts, y); Ipp32f *o = ROW(Ipp32f, d, std, y); \
		for (int x = 0; x < (r).width * (ch); x++) { expr; } \
	} \
	return ippStsNoErr;

IPPAPI IppStatus ippiAdd_32f_C1IR(const Ipp32f *s, int sts, Ipp32f *sd, int stsd, IppiSize r) { F32_LOOP2(s, sts, sd, stsd, r, 1, o[x] += a[x]) }
IPPAPI IppStatus ippiAddC_32f_C1IR(Ipp32f v, Ipp32f *sd, int st, IppiSize r) { F32_LOOP2(sd, st, sd, st, r, 1, o[x] = a[x] + v) }
IPPAPI IppStatus ippiMulC_32f_C1IR(Ipp32f v, Ipp32f *sd, int st, IppiSize r) { F32_LOOP2(sd, st, sd, st, r, 1, o[x] = a[x] * v) }
IPPAPI IppStatus ippiDivC_32f_C1R(const Ipp32f *s, int sts, Ipp32f v, Ipp32f *d, int std, IppiSize r)
{
	if (v == 0) return ippStsDivByZeroErr;
	F32_LOOP2(s, sts, d, std, r, 1, o[x] = a[x] / v)
}
IPPAPI IppStatus ippiSqr_32f_C1R(const Ipp32f *s, int sts, Ipp32f *d, int std, IppiSize r) { F32_LOOP2(s, sts, d, std, r, 1, o[x] = a[x] * a[x]) }
IPPAPI IppStatus ippiSqrt_32f_C1IR(Ipp32f *sd, int st, IppiSize r)
{
	IppStatus warn = ippStsNoErr;
	CHECK_PTR(sd); CHECK_SIZE(r); CHECK_STEP(st);
	for (int y = 0; y < r.height; y++) {
		Ipp32f *o = ROW(Ipp32f, sd, st, y);
		for (int x = 0; x < r.width; x++) {
			if (o[x] < 0) { warn = 3 /* ippStsSqrtNegArg */; o[x] = NAN; } else o[x] = sqrtf(o[x]);
		}
	}
	return warn;
}
IPPAPI IppStatus ippiLn_32f_C1R(const Ipp32f *s, int sts, Ipp32f *d, int std, IppiSize r)
{
	IppStatus warn = ippStsNoErr;
	CHECK_PTR(s); CHECK_PTR(d); CHECK_SIZE(r);
	if (sts <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp32f *a = ROW(const Ipp32f, s, sts, y); Ipp32f *o = ROW(Ipp32f, d, std, y);
		for (int x = 0; x < r.width; x++) {
			if (a[x] == 0) { warn = ippStsLnZeroArg; o[x] = -INFINITY; }
			else if (a[x] < 0) { warn = ippStsLnNegArg; o[x] = NAN; }
			else o[x] = logf(a[x]);
		}
	}
	return warn;
}
IPPAPI IppStatus ippiMaxEvery_32f_C1IR(const Ipp32f *s, int sts, Ipp32f *sd, int stsd, IppiSize r) { F32_LOOP2(s, sts, sd, stsd, r, 1, if (a[x] > o[x]) o[x] = a[x]) }

IPPAPI IppStatus ippiMul_32fc_C1R(const Ipp32fc *s1, int st1, const Ipp32fc *s2, int st2, Ipp32fc *d, int std, IppiSize r)
{
	CHECK_PTR(s1); CHECK_PTR(s2); CHECK_PTR(d); CHECK_SIZE(r);
	if (st1 <= 0 || st2 <= 0 || std <= 0) return ippStsStepErr;
	for (int y = 0; y < r.height; y++) {
		const Ipp32fc *a = ROW(const Ipp32fc, s1, st1, y), *b = ROW(const Ipp32fc, s2, st2, y);
		Ipp32fc *o = ROW(Ipp32fc, d, std, y);
		for (int x = 0; x < r.width; x++) {
			Ipp32f re = a[x].re * b[x].re - a[x].im * b[x].im, im = a[x].re * b[x].im + a[x].im * b[x].re;
			o[x].re = re; o[x].im = im;
		}
	}
	return ippStsNoErr;
}

/* Noise: the seed is advanced by a linear congruential generator, as a seeded generator must be. */
static double rnd_uniform(unsigned int *seed)
{
	*seed = *seed * 69069u + 1u;
	return (*seed >> 8) / 16777216.0;
}
static double rnd_gauss(unsigned int *seed)
{
	double u1 = rnd_uniform(seed), u2 = rnd_uniform(seed);
	if (u1 < 1e-12) u1 = 1e-12;
	return sqrt(-2.0 * log(u1)) * cos(2.0 * M_PI * u2);
}
static IppStatus addrand(Ipp8u *sd, int st, IppiSize r, int ch, double p1, double p2, int *seed, int gauss)
{
	CHECK_PTR(sd); CHECK_PTR(seed); CHECK_SIZE(r); CHECK_STEP(st);
	if (!gauss && p1 > p2) return ippStsBadArgErr;
	unsigned int s = (unsigned int)*seed;
	for (int y = 0; y < r.height; y++) {
		Ipp8u *o = ROW(Ipp8u, sd, st, y);
		for (int x = 0; x < r.width * ch; x++) {
			double n = gauss ? p1 + p2 * rnd_gauss(&s) : p1 + (p2 - p1) * rnd_uniform(&s);
			o[x] = rsat8u(o[x] + n);
		}
	}
	*seed = (int)s;
	return ippStsNoErr;
}
IPPAPI IppStatus ippiAddRandGauss_Direct_8u_C1IR(Ipp8u *sd, int st, IppiSize r, Ipp8u mean, Ipp8u stdev, int *seed) { return addrand(sd, st, r, 1, mean, stdev, seed, 1); }
IPPAPI IppStatus ippiAddRandGauss_Direct_8u_C3IR(Ipp8u *sd, int st, IppiSize r, Ipp8u mean, Ipp8u stdev, int *seed) { return addrand(sd, st, r, 3, mean, stdev, seed, 1); }
IPPAPI IppStatus ippiAddRandUniform_Direct_8u_C1IR(Ipp8u *sd, int st, IppiSize r, Ipp8u low, Ipp8u high, int *seed) { return addrand(sd, st, r, 1, low, high, seed, 0); }
IPPAPI IppStatus ippiAddRandUniform_Direct_8u_C3IR(Ipp8u *sd, int st, IppiSize r, Ipp8u low, Ipp8u high, int *seed) { return addrand(sd, st, r, 3, low, high, seed, 0); }
