/*
 * Compares, measures and inverts images held as BitmapData, doing the pixel work through Intel IPP
 * calls. MatchSimilarity turns two images into either one gray plane each or three colour planes
 * each. It shifts each pair to a shared mean, stretches their contrast and scores the mean
 * absolute difference, and the instance keeps the last scores in its fields. MeanStdDev, MinMax
 * and MinMaxPercent fill per-channel arrays passed by ref, reusing an array when it is already big
 * enough, and MinMaxPercent works from a histogram. Not inverts pixels, in place when source and
 * result are the same BitmapData object. Each instance ExecuteImpl forwards its fields to a static
 * overload that does the work.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    /// <summary>
    /// Binary operation whose output is three scores rather than pixels; the result bitmap is never
    /// written, so callers read Score, ScoreMatch and ScoreDiff after executing.
    /// </summary>
    public class MatchSimilarity : ImageOperationBase
    {
        /// <summary>
        /// Chooses the conversion done before splitting colour images into planes: HLS, YCbCr, or
        /// any other value for raw RGB planes. HLS is also used whenever m_HLSMatch is set,
        /// whatever this holds.
        /// </summary>
        private Intel.Ipp.ColorSpaceType m_ColorSpace = Intel.Ipp.ColorSpaceType.RGB;
        private bool m_ColorMatch = false;
        private bool m_HLSMatch = false;
        /// <summary>
        /// Both thresholds are handed unchanged to ContrastStretch for each compared plane.
        /// </summary>
        private float m_BlackThreshold = (float).05;
        private float m_WhiteThreshold = (float).05;
        /// <summary>
        /// The three score fields are overwritten by every ExecuteImpl call, so a value set through
        /// a setter lasts only until the next run.
        /// </summary>
        private double m_Score; // 0 to 1
        private double m_ScoreMatch; // 0 to 1
        private double m_ScoreDiff; // 0 to 1

        public MatchSimilarity() : base()
        {
        }

        /// <summary>
        /// Takes effect only when both sources are Format24bppRgb; otherwise the gray comparison
        /// runs even with this set.
        /// </summary>
        public bool ColorMatch { get { return m_ColorMatch; } set { m_ColorMatch = value; } }
        public bool HLSMatch { get { return m_HLSMatch; } set { m_HLSMatch = value; } }
        public Intel.Ipp.ColorSpaceType ColorSpace
        {
            get { return m_ColorSpace; }
            set { m_ColorSpace = value; }
        }
        public double Score
        {
            get
            {
                return m_Score;
            }
            set
            {
                m_Score = value;
            }
        }
        public double ScoreMatch
        {
            get
            {
                return m_ScoreMatch;
            }
            set
            {
                m_ScoreMatch = value;
            }
        }
        public double ScoreDiff
        {
            get
            {
                return m_ScoreDiff;
            }
            set
            {
                m_ScoreDiff = value;
            }
        }
        public float BlackThreshold
        {
            get
            {
                return m_BlackThreshold;
            }
            set
            {
                m_BlackThreshold = value;
            }
        }
        public float WhiteThreshold
        {
            get
            {
                return m_WhiteThreshold;
            }
            set
            {
                m_WhiteThreshold = value;
            }
        }

        public override ImageOpOperandsType OperandsType
        {
            get { return ImageOpOperandsType.Binary; }
        }
        public override ImageOpResultType ResultType
        {
            get { return ImageOpResultType.Other; }
        }
        public override ImageOpOperationType OperationType
        {
            get { return ImageOpOperationType.None; }
        }

        public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, 
            Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
        {
            // Passes the fields as out targets, so the scores from this run land straight in
            // m_Score, m_ScoreMatch and m_ScoreDiff.
            ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, m_ColorMatch, m_HLSMatch, m_ColorSpace, m_BlackThreshold, m_WhiteThreshold, out m_Score, out m_ScoreMatch, out m_ScoreDiff);
        }

        /// <summary>
        /// The region compared runs from each offset to that bitmap's right and bottom edges;
        /// sourceSize and result are not used here.
        /// </summary>
        public static void ExecuteImplStatic(BitmapData source1Data, BitmapData source2Data, Size sourceSize, 
            Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset,
            bool colormatch, bool hlsmatch, Intel.Ipp.ColorSpaceType colorSpace, float blackThreshold, float whiteThreshold,
            out double score, out double scoreMatch, out double scoreDiff)
        {
            // Out parameters must be assigned before any path returns, so they start at zero and
            // are replaced by MatchSim or the channel averages.
            score = 0.0;
            scoreMatch = 0.0;
            scoreDiff = 0.0;

            IntPtr source1Ptr = FastBitmap.GetPointer(source1Data, source1Offset.X, source1Offset.Y);
            // For example a 640x480 source with offset (40,30) gives a 600x450 region.
            System.Drawing.Size source1Size = new System.Drawing.Size(source1Data.Width - source1Offset.X, source1Data.Height - source1Offset.Y);

            IntPtr source2Ptr = FastBitmap.GetPointer(source2Data, source2Offset.X, source2Offset.Y);
            System.Drawing.Size source2Size = new System.Drawing.Size(source2Data.Width - source2Offset.X, source2Data.Height - source2Offset.Y);

            // Gray work buffers are full-size like the sources, and their pointers use the same
            // offsets, so pixel positions line up with the source pixels.
            FastBitmap gsource1Bmp = CreateTemporaryBitmap(source1Data.Width, source1Data.Height, PixelFormat.Format8bppIndexed);
            BitmapData gsource1Data = gsource1Bmp.Bits;
            IntPtr gsource1Ptr = FastBitmap.GetPointer(gsource1Data, source1Offset.X, source1Offset.Y);
            System.Drawing.Size gsource1Size = source1Size;

            FastBitmap gsource2Bmp = CreateTemporaryBitmap(source2Data.Width, source2Data.Height, PixelFormat.Format8bppIndexed);
            BitmapData gsource2Data = gsource2Bmp.Bits;
            IntPtr gsource2Ptr = FastBitmap.GetPointer(gsource2Data, source2Offset.X, source2Offset.Y);
            System.Drawing.Size gsource2Size = source2Size;

            // Colour path: each image becomes three 8-bit planes that are scored separately and
            // then averaged.
            if (colormatch == true && source1Data.PixelFormat == PixelFormat.Format24bppRgb && source2Data.PixelFormat == PixelFormat.Format24bppRgb)
            {
                // The r, j and b planes share width, height and format, so one stride
                // (rsource1Data.Stride) serves all three in the planar copies below.
                FastBitmap rsource1Bmp = CreateTemporaryBitmap(source1Data.Width, source1Data.Height, PixelFormat.Format8bppIndexed);
                BitmapData rsource1Data = rsource1Bmp.Bits;
                IntPtr rsource1Ptr = FastBitmap.GetPointer(rsource1Data, source1Offset.X, source1Offset.Y);

                FastBitmap jsource1Bmp = CreateTemporaryBitmap(source1Data.Width, source1Data.Height, PixelFormat.Format8bppIndexed);
                IntPtr jsource1Ptr = FastBitmap.GetPointer(jsource1Bmp.Bits, source1Offset.X, source1Offset.Y);

                FastBitmap bsource1Bmp = CreateTemporaryBitmap(source1Data.Width, source1Data.Height, PixelFormat.Format8bppIndexed);
                IntPtr bsource1Ptr = FastBitmap.GetPointer(bsource1Bmp.Bits, source1Offset.X, source1Offset.Y);

                // IPP writes channel 0 of each pixel to the first pointer, so memory byte 0 goes
                // to the b plane and byte 2 to the r plane. After an HLS conversion the b, j and r
                // planes hold H, L and S in that order.
                IntPtr[] source1RGBPtrs = new IntPtr[] { bsource1Ptr, jsource1Ptr, rsource1Ptr };

                // hlsmatch forces HLS even when colorSpace names another space; the converted
                // pixels go to a temporary 24-bit buffer and are split from there.
                if (hlsmatch || colorSpace == Intel.Ipp.ColorSpaceType.HLS)
                {
                    FastBitmap hlsBmp = CreateTemporaryBitmap(source1Data.Width, source1Data.Height, PixelFormat.Format24bppRgb);
                    IntPtr hlsPtr = FastBitmap.GetPointer(hlsBmp.Bits, source1Offset.X, source1Offset.Y);

                    Intel.Ipp.ippiRGBToHLS_8u_C3R(source1Ptr, source1Data.Stride, hlsPtr, hlsBmp.Bits.Stride, source1Size);
                    // Splits the converted interleaved pixels into the three planar bitmaps, which
                    // are all written from the same offset as the source.
                    Intel.Ipp.ippiCopy_8u_C3P3R(hlsPtr, hlsBmp.Bits.Stride, source1RGBPtrs, rsource1Data.Stride, source1Size);

                    hlsBmp.Dispose();
                }
                else if (colorSpace == Intel.Ipp.ColorSpaceType.YCbCr)
                {
                    FastBitmap hlsBmp = CreateTemporaryBitmap(source1Data.Width, source1Data.Height, PixelFormat.Format24bppRgb);
                    IntPtr hlsPtr = FastBitmap.GetPointer(hlsBmp.Bits, source1Offset.X, source1Offset.Y);

                    Intel.Ipp.ippiRGBToYCbCr_8u_C3R(source1Ptr, source1Data.Stride, hlsPtr, hlsBmp.Bits.Stride, source1Size);
                    Intel.Ipp.ippiCopy_8u_C3P3R(hlsPtr, hlsBmp.Bits.Stride, source1RGBPtrs, rsource1Data.Stride, source1Size);

                    hlsBmp.Dispose();
                }
                else
                {
                    // No conversion: the 24-bit source is split straight into its three byte
                    // planes.
                    Intel.Ipp.ippiCopy_8u_C3P3R(source1Ptr, source1Data.Stride, source1RGBPtrs, rsource1Data.Stride, source1Size);
                }

                FastBitmap rsource2Bmp = CreateTemporaryBitmap(source2Data.Width, source2Data.Height, PixelFormat.Format8bppIndexed);
                BitmapData rsource2Data = rsource2Bmp.Bits;
                IntPtr rsource2Ptr = FastBitmap.GetPointer(rsource2Data, source2Offset.X, source2Offset.Y);

                FastBitmap jsource2Bmp = CreateTemporaryBitmap(source2Data.Width, source2Data.Height, PixelFormat.Format8bppIndexed);
                IntPtr jsource2Ptr = FastBitmap.GetPointer(jsource2Bmp.Bits, source2Offset.X, source2Offset.Y);

                FastBitmap bsource2Bmp = CreateTemporaryBitmap(source2Data.Width, source2Data.Height, PixelFormat.Format8bppIndexed);
                IntPtr bsource2Ptr = FastBitmap.GetPointer(bsource2Bmp.Bits, source2Offset.X, source2Offset.Y);

                // Fills the gray buffer for source1 on this path too, but only the colour planes
                // feed the scores below.
                ColorToGray c2g = new ColorToGray();
                c2g.ExecuteImpl(source1Data, null, source1Size, source1Offset, Point.Empty, gsource1Data, source1Offset);

                IntPtr[] source2RGBPtrs = new IntPtr[] { bsource2Ptr, jsource2Ptr, rsource2Ptr };

                if (hlsmatch || colorSpace == Intel.Ipp.ColorSpaceType.HLS)
                {
                    FastBitmap hlsBmp = CreateTemporaryBitmap(source2Data.Width, source2Data.Height, PixelFormat.Format24bppRgb);
                    IntPtr hlsPtr = FastBitmap.GetPointer(hlsBmp.Bits, source2Offset.X, source2Offset.Y);

                    Intel.Ipp.ippiRGBToHLS_8u_C3R(source2Ptr, source2Data.Stride, hlsPtr, hlsBmp.Bits.Stride, source2Size);
                    Intel.Ipp.ippiCopy_8u_C3P3R(hlsPtr, hlsBmp.Bits.Stride, source2RGBPtrs, rsource2Data.Stride, source2Size);

                    hlsBmp.Dispose();
                }
                else if (colorSpace == Intel.Ipp.ColorSpaceType.YCbCr)
                {
                    FastBitmap hlsBmp = CreateTemporaryBitmap(source2Data.Width, source2Data.Height, PixelFormat.Format24bppRgb);
                    IntPtr hlsPtr = FastBitmap.GetPointer(hlsBmp.Bits, source2Offset.X, source2Offset.Y);

                    Intel.Ipp.ippiRGBToYCbCr_8u_C3R(source2Ptr, source2Data.Stride, hlsPtr, hlsBmp.Bits.Stride, source2Size);
                    Intel.Ipp.ippiCopy_8u_C3P3R(hlsPtr, hlsBmp.Bits.Stride, source2RGBPtrs, rsource2Data.Stride, source2Size);

                    hlsBmp.Dispose();
                }
                else
                {
                    Intel.Ipp.ippiCopy_8u_C3P3R(source2Ptr, source2Data.Stride, source2RGBPtrs, rsource2Data.Stride, source2Size);
                }

                // MatchSim changes each plane it is given in place (mean shift), and it reads each
                // plane bitmap in full from (0,0), not just the offset region.
                double rscore, rscorematch, rscorediff;
                MatchSim(rsource1Bmp, rsource2Bmp, blackThreshold, whiteThreshold, out rscore, out rscorematch, out rscorediff);
                double gscore, gscorematch, gscorediff;
                MatchSim(jsource1Bmp, jsource2Bmp, blackThreshold, whiteThreshold, out gscore, out gscorematch, out gscorediff);
                double bscore, bscorematch, bscorediff;
                MatchSim(bsource1Bmp, bsource2Bmp, blackThreshold, whiteThreshold, out bscore, out bscorematch, out bscorediff);
                rsource1Bmp.Dispose();
                jsource1Bmp.Dispose();
                bsource1Bmp.Dispose();
                rsource2Bmp.Dispose();
                jsource2Bmp.Dispose();
                bsource2Bmp.Dispose();
                // Each channel counts equally; for example channel scores 0.9, 0.8 and 0.7 give
                // 0.8.
                score = (rscore + gscore + bscore) / 3;
                scoreMatch = (rscorematch + gscorematch + bscorematch) / 3;
                scoreDiff = (rscorediff + gscorediff + bscorediff) / 3;
            }
            else
            {
                // Gray path: 24-bit sources are converted to gray and 8-bit sources copied, so
                // MatchSim never changes the caller's bitmaps. A format matching neither case
                // leaves the buffer as CreateTemporaryBitmap made it.
                switch (source1Data.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        {
                            ColorToGray c2g = new ColorToGray();
                            c2g.ExecuteImpl(source1Data, null, source1Size, source1Offset, Point.Empty, gsource1Data, source1Offset);
                        }
                        break;
                    case PixelFormat.Format8bppIndexed:
                        {
                            Intel.Ipp.ippiCopy_8u_C1R(source1Ptr, source1Data.Stride, gsource1Ptr, gsource1Data.Stride, gsource1Size);
                        }
                        break;
                }

                switch (source2Data.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        {
                            ColorToGray c2g = new ColorToGray();
                            c2g.ExecuteImpl(source2Data, null, source2Size, source2Offset, Point.Empty, gsource2Data, source2Offset);
                        }
                        break;
                    case PixelFormat.Format8bppIndexed:
                        {
                            Intel.Ipp.ippiCopy_8u_C1R(source2Ptr, source2Data.Stride, gsource2Ptr, gsource2Data.Stride, gsource2Size);
                        }
                        break;
                }

               // A single gray comparison fills the three outputs directly.
               MatchSim(gsource1Bmp, gsource2Bmp, blackThreshold, whiteThreshold, out score, out scoreMatch, out scoreDiff);
            }
            // The gray buffers are created on both paths, so they are released after the branch.
            gsource1Bmp.Dispose();
            gsource2Bmp.Dispose();
        }

        /// <summary>
        /// Scores two 8-bit planes: it brings both to a shared mean, contrast-stretches each into a
        /// new buffer, and turns the mean absolute difference into a 0..1 value. It changes both
        /// inputs in place.
        /// </summary>
        static void MatchSim(FastBitmap gsource1Bmp, FastBitmap gsource2Bmp, float blackthresh, float whitethresh, out double score, out double scorematch, out double scorediff)
        {
            // Start values only; every output is reassigned before the method returns.
            score = 1.0;
            scorematch = 1.0;
            scorediff = 1.0;

            BitmapData gsource1Data = gsource1Bmp.Bits;
            Size gsource1Size = new Size(gsource1Bmp.Width, gsource1Bmp.Height);
            Point gsource1Offset = new Point(0, 0);
            IntPtr gsource1Ptr = FastBitmap.GetPointer(gsource1Data, gsource1Offset.X, gsource1Offset.Y);

            BitmapData gsource2Data = gsource2Bmp.Bits;
            System.Drawing.Size gsource2Size = new Size(gsource2Bmp.Width, gsource2Bmp.Height);
            Point gsource2Offset = new Point(0, 0);
            IntPtr gsource2Ptr = FastBitmap.GetPointer(gsource2Data, gsource2Offset.X, gsource2Offset.Y);
            double gsource1Mean = 0.0;
            // Means cover the whole bitmap, since the pointers and sizes start at (0,0).
            Intel.Ipp.ippiMean_8u_C1R(gsource1Ptr, gsource1Data.Stride, gsource1Size, out gsource1Mean);
            double gsource2Mean = 0.0;
            Intel.Ipp.ippiMean_8u_C1R(gsource2Ptr, gsource2Data.Stride, gsource2Size, out gsource2Mean);

            // Example: means 100 and 140 give a target of 120, so the first image is raised by 20
            // and the second lowered by 20.
            double targetMean = (gsource1Mean + gsource2Mean) / 2;
            if (targetMean > gsource1Mean)
            {
                // The cast to byte drops the fraction of the shift, and IPP's AddC/SubC with scale
                // factor 0 clamp results at 0 and 255, so clipped pixels keep the new means from
                // meeting exactly.
                Intel.Ipp.ippiAddC_8u_C1IRSfs((byte)(targetMean - gsource1Mean), gsource1Ptr, gsource1Data.Stride, gsource1Size, 0);
            }
            else
            {
                Intel.Ipp.ippiSubC_8u_C1IRSfs((byte)(gsource1Mean - targetMean), gsource1Ptr, gsource1Data.Stride, gsource1Size, 0);
            }

            if (targetMean > gsource2Mean)
            {
                Intel.Ipp.ippiAddC_8u_C1IRSfs((byte)(targetMean - gsource2Mean), gsource2Ptr, gsource2Data.Stride, gsource2Size, 0);
            }
            else
            {
                Intel.Ipp.ippiSubC_8u_C1IRSfs((byte)(gsource2Mean - targetMean), gsource2Ptr, gsource2Data.Stride, gsource2Size, 0);
            }

            // One ContrastStretch object serves both images, so they are stretched with the same
            // black and white thresholds.
            ContrastStretch cs = new ContrastStretch();
            cs.BlackThreshold = blackthresh;
            cs.WhiteThreshold = whitethresh;

            FastBitmap gtemp0Bmp = CreateTemporaryBitmap(gsource1Data.Width, gsource1Data.Height, PixelFormat.Format8bppIndexed);
            BitmapData gtemp0Data = gtemp0Bmp.Bits;
            Point gtemp0Offset = gsource1Offset;
            Size gtemp0Size = new Size(gtemp0Data.Width, gtemp0Data.Height);
            IntPtr gtemp0Ptr = FastBitmap.GetPointer(gtemp0Data, gtemp0Offset.X, gtemp0Offset.Y);

            // Stretches into a separate buffer and leaves the shifted plane as it is.
            cs.ExecuteImpl(gsource1Data, null, gsource1Size, gsource1Offset, Point.Empty, gtemp0Data, Point.Empty);

            FastBitmap gtemp1Bmp = CreateTemporaryBitmap(gsource2Data.Width, gsource2Data.Height, PixelFormat.Format8bppIndexed);
            BitmapData gtemp1Data = gtemp1Bmp.Bits;
            Point gtemp1Offset = gsource2Offset;
            Size gtemp1Size = new Size(gtemp1Data.Width, gtemp1Data.Height);
            IntPtr gtemp1Ptr = FastBitmap.GetPointer(gtemp1Data, gtemp1Offset.X, gtemp1Offset.Y);

            cs.ExecuteImpl(gsource2Data, null, gsource2Size, gsource2Offset, Point.Empty, gtemp1Data, Point.Empty);

            float levelsAND = 0.0f;
            scorematch = (double)levelsAND;
            if(scorematch > 1) scorematch = 1;

            FastBitmap gtemp2Bmp = CreateTemporaryBitmap(gtemp0Data.Width, gtemp0Data.Height, PixelFormat.Format8bppIndexed);
            BitmapData gtemp2Data = gtemp2Bmp.Bits;
            IntPtr gtemp2Ptr = FastBitmap.GetPointer(gtemp2Data, 0, 0);
            Size gtemp2Size = new Size(gtemp2Data.Width, gtemp2Data.Height);
            // The difference covers the first image's full size, so the second buffer must be at
            // least that large for the read to stay inside it.
            Intel.Ipp.ippiAbsDiff_8u_C1R(gtemp0Ptr, gtemp0Data.Stride, gtemp1Ptr, gtemp1Data.Stride, gtemp2Ptr, gtemp2Data.Stride, gtemp2Size);

                double levelsDET;
            Intel.Ipp.ippiMean_8u_C1R(gtemp2Ptr, gtemp2Data.Stride, gtemp2Size, out levelsDET);
                // Mean absolute difference maps linearly to similarity: 0 gives 1.0, 51 gives 0.8,
                // and 255 gives 0.
                scorediff = (255 - levelsDET)/255;

                // Overall score weights the match and difference terms equally.
                score = (scorematch + scorediff) / 2;


            gtemp2Bmp.Dispose();
            gtemp0Bmp.Dispose();
            gtemp1Bmp.Dispose();
        }
    }


    /// <summary>
    /// Unary statistic that computes a mean and standard deviation per channel, optionally limited
    /// by a mask image. The result bitmap is never written.
    /// </summary>
    public class MeanStdDev : ImageOperationBase
    {
        double[] m_Mean = null;
        double[] m_StdDev = null;

        public MeanStdDev() : base()
        {
        }

        public double[] Mean
        {
            get
            {
                return m_Mean;
            }
            set
            {
                m_Mean = value;
            }
        }
        public double[] StdDev
        {
            get
            {
                return m_StdDev;
            }
            set
            {
                m_StdDev = value;
            }
        }

        public override ImageOpOperandsType OperandsType
        {
            get { return ImageOpOperandsType.Unary; }
        }
        public override ImageOpResultType ResultType
        {
            get { return ImageOpResultType.Other; }
        }
        public override ImageOpOperationType OperationType
        {
            get { return ImageOpOperationType.None; }
        }

        public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, 
            Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
        {
            // Passes the fields by ref so that any arrays created or replaced inside become the
            // instance's Mean and StdDev.
            ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, ref m_Mean, ref m_StdDev);
        }

        public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, 
            Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset,
            ref double[] mean, ref double[] stdDev)
        {
            double meanv;
            double stdDevv;

            IntPtr source1Ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
            IntPtr source2Ptr = IntPtr.Zero;
            // source2, when given, is used as an 8-bit mask read from its own offset; IPP masked
            // statistics count only pixels where the mask is nonzero.
            if (source2 != null)
            {
                source2Ptr = FastBitmap.GetPointer(source2, source2Offset.X, source2Offset.Y);
            }

            switch (source1.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    {
                        // Arrays of length three or more are reused and only their first three
                        // slots are overwritten; shorter ones are replaced.
                        if (mean == null || mean.Length < 3) mean = new double[3];
                        if (stdDev == null || stdDev.Length < 3) stdDev = new double[3];

                        // IPP numbers the channel of interest from 1, hence the loop from 1 to 3
                        // and the index channel - 1.
                        for (int channel = 1; channel <= 3; channel++)
                        {
                            if (source2Ptr == IntPtr.Zero)
                            {
                                Intel.Ipp.ippiMean_StdDev_8u_C3CR(source1Ptr, source1.Stride, sourceSize, channel, out meanv, out stdDevv);
                            }
                            else
                            {
                                Intel.Ipp.ippiMean_StdDev_8u_C3CMR(source1Ptr, source1.Stride, source2Ptr, source2.Stride, sourceSize, channel, out meanv, out stdDevv);
                            }
                            mean[channel - 1] = meanv;
                            stdDev[channel - 1] = stdDevv;
                        }
                    }
                    break;
                case PixelFormat.Format8bppIndexed:
                    {
                        // Any non-null array is kept here whatever its length, and only slot 0 is
                        // written.
                        if (mean == null) mean = new double[1];
                        if (stdDev == null) stdDev = new double[1];

                        if (source2Ptr == IntPtr.Zero)
                        {
                                Intel.Ipp.ippiMean_StdDev_8u_C1R(source1Ptr, source1.Stride, sourceSize, out meanv, out stdDevv);
                        }
                        else
                        {
                                Intel.Ipp.ippiMean_StdDev_8u_C1MR(source1Ptr, source1.Stride, source2Ptr, source2.Stride, sourceSize, out meanv, out stdDevv);
                        }
                        mean[0] = meanv;
                        stdDev[0] = stdDevv;
                    }
                    break;
                default:
                    // Formats other than 24-bit RGB and 8-bit indexed are rejected before any
                    // array is touched.
                    throw new CaldaVelException("Unsupported pixel type {0} in MeanStdDev image operation", source1.PixelFormat);
            }
        }
    }


    /// <summary>
    /// Unary statistic giving the minimum and maximum pixel values, as byte arrays for 8-bit images
    /// or as floats for 32-bit data. The result bitmap is never written.
    /// </summary>
    public class MinMax : ImageOperationBase
    {
        /// <summary>
        /// Three slots fit a 24-bit image's channels; for 8-bit images only slot 0 changes.
        /// </summary>
        byte[] m_MinVal = new byte[3];
        byte[] m_MaxVal = new byte[3];
        float m_minValFloat;
        float m_maxValFloat;

        public MinMax() : base()
        {
        }

        public byte[] MinVal
        {
            get
            {
                return m_MinVal;
            }
            set
            {
                m_MinVal = value;
            }
        }
        public byte[] MaxVal
        {
            get
            {
                return m_MaxVal;
            }
            set
            {
                m_MaxVal = value;
            }
        }

        public float MinValFloat
        {
            get
            {
                return m_minValFloat;
            }
        }

        public float MaxValFloat
        {
            get
            {
                return m_maxValFloat;
            }
        }

        public override ImageOpOperandsType OperandsType
        {
            get { return ImageOpOperandsType.Unary; }
        }
        public override ImageOpResultType ResultType
        {
            get { return ImageOpResultType.Other; }
        }
        public override ImageOpOperationType OperationType
        {
            get { return ImageOpOperationType.None; }
        }

        public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, 
            Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
        {
            // Format32bppRgb data is read as one 32-bit float per pixel and reported through
            // MinValFloat and MaxValFloat; every other format goes to the byte overload.
            if (source1.PixelFormat == PixelFormat.Format32bppRgb)
            {
                ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset,
                            ref m_minValFloat, ref m_maxValFloat);
            }
            else
            {
                ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset,
                            ref m_MinVal, ref m_MaxVal);
            }
        }

        public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, 
            Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset,
            ref byte[] minval, ref byte[] maxval)
        {
            IntPtr source1Ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);

            // A null array becomes a new three-slot array; an existing array is written as it is.
            if (minval == null) minval = new byte[3];
            if (maxval == null) maxval = new byte[3];

            switch (source1.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    {
                            // IPP fills three entries in each array, one per channel in memory
                            // order.
                            Intel.Ipp.ippiMinMax_8u_C3R(source1Ptr, source1.Stride, sourceSize, minval, maxval);
                    }
                    break;
                case PixelFormat.Format8bppIndexed:
                    {
                            // The 8-bit minimum and maximum go into slot 0 of each array.
                            Intel.Ipp.ippiMinMax_8u_C1R(source1Ptr, source1.Stride, sourceSize, out minval[0], out maxval[0]);
                    }
                    break;
                default:
                    throw new CaldaVelException("Unsupported pixel type {0} in MinMax image operation", source1.PixelFormat);
            }
        }

        public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, 
            Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset,
            ref float minval, ref float maxval)
        {
            IntPtr source1Ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);

            switch (source1.PixelFormat)
            {
                case PixelFormat.Format32bppRgb:
                    {
                            // Only Format32bppRgb is accepted, and its pixels are read as
                            // single-precision floats.
                            Intel.Ipp.ippiMinMax_32f_C1R(source1Ptr, source1.Stride, sourceSize, out minval, out maxval);
                    }
                    break;
                default:
                    throw new CaldaVelException("Unsupported pixel type {0} in MinMax image operation", source1.PixelFormat);
            }
        }
    }

    /// <summary>
    /// Unary statistic that finds per-band dark and bright levels after ignoring a given fraction
    /// of the pixels at each end of the histogram. The result bitmap is never written.
    /// </summary>
    public class MinMaxPercent : ImageOperationBase
    {
        byte[] m_MinLevels = null;
        byte[] m_MaxLevels = null;
        double m_MinPercent = 0.0;
		double m_MaxPercent = 0.0;

        public MinMaxPercent() : base()
        {
        }

        /// <summary>
        /// The percents are fractions of the pixel count, for example 0.01 for one pixel in a
        /// hundred.
        /// </summary>
        public MinMaxPercent(double minPercent, double maxPercent) : base()
        {
            m_MinPercent = minPercent;
            m_MaxPercent = maxPercent;
        }

        public byte[] MinLevels
        {
            get
            {
                return m_MinLevels;
            }
            set
            {
                m_MinLevels = value;
            }
        }
        public byte[] MaxLevels
        {
            get
            {
                return m_MaxLevels;
            }
            set
            {
                m_MaxLevels = value;
            }
        }
        public double MinPercent
        {
            get
            {
                return m_MinPercent;
            }
            set
            {
                m_MinPercent = value;
            }
        }
        public double MaxPercent
        {
            get
            {
                return m_MaxPercent;
            }
            set
            {
                m_MaxPercent = value;
            }
        }

        public override ImageOpOperandsType OperandsType
        {
            get { return ImageOpOperandsType.Unary; }
        }
        public override ImageOpResultType ResultType
        {
            get { return ImageOpResultType.Other; }
        }
        public override ImageOpOperationType OperationType
        {
            get { return ImageOpOperationType.None; }
        }

        public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, 
            Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
        {
            ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, ref m_MinLevels, ref m_MaxLevels, m_MinPercent, m_MaxPercent);
        }

        public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, 
            Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset,
            ref byte[] minLevels, ref byte[] maxLevels, double minPercent, double maxPercent)
        {
            int[][] histogram = null;
            // Histogram supplies one bin array per band, and the band count decides the length of
            // the level arrays.
            Histogram.ExecuteImpl(source1, (BitmapData)null, sourceSize, source1Offset, source2Offset, (BitmapData)null, resultOffset, ref histogram);
            int minCount;
            int maxCount;
            CalcMinMaxCounts(sourceSize, minPercent, maxPercent, out minCount, out maxCount);
            CalcMinMaxLevels(histogram, minCount, maxCount, ref minLevels, ref maxLevels);
   
        }

		private static void CalcMinMaxCounts(System.Drawing.Size size, double minPercent, double maxPercent, out int minCount, out int maxCount)
		{
			// Example: 0.01 over a 100x100 region gives 100 pixels; the product is truncated
			// toward zero.
			minCount = (int)(minPercent * size.Width * size.Height);
            maxCount = (int)(maxPercent * size.Width * size.Height);
			// A positive percent that rounds to zero pixels still takes at least one pixel, so it
			// differs from a percent of zero.
			if(minCount == 0 && minPercent > 0)
				minCount = 1;
			if(maxCount == 0 && maxPercent > 0)
				maxCount = 1;
		}

		/// <summary>
		/// Each band's level is the count-weighted mean of the histogram bins gathered from one end
		/// until the required pixel count is reached. With a count of zero, the level is the first
		/// occupied bin from that end.
		/// </summary>
		private static void CalcMinMaxLevels(int[][] histogram, int minCount, int maxCount, ref byte[] minLevels, ref byte[] maxLevels)
		{
			int bands = histogram.Length;
			// Arrays are replaced whenever their length differs from the band count, so a caller's
			// array survives only when its length matches exactly.
			if (minLevels == null || minLevels.Length != bands) minLevels = new byte[bands];
			if (maxLevels == null || maxLevels.Length != bands) maxLevels = new byte[bands];
			for(int band = 0; band < bands; ++band)
			{
				// Calculate minLevels[band]
				int begin = 0;
				int end = histogram[band].Length - 1;
				int count = 0;
				int sum = 0;
				// Adds bins from the darkest level upward and stops at the first bin where the
				// total reaches minCount.
				for(int level = begin; level <= end; ++level)
				{
					count += histogram[band][level];
					sum += histogram[band][level] * level;
					if(count > 0 && count >= minCount)
						break;
				}
				// Example: bin 1 holds 50 and bin 2 holds 100 with minCount 100, so the walk stops
				// at bin 2 and (50*1 + 100*2)/150 = 1 by integer division.
				minLevels[band] = (byte)(sum/count);
				
				// Calculate maxLevels[band]
				count = 0;
				sum = 0;
				// Walks down from the top bin but never below the level just found for the dark
				// end, so the two ranges do not pass each other.
				for(int level = end; level >= minLevels[band]; --level)
				{
					count += histogram[band][level];
					sum += histogram[band][level] * level;
					if(count > 0 && count >= maxCount)
						break;
				}
				// Same weighted mean as the dark end, taken from the bins collected from the top.
				maxLevels[band] = (byte)(sum/count);
			}
		}
    }

    /// <summary>
    /// Unary pixel operation that writes the bitwise complement of each byte to the result image.
    /// </summary>
    public class Not : ImageOperationBase
    {
        public Not() : base()
        {
        }

        public override ImageOpOperandsType OperandsType
        {
            get { return ImageOpOperandsType.Unary; }
        }
        public override ImageOpResultType ResultType
        {
            get { return ImageOpResultType.Image; }
        }
        public override ImageOpOperationType OperationType
        {
            get { return ImageOpOperationType.PixelData; }
        }

        public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, 
            Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
        {
            ExecuteImpls(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);
        }

        public static void ExecuteImpls(BitmapData source1, BitmapData source2, Size sourceSize, 
            Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
        {
            // Source and result must share a pixel format because the same IPP variant reads one
            // and writes the other.
            if (source1.PixelFormat != result.PixelFormat)
            {
                throw new CaldaVelException("Pixel formats do not match for operands and result in Not image operation");
            }

            BitmapData source1Data = null;
            Point source1OffsetPnt;
            IntPtr source1Ptr;
            PixelFormat pixelFormat;
            // Same BitmapData object means in-place work; the in-place IPP call inverts from
            // source1Offset, and resultOffset is not used.
            if (source1 == result)
            {
                source1Data = source1;
                source1OffsetPnt = source1Offset;
                source1Ptr = FastBitmap.GetPointer(source1Data, source1OffsetPnt.X, source1OffsetPnt.Y);

                IntPtr resultPtr = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

                pixelFormat = source1Data.PixelFormat;
                switch (pixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        // Each of the three bytes per pixel is complemented in place over
                        // sourceSize.
                        Intel.Ipp.ippiNot_8u_C3IR(source1Ptr, source1Data.Stride, sourceSize);
                        break;
                    case PixelFormat.Format8bppIndexed:
                        {
                            Intel.Ipp.ippiNot_8u_C1IR(source1Ptr, source1Data.Stride, sourceSize);
                        }
                        break;
                    default:
                        throw new CaldaVelException("Unsupported pixel type {0} in Not image operation", source1Data.PixelFormat);
                }
                // Returns early because the in-place inversion is done and nothing is left to
                // copy.
                return;
            }
            else
            {
                source1Data = source1;
                source1OffsetPnt = source1Offset;
                source1Ptr = FastBitmap.GetPointer(source1Data, source1OffsetPnt.X, source1OffsetPnt.Y);

                IntPtr resultPtr = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

                pixelFormat = source1Data.PixelFormat;
                switch (pixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                            {
                                // Reads from the source at its offset and writes the complement to
                                // the result at resultOffset, leaving the source unchanged.
                                Intel.Ipp.ippiNot_8u_C3R(source1Ptr, source1Data.Stride, resultPtr, result.Stride, sourceSize);
                            }

                        break;
                    case PixelFormat.Format8bppIndexed:
                        {
                                Intel.Ipp.ippiNot_8u_C1R(source1Ptr, source1Data.Stride, resultPtr, result.Stride, sourceSize);
                        }
                        break;
                    default:
                        throw new CaldaVelException("Unsupported pixel type {0} in Not image operation", source1Data.PixelFormat);
                }
            }
        }
    }
}
