using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public class ColorToGray : ImageOperationBase
	{
		public ColorToGray()
		{
		}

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
		/// We should know this during initialization
		/// </summary>
		/// <param name="source1"></param>
		/// <param name="source2"></param>
		/// <param name="sourceSize"></param>
		/// <param name="resultOffset"></param>
		/// <returns></returns>
		protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset)
		{
			return PixelFormat.Format8bppIndexed;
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
			if (result.PixelFormat != PixelFormat.Format8bppIndexed)
				throw new CaldaVelException("Result image must be a gray (8-bit) image.");

			float[] colorConvFactors = { 0.114f, 0.587f, 0.299f };
			IntPtr ptrSource1 = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
			IntPtr ptrResult = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

			Ipp.ippiColorToGray_8u_C3C1R(ptrSource1, source1.Stride, ptrResult, result.Stride, sourceSize, colorConvFactors);
		}
	}
}
