/*
 * Converts a 24-bit region holding HLS values to colour bytes in BGR order, writing into result at
 * resultOffset. IPP first converts HLS to RGB into the result, then the channel order of each
 * result pixel is reversed in place. Source and result must both be 24bppRgb, and the result area
 * must have room for sourceSize pixels.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common.Imaging.Intel;
using static CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public class HLSToBGR : ImageOperationBase
	{
        #region Constructors

        public HLSToBGR()
		{
		}

		#endregion


		#region ImageOperationBase implementation

		public override ImageOpOperandsType OperandsType
		{
			get
			{
				return ImageOpOperandsType.Unary;
			}
		}

		public override ImageOpResultType ResultType
		{
			get
			{
				return ImageOpResultType.Image;
			}
		}

		public override ImageOpOperationType OperationType
		{
			get
			{
				return ImageOpOperationType.PixelFormat;
			}
		}


        public unsafe override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
		{
			ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);
		}

		#endregion


		public unsafe static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
		{
			if (source1.PixelFormat != PixelFormat.Format24bppRgb)
			{
				throw new CaldaVelException("Source image must be a color (24-bit) image.");
			}

			if (result.PixelFormat != PixelFormat.Format24bppRgb)
			{
				throw new CaldaVelException("Result image must be a color (24-bit) image.");
			}

            // Both pointers include their offsets, so the region can sit anywhere in either
            // bitmap.
            IntPtr pSource1 = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
            IntPtr pResult = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

            Ipp.ippiHLSToRGB_8u_C3R(pSource1, source1.Stride, pResult, result.Stride, sourceSize);

            // Change color schema from RGB to BGR
            int[] dstOrder = { 2, 1, 0 };
            // Order {2,1,0} swaps the first and third bytes of each result pixel in place; the
            // middle channel stays put.
            Ipp.ippiSwapChannels_8u_C3IR(pResult, result.Stride, sourceSize, dstOrder);
		}
	}
}
