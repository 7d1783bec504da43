/*
 * Extracts one 8-bit plane from a 24-bit BGR image through Intel IPP's ippiColorToGray, either a
 * chosen channel or a weighted luminance. The Bitmap overloads create a gray destination when
 * needed, bracket the work with Util.Begin and Util.End, and call the matching BitmapData
 * overload.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOp
{
	public class Coi
	{
		public Coi() { }

		public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi)
		{
			BitmapData srcBmpData = null;
			BitmapData dstBmpData = null;
			checkDstBmp(srcBmp, ref dstBmp);
			try
			{
				Util.Begin(
					srcBmp, ref srcRoi, out srcBmpData,
					dstBmp, ref dstRoi, out dstBmpData);

				Execute(
					srcBmpData, srcRoi, srcRoi,
					dstBmpData, dstRoi, dstRoi);
			}
			finally
			{
				Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData);
			}
		}

		public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi, int Channel)
		{
			BitmapData srcBmpData = null;
			BitmapData dstBmpData = null;
			checkDstBmp(srcBmp, ref dstBmp);
			try
			{
				Util.Begin(
					srcBmp, ref srcRoi, out srcBmpData,
					dstBmp, ref dstRoi, out dstBmpData);

				Execute(
					srcBmpData, srcRoi, srcRoi,
					dstBmpData, dstRoi, dstRoi, Channel);
			}
			finally
			{
				Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData);
			}
		}

		public static void Execute(
			BitmapData srcBmpData,
			Rectangle srcRoi, Rectangle srcExecRoi,
			BitmapData dstBmpData,
			Rectangle dstRoi, Rectangle dstExecRoi)
		{
			// Weights are listed in B, G, R byte order, so red gets 0.299, green 0.587 and blue
			// 0.114.
			float[] coef = { 0.114F, 0.587F, 0.299F };

			IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
			IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);
			// Only Format24bppRgb is handled; any other format leaves the destination unwritten.
			switch (srcBmpData.PixelFormat)
			{
				/*
				 * Grayscale image from a 24-bit color image
				 */
				case PixelFormat.Format24bppRgb:
					Ipp.ippiColorToGray_8u_C3C1R(srcPtr, srcBmpData.Stride,
						dstPtr, dstBmpData.Stride, srcExecRoi.Size, coef);
					break;
			}
		}

		public static void Execute(
			BitmapData srcBmpData,
			Rectangle srcRoi, Rectangle srcExecRoi,
			BitmapData dstBmpData,
			Rectangle dstRoi, Rectangle dstExecRoi, int Channel)
		{

			float[] coef = new float[3];

			// An out-of-range channel falls back to 0, the blue byte.
			if (Channel > 2 || Channel < 0)
				Channel = 0;

			// A single weight of 1.0 with the others at 0 copies that channel unchanged; Channel 2
			// gives { 0, 0, 1 }, the red byte.
			coef[Channel] = 1.0F;

			IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
			IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);
			switch (srcBmpData.PixelFormat)
			{
				/*
				 * Grayscale image from a 24-bit color image
				 */
				case PixelFormat.Format24bppRgb:
					Ipp.ippiColorToGray_8u_C3C1R(srcPtr, srcBmpData.Stride,
						dstPtr, dstBmpData.Stride, srcExecRoi.Size, coef);
					break;
			}
		}

		/// <summary>
		/// Only fills in a null destination: an 8-bit bitmap with the source's size and resolution
		/// and a linear gray palette.
		/// </summary>
		private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
		{
			if (dstBmp == null)
			{
				dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, PixelFormat.Format8bppIndexed);
				dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution);
				ColorPalette palette = dstBmp.Palette;
				for (int i = 0; i < 256; i++)
					palette.Entries[i] = Color.FromArgb(i, i, i);

				dstBmp.Palette = palette;
			}
		}
	}
}
