/*
 * Begin fills empty ROIs with the full bitmap size and locks one, two or three bitmaps, sources
 * read-only and the destination read-write, each in its own pixel format. End unlocks only what
 * was locked. ExecutePtr turns a sub-region of locked data into a start pointer for IPP. The rest
 * work on 256-bin histograms: statistics, iterative thresholding, smoothing, normalising,
 * rebinning and contrast stretching.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
    public class Util
    {
        #region Methods

        /// <summary>
        /// Rectangle.IsEmpty holds only when X, Y, Width and Height are all zero, so
        /// Rectangle.Empty selects the whole bitmap and only the size needs filling. The widened
        /// ROI goes back to the caller through ref.
        /// </summary>
        public static void Begin(Bitmap srcBmp, ref Rectangle srcRoi,
                                 out BitmapData srcBmpData)
        {
            if (srcRoi.IsEmpty)
            {
                srcRoi.Width = srcBmp.Width;
                srcRoi.Height = srcBmp.Height;
            }

            srcBmpData = srcBmp.LockBits(srcRoi, ImageLockMode.ReadOnly, srcBmp.PixelFormat);
        }

        public static void Begin(Bitmap srcBmp, ref Rectangle srcRoi, out BitmapData srcBmpData, 
                                 Bitmap dstBmp, ref Rectangle dstRoi, out BitmapData dstBmpData)
        {
            if (srcRoi.IsEmpty)
            {
                srcRoi.Width = srcBmp.Width;
                srcRoi.Height = srcBmp.Height;
            }

            if (dstRoi.IsEmpty)
            {
                dstRoi.Width = dstBmp.Width;
                dstRoi.Height = dstBmp.Height;
            }

            srcBmpData = srcBmp.LockBits(srcRoi, ImageLockMode.ReadOnly, srcBmp.PixelFormat);
            dstBmpData = dstBmp.LockBits(dstRoi, ImageLockMode.ReadWrite, dstBmp.PixelFormat);
        }

        public static void Begin(Bitmap src1Bmp, ref Rectangle src1Roi, out BitmapData src1BmpData,
                                 Bitmap src2Bmp, ref Rectangle src2Roi, out BitmapData src2BmpData,
                                 Bitmap dstBmp, ref Rectangle dstRoi, out BitmapData dstBmpData)
        {
            if (src1Roi.IsEmpty)
            {
                src1Roi.Width = src1Bmp.Width;
                src1Roi.Height = src1Bmp.Height;
            }

            if (src2Roi.IsEmpty)
            {
                src2Roi.Width = src2Bmp.Width;
                src2Roi.Height = src2Bmp.Height;
            }

            if (dstRoi.IsEmpty)
            {
                dstRoi.Width = dstBmp.Width;
                dstRoi.Height = dstBmp.Height;
            }

            src1BmpData = src1Bmp.LockBits(src1Roi, ImageLockMode.ReadOnly, src1Bmp.PixelFormat);
            src2BmpData = src2Bmp.LockBits(src2Roi, ImageLockMode.ReadOnly, src2Bmp.PixelFormat);
            dstBmpData = dstBmp.LockBits(dstRoi, ImageLockMode.ReadWrite, dstBmp.PixelFormat);
        }

        public static void End(Bitmap srcBmp, BitmapData srcBmpData)
        {
            if (srcBmp != null && srcBmpData != null)
            {
                srcBmp.UnlockBits(srcBmpData);
            }
        }

        /// <summary>
        /// Begin writes its out parameters straight into the caller's variables. If locking the
        /// destination fails, the source data is set and the destination stays null, and the null
        /// checks unlock only what was locked.
        /// </summary>
        public static void End(Bitmap srcBmp, BitmapData srcBmpData, Bitmap dstBmp, BitmapData dstBmpData)
        {
            if (srcBmp != null && srcBmpData != null)
            {
                srcBmp.UnlockBits(srcBmpData);
            }

            if (dstBmp != null && dstBmpData != null)
            {
                dstBmp.UnlockBits(dstBmpData);
            }
        }

        public static void End(Bitmap src1Bmp, BitmapData src1BmpData, Bitmap src2Bmp, BitmapData src2BmpData,
            Bitmap dstBmp, BitmapData dstBmpData)
        {
            if (src1Bmp != null && src1BmpData != null)
            {
                src1Bmp.UnlockBits(src1BmpData);
            }

            if (src2Bmp != null && src2BmpData != null)
            {
                src2Bmp.UnlockBits(src2BmpData);
            }

            if (dstBmp != null && dstBmpData != null)
            {
                dstBmp.UnlockBits(dstBmpData);
            }
        }

        /// <summary>
        /// Applies the same empty-ROI rule as Begin to FastBitmap objects, without locking.
        /// </summary>
        public static void SetRoi(FastBitmap srcBmp, ref Rectangle srcRoi)
        {
            if (srcRoi.IsEmpty)
            {
                srcRoi.Width = srcBmp.Width;
                srcRoi.Height = srcBmp.Height;
            }
        }

        public static void SetRoi(FastBitmap srcBmp, ref Rectangle srcRoi,
                                  FastBitmap dstBmp, ref Rectangle dstRoi)
        {
            if (srcRoi.IsEmpty)
            {
                srcRoi.Width = srcBmp.Width;
                srcRoi.Height = srcBmp.Height;
            }

            if (dstRoi.IsEmpty)
            {
                dstRoi.Width = dstBmp.Width;
                dstRoi.Height = dstBmp.Height;
            }
        }

        public static void SetRoi(FastBitmap src1Bmp, ref Rectangle src1Roi, 
                                  FastBitmap src2Bmp, ref Rectangle src2Roi,
                                  FastBitmap dstBmp, ref Rectangle dstRoi)
        {
            if (src1Roi.IsEmpty)
            {
                src1Roi.Width = src1Bmp.Width;
                src1Roi.Height = src1Bmp.Height;
            }

            if (src2Roi.IsEmpty)
            {
                src2Roi.Width = src2Bmp.Width;
                src2Roi.Height = src2Bmp.Height;
            }

            if (dstRoi.IsEmpty)
            {
                dstRoi.Width = dstBmp.Width;
                dstRoi.Height = dstBmp.Height;
            }
        }

        /// <summary>
        /// Converts execRoi's offset inside the locked region into bytes: rows times Stride plus
        /// columns times bytes per pixel, estimated as Stride / Width with integer division. For
        /// 24-bit data of width 101, the stride 304 divided by 101 gives 3.
        /// </summary>
        public static IntPtr ExecutePtr(BitmapData srcBmpData, Rectangle srcRoi, Rectangle execRoi)
        {
            Point ulP = execRoi.Location - new Size(srcRoi.Location);
            return srcBmpData.Scan0 + ulP.Y * srcBmpData.Stride + ulP.X * (srcBmpData.Stride / srcBmpData.Width);
        }

        /// <summary>
        /// Weighted mean and population deviation of bin indices, from one pass over counts, sums
        /// and squares. Example: single counts at 10 and 20 give mean 15, mean square 250, variance
        /// 25, deviation 5. An empty histogram returns 0 and 0.
        /// </summary>
        public static void HistMeanStdDev(Int32[] hist, out double mean, out double stdDev)
        {
            Int64 thist = 0, tval = 0, tsqr = 0;

            for (int i = 0; i < hist.Length; i++)
            {
                thist += hist[i];
                tval += (Int64)hist[i] * i;
                tsqr += (Int64)hist[i] * (i * i);
            }

            if (thist == 0)
            {
                mean = 0;
                stdDev = 0;
                return;
            }

            mean = (1.0) * tval / thist;
            double dsqr = (1.0) * tsqr / thist;
            double mexp2 = mean * mean;
            double vari = dsqr - mexp2;
            stdDev = Math.Sqrt(vari);
        }

        public static void HistMeanStdDev(Int32[] hist, Int32 beg, Int32 end, out double mean, out double stdDev)
        {
            Int64 thist = 0, tval = 0, tsqr = 0;

            for (int i = beg; i < end; i++)
            {
                thist += hist[i];
                tval += (Int64)hist[i] * i;
                tsqr += (Int64)hist[i] * (i * i);
            }

            if (thist == 0)
            {
                mean = 0;
                stdDev = 0;
                return;
            }

            mean = (1.0) * tval / thist;
            double dsqr = (1.0) * tsqr / thist;
            double mexp2 = mean * mean;
            double vari = dsqr - mexp2;
            stdDev = Math.Sqrt(vari);
        }

        /// <summary>
        /// Computes the weighted mean index over [beg, end), rounded by adding 0.5 and truncating:
        /// counts at 10 and 13 give 11.5 + 0.5 = 12. An empty range gives 0, because the divisor is
        /// forced to 1.
        /// </summary>
        public static Int32 HistMean(Int32[] hist, Int32 beg, Int32 end)
        {
            double t1 = 0, t2 = 0;

            for (int i = beg; i < end; i++)
            {
                t1 += hist[i];
                t2 += (double)hist[i] * i;
            }

            if (t1 == 0) t1 = 1;
            double mean;
            mean = t2 / t1 + 0.5;

            return (Int32)mean;
        }

        /// <summary>
        /// Averages the class means below, and at or above, the threshold, rounding halves up; bins
        /// up to 255 are read.
        /// </summary>
        public static Int32 HistMeanIter(Int32[] hist, Int32 threshold)
        {
            Int32 mean1 = Util.HistMean(hist, 0, threshold);
            Int32 mean2 = Util.HistMean(hist, threshold, 256);
            return (mean1 + mean2 + 1) / 2;
        }

        /// <summary>
        /// Starting from the overall mean, the threshold is repeatedly replaced by the midpoint of
        /// the two class means until it stops changing. Example: single counts at 50 and 200 give
        /// 125, whose classes average 50 and 200, so 125 is returned. An overall mean of 0 returns
        /// 0 at once.
        /// </summary>
        public static Int32 HistIterThreshold(Int32[] hist)
        {
            Int32 mean1, mean2 = Util.HistMean(hist, 0, 256);
            for (mean1 = 0; mean1 != mean2; )
            {
                mean1 = mean2;
                mean2 = Util.HistMeanIter(hist, mean1);
            }
            return mean2;
        }

        /// <summary>
        /// The threshold bin itself is counted in the upper peak.
        /// </summary>
        public static void HistPeaksMeanStdDev(Int32[] hist,
            out double peak1Mean, out double peak1StdDev,
            out double peak2Mean, out double peak2StdDev)
        {
            Int32 threshold = Util.HistIterThreshold(hist);
            Util.HistMeanStdDev(hist, 0, threshold, out peak1Mean, out peak1StdDev);
            Util.HistMeanStdDev(hist, threshold, 256, out peak2Mean, out  peak2StdDev);
        }

        /// <summary>
        /// Runs n passes of a [1 2 1]/4 kernel, with [3 1]/4 at both ends. Each pass reads pa and
        /// writes pt, so all neighbours come from the previous pass; {0, 4, 0} becomes {1, 2, 1}.
        /// size must be at least 2.
        /// </summary>
        public static void GSmooth(ref int[] pa, int size, int n)
        {
            int i, j;
            int[] pt = new int[size];

            for (i = 0; i < size; i++)
            {
                pt[i] = pa[i];
            }

            for (j = 0; j < n; j++)
            {
                pt[0] = (3 * pa[0] + pa[1]) / 4;
                pt[size - 1] = (3 * pa[size - 1] + pa[size - 2]) / 4;
                for (i = 1; i < size - 1; i++)
                {
                    pt[i] = (pa[i - 1] + 2 * pa[i] + pa[i + 1]) / 4;
                }
                for (i = 0; i < size; i++)
                {
                    pa[i] = pt[i];
                }
            }
        }

        /// <summary>
        /// Scales so the largest entry becomes maxval, truncating: {2, 5, 10} with maxval 100 gives
        /// {20, 50, 100}. If no entry is positive, nothing changes.
        /// </summary>
        public static void GNormalize(ref int[] pa, int size, int maxval)
        {
            int i, val;
            int min = 0;

            val = -1;
            for (i = min; i < size - min; i++)
            {
                if (pa[i] > val)
                {
                    val = pa[i];
                }
            }

            if (val > 0)
            {
                for (i = 0; i < size; i++)
                {
                    pa[i] = (pa[i] * maxval) / val;
                }
            }
        }

        /// <summary>
        /// Each output bin is the average of nInBins / nOutBins consecutive inputs. For 256 inputs
        /// into 3 outputs, groups start at 0, 85, 170 and 255. The fourth group has no slot and is
        /// dropped by the k &lt; nOutBins test.
        /// </summary>
        public static void GBins(int[] InBins, int nInBins, ref int[] OutBins, int nOutBins)
        {
            int i, j, k;
            int nInPerBin;

            nInPerBin = nInBins / nOutBins;

            for (k = 0; k < nOutBins; k++)
            {
                OutBins[k] = 0;
            }

            k = 0;
            j = 0;

            for (i = 0; i < nInBins; i += nInPerBin)
            {
                for (j = 0; j < nInPerBin; j++)
                {
                    if (((k < nOutBins) && (i + j) < nInBins))
                    {
                        OutBins[k] += InBins[i + j];
                    }
                }
                k++;
            }

            for (k = 0; k < nOutBins; k++)
            {
                OutBins[k] /= nInPerBin;
            }
        }

        /// <summary>
        /// Converts each rebinned value to its integer percentage of the total, times factor: {1,
        /// 3} with factor 10 gives {250, 750}.
        /// </summary>
        public static void GBinsPct(int[] InBins, int nInBins,
                                    ref int[] OutBins, int nOutBins, int factor)
        {
            int i, sum = 0;

            GBins(InBins, nInBins, ref OutBins, nOutBins);

            // Compute the relative occurrence of each bin
            // in percent of the total.

            for (i = 0; i < nOutBins; i++)
            {
                sum += OutBins[i];
            }            

            for (i = 0; i < nOutBins; i++)
            {
                OutBins[i] = (100 * OutBins[i]) / sum;
                OutBins[i] *= factor;
            }
        }

        /// <summary>
        /// Finds cut points that clip lo_pct and hi_pct percent of the pixels at each end and maps
        /// the range between them linearly onto 0..255. hista is then replaced by the histogram of
        /// the stretched values; size must reach 256.
        /// </summary>
        public static void GStretch(ref int[] hista, int size, int lo_pct, int hi_pct)
        {
            int i, sum = 0;
            int lo_thr, hi_thr;
            int[] lut = new int[size];
            int[] histo = new int[size];

            for (i = 0; i < size; i++)
            {
                sum += hista[i];
            }

            // The total is divided before multiplying, so under 100 pixels both thresholds are 0.
            lo_thr = (sum / 100) * lo_pct;
            hi_thr = (sum / 100) * hi_pct;

            int min = -1;
            int tmp_pct = 0;
            // The do-while always takes at least bin 0, so min is the first bin whose cumulative
            // count reaches lo_thr.
            do
            {
                min++;
                tmp_pct += hista[min];
            }
            while (tmp_pct < lo_thr);

            int max = size;
            tmp_pct = 0;
            do
            {
                max--;
                tmp_pct += hista[max];
            } while (tmp_pct < hi_thr);

            System.Array.Clear(histo, 0, size);

            // Example with min 20 and max 220: bin 120 maps to (100 * 255) / 200 = 127.
            for (i = 0; i < size; i++)
            {
                if (i <= min)
                    lut[i] = 0;
                else if (i >= max)
                    lut[i] = 255;
                else
                    lut[i] = ((i - min) * 255) / (max - min);
            }

            for (i = 0; i < size; i++)
            {
                histo[lut[i]] += hista[i];
            }
            for (i = 0; i < size; i++)
            {
                hista[i] = histo[i];
            }
        }
        #endregion
    }
}
