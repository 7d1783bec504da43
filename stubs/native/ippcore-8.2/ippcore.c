/*
 * Stand-in for Intel IPP 8.2 ippcore-8.2.dll: initialisation, aligned memory and status strings.
 * Replaces the Intel native library, which no package source serves for this platform.
 */
#include "ipp_standin.h"

IPPAPI IppStatus ippInit(void) { return ippStsNoErr; }

IPPAPI void *ippMalloc(int length)
{
	if (length <= 0) return NULL;
	return ipp_aligned_alloc((size_t)length);
}

IPPAPI void ippFree(void *p) { free(p); }

IPPAPI const char *ippGetStatusString(IppStatus sts)
{
	switch (sts) {
	case ippStsNoErr: return "ippStsNoErr: No errors";
	case ippStsNoOperation: return "ippStsNoOperation: No operation has been executed";
	case ippStsDivByZero: return "ippStsDivByZero: Zero value(s) for the divisor in the Div function";
	case ippStsLnZeroArg: return "ippStsLnZeroArg: Zero value(s) for the argument in the Ln function";
	case ippStsLnNegArg: return "ippStsLnNegArg: Negative value(s) for the argument in the Ln function";
	case ippStsNoOperationInDstRect: return "ippStsNoOperationInDstRect: No operation in the destination rectangle";
	case ippStsWrongIntersectQuad: return "ippStsWrongIntersectQuad: The quadrangle does not intersect the image";
	case ippStsErr: return "ippStsErr: Unknown/unspecified error";
	case ippStsBadArgErr: return "ippStsBadArgErr: Incorrect arg/param of the function";
	case ippStsSizeErr: return "ippStsSizeErr: Incorrect value for data size";
	case ippStsRangeErr: return "ippStsRangeErr: Incorrect values for bounds";
	case ippStsNullPtrErr: return "ippStsNullPtrErr: Null pointer error";
	case ippStsNoMemErr: return "ippStsNoMemErr: Not enough memory for the operation";
	case ippStsDivByZeroErr: return "ippStsDivByZeroErr: An attempt to divide by zero";
	case ippStsScaleRangeErr: return "ippStsScaleRangeErr: Scale bounds are out of range";
	case ippStsStepErr: return "ippStsStepErr: Step value is not valid";
	case ippStsFftOrderErr: return "ippStsFftOrderErr: Invalid value for the FFT order";
	case ippStsFftFlagErr: return "ippStsFftFlagErr: Invalid value for the FFT flag";
	case ippStsThresholdErr: return "ippStsThresholdErr: Invalid threshold bounds";
	case ippStsInterpolationErr: return "ippStsInterpolationErr: Invalid interpolation mode";
	case ippStsResizeFactorErr: return "ippStsResizeFactorErr: Resize factor(s) is less than or equal to zero";
	case ippStsQuadErr: return "ippStsQuadErr: The quadrangle is nonconvex or degenerates";
	case ippStsRectErr: return "ippStsRectErr: Size of the rectangle region is less than or equal to 1";
	case ippStsMaskSizeErr: return "ippStsMaskSizeErr: Invalid mask size";
	case ippStsAnchorErr: return "ippStsAnchorErr: Anchor point is outside the mask";
	case ippStsNotSupportedModeErr: return "ippStsNotSupportedModeErr: The requested mode is currently not supported";
	}
	return sts < 0 ? "Unknown error" : "Unknown warning";
}
