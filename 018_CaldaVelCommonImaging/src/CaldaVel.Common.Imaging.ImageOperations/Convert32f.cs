/*
 * Converts between one-channel 8-bit images and images whose 4-byte pixels each hold a single
 * 32-bit float, using IPP conversion routines. GetResultPixelFormat picks the opposite format of
 * the source: Format32bppRgb gives Format8bppIndexed, and the reverse. The static method checks
 * that the result matches that pairing before converting the sourceSize rectangle that starts at
 * the two offsets. Format32bppRgb serves only as a 4-byte-per-pixel container here. Its bytes are
 * read and written as one float per pixel, not as colour channels.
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
	/// Data type conversion. 32-bit floating point implementation.
	/// </summary>
	public class Convert32f : ImageOperationBase {
		public Convert32f() { }

		#region properties
		public override ImageOpOperandsType		OperandsType { get { return ImageOpOperandsType.Unary; } }
		public override ImageOpResultType		ResultType { get { return ImageOpResultType.Image; } }
		public override ImageOpOperationType	OperationType { get { return ImageOpOperationType.PixelFormat; } }
		#endregion

		protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset) {
			PixelFormat        result;
			result = source1.PixelFormat;
			switch (result) {
				case PixelFormat.Format32bppRgb:
					return PixelFormat.Format8bppIndexed;

				case PixelFormat.Format8bppIndexed:
					return PixelFormat.Format32bppRgb;
			}
			throw new CaldaVelException("Source images must be 8-bit or 32-bit.");
		}
		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
			ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);
		}

		/// <summary>
		/// source2 and source2Offset are not read. Each format check throws before any pointer is
		/// taken, so a mismatched pair leaves the result untouched.
		/// </summary>
		public static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
			switch (source1.PixelFormat) {
				case PixelFormat.Format32bppRgb:
					// Must have result a single channel Bitmap here
					if (result.PixelFormat != PixelFormat.Format8bppIndexed) {
						throw new CaldaVelException("Result image must be a Gray 8-bit image.");
					}
					break;

				case PixelFormat.Format8bppIndexed:
					// Must have result a 32-bit Bitmap here
					if (result.PixelFormat != PixelFormat.Format32bppRgb) {
						throw new CaldaVelException("Result image must be a RGB 32-bit image.");
					}
					break;

				default:
					throw new CaldaVelException("Source/Result images must be (8/32)-bit or (32/8)-bit image pairs.");
			}

			// Both pointers are taken at the offsets, and each image's own stride is passed to
			// IPP, so source and result may have different row padding.
			IntPtr				source			= FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
			IntPtr				dest			= FastBitmap.GetPointer(result,  resultOffset.X, resultOffset.Y);

			switch (source1.PixelFormat) {
				case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
					// Float values are rounded to the nearest integer when they become bytes.
					Intel.Ipp.ippiConvert_32f8u_C1R(source, source1.Stride, dest, result.Stride, sourceSize, Intel.Ipp.RoundMode.RndNear);
					break;

				case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
					// Each byte becomes a float of the same value, so 200 becomes 200.0.
					Intel.Ipp.ippiConvert_8u32f_C1R(source, source1.Stride, dest, result.Stride, sourceSize);
					break;
			}
		}
	}
}
