namespace CaldaVel.Common.Imaging.Intel
{
	/// <summary>
	/// Status codes returned by the Intel IPP functions (negative: error, zero: success, positive: warning).
	/// </summary>
	public enum IppStatus
	{
		/// <summary>
		/// Values are not in numeric order. Only the sign tells errors from warnings, so callers
		/// compare against zero rather than ranges of values.
		/// </summary>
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
		/// <summary>
		/// Although it sits among the warnings, this value is negative and so is an error. The next
		/// value is positive, a warning.
		/// </summary>
		ippStsWrongIntersectROI = -135,
		ippStsWrongIntersectQuad = 39,
	}
}
