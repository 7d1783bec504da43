/*
 * Counts pixel values per channel into 256 bins with the IPP even-histogram functions. It works
 * either on a Bitmap, locked read-only and unlocked afterwards, or on already locked BitmapData
 * and a sub-region. A caller-supplied result array is reused; otherwise three arrays are allocated
 * for 24-bit images and one for 8-bit indexed images.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOp
{
    public class Histogram
    {
        #region Constants

        private const Int32 HistSize = 256;

        #endregion

        #region Constructor and Destructor

        public Histogram()
        {
        }

        #endregion

        #region Methods

        public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref int[][] histogram)
        {
            BitmapData srcBmpData = null;

            try
            {
                Util.Begin(srcBmp, ref srcRoi, out srcBmpData);
                Execute(srcBmpData, srcRoi, srcRoi, ref histogram);
            }
            finally
            {
                Util.End(srcBmp, srcBmpData);
            }
        }

        /// <summary>
        /// For any other pixel format, histogram is set to null, even if the caller passed an
        /// array.
        /// </summary>
        public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi, ref int[][] histogram)
        {
            IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);

            switch (srcBmpData.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    if (histogram == null) histogram = new int[3][] { new int[HistSize], new int[HistSize], new int[HistSize] };
                    // The level count is one more than the bin count. With 256-entry arrays this
                    // gives boundaries 0 through 256, so each byte value lands in its own bin. The
                    // three arrays follow byte order in memory, which for Format24bppRgb is blue,
                    // green, red.
                    CaldaVel.Common.Imaging.Intel.Ipp.ippiHistogramEven_8u_C3R(srcPtr, srcBmpData.Stride, srcExecRoi.Size, histogram, histogram[0].Length + 1, 0, histogram[0].Length);
                    break;
                case PixelFormat.Format8bppIndexed:
                    if (histogram == null) histogram = new int[1][] { new int[HistSize] };
                    CaldaVel.Common.Imaging.Intel.Ipp.ippiHistogramEven_8u_C1R(srcPtr, srcBmpData.Stride, srcExecRoi.Size, histogram, histogram[0].Length + 1, 0, histogram[0].Length);
                    break;
                default:
                    histogram = null;
                    break;
            }
        }
        #endregion
    }
}
