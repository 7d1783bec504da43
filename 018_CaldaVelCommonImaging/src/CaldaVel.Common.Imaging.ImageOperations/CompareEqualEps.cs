/*
 * Marks where two float images agree within a tolerance, writing 255 or 0 into an 8-bit mask. Only
 * Format32bppRgb sources are accepted, read as one 32-bit float per pixel. Any other format
 * throws, after the checks that the sources match and the result is 8-bit.
 */
#region Namespaces

using System;
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.Intel;

#endregion

namespace CaldaVel.Common.Imaging.ImageOperations {
	public class CompareEqualEps : ImageOperationBase {
		#region Members

		/// <summary>
		/// Tolerance for the float comparison, 0.1 unless set through the constructor or the
		/// property.
		/// </summary>
		private Single m_Eps = 0.1f;

		#endregion

		#region Constructors

		public CompareEqualEps() {
		}

		public CompareEqualEps(Single eps) {
			this.m_Eps = eps;
		}

		#endregion

		#region Properties

		public Single Eps {
			get {
				return m_Eps;
			}
			set {
				m_Eps = value;
			}
		}

		public override ImageOpOperandsType OperandsType {
			get {
				return ImageOpOperandsType.Binary;
			}
		}

		public override ImageOpResultType ResultType {
			get {
				return ImageOpResultType.Image;
			}
		}

		public override ImageOpOperationType OperationType {
			get {
				return ImageOpOperationType.PixelData;
			}
		}

		#endregion

		#region Methods

		protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset) {
			return PixelFormat.Format8bppIndexed;
		}

		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
			ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, this.m_Eps);
		}

		/// <summary>
		/// Both sources must share a format and the result must be 8-bit. Each buffer gets its own
		/// offset, so the compared regions can sit at different places in each image.
		/// </summary>
		public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, Single eps) {
			if (source1.PixelFormat != source2.PixelFormat)
				throw new CaldaVelException("Pixel formats do not match for source operands in CompareEqualEps image operation");

			if (result.PixelFormat != PixelFormat.Format8bppIndexed)
				throw new CaldaVelException("Pixel format is not gray for result operand in CompareEqualEps image operation");

			IntPtr src1Ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
			IntPtr src2Ptr = FastBitmap.GetPointer(source2, source2Offset.X, source2Offset.Y);
			IntPtr resPtr = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

			switch (source1.PixelFormat) {
				case PixelFormat.Format32bppRgb:
					// IPP sets a result byte to 255 where the two floats differ by no more than
					// eps, and to 0 elsewhere.
					Intel.Ipp.ippiCompareEqualEps_32f_C1R(src1Ptr, source1.Stride, src2Ptr, source2.Stride, resPtr, result.Stride, sourceSize, eps);
					break;
				default:
					throw new CaldaVelException("Unsupported pixel type {0} in CompareEqualEps image operation", source1.PixelFormat);
			}
		}

		#endregion
	}
}
