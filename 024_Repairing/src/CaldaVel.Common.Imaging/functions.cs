using System;
using System.Drawing;

namespace CaldaVel.Common.Imaging
{
	//===========================================================================================
	/// <summary>
	/// Find contours
	/// </summary>
	public partial class ContourFinder
	{
		/// <summary>
		/// Draws the external contours of the image
		/// </summary>
		//-------------------------------------------------------------------------------------
		public static void DrawContours(IntPtr pixels, Int32 stride, Size imageSize, Color color, Int32 thresholdPixels)
		{
			// Fixes retrieval to external contours only and keeps every contour point without
			// approximation; thresholdPixels is passed through unchanged.
			DrawContours(pixels, stride, imageSize, ContourRetrievalMode.External,
			ContourApproximationMethod.None, color, thresholdPixels);
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Retrieves the external contours of the image
		/// </summary>
		/// <returns>retrieved contours</returns>
		//-------------------------------------------------------------------------------------
		public static RotatedRect[] FindContours(IntPtr pixels, Int32 stride, Size imageSize)
		{
			// Uses the same fixed mode and method as DrawContours above, so both see the same
			// outer contours.
			return ContourFinder.FindContours(pixels, stride, imageSize, ContourRetrievalMode.External,
			ContourApproximationMethod.None);
		}
	};
	//===========================================================================================
}
