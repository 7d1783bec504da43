/*
 * Compares two images pixel by pixel with Intel IPP and writes a mask that is 255 where the
 * condition holds and 0 elsewhere. Compare takes the condition as an Ipp.CompareType, while
 * CompareGT fixes it to greater-than; otherwise the two classes follow the same steps. Their
 * Bitmap overloads create a gray destination from the first source when needed, lock all three
 * images through Util.Begin, run the BitmapData overload and release the images in Util.End.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOp
{
	public class Compare
	{
		public Compare() { }

		/// <summary>
		/// The destination is sized from src1Bmp only, so src2Bmp and the destination need to cover
		/// at least src1Roi.
		/// </summary>
		public static void Execute(Bitmap src1Bmp, Rectangle src1Roi,
			Bitmap src2Bmp, Rectangle src2Roi,
			ref Bitmap dstBmp, Rectangle dstRoi, Ipp.CompareType Cmp)
		{
			BitmapData src1BmpData = null;
			BitmapData src2BmpData = null;
			BitmapData dstBmpData = null;
			checkDstBmp(src1Bmp, ref dstBmp);
			try
			{
				Util.Begin(
					src1Bmp, ref src1Roi, out src1BmpData,
					src2Bmp, ref src2Roi, out src2BmpData,
					dstBmp, ref dstRoi, out dstBmpData);

				Execute(
					src1BmpData, src1Roi, src1Roi,
					src2BmpData, src2Roi, src2Roi,
					dstBmpData, dstRoi, dstRoi, Cmp);
			}
			finally
			{
				Util.End(src1Bmp, src1BmpData, src2Bmp, src2BmpData, dstBmp, dstBmpData);
			}
		}


		/// <summary>
		/// src1ExecRoi alone sets the processed size, and Util.ExecutePtr gives the start pointer
		/// for each image's ROI pair. The first source's pixel format picks the IPP routine. 1-bit
		/// images are accepted but leave the destination as it was, and formats not listed do the
		/// same.
		/// </summary>
		public static void Execute(

			BitmapData src1BmpData,
			Rectangle src1Roi, Rectangle src1ExecRoi,
			BitmapData src2BmpData,
			Rectangle src2Roi, Rectangle src2ExecRoi,
			BitmapData dstBmpData,
			Rectangle dstRoi, Rectangle dstExecRoi, Ipp.CompareType Cmp)
		{
			IntPtr src1Ptr = Util.ExecutePtr(src1BmpData, src1Roi, src1ExecRoi);
			IntPtr src2Ptr = Util.ExecutePtr(src2BmpData, src2Roi, src2ExecRoi);
			IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);
			switch (src1BmpData.PixelFormat)
			{
				case PixelFormat.Format1bppIndexed:
					break;
				case PixelFormat.Format8bppIndexed:
					/*
					 * Point Operation
					 */
					Ipp.ippiCompare_8u_C1R(src1Ptr, src1BmpData.Stride, src2Ptr, src2BmpData.Stride,
						dstPtr, dstBmpData.Stride, src1ExecRoi.Size, (int)Cmp);
					break;
				case PixelFormat.Format24bppRgb:
					/*
					 * Point Operation
					 */
					Ipp.ippiCompare_8u_C3R(src1Ptr, src1BmpData.Stride, src2Ptr, src2BmpData.Stride,
						dstPtr, dstBmpData.Stride, src1ExecRoi.Size, (int)Cmp);
					break;
			}
		}

		/// <summary>
		/// When the caller passes null, builds an 8-bit bitmap matching src1's size and resolution
		/// with a linear gray palette, so mask values 0 and 255 show as black and white.
		/// </summary>
		private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
		{
			if (dstBmp == null)
			{
				dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, PixelFormat.Format8bppIndexed);
				dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution);
				// If the dstBmp is grayscale, we must use gray colors for the palette
				// to avoid a palette using negative colors
				if (dstBmp.PixelFormat == PixelFormat.Format8bppIndexed)
				{
					ColorPalette palette = dstBmp.Palette;
					for (int i = 0; i < 256; i++)
					{
						palette.Entries[i] = Color.FromArgb(i, i, i);
					}
					dstBmp.Palette = palette;
				}

			}
		}
	}

	public class CompareGT
	{
		public CompareGT() { }

		/// <summary>
		/// Same flow as Compare.Execute with the condition fixed to GT, so a mask pixel is 255 only
		/// where src1 is strictly greater than src2.
		/// </summary>
		public static void Execute(Bitmap src1Bmp, Rectangle src1Roi,
			Bitmap src2Bmp, Rectangle src2Roi,
			ref Bitmap dstBmp, Rectangle dstRoi)
		{
			BitmapData src1BmpData = null;
			BitmapData src2BmpData = null;
			BitmapData dstBmpData = null;
			checkDstBmp(src1Bmp, ref dstBmp);
			try
			{
				Util.Begin(
					src1Bmp, ref src1Roi, out src1BmpData,
					src2Bmp, ref src2Roi, out src2BmpData,
					dstBmp, ref dstRoi, out dstBmpData);

				Execute(
					src1BmpData, src1Roi, src1Roi,
					src2BmpData, src2Roi, src2Roi,
					dstBmpData, dstRoi, dstRoi);
			}
			finally
			{
				Util.End(src1Bmp, src1BmpData, src2Bmp, src2BmpData, dstBmp, dstBmpData);
			}
		}

		/// <summary>
		/// Pointer setup and format dispatch mirror Compare's BitmapData overload; only the fixed
		/// GT condition differs.
		/// </summary>
		public static void Execute(

			BitmapData src1BmpData,
			Rectangle src1Roi, Rectangle src1ExecRoi,
			BitmapData src2BmpData,
			Rectangle src2Roi, Rectangle src2ExecRoi,
			BitmapData dstBmpData,
			Rectangle dstRoi, Rectangle dstExecRoi)
		{
			IntPtr src1Ptr = Util.ExecutePtr(src1BmpData, src1Roi, src1ExecRoi);
			IntPtr src2Ptr = Util.ExecutePtr(src2BmpData, src2Roi, src2ExecRoi);
			IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);
			switch (src1BmpData.PixelFormat)
			{
				case PixelFormat.Format1bppIndexed:
					break;
				case PixelFormat.Format8bppIndexed:
					/*
					 * Point Operation
					 */
					Ipp.ippiCompare_8u_C1R(src1Ptr, src1BmpData.Stride, src2Ptr, src2BmpData.Stride,
						dstPtr, dstBmpData.Stride, src1ExecRoi.Size, (int)Ipp.CompareType.GT);
					break;
				case PixelFormat.Format24bppRgb:
					/*
					 * Point Operation
					 */
					Ipp.ippiCompare_8u_C3R(src1Ptr, src1BmpData.Stride, src2Ptr, src2BmpData.Stride,
						dstPtr, dstBmpData.Stride, src1ExecRoi.Size, (int)Ipp.CompareType.GT);
					break;
			}
		}

		private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
		{
			if (dstBmp == null)
			{
				dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, PixelFormat.Format8bppIndexed);
				dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution);
				// If the dstBmp is grayscale, we must use gray colors for the palette
				// to avoid a palette using negative colors
				if (dstBmp.PixelFormat == PixelFormat.Format8bppIndexed)
				{
					ColorPalette palette = dstBmp.Palette;
					for (int i = 0; i < 256; i++)
					{
						palette.Entries[i] = Color.FromArgb(i, i, i);
					}
					dstBmp.Palette = palette;
				}

			}
		}
	}
}
