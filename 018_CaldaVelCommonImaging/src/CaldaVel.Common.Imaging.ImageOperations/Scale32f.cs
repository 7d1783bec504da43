/*
 * Converts between 32-bit float single-channel data and 8-bit gray in either direction using IPP.
 * Format32bppRgb source data is read as one float per pixel and scaled to bytes using the MinValue
 * to MaxValue range. An 8-bit indexed source is converted to floats, and the range is not used.
 * The instance ExecuteImpl forwards its stored range to ExecuteImplStatic, which checks the format
 * pairing before touching any pixels.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOperations {

	public class Scale32f : ImageOperationBase {

		/// <summary>
		/// Float range passed to ippiScale_32f8u_C1R when scaling down to bytes; both are 0 after
		/// the parameterless constructor.
		/// </summary>
		private float _minValue, _maxValue;

		public float MinValue {
			get { return _minValue; }
			set { _minValue = value; }
		}

		public float MaxValue {
			get { return _maxValue; }
			set { _maxValue = value; }
		}

		public Scale32f() : base() {
		}

		public Scale32f(float minValue, float maxValue) : base() {
			_minValue = minValue;
			_maxValue = maxValue;
		}

		public override ImageOpOperandsType OperandsType {
			get { return ImageOpOperandsType.Unary; }
		}

		public override ImageOpResultType ResultType {
			get { return ImageOpResultType.Image; }
		}

		public override ImageOpOperationType OperationType {
			get { return ImageOpOperationType.PixelFormat; }
		}

		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
			ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, this._minValue, this._maxValue);
		}

		public static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, float minValue, float maxValue) {
			// The source format picks the direction: a 32-bit source must pair with an 8-bit
			// result, and an 8-bit source with a 32-bit result. Any other source format is
			// rejected.
			if (source1.PixelFormat == PixelFormat.Format32bppRgb && result.PixelFormat != PixelFormat.Format8bppIndexed)
				throw new CaldaVelException("Result image must be a Gray 8-bit image.");
			if (source1.PixelFormat == PixelFormat.Format8bppIndexed && result.PixelFormat != PixelFormat.Format32bppRgb)
				throw new CaldaVelException("Result image must be a RGB 32-bit image.");
			if (source1.PixelFormat != PixelFormat.Format32bppRgb && source1.PixelFormat != PixelFormat.Format8bppIndexed)
				throw new CaldaVelException("Source/Result images must be (8/32)-bit or (32/8)-bit image pairs.");

			IntPtr srcPtr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
			IntPtr dstPtr = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

			switch (source1.PixelFormat) {
				case PixelFormat.Format32bppRgb:
					// scale the floating point image down to the 8 bit format
					Ipp.ippiScale_32f8u_C1R(srcPtr, source1.Stride, dstPtr, result.Stride, sourceSize, minValue, maxValue);
					break;
				case PixelFormat.Format8bppIndexed:
					// convert the fixed point image to the 32f floating point format
					Ipp.ippiConvert_8u32f_C1R(srcPtr, source1.Stride, dstPtr, result.Stride, sourceSize);
					break;
			}
		}
	}
}
