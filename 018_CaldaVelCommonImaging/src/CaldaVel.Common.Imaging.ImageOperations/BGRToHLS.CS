using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public class BGRToHLS : ImageOperationBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public BGRToHLS()
		{}

		/// <summary>
		/// Operation type
		/// </summary>
		public override ImageOpOperandsType OperandsType
		{
			get
			{
				return ImageOpOperandsType.Unary;
			}
		}

		/// <summary>
		/// Result type
		/// </summary>
		public override ImageOpResultType ResultType
		{
			get
			{
				return ImageOpResultType.Image;
			}
		}

		/// <summary>
		/// Type of operation
		/// </summary>
		public override ImageOpOperationType OperationType
		{
			get
			{
				return ImageOpOperationType.PixelFormat;
			}
		}


		/// <summary>
		/// Implement the operation
		/// </summary>
		/// <param name="source1"></param>
		/// <param name="source2"></param>
		/// <param name="sourceSize"></param>
		/// <param name="source1Offset"></param>
		/// <param name="source2Offset"></param>
		/// <param name="result"></param>
		/// <param name="resultOffset"></param>
		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
		{
			ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);
		}


		/// <summary>
		/// This is a static version of the ExecuteImpl that can be called
		/// by other image op classes as well as being used internally.
		/// </summary>
		/// <param name="source1"></param>
		/// <param name="source2"></param>
		/// <param name="sourceSize"></param>
		/// <param name="source1Offset"></param>
		/// <param name="source2Offset"></param>
		/// <param name="result"></param>
		/// <param name="resultOffset"></param>
		public static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize,
			Point source1Offset, Point source2Offset,
			BitmapData result, Point resultOffset)
		{

			if (source1.PixelFormat != PixelFormat.Format24bppRgb)
				throw new CaldaVelException("Source image must be a color (24-bit) image.");
			if (result.PixelFormat != PixelFormat.Format24bppRgb)
				throw new CaldaVelException("Result image must be a color (24-bit) image.");

			IntPtr ptrSource1 = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
			IntPtr ptrResult = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);
			int[] channelMap = { 2, 1, 0 };

			Ipp.ippiSwapChannels_8u_C3IR(ptrSource1, source1.Stride, sourceSize, channelMap);
			Ipp.ippiRGBToHLS_8u_C3R(ptrSource1, source1.Stride, ptrResult, result.Stride, sourceSize);
			Ipp.ippiSwapChannels_8u_C3IR(ptrSource1, source1.Stride, sourceSize, channelMap);
		}
	}
}
