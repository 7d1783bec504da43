/*
 * Stretches contrast by clipping a fraction of the darkest and brightest pixels and spreading the
 * remaining levels linearly over 0..255. A 256-bin histogram of one 8-bit plane feeds ComputeLut,
 * which turns the black and white fractions into cut-off levels and a 256-entry table applied
 * through LutLinear. Gray images are mapped directly. For 24-bit colour, the image is converted to
 * HLS, only the middle plane is stretched, and the planes are merged and converted back to RGB.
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
	public class ContrastStretch : ImageOperationBase {
		#region Members

		/// <summary>
		/// Fraction of the region's pixel count to push to 0; 0.05 means 5%.
		/// </summary>
		private float m_BlackThreshold = 0.05f;
		/// <summary>
		/// Fraction of the region's pixel count to push to 255; 0.1 means 10%.
		/// </summary>
		private float m_WhiteThreshold = 0.1f;

		#endregion

		#region Constructors

		public ContrastStretch() {
		}

		#endregion

		#region Properties

		public float BlackThreshold {
			get {
				return m_BlackThreshold;
			}
			set {
				m_BlackThreshold = value;
			}
		}

		public float WhiteThreshold {
			get {
				return m_WhiteThreshold;
			}
			set {
				m_WhiteThreshold = value;
			}
		}

		public override ImageOpOperandsType OperandsType {
			get {
				return ImageOpOperandsType.Unary;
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
		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
			ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, this.BlackThreshold, this.WhiteThreshold);
		}

		/// <summary>
		/// The result must share source1's format and be a different BitmapData object; that is a
		/// reference check. No GetResultPixelFormat override exists here, so the format rule is
		/// enforced only by this check.
		/// </summary>
		public static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, float blackThreshold, float whiteThreshold) {
			if (source1.PixelFormat != result.PixelFormat)
				throw new CaldaVelException("Pixel formats do not match for operands and result in ContrastStretch image operation");
			if (source1 == result) // This is not supported now
				throw new CaldaVelException("Inplace operation is not supported for ContrastStretch Image Operation");
			IntPtr src1Ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
			IntPtr resPtr = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);
			Rectangle origRoi = new Rectangle(0, 0, source1.Width, source1.Height);
			Rectangle resultRoi = new Rectangle(0, 0, result.Width, result.Height);

			switch (source1.PixelFormat) {
				case PixelFormat.Format24bppRgb:
					FastBitmap hslBitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format24bppRgb);
					var hslBitmapData = hslBitmap.Bits;
					IntPtr hslBitmapPtr = FastBitmap.GetPointer(hslBitmapData, source1Offset.X, source1Offset.Y);
					Intel.Ipp.ippiRGBToHLS_8u_C3R(src1Ptr, source1.Stride, hslBitmapPtr, hslBitmapData.Stride, sourceSize);
					FastBitmap lightBitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
					var lightBitmapData = lightBitmap.Bits;
					IntPtr lightBitmapPtr = FastBitmap.GetPointer(lightBitmapData, source1Offset.X, source1Offset.Y);
					FastBitmap hueBitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
					var hueBitmapData = hueBitmap.Bits;
					IntPtr hueBitmapPtr = FastBitmap.GetPointer(hueBitmapData, source1Offset.X, source1Offset.Y);
					FastBitmap satBitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
					IntPtr satBitmapPtr = FastBitmap.GetPointer(satBitmap.Bits, source1Offset.X, source1Offset.Y);
					IntPtr[] channelPtrs = new IntPtr[] { lightBitmapPtr, hueBitmapPtr, satBitmapPtr };
					// One stride serves all three planes because they are created with identical
					// size and format.
					Intel.Ipp.ippiCopy_8u_C3P3R(hslBitmapPtr, hslBitmapData.Stride, channelPtrs, lightBitmapData.Stride, sourceSize);
					// Create Histogram
					int[][] histogram = new int[1][];
					histogram[0] = new int[256];
					// 257 level boundaries from 0 to 256 give 256 bins of width 1, so bin i counts
					// pixels of value i.
					Intel.Ipp.ippiHistogramEven_8u_C1R(hueBitmapPtr, hueBitmapData.Stride, sourceSize, histogram, histogram[0].Length + 1, 0, histogram[0].Length);
					int[] levels = null;
					int[] values = null;
					ComputeLut(new Rectangle(source1Offset, sourceSize), histogram, 0, blackThreshold, whiteThreshold, out levels, out values);
					// Perform LUT
					FastBitmap stretchedBitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
					var stretchedBitmapData = stretchedBitmap.Bits;
					IntPtr stretchedBitmapPtr = FastBitmap.GetPointer(stretchedBitmapData, source1Offset.X, source1Offset.Y);
					ImageOp.LutLinear.Execute(hueBitmapData, origRoi, origRoi, stretchedBitmapData, origRoi, origRoi, levels, values);
					// The stretched plane replaces the unstretched one before merging; the first
					// and third planes pass through unchanged.
					channelPtrs[1] = stretchedBitmapPtr;
					hueBitmap.Dispose();
					Intel.Ipp.ippiCopy_8u_P3C3R(channelPtrs, stretchedBitmapData.Stride, hslBitmapPtr, hslBitmapData.Stride, sourceSize);
					lightBitmap.Dispose();
					satBitmap.Dispose();
					stretchedBitmap.Dispose();
					Intel.Ipp.ippiHLSToRGB_8u_C3R(hslBitmapPtr, hslBitmapData.Stride, resPtr, result.Stride, sourceSize);

					hslBitmap.Dispose();
					break;
				case PixelFormat.Format8bppIndexed:
					int[][] histogram1 = new int[1][];
					histogram1[0] = new int[256];
					Intel.Ipp.ippiHistogramEven_8u_C1R(src1Ptr, source1.Stride, sourceSize, histogram1, histogram1[0].Length + 1, 0, histogram1[0].Length);
					int[] levels1 = null;
					int[] values1 = null;
					ComputeLut(new Rectangle(source1Offset, sourceSize), histogram1, 0, blackThreshold, whiteThreshold, out levels1, out values1);
					// Here the offsets define the processed rectangles, whereas the colour path
					// maps its temporary buffers whole.
					ImageOp.LutLinear.Execute(source1, origRoi, new Rectangle(source1Offset, sourceSize), result, resultRoi, new Rectangle(resultOffset, sourceSize), levels1, values1);
					break;
				default:
					throw new CaldaVelException("Unsupported pixel type {0} in ContrastStretch image operation", source1.PixelFormat);
			}
		}

		/// <summary>
		/// Example: a 100x100 region with the default fractions gives blackSum 500 and whiteSum
		/// 1000. minColor is the first level where the running count from the dark end reaches
		/// blackSum; maxColor is found the same way from the bright end. Levels up to minColor map
		/// to 0, levels from maxColor up map to 255, and levels between are linear: minColor 20 and
		/// maxColor 220 map 120 to 127. channelIndex selects the histogram row.
		/// </summary>
		private static void ComputeLut(Rectangle roi, int[][] histogram, int channelIndex, float blackThreshold, float whiteThreshold, out int[] values, out int[] levels) {
			int blackSum = (int)((float)roi.Width * (float)roi.Height * blackThreshold);
			int whiteSum = (int)((float)roi.Width * (float)roi.Height * whiteThreshold);

			// Small positive fractions would truncate to 0 pixels; forcing 1 still clips the most
			// extreme occupied level.
			if (blackThreshold > 0 && blackThreshold <= 0.0001)
				blackSum = 1;
			if (whiteThreshold > 0 && whiteThreshold <= 0.0001)
				whiteSum = 1;

			int minColor = -1;
			int oldBlackSum = 0;
			// A zero sum skips the loop and leaves minColor at -1, so the dark end is not clipped.
			while (oldBlackSum < blackSum && minColor < 255) {
				minColor++;
				oldBlackSum += histogram[channelIndex][minColor];
			}

			int maxColor = 256;
			int oldWhiteSum = 0;
			// The guard stops at 0, so maxColor always stays inside the histogram.
			while (oldWhiteSum < whiteSum && maxColor > 0) {
				maxColor--;
				oldWhiteSum += histogram[channelIndex][maxColor];
			}

			values = new int[256];
			levels = new int[256];
			for (var i = 0; i < 256; i++) {
				levels[i] = i;
				// The linear branch needs minColor < i < maxColor, so its divisor is at least 2.
				// When the cut-offs meet or cross, for example a flat image with both at 100,
				// levels up to minColor map to 0 and all higher levels map to 255.
				if (i <= minColor)
					values[i] = 0;
				else if (i >= maxColor)
					values[i] = 255;
				else
					values[i] = ((i - minColor) * 255) / (maxColor - minColor);
			}
		}

		#endregion
	}
}
