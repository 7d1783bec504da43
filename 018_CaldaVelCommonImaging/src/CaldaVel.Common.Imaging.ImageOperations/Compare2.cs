/*
 * Compares two images of the same pixel format pixel by pixel with a selectable IPP comparison and
 * writes an 8-bit mask. The instance method passes the Oper setting to a static overload. That
 * overload checks the formats, offsets each buffer separately and dispatches on the source format
 * to the matching IPP routine.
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
	public class Compare2 : ImageOperationBase {
		#region Members

		/// <summary>
		/// The parameterless constructor leaves this at the enum's zero value.
		/// </summary>
		private Ipp.CompareType m_Oper;

		#endregion

		#region Constructors

		public Compare2() {
		}

		public Compare2(Ipp.CompareType Oper) {
			this.m_Oper = Oper;
		}

		#endregion

		#region Properties

		public Ipp.CompareType Oper {
			get {
				return m_Oper;
			}
			set {
				m_Oper = value;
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
		
		/// <summary>
		/// The mask is 8-bit whatever the source format; the static overload rejects a result in
		/// any other format.
		/// </summary>
		protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset) {
			return PixelFormat.Format8bppIndexed;
		}

		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
			ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, this.Oper);
		}

		/// <summary>
		/// source2 must share source1's format and the result must be 8-bit; only the three listed
		/// source formats get past the switch, and any other throws.
		/// </summary>
		public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, Ipp.CompareType Oper) {
			if (source1.PixelFormat != source2.PixelFormat)
				throw new CaldaVelException("Pixel formats do not match for source operands in Compare2 image operation");

			if (result.PixelFormat != PixelFormat.Format8bppIndexed)
				throw new CaldaVelException("Pixel format is not gray for result operand in Compare2 image operation");

			IntPtr src1Ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
			IntPtr src2Ptr = FastBitmap.GetPointer(source2, source2Offset.X, source2Offset.Y);
			IntPtr resPtr = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

			switch (source1.PixelFormat) {
				case PixelFormat.Format24bppRgb:
					// Three-channel compare: each pixel's three channels produce a single result
					// byte.
					Intel.Ipp.ippiCompare_8u_C3R(src1Ptr, source1.Stride, src2Ptr, source2.Stride, resPtr, result.Stride, sourceSize, (int)Oper);
					break;
				case PixelFormat.Format32bppRgb:
					// Format32bppRgb buffers are read here as one 32-bit float per pixel, not as
					// colour.
					Intel.Ipp.ippiCompare_32f_C1R(src1Ptr, source1.Stride, src2Ptr, source2.Stride, resPtr, result.Stride, sourceSize, (int)Oper);
					break;
				case PixelFormat.Format8bppIndexed:
					Intel.Ipp.ippiCompare_8u_C1R(src1Ptr, source1.Stride, src2Ptr, source2.Stride, resPtr, result.Stride, sourceSize, (int)Oper);
					break;
				default:
					throw new CaldaVelException("Unsupported pixel type {0} in Compare2 image operation", source1.PixelFormat);
			}
		}
		#endregion
	}
}
