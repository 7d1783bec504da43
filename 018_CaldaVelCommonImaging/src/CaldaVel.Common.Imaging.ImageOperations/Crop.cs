/*
 * Copies a sourceSize rectangle starting at source1Offset into result at resultOffset, for 24-bit
 * and 8-bit indexed images of the same format. ExecuteImpl forwards to the static method. That
 * method rejects mismatched formats and a result that is the same BitmapData object as the source,
 * then picks the three-channel or one-channel IPP copy.
 */
namespace CaldaVel.Common.Imaging.ImageOperations {
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Text;

	using CaldaVel.Common;
	using CaldaVel.Common.Imaging;
	using CaldaVel.Common.Imaging.Intel;

	/// <summary>
	/// ROI operation, stores only a region of interest in the destination image.
	/// </summary>
	public class Crop : ImageOperationBase {
		public Crop() { }

		#region properties
		public override ImageOpOperandsType		OperandsType { get { return ImageOpOperandsType.Unary; } }
		public override ImageOpResultType		ResultType { get { return ImageOpResultType.Image; } }
		public override ImageOpOperationType	OperationType { get { return ImageOpOperationType.PixelData; } }
		#endregion

		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
			ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);
		}

		public static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
			// Both formats must be equal, so the copy can move bytes unchanged.
			if (source1.PixelFormat != result.PixelFormat) {
				throw new CaldaVelException("Pixel formats do not match for operands and result in Crop image operation");
			}
			// Compares the BitmapData references, so it rejects the same locked data object passed
			// as both source and result.
			if (source1 == result) {
				throw new CaldaVelException("Inplace operation is not supported for Crop Image Operation");
			}

			// Each pointer comes from its own offset and stride, so the result must hold
			// sourceSize starting at resultOffset.
			IntPtr				sourcePtr			= FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
			IntPtr				resultPtr			= FastBitmap.GetPointer(result,  resultOffset.X, resultOffset.Y);

			switch (source1.PixelFormat) {
				case PixelFormat.Format24bppRgb:
					Intel.Ipp.ippiCopy_8u_C3R(sourcePtr, source1.Stride, resultPtr, result.Stride, sourceSize);
					break;

				case PixelFormat.Format8bppIndexed:
					Intel.Ipp.ippiCopy_8u_C1R(sourcePtr, source1.Stride, resultPtr, result.Stride, sourceSize);
					break;

				default:
					// Formats other than these two, such as 32-bit, pass the equality check above
					// but end here.
					throw new CaldaVelException("Unsupported pixel type {0} in Crop image operation", source1.PixelFormat);
			}
		}
	}
}
