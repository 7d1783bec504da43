/*
 * Computes the mean and standard deviation of pixel values per channel with IPP. It works on a
 * locked Bitmap or on a sub-region of already locked data. Result arrays are reused when given and
 * allocated otherwise: three entries for 24-bit images, one for 8-bit indexed. Any other format
 * sets both arrays to null.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOp
{
    public class MeanStdDev
    {
        #region Constructor and Destructor
        public MeanStdDev()
        {
        }
        #endregion

        #region Methods

        public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref double[] mean, ref double[] stdDev)
        {
            BitmapData srcBmpData = null;

            try
            {
                Util.Begin(srcBmp, ref srcRoi, out srcBmpData);
                Execute(srcBmpData, srcRoi, srcRoi, ref mean, ref stdDev);
            }
            finally
            {
                Util.End(srcBmp, srcBmpData);
            }
        }

        public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi, ref double[] mean, ref double[] stdDev)
        {
            IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);

            switch (srcBmpData.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    // A caller-supplied array is written at indices 0 to 2 without a length check,
                    // so it needs at least three entries.
                    if (mean == null) mean = new double[3];
                    if (stdDev == null) stdDev = new double[3];
                    // IPP numbers the channel of interest from 1, so chan 1..3 fills indices 0..2.
                    // Index 0 is the first byte of each pixel, which in Format24bppRgb is blue, so
                    // the order is blue, green, red.
                    for (int chan = 1; chan <= 3; chan++)
                    {
                        Double lmean, lstdDev;
                        CaldaVel.Common.Imaging.Intel.Ipp.ippiMean_StdDev_8u_C3CR(srcPtr, srcBmpData.Stride, srcExecRoi.Size, chan, out lmean, out lstdDev);
                        mean[chan - 1] = lmean;
                        stdDev[chan - 1] = lstdDev;
                    }
                    break;
                case PixelFormat.Format8bppIndexed:
                    if (mean == null) mean = new double[1];
                    if (stdDev == null) stdDev = new double[1];
                    Double lmean2, lstdDev2;
                    CaldaVel.Common.Imaging.Intel.Ipp.ippiMean_StdDev_8u_C1R(srcPtr, srcBmpData.Stride, srcExecRoi.Size, out lmean2, out lstdDev2);
                    mean[0] = lmean2;
                    stdDev[0] = lstdDev2;
                    break;
                default:
                    mean = null;
                    stdDev = null;
                    break;
            }
        }

        #endregion
    }
}
