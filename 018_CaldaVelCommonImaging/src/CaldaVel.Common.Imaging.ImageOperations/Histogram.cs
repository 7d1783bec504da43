/*
 * Counts, through the Intel IPP even-bin histogram routines, how often each byte value occurs in a
 * region of a locked bitmap. The instance method hands its Data field by reference to the static
 * one, so the first run allocates the bin arrays and keeps them in Data. The static method picks
 * the one- or three-channel routine by pixel format and throws for any other format.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public class Histogram : ImageOperationBase
	{
		#region default Procedures

		public override ImageOpOperandsType OperandsType
		{
			get	{ return ImageOpOperandsType.Unary; }
		}

		public override ImageOpResultType ResultType
		{
			get	{ return ImageOpResultType.Other; }
		}

		public override ImageOpOperationType OperationType
		{
			get { return ImageOpOperationType.None; }
		}

		#endregion
		private const int HistSize = 256;
		public Histogram()
		{			
		}

		private int[][] m_Data;
		public int[][] Data
		{
			get	{	return m_Data; }
			set { m_Data = value; }
		}

		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
		{
			ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, ref m_Data);
		}

		public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, ref int[][] histogram)
		{
			IntPtr p = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
			switch (source1.PixelFormat)
			{
				case PixelFormat.Format24bppRgb:
				{
					// An array already passed in is kept as it is, and the length of its first row
					// sets the bin count.
					if (histogram == null)
					{
                        histogram = new int[][] { new int[HistSize], new int[HistSize], new int[HistSize] };
					}
					// Passing Length + 1 levels from 0 to Length gives one bin per byte value, 0
					// to 255, and the stride lets the routine skip row padding. In 24bpp data the
					// bytes lie blue, green, red, so row 0 counts blue.
					Ipp.ippiHistogramEven_8u_C3R(p, source1.Stride, sourceSize, histogram,histogram[0].Length + 1, 0, histogram[0].Length);
					break;
				}
				case PixelFormat.Format8bppIndexed:
				{
					if (histogram == null)
					{
                        histogram = new int[][] { new int[HistSize] };
					}
					// These are counts of palette indices, not of the colours the indices map to.
					Ipp.ippiHistogramEven_8u_C1R(p, source1.Stride, sourceSize, histogram,histogram[0].Length + 1, 0, histogram[0].Length);
					break;
				}
                default:
                    throw new CaldaVelException("Unsupported pixel type {0} in Histogram image operation", new object[] { source1.PixelFormat });
            }
		}
	}
}
