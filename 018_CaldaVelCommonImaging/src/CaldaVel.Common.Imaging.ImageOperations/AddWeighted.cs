/*
 * Blends an 8-bit single-channel image into a float accumulator stored in a Format32bppRgb bitmap,
 * using IPP's in-place weighted add. The static ExecuteImpl requires source1 to be 8bpp indexed
 * and both source2 and result to be Format32bppRgb. Unless source2 is result, it first brings
 * source2's region into result through Copy.Execute. It then accumulates source1 onto result with
 * weight alpha.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;

using CaldaVel.Common.Imaging.ImageOp;
using static CaldaVel.Common.Imaging.Intel.Ipp;
using Ippi = CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public class AddWeighted : ImageOperationBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public AddWeighted()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public AddWeighted(float alpha)
		{
			m_Alpha = alpha;
		}

		/// <summary>
		/// Weight given to source1 in the blend. The default of 1 makes the result region equal
		/// source1's bytes as floats.
		/// </summary>
		float m_Alpha = 1;
		public float Alpha
		{
			get
			{
				return m_Alpha;
			}
			set
			{
				m_Alpha = value;
			}
		}

		public override ImageOpOperandsType OperandsType
		{
			get { return ImageOpOperandsType.Binary; }
		}

		public override ImageOpResultType ResultType
		{
			get { return ImageOpResultType.Image; }
		}

		public override ImageOpOperationType OperationType
		{
			get { return ImageOpOperationType.PixelData; }
		}

		/// <summary>
		/// The result format is fixed whatever the inputs are, because each 32-bit pixel holds one
		/// float.
		/// </summary>
		protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset)
		{
			return PixelFormat.Format32bppRgb;
		}

		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
		{
			ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, Alpha);
		}

		public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, float alpha)
		{
			if (source1.PixelFormat != PixelFormat.Format8bppIndexed || source2.PixelFormat != PixelFormat.Format32bppRgb || result.PixelFormat != PixelFormat.Format32bppRgb)
				throw new CaldaVelException("Pixel formats do not match for operands and result in AddWeighted image operation");

			// Skipped when source2 is result, because the accumulator values are then already in
			// place at resultOffset.
			if (source2 != result) //  Avoid unnecessary duplicate instance
				Copy.Execute(source2, new Rectangle(0, 0, source2.Width, source2.Height), new Rectangle(source2Offset, sourceSize), 
				result, new Rectangle(0, 0, result.Width, result.Height), new Rectangle(resultOffset, sourceSize));

			IntPtr source1Pointer = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
			IntPtr resultPointer = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

			switch (source1.PixelFormat)
			{
				case PixelFormat.Format8bppIndexed:
					// Each float becomes dst * (1 - alpha) + src * alpha. For example, dst 100,
					// src 200 and alpha 0.25 give 125.
					Ippi.ippiAddWeighted_8u32f_C1IR(source1Pointer, source1.Stride, resultPointer, result.Stride, sourceSize, alpha);
					break;
				default:
					throw new CaldaVelException("Unsupported pixel type {0} in AddWeighted image operation", source1.PixelFormat);
			}
		}
	}
}
