/*
 * Derives a single 8-bit black (K) plane from a 24-bit colour image using whole-plane IPP calls
 * only. The source is split into B, G and R planes. Pairwise comparisons then build 0/255 masks
 * that pick, for each pixel, the channel holding the maximum and the channel holding the minimum.
 * ANDing those masks with the planes turns them into per-pixel max and min values. Without under
 * colour removal, K comes from the maximum alone; with it, pixels whose max-minus-min spread is
 * above a threshold get no K. Every temporary bitmap is released before the method returns.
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
	/// <summary>
	/// Unary conversion: only source1 is read, and the 8-bit result depends on NegativeK, Ucr and
	/// UcrThresh.
	/// </summary>
	public class ColorToK : ImageOperationBase {
		#region Members

		/// <summary>
		/// When true, the computed value (the maximum channel, or 255 for colourful pixels under
		/// UCR) is written as is; when false it is inverted with a bitwise NOT, giving 255 minus
		/// the value.
		/// </summary>
		private bool m_NegativeK;
		/// <summary>
		/// Enables under colour removal: a pixel whose channel spread is above UcrThresh gets K
		/// forced to 0, or to 255 when NegativeK is set.
		/// </summary>
		private bool m_Ucr;
		/// <summary>
		/// Fraction of 255 used as the spread threshold; 0.24 becomes the byte 61 in
		/// ExecuteImplStatic. It is scaled by 255 and cast to a byte, so only values in 0..1 give a
		/// meaningful threshold.
		/// </summary>
		private double m_UcrThresh = 0.24f;

		#endregion

		#region Constructors

		public ColorToK() {
		}

		#endregion

		#region Properties

		public bool NegativeK {
			get {
				return m_NegativeK;
			}
			set {
				m_NegativeK = value;
			}
		}

		public bool Ucr {
			get {
				return m_Ucr;
			}
			set {
				m_Ucr = value;
			}
		}

		public double UcrThresh {
			get {
				return m_UcrThresh;
			}
			set {
				m_UcrThresh = value;
			}
		}

		/// <summary>
		/// Only source1 is read; source2 is passed to ExecuteImplStatic but never touched there.
		/// </summary>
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
				return ImageOpOperationType.PixelFormat;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// The result is a gray 8-bit plane whatever the source; ExecuteImplStatic throws if it is
		/// given a result in any other format.
		/// </summary>
		protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset) {
			return PixelFormat.Format8bppIndexed;
		}

		/// <summary>
		/// Forwards the instance settings to the static routine, which can also be called directly
		/// with explicit options.
		/// </summary>
		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
			ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, this.m_NegativeK, this.m_Ucr, this.m_UcrThresh);
		}

		/// <summary>
		/// Requires a 24-bit source and an 8-bit result. The temporary planes take source1's full
		/// width and height and are addressed at source1Offset, so sourceSize must fit inside
		/// source1 from that offset.
		/// </summary>
		public static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, bool negativeK, bool ucr, double ucrThresh) {
			if (source1.PixelFormat != PixelFormat.Format24bppRgb)
				throw new CaldaVelException("Source image must be a color (24-bit) image.");
			if (result.PixelFormat != PixelFormat.Format8bppIndexed)
				throw new CaldaVelException("Result image must be a gray (8-bit) image.");
			// Pointers start at the requested offsets, so every IPP call below works only on the
			// sourceSize region.
			IntPtr src1Ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
			IntPtr resPtr = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

			// Split the source into red, green and blue planes
			FastBitmap rChannel = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			// Each temporary plane copies source1's dimensions, so the same offset addresses the
			// matching pixel in every buffer.
			var rChannelData = rChannel.Bits;
			IntPtr rChannelPtr = FastBitmap.GetPointer(rChannelData, source1Offset.X, source1Offset.Y);
			FastBitmap gChannel = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var gChannelData = gChannel.Bits;
			IntPtr gChannelPtr = FastBitmap.GetPointer(gChannelData, source1Offset.X, source1Offset.Y);
			FastBitmap bChannel = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var bChannelData = bChannel.Bits;
			IntPtr bChannelPtr = FastBitmap.GetPointer(bChannelData, source1Offset.X, source1Offset.Y);
			// Format24bppRgb stores each pixel's bytes as B, G, R, so the planes are listed blue
			// first to send each byte to the matching plane.
			IntPtr[] channelPtrs = new IntPtr[] {bChannelPtr, gChannelPtr, rChannelPtr};
			// One stride serves all three destination planes; this holds because they are created
			// with identical size and format.
			Intel.Ipp.ippiCopy_8u_C3P3R(src1Ptr, source1.Stride, channelPtrs, rChannelData.Stride, sourceSize);

			// Pairwise channel comparisons
			FastBitmap rgtbBitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var rgtbBitmapData = rgtbBitmap.Bits;
			IntPtr rgtbBitmapPtr = FastBitmap.GetPointer(rgtbBitmapData, source1Offset.X, source1Offset.Y);
			// IPP comparisons write 255 where the condition holds and 0 elsewhere, so every mask
			// here is 0/255 and can be combined with bitwise AND, OR and NOT. This one is R > G.
			Intel.Ipp.ippiCompare_8u_C1R(rChannelPtr, rChannelData.Stride, gChannelPtr, gChannelData.Stride, rgtbBitmapPtr, rgtbBitmapData.Stride, sourceSize, (int)Intel.Ipp.CompareType.Greater);

			FastBitmap nrgtgBitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var nrgtgBitmapData = nrgtgBitmap.Bits;
			IntPtr nrgtgBitmapPtr = FastBitmap.GetPointer(nrgtgBitmapData, source1Offset.X, source1Offset.Y);
			// NOT of R > G gives R <= G.
			Intel.Ipp.ippiNot_8u_C1R(rgtbBitmapPtr, rgtbBitmapData.Stride, nrgtgBitmapPtr, nrgtgBitmapData.Stride, sourceSize);

			FastBitmap gtbBitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var gtbBitmapData = gtbBitmap.Bits;
			IntPtr gtbBitmapPtr = FastBitmap.GetPointer(gtbBitmapData, source1Offset.X, source1Offset.Y);
			// G > B; its NOT below gives G <= B.
			Intel.Ipp.ippiCompare_8u_C1R(gChannelPtr, gChannelData.Stride, bChannelPtr, bChannelData.Stride, gtbBitmapPtr, gtbBitmapData.Stride, sourceSize, (int)Intel.Ipp.CompareType.Greater);

			FastBitmap ngtbBitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var ngtbBitmapData = ngtbBitmap.Bits;
			IntPtr ngtbBitmapPtr = FastBitmap.GetPointer(ngtbBitmapData, source1Offset.X, source1Offset.Y);
			Intel.Ipp.ippiNot_8u_C1R(gtbBitmapPtr, gtbBitmapData.Stride, ngtbBitmapPtr, ngtbBitmapData.Stride, sourceSize);

			FastBitmap brtrBitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var brtrBitmapData = brtrBitmap.Bits;
			IntPtr brtrBitmapPtr = FastBitmap.GetPointer(brtrBitmapData, source1Offset.X, source1Offset.Y);
			// B > R; its NOT below gives B <= R.
			Intel.Ipp.ippiCompare_8u_C1R(bChannelPtr, bChannelData.Stride, rChannelPtr, rChannelData.Stride, brtrBitmapPtr, brtrBitmapData.Stride, sourceSize, (int)Intel.Ipp.CompareType.Greater);

			FastBitmap brtrnBitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var brtrnBitmapData = brtrnBitmap.Bits;
			IntPtr brtrnBitmapPtr = FastBitmap.GetPointer(brtrnBitmapData, source1Offset.X, source1Offset.Y);
			Intel.Ipp.ippiNot_8u_C1R(brtrBitmapPtr, brtrBitmapData.Stride, brtrnBitmapPtr, brtrnBitmapData.Stride, sourceSize);

			// Pixels where all channels are equal
			FastBitmap ncExp11Bitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var ncExp11BitmapData = ncExp11Bitmap.Bits;
			IntPtr ncExp11BitmapPtr = FastBitmap.GetPointer(ncExp11BitmapData, source1Offset.X, source1Offset.Y);
			// R <= G, G <= B and B <= R can all hold only when R = G = B, so this marks gray
			// pixels.
			Intel.Ipp.ippiAnd_8u_C1R(nrgtgBitmapPtr, nrgtgBitmapData.Stride, ngtbBitmapPtr, ngtbBitmapData.Stride, ncExp11BitmapPtr, ncExp11BitmapData.Stride, sourceSize);
			Intel.Ipp.ippiAnd_8u_C1IR(brtrnBitmapPtr, brtrnBitmapData.Stride, ncExp11BitmapPtr, ncExp11BitmapData.Stride, sourceSize);

			// Masks for the channel holding the maximum value
			FastBitmap cmExp11Bitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var cmExp11BitmapData = cmExp11Bitmap.Bits;
			IntPtr cmExp11BitmapPtr = FastBitmap.GetPointer(cmExp11BitmapData, source1Offset.X, source1Offset.Y);
			// R > G and R >= B marks R as the maximum. The gray mask is ORed into this selector
			// only, so a three-way tie is counted once. With the next two masks, exactly one
			// maximum selector is 255 at each pixel, including partial ties: R=G>B falls to the G
			// selector. Example: R=200, G=100, B=50 sets this one.
			Intel.Ipp.ippiAnd_8u_C1R(rgtbBitmapPtr, rgtbBitmapData.Stride, brtrnBitmapPtr, brtrnBitmapData.Stride, cmExp11BitmapPtr, cmExp11BitmapData.Stride, sourceSize);
			Intel.Ipp.ippiOr_8u_C1IR(ncExp11BitmapPtr, ncExp11BitmapData.Stride, cmExp11BitmapPtr, cmExp11BitmapData.Stride, sourceSize);

			FastBitmap nmExp12Bitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var nmExp12BitmapData = nmExp12Bitmap.Bits;
			IntPtr nmExp12BitmapPtr = FastBitmap.GetPointer(nmExp12BitmapData, source1Offset.X, source1Offset.Y);
			// G >= R and G > B: G is the maximum.
			Intel.Ipp.ippiAnd_8u_C1R(nrgtgBitmapPtr, nrgtgBitmapData.Stride, gtbBitmapPtr, gtbBitmapData.Stride, nmExp12BitmapPtr, nmExp12BitmapData.Stride, sourceSize);

			FastBitmap cyExp11Bitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var cyExp11BitmapData = cyExp11Bitmap.Bits;
			IntPtr cyExp11BitmapPtr = FastBitmap.GetPointer(cyExp11BitmapData, source1Offset.X, source1Offset.Y);
			// B >= G and B > R: B is the maximum.
			Intel.Ipp.ippiAnd_8u_C1R(ngtbBitmapPtr, ngtbBitmapData.Stride, brtrBitmapPtr, brtrBitmapData.Stride, cyExp11BitmapPtr, cyExp11BitmapData.Stride, sourceSize);

			// Masks for the channel holding the minimum value
			FastBitmap mschlExpBitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var mschlExpBitmapData = mschlExpBitmap.Bits;
			IntPtr mschlExpBitmapPtr = FastBitmap.GetPointer(mschlExpBitmapData, source1Offset.X, source1Offset.Y);
			// R <= G and R < B marks R as the minimum, again with the gray case added only here.
			// With the next two masks, exactly one minimum selector is set per pixel; for example
			// R=B<G falls to the B selector.
			Intel.Ipp.ippiAnd_8u_C1R(nrgtgBitmapPtr, nrgtgBitmapData.Stride, brtrBitmapPtr, brtrBitmapData.Stride, mschlExpBitmapPtr, mschlExpBitmapData.Stride, sourceSize);
			Intel.Ipp.ippiOr_8u_C1IR(ncExp11BitmapPtr, ncExp11BitmapData.Stride, mschlExpBitmapPtr, mschlExpBitmapData.Stride, sourceSize);

			FastBitmap mscExp11Bitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var mscExp11BitmapData = mscExp11Bitmap.Bits;
			IntPtr mscExp11BitmapPtr = FastBitmap.GetPointer(mscExp11BitmapData, source1Offset.X, source1Offset.Y);
			// R > G and G <= B: G is the minimum.
			Intel.Ipp.ippiAnd_8u_C1R(rgtbBitmapPtr, rgtbBitmapData.Stride, ngtbBitmapPtr, ngtbBitmapData.Stride, mscExp11BitmapPtr, mscExp11BitmapData.Stride, sourceSize);

			FastBitmap ycExp11Bitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
			var ycExp11BitmapData = ycExp11Bitmap.Bits;
			IntPtr ycExp11BitmapPtr = FastBitmap.GetPointer(ycExp11BitmapData, source1Offset.X, source1Offset.Y);
			// G > B and B <= R: B is the minimum.
			Intel.Ipp.ippiAnd_8u_C1R(gtbBitmapPtr, gtbBitmapData.Stride, brtrnBitmapPtr, brtrnBitmapData.Stride, ycExp11BitmapPtr, ycExp11BitmapData.Stride, sourceSize);

			// The raw comparison masks are not read again once the six selectors exist.
			ncExp11Bitmap.Dispose();
			rgtbBitmap.Dispose();
			gtbBitmap.Dispose();
			brtrBitmap.Dispose();
			nrgtgBitmap.Dispose();
			ngtbBitmap.Dispose();
			brtrnBitmap.Dispose();

			// Apply the masks to the channel values
			Intel.Ipp.ippiAnd_8u_C1IR(rChannelPtr, rChannelData.Stride, cmExp11BitmapPtr, cmExp11BitmapData.Stride, sourceSize);
			Intel.Ipp.ippiAnd_8u_C1IR(gChannelPtr, gChannelData.Stride, nmExp12BitmapPtr, nmExp12BitmapData.Stride, sourceSize);
			Intel.Ipp.ippiAnd_8u_C1IR(bChannelPtr, bChannelData.Stride, cyExp11BitmapPtr, cyExp11BitmapData.Stride, sourceSize);

			// Same step for the minimum selectors, which is why the channels had to survive the
			// first three ANDs.
			Intel.Ipp.ippiAnd_8u_C1IR(rChannelPtr, rChannelData.Stride, mschlExpBitmapPtr, mschlExpBitmapData.Stride, sourceSize);
			Intel.Ipp.ippiAnd_8u_C1IR(gChannelPtr, gChannelData.Stride, mscExp11BitmapPtr, mscExp11BitmapData.Stride, sourceSize);
			Intel.Ipp.ippiAnd_8u_C1IR(bChannelPtr, bChannelData.Stride, ycExp11BitmapPtr, ycExp11BitmapData.Stride, sourceSize);

			if (ucr) {
				FastBitmap maxColorBitmap1 = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
				var maxColorBitmap1Data = maxColorBitmap1.Bits;
				IntPtr maxColorBitmap1Ptr = FastBitmap.GetPointer(maxColorBitmap1Data, source1Offset.X, source1Offset.Y);
				// Only one maximum selector is nonzero per pixel, so the sum is max(R,G,B) and
				// cannot saturate; scale factor 0 leaves the values unscaled.
				Intel.Ipp.ippiAdd_8u_C1RSfs(cmExp11BitmapPtr, cmExp11BitmapData.Stride, nmExp12BitmapPtr, nmExp12BitmapData.Stride, maxColorBitmap1Ptr, maxColorBitmap1Data.Stride, sourceSize, 0);
				Intel.Ipp.ippiAdd_8u_C1IRSfs(cyExp11BitmapPtr, cyExp11BitmapData.Stride, maxColorBitmap1Ptr, maxColorBitmap1Data.Stride, sourceSize, 0);

				FastBitmap minColorBitmap1 = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
				var minColorBitmap1Data = minColorBitmap1.Bits;
				IntPtr minColorBitmap1Ptr = FastBitmap.GetPointer(minColorBitmap1Data, source1Offset.X, source1Offset.Y);
				// Likewise yields min(R,G,B).
				Intel.Ipp.ippiAdd_8u_C1RSfs(mschlExpBitmapPtr, mschlExpBitmapData.Stride, mscExp11BitmapPtr, mscExp11BitmapData.Stride, minColorBitmap1Ptr, minColorBitmap1Data.Stride, sourceSize, 0);
				Intel.Ipp.ippiAdd_8u_C1IRSfs(ycExp11BitmapPtr, ycExp11BitmapData.Stride, minColorBitmap1Ptr, minColorBitmap1Data.Stride, sourceSize, 0);

				// deltaColor = maxColor - minColor
				FastBitmap deltaColorBitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
				var deltaColorBitmapData = deltaColorBitmap.Bits;
				IntPtr deltaColorBitmapPtr = FastBitmap.GetPointer(deltaColorBitmapData, source1Offset.X, source1Offset.Y);
				// IPP Sub subtracts its first operand from its second, so this is max minus min
				// and is never negative. Example: 200,100,50 gives 150; a gray pixel gives 0.
				Intel.Ipp.ippiSub_8u_C1RSfs(minColorBitmap1Ptr, minColorBitmap1Data.Stride, maxColorBitmap1Ptr, maxColorBitmap1Data.Stride, deltaColorBitmapPtr, deltaColorBitmapData.Stride, sourceSize, 0);

				FastBitmap cmykThreshBitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
				var cmykThreshBitmapData = cmykThreshBitmap.Bits;
				IntPtr cmykThreshBitmapPtr = FastBitmap.GetPointer(cmykThreshBitmapData, source1Offset.X, source1Offset.Y);
				// The default 0.24 becomes 61.
				Byte ucrPerc = (byte)(ucrThresh * 255);
				// Spreads below ucrPerc become 0 and spreads above it become 255; a spread exactly
				// equal to ucrPerc keeps that value.
				Intel.Ipp.ippiThreshold_LTValGTVal_8u_C1R(deltaColorBitmapPtr, deltaColorBitmapData.Stride, cmykThreshBitmapPtr, cmykThreshBitmapData.Stride, sourceSize, ucrPerc, 0, ucrPerc, 255);

				FastBitmap k8Bitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
				var k8BitmapData = k8Bitmap.Bits;
				IntPtr k8BitmapPtr = FastBitmap.GetPointer(k8BitmapData, source1Offset.X, source1Offset.Y);
				// ORing with the maximum makes any spread of 255 produce 255, and a spread of 0
				// produce the maximum itself. Example: 200,100,50 gives 255; gray 100 gives 100.
				Intel.Ipp.ippiOr_8u_C1R(cmykThreshBitmapPtr, cmykThreshBitmapData.Stride, maxColorBitmap1Ptr, maxColorBitmap1Data.Stride, k8BitmapPtr, k8BitmapData.Stride, sourceSize);
				// With NegativeK false the output is 255 minus the value, so the colourful pixel
				// above gets 0 and gray 100 gets 155.
				if (negativeK)
					Intel.Ipp.ippiCopy_8u_C1R(k8BitmapPtr, k8BitmapData.Stride, resPtr, result.Stride, sourceSize);
				else
					Intel.Ipp.ippiNot_8u_C1R(k8BitmapPtr, k8BitmapData.Stride, resPtr, result.Stride, sourceSize);

				k8Bitmap.Dispose();
				cmykThreshBitmap.Dispose();
				maxColorBitmap1.Dispose();
				minColorBitmap1.Dispose();
				deltaColorBitmap.Dispose();
			} else {
				FastBitmap k8Bitmap = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
				var k8BitmapData = k8Bitmap.Bits;
				IntPtr k8BitmapPtr = FastBitmap.GetPointer(k8BitmapData, source1Offset.X, source1Offset.Y);
				// Without UCR the value is just max(R,G,B); for example 200,100,50 gives 200,
				// which is written as 55 unless NegativeK is set.
				Intel.Ipp.ippiAdd_8u_C1RSfs(cmExp11BitmapPtr, cmExp11BitmapData.Stride, nmExp12BitmapPtr, nmExp12BitmapData.Stride, k8BitmapPtr, k8BitmapData.Stride, sourceSize, 0);
				Intel.Ipp.ippiAdd_8u_C1IRSfs(cyExp11BitmapPtr, cyExp11BitmapData.Stride, k8BitmapPtr, k8BitmapData.Stride, sourceSize, 0);
				if (negativeK)
					Intel.Ipp.ippiCopy_8u_C1R(k8BitmapPtr, k8BitmapData.Stride, resPtr, result.Stride, sourceSize);
				else
					Intel.Ipp.ippiNot_8u_C1R(k8BitmapPtr, k8BitmapData.Stride, resPtr, result.Stride, sourceSize);
				k8Bitmap.Dispose();
			}

			mschlExpBitmap.Dispose();
			mscExp11Bitmap.Dispose();
			ycExp11Bitmap.Dispose();
			cmExp11Bitmap.Dispose();
			nmExp12Bitmap.Dispose();
			cyExp11Bitmap.Dispose();
			rChannel.Dispose();
			gChannel.Dispose();
			bChannel.Dispose();
		}

		#endregion
	}
}
