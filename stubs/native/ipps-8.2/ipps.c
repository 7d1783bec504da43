/*
 * Stand-in for Intel IPP 8.2 ipps-8.2.dll (signal processing): the 32f vector functions
 * CaldaVel.Common.Imaging declares. Replaces the Intel native library.
 */
#include "ipp_standin.h"

IPPAPI IppStatus ippsMeanStdDev_32f(const Ipp32f *src, int len, Ipp32f *mean, Ipp32f *stdDev, int hint)
{
	(void)hint;
	CHECK_PTR(src); CHECK_PTR(mean); CHECK_PTR(stdDev);
	if (len <= 0) return ippStsSizeErr;
	double s = 0, q = 0;
	for (int i = 0; i < len; i++) s += src[i];
	double m = s / len;
	for (int i = 0; i < len; i++) q += (src[i] - m) * (src[i] - m);
	*mean = (Ipp32f)m;
	/* IPP divides by n-1 for the vector standard deviation (sample estimate), 0 for one element */
	*stdDev = (Ipp32f)(len > 1 ? sqrt(q / (len - 1)) : 0.0);
	return ippStsNoErr;
}

IPPAPI IppStatus ippsPhase_32f(const Ipp32f *re, const Ipp32f *im, Ipp32f *dst, int len)
{
	CHECK_PTR(re); CHECK_PTR(im); CHECK_PTR(dst);
	if (len <= 0) return ippStsSizeErr;
	for (int i = 0; i < len; i++) dst[i] = atan2f(im[i], re[i]);
	return ippStsNoErr;
}

/* pDst = pSrc2 - pSrc1 */
IPPAPI IppStatus ippsSub_32f(const Ipp32f *src1, const Ipp32f *src2, Ipp32f *dst, int len)
{
	CHECK_PTR(src1); CHECK_PTR(src2); CHECK_PTR(dst);
	if (len <= 0) return ippStsSizeErr;
	for (int i = 0; i < len; i++) dst[i] = src2[i] - src1[i];
	return ippStsNoErr;
}

IPPAPI IppStatus ippsSqr_32f_I(Ipp32f *srcDst, int len)
{
	CHECK_PTR(srcDst);
	if (len <= 0) return ippStsSizeErr;
	for (int i = 0; i < len; i++) srcDst[i] *= srcDst[i];
	return ippStsNoErr;
}

IPPAPI IppStatus ippsSum_32f(const Ipp32f *src, int len, Ipp32f *sum, int hint)
{
	(void)hint;
	CHECK_PTR(src); CHECK_PTR(sum);
	if (len <= 0) return ippStsSizeErr;
	double s = 0;
	for (int i = 0; i < len; i++) s += src[i];
	*sum = (Ipp32f)s;
	return ippStsNoErr;
}
