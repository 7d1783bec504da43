/*
 * Copies a rectangle of a 32-bit image into a 24-bit image by keeping the first three bytes of
 * each pixel and dropping the fourth, so byte order is unchanged. GetResultPixelFormat has the
 * base class allocate a 24-bit result for a Format32bppRgb source and rejects every other source.
 * ExecuteImpl hands the work to the static method, which checks the format pair again before
 * copying.
 */
namespace CaldaVel.Common.Imaging.ImageOperations {
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Text;

	using CaldaVel.Common;
	using CaldaVel.Common.Imaging;
	using CaldaVel.Common.Imaging.Intel;

	/// <summary>
	/// Converts a 32-bit bitmap in BGR order to a 24-bit bitmap in BGR order
	/// </summary>
	public class Convert32BGR : ImageOperationBase {
		public Convert32BGR() { }

		#region properties
		public override ImageOpOperandsType		OperandsType { get { return ImageOpOperandsType.Unary; } }
		public override ImageOpResultType		ResultType { get { return ImageOpResultType.Image; } }
		public override ImageOpOperationType	OperationType { get { return ImageOpOperationType.PixelFormat; } }
		#endregion

		/// <summary>
		/// Only Format32bppRgb is accepted. Any other source format, including 32-bit formats with
		/// alpha, falls through the switch to the exception.
		/// </summary>
		protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset) {
			PixelFormat        result;
			result = source1.PixelFormat;
			switch (result) {
				case PixelFormat.Format32bppRgb:
					// 32-bit to 24-bit color is the only conversion performed
					return PixelFormat.Format24bppRgb;
			}
			throw new CaldaVelException("Source images must be 32-bit.");
		}
		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
			ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);
		}

		/// <summary>
		/// Being static, it needs only locked BitmapData and no instance. source2 and source2Offset
		/// are never read, and the format check throws before any byte is written.
		/// </summary>
		public static unsafe void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
			switch (source1.PixelFormat) {
				case PixelFormat.Format32bppRgb:
					// Must have result a 24-bit Bitmap here
					if (result.PixelFormat != PixelFormat.Format24bppRgb) {
						throw new CaldaVelException("Result image must be a Rgb 24-bit image.");
					}
					break;
				default:
					throw new CaldaVelException("Source image must be 32-bit and result image must be 24-bit image pair.");
			}

			switch (source1.PixelFormat) {
				case PixelFormat.Format32bppRgb:
					// Row pointers are recomputed from the offsets on every row rather than
					// carried on from the previous row, because rows are stride bytes apart and
					// may end in padding. Example: a 4-pixel-wide row reads 16 source bytes and
					// writes 12 result bytes.
					for (int y=0; y<sourceSize.Height; y++) {
						byte* pSource	= (byte*) FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y+y);
						byte* pResult	= (byte*) FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y+y);

						for (int x=0; x<sourceSize.Width; x++) {
							// Order is in BGR order
							*pResult = *pSource;
							pResult ++;
							pSource ++;

							*pResult = *pSource;
							pResult ++;
							pSource ++;

							*pResult = *pSource;
							pResult ++;
							pSource ++;

							// Source is 32-bit, so skip one entry
							pSource ++;
						}
					}
					break;
			}
		}
	}
}
