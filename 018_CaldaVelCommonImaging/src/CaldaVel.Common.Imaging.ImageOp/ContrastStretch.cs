/*
 * Stretches contrast by building a histogram of the execution ROI and finding dark and light
 * cut-offs that clip the given fractions of pixels at each end. It then maps the range between the
 * cut-offs linearly onto 0..255 with LutLinear. 8-bit images use their own histogram. 24-bit
 * images use the histogram of a temporary grayscale copy and apply the resulting table to the
 * color data through LutLinear. Other formats throw.
 */
using System.Drawing;
using System.Drawing.Imaging;


namespace CaldaVel.Common.Imaging.ImageOp
{
	public class ContrastStretch
	{
		public ContrastStretch() { }

		/// <summary>
		/// blackThreshold and whiteThreshold are fractions of the ROI's pixel count, such as 0.01
		/// for one percent.
		/// </summary>
		public static void Execute(
			Bitmap srcBmp,
			Rectangle srcRoi,
			ref Bitmap dstBmp,
			Rectangle dstRoi,
			float blackThreshold,
			float whiteThreshold)
		{

			checkDstBmp(srcBmp, ref dstBmp);
			BitmapData srcBmpData = null;
			BitmapData dstBmpData = null;
			try
			{
				Util.Begin(
					srcBmp, ref srcRoi, out srcBmpData,
					dstBmp, ref dstRoi, out dstBmpData);

				Execute(
					srcBmpData, srcRoi, srcRoi,
					dstBmpData, dstRoi, dstRoi,
					blackThreshold, whiteThreshold);
			}
			finally
			{
				Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData);
			}
		}

		public static void Execute(
			BitmapData srcBmpData,
			Rectangle srcRoi,
			Rectangle srcExecRoi,
			BitmapData dstBmpData,
			Rectangle dstRoi,
			Rectangle dstExecRoi,
			float blackThreshold,
			float whiteThreshold)
		{

			switch (srcBmpData.PixelFormat)
			{
				case PixelFormat.Format24bppRgb:
					ExecuteBGR(srcBmpData, srcRoi, srcExecRoi, dstBmpData, dstRoi, dstExecRoi, blackThreshold, whiteThreshold);
					break;
				case PixelFormat.Format8bppIndexed:
					ExecuteGray(srcBmpData, srcRoi, srcExecRoi, dstBmpData, dstRoi, dstExecRoi, blackThreshold, whiteThreshold);
					break;
				default:
					throw new CaldaVel.Common.CaldaVelException("Unsupported pixel format ({0}) for ContrastStretch image operation", new object[] { srcBmpData.PixelFormat.ToString() });
			}
		}

		private static void ExecuteGray(
			BitmapData srcBmpData,
			Rectangle srcRoi,
			Rectangle srcExecRoi,
			BitmapData dstBmpData,
			Rectangle dstRoi,
			Rectangle dstExecRoi,
			float blackThreshold,
			float whiteThreshold)
		{
			int[][] histogram = null;
			Histogram.Execute(srcBmpData, srcRoi, srcExecRoi, ref histogram);
			int[] values;
			int[] levels;
			// Row 0 is the only histogram row used for 8-bit data.
			ComputeLut(srcExecRoi, histogram, 0, blackThreshold, whiteThreshold, out values, out levels);
			LutLinear.Execute(srcBmpData, srcRoi, srcExecRoi, dstBmpData, dstRoi, dstExecRoi, values, levels);

		}

		private static void ExecuteBGR(
			BitmapData srcBmpData,
			Rectangle srcRoi,
			Rectangle srcExecRoi,
			BitmapData dstBmpData,
			Rectangle dstRoi,
			Rectangle dstExecRoi,
			float blackThreshold,
			float whiteThreshold)
		{
			// The temporary gray copy has the full source size, so srcRoi and srcExecRoi address
			// the same pixels in it. It is freed as soon as the histogram is taken because only
			// the counts are needed.
			FastBitmap srcBmp = new FastBitmap(srcBmpData.Width, srcBmpData.Height, PixelFormat.Format8bppIndexed);
			BgrToGray.Execute(srcBmpData, srcRoi, srcExecRoi, srcBmp.Bits, srcRoi, srcExecRoi);
			int[][] histogram = null;
			Histogram.Execute(srcBmp.Bits, srcRoi, srcExecRoi, ref histogram);

			srcBmp.Dispose();
			srcBmp = null;

			// This cut-off search and table build repeat ComputeLut on histogram row 0.
			int total_b = (int)((float)srcExecRoi.Width * (float)srcExecRoi.Height * blackThreshold);
			int inc_b = 0;
			int value_b = -1;
			do
			{
				value_b++;
				inc_b += histogram[0][value_b];
			}
			while (inc_b < total_b);

			int total_w = (int)((float)srcExecRoi.Width * (float)srcExecRoi.Height * whiteThreshold);
			int inc_w = 0;
			int value_w = 256;
			do
			{
				value_w--;
				inc_w += histogram[0][value_w];
			}
			while (inc_w < total_w);


			int[] levels = new int[256];
			int[] values = new int[256];

			for (int i = 0; i < 256; i++)
			{
				levels[i] = i;
				if (i <= value_b)
				{
					values[i] = 0;
				}
				else if (i >= value_w)
				{
					values[i] = 255;
				}
				else
				{
					values[i] = ((i - value_b) * 255) / (value_w - value_b);
				}
			}

			LutLinear.Execute(srcBmpData, srcRoi, srcExecRoi, dstBmpData, dstRoi, dstExecRoi, values, levels);

		}

		/// <summary>
		/// The dark walk adds counts from level 0 upward until the running sum reaches total_b; the
		/// light walk does the same from 255 downward. Example: a 100 x 100 ROI with blackThreshold
		/// 0.01 gives total_b = 100, and counts 40, 30, 50 at levels 0..2 reach 120 at level 2, so
		/// value_b = 2. The do-while runs at least once, so a threshold of 0 still gives value_b =
		/// 0 and value_w = 255. The sum must be able to reach its target, otherwise the walk
		/// indexes past the array and throws.
		/// </summary>
		private static void ComputeLut(Rectangle roi, int[][] histogram, int channelIndex, float blackThreshold, float whiteThreshold, out int[] values, out int[] levels)
		{
			int total_b = (int)((float)roi.Width * (float)roi.Height * blackThreshold);
			int inc_b = 0;
			int value_b = -1;
			do
			{
				value_b++;
				inc_b += histogram[channelIndex][value_b];
			}
			while (inc_b < total_b);

			int total_w = (int)((float)roi.Width * (float)roi.Height * whiteThreshold);
			int inc_w = 0;
			int value_w = 256;
			do
			{
				value_w--;
				inc_w += histogram[channelIndex][value_w];
			}
			while (inc_w < total_w);


			levels = new int[256];
			values = new int[256];

			// Levels at or below value_b map to 0 and levels at or above value_w map to 255. The
			// middle branch runs only when value_b < i < value_w, so value_w - value_b is at least
			// 2 and the division never hits zero; if the cut-offs cross, every level becomes 0 or
			// 255. With value_b = 2 and value_w = 250, level 126 maps to 124 * 255 / 248 = 127.
			for (int i = 0; i < 256; i++)
			{
				levels[i] = i;
				if (i <= value_b)
				{
					values[i] = 0;
				}
				else if (i >= value_w)
				{
					values[i] = 255;
				}
				else
				{
					values[i] = ((i - value_b) * 255) / (value_w - value_b);
				}
			}
		}

		/// <summary>
		/// Unlike the other operations, the new destination copies the source pixel format, so
		/// color stays color; only an 8-bit result gets the gray palette.
		/// </summary>
		private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
		{
			if (dstBmp == null)
			{
				dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat);
				dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution);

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
