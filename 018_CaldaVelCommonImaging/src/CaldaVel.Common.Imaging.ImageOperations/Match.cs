/*
 * Finds a second image (the template) inside a first by template matching, and produces an 8-bit
 * map of match scores, the raw score range and a single best-match figure. The instance
 * ExecuteImpl passes the chosen method to the static ExecuteImplStatic, which does all the work,
 * and keeps its three outputs in fields. Both inputs are brought to 8-bit gray, scored by the
 * selected IPP routine into a float buffer, and then stretched linearly into the result. The
 * temporary bitmaps are created and disposed within each call, so only the fields carry state from
 * one run to the next.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;

using static CaldaVel.Common.Imaging.Intel.Ipp;
using Native = CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    public class Match : ImageOperationBase
    {
        /// <summary>
        /// Chooses the scoring routine; the parameterless constructor leaves it at the enum's
        /// default value.
        /// </summary>
        private MatchMethod m_Method;

        /// <summary>
        /// Set by the last run: the best score divided by the method's ceiling, or 0 when that
        /// ceiling is below 0.01.
        /// </summary>
        private double m_BestMatch;
        /// <summary>
        /// Lowest and highest raw float scores of the last run, i.e. the range that was mapped onto
        /// 0..255 in the result image.
        /// </summary>
        private double m_fMin;
        private double m_fMax;


        public Match()
            : base()
        {
        }

        public Match(MatchMethod matchOper)
            : base()
        {
            m_Method = matchOper;
        }

        public MatchMethod Method
        {
            get { return m_Method; }
            set { m_Method = value; }
        }

        public double BestMatch
        {
            get { return m_BestMatch; }
            set { m_BestMatch = value; }
        }

        public double fMin
        {
            get { return m_fMin; }
            set { m_fMin = value; }
        }

        public double fMax
        {
            get { return m_fMax; }
            set { m_fMax = value; }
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
        /// The result is always 8-bit, because the float scores are rescaled into bytes at the end
        /// of ExecuteImplStatic.
        /// </summary>
        protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset)
        {
            return PixelFormat.Format8bppIndexed;
        }

        public override void ExecuteImpl(BitmapData source1, BitmapData source2,
            Size sourceSize, Point source1Offset, Point source2Offset,
            BitmapData result, Point resultOffset)
        {
            // The out arguments overwrite all three fields, so whatever the method computes
            // replaces any earlier run's values.
            m_BestMatch = 0;

            ExecuteImplStatic(source1, source2,
                sourceSize, source1Offset, source2Offset,
                result, resultOffset,
                m_Method, out m_fMin, out m_fMax, out m_BestMatch);
        }

        public static void ExecuteImplStatic(BitmapData source1, BitmapData source2,
            Size sourceSize, Point source1Offset, Point source2Offset,
            BitmapData result, Point resultOffset,
            MatchMethod method,
            out double fmin, out double fmax, out double bestmatch)
        {
            double Max;
            // MaxOut starts out as a placeholder. Each branch replaces it with the ceiling used to
            // normalise the best score.
            float MinOut = 0,MaxOut = 0;
            float ResultMin = 0, ResultMax = 0;

            byte[] GetBufferBuffer = null;
            int GetBufferSize;
            byte[] GetBufferBuffer2 = null;
            int GetBufferSize2;

            FastBitmap temp1bitmap = null;
            FastBitmap temp2bitmap = null;
            BitmapData image1 = null;
            Point image1offset = source1Offset;
            BitmapData image2 = source2;
            Point image2offset = source2Offset;
            Size source1Size = new Size(source1.Width, source1.Height);
            Size source2Size = new Size(source2.Width, source2.Height);

            // An 8-bit source is matched in place. A 24-bit source is converted to gray into a
            // temporary bitmap of the same size, written from the origin, so the same offset still
            // addresses the same pixel.
            if (source1.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                image1 = source1;
                image1offset = source1Offset;
            }
            else if (source1.PixelFormat == PixelFormat.Format24bppRgb)
            {
                temp1bitmap = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
                ColorToGray bs = new ColorToGray();
                image1 = temp1bitmap.Bits;
                image1offset = source1Offset;
                bs.ExecuteImpl(source1, null, source1Size, Point.Empty,  Point.Empty, image1, Point.Empty);
            }

            if (source2.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                image2 = source2;
                image2offset = source2Offset;
            }
            else if (source2.PixelFormat == PixelFormat.Format24bppRgb)
            {
                temp2bitmap = CreateTemporaryBitmap(source2.Width, source2.Height, PixelFormat.Format8bppIndexed);
                ColorToGray bt = new ColorToGray();
                image2 = temp2bitmap.Bits;
                image2offset = source2Offset;
                bt.ExecuteImpl(source2, null, source2Size, Point.Empty,  Point.Empty, image2, Point.Empty);
            }

            IntPtr ipSrc = FastBitmap.GetPointer(image1, image1offset.X, image1offset.Y);
            IntPtr ipTarget = FastBitmap.GetPointer(image2, image2offset.X, image2offset.Y);
            IntPtr ipDest = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

            // The region of interest runs from the offset to the image's far edge. For example, a
            // 640x480 image with offset (40,30) gives 600x450.
            Size RoiSize = new Size(image1.Width - image1offset.X, image1.Height - image1offset.Y);
            Size RoiSizeT = new Size(image2.Width - image2offset.X, image2.Height - image2offset.Y);

            // Float scores are held in a 32-bit-per-pixel bitmap, one 4-byte float per pixel. It
            // is sized like the search image so that it can hold a score for every position.
            FastBitmap destfp = CreateTemporaryBitmap(image1.Width, image1.Height, PixelFormat.Format32bppRgb);
            BitmapData destbm = destfp.Bits;
            IntPtr ipDestT = FastBitmap.GetPointer(destbm, 0, 0);
            // Zeroing the score buffer first means any cells the match leaves unwritten read as 0
            // when the min/max and scaling later run over the whole buffer.
            Native.ippiSet_32f_C1R(0.0f, ipDestT, destfp.Bits.Stride, RoiSize);

            // This second float buffer only receives the template matched against itself, which
            // the Corr and Coeff branches use to find their normalising ceiling.
            FastBitmap destTfp = CreateTemporaryBitmap(image2.Width, image2.Height, PixelFormat.Format32bppRgb);
            BitmapData destTbm = destTfp.Bits;
            IntPtr ipDestTbm = FastBitmap.GetPointer(destTbm, 0, 0);

            // These defaults also serve the default branch, which sets no ceiling of its own, so
            // its best score is divided by 1.
            MinOut = 0.0f;
            MaxOut = 1.0f;

            switch (method)
            {
                case MatchMethod.SqDiff:
                    Native.ippiMatchTemplateGetBufSize_SqDiff(RoiSize, RoiSizeT, Native.DataType.ipp8u, out GetBufferSize);
                    GetBufferBuffer = new byte[GetBufferSize];

                    Native.ippiMatchTemplate_SqDiff_8u32f_C1R(ipSrc, image1.Stride, RoiSize,
                        ipTarget, image2.Stride, RoiSizeT,
                        ipDestT, destbm.Stride, GetBufferBuffer);

                    MinOut = 0.0f;
                    // The ceiling is the largest possible sum of squared 8-bit differences over
                    // the whole search image. For a 100x50 image that is 100*50*65025 =
                    // 325,125,000.
                    MaxOut = (float)((double)image1.Width * (double)image1.Height * (255.0 * 255.0));
                    break;

                case MatchMethod.SqDiffNorm:
                    Native.ippiMatchTemplateGetBufSize_SqDiffNorm(RoiSize, RoiSizeT, Native.DataType.ipp8u, out GetBufferSize);
                    GetBufferBuffer = new byte[GetBufferSize];

                    Native.ippiMatchTemplate_SqDiffNormed_8u32f_C1R(ipSrc, image1.Stride, RoiSize,
                        ipTarget, image2.Stride, RoiSizeT,
                        ipDestT, destbm.Stride, GetBufferBuffer);
                    MinOut = 0.0f;
                    MaxOut = 1.0f;
                    break;

                case MatchMethod.Corr:
                    // Correlating the template with itself gives the score of a perfect match. Its
                    // peak becomes the ceiling, so a best score equal to that peak yields 1.
                    Native.ippiMatchTemplateGetBufSize_Corr(RoiSizeT, RoiSizeT, Native.DataType.ipp8u, out GetBufferSize2);
                    GetBufferBuffer2 = new byte[GetBufferSize2];
                    Native.ippiMatchTemplate_Corr_8u32f_C1R(ipTarget, image2.Stride, RoiSizeT,
                        ipTarget, image2.Stride, RoiSizeT, ipDestTbm, destTbm.Stride, GetBufferBuffer2);

                    MinOut = 0.0f;

                    Native.ippiMax_32f_C1R(ipDestTbm, destTbm.Stride, destTfp.Size, out MaxOut);

                    Native.ippiMatchTemplateGetBufSize_Corr(RoiSize, RoiSizeT, Native.DataType.ipp8u, out GetBufferSize);
                    GetBufferBuffer = new byte[GetBufferSize];
                    Native.ippiMatchTemplate_Corr_8u32f_C1R(ipSrc, image1.Stride, RoiSize,
                        ipTarget, image2.Stride, RoiSizeT,
                        ipDestT,  destbm.Stride, GetBufferBuffer);
                    break;

                case MatchMethod.CorrNorm:
                    Native.ippiMatchTemplateGetBufSize_CorrNormed(RoiSize, RoiSizeT, Native.DataType.ipp8u, out GetBufferSize);
                    GetBufferBuffer = new byte[GetBufferSize];
                    Native.ippiMatchTemplate_CorrNormed_8u32f_C1R(ipSrc, image1.Stride, RoiSize,
                        ipTarget, image2.Stride, RoiSizeT,
                        ipDestT, destbm.Stride, GetBufferBuffer);

                    MinOut = 0.0f;
                    MaxOut = 1.0f;
                    break;

                case MatchMethod.Coeff:
                    // As with Corr, the template's own coefficient peak is the ceiling that the
                    // best score is measured against.
                    Native.ippiMatchTemplateGetBufSize_Coeff(RoiSizeT, RoiSizeT, Native.DataType.ipp8u, out GetBufferSize2);
                    GetBufferBuffer2 = new byte[GetBufferSize2];
                    Native.ippiMatchTemplate_Coeff_8u32f_C1R(ipTarget, image2.Stride, RoiSizeT,
                        ipTarget, image2.Stride, RoiSizeT, ipDestTbm,
                        destTbm.Stride, GetBufferBuffer2);
                    Native.ippiMax_32f_C1R(ipDestTbm, destTbm.Stride, destTfp.Size, out MaxOut);

                    MinOut = 0.0f;

                    Native.ippiMatchTemplateGetBufSize_Coeff(RoiSize, RoiSizeT, Native.DataType.ipp8u, out GetBufferSize);
                    GetBufferBuffer = new byte[GetBufferSize];
                    Native.ippiMatchTemplate_Coeff_8u32f_C1R(ipSrc, image1.Stride, RoiSize,
                        ipTarget, image2.Stride, RoiSizeT,
                        ipDestT, destbm.Stride, GetBufferBuffer);
                    break;

                case MatchMethod.CoeffNorm:
                    // The normalised methods already produce scores in 0..1, so their ceiling is
                    // fixed at 1.
                    Native.ippiMatchTemplateGetBufSize_CoeffNormed(RoiSize, RoiSizeT, Native.DataType.ipp8u, out GetBufferSize);

                    MinOut = 0.0f;
                    MaxOut = 1.0f;

                    GetBufferBuffer = new byte[GetBufferSize];
                    Native.ippiMatchTemplate_CoeffNormed_8u32f_C1R(ipSrc, image1.Stride, RoiSize,
                        ipTarget, image2.Stride, RoiSizeT,
                        ipDestT, destbm.Stride, GetBufferBuffer);
                    break;

                // Any other method value falls back to normalised correlation.
                default:
                    Native.ippiMatchTemplateGetBufSize_CorrNormed(RoiSize, RoiSizeT, Native.DataType.ipp8u, out GetBufferSize);
                    GetBufferBuffer = new byte[GetBufferSize];
                    Native.ippiMatchTemplate_CorrNormed_8u32f_C1R(ipSrc, image1.Stride, RoiSize,
                        ipTarget, image2.Stride, RoiSizeT,
                        ipDestT, destbm.Stride, GetBufferBuffer);
                    break;
            }

            // The gray copies are no longer needed once matching is done. The remaining steps read
            // only the float buffer and the result.
            if (temp1bitmap != null)
                temp1bitmap.Dispose();

            if (temp2bitmap != null)
                temp2bitmap.Dispose();

            // The scores are mapped linearly from [ResultMin, ResultMax] onto 0..255. For example,
            // with a range of 0.2 to 0.9, a score of 0.55 lands near 127.
            Native.ippiMinMax_32f_C1R(ipDestT, destbm.Stride, destfp.Size, out ResultMin, out ResultMax);
            Native.ippiScale_32f8u_C1R(ipDestT, destbm.Stride, ipDest, result.Stride, destfp.Size, ResultMin, ResultMax);

            fmin = ResultMin;
            fmax = ResultMax;

            // square differences are least where the template fits best, over the positions it was matched at
            float best = ResultMax;
            // The minimum is searched only over the positions where the whole template fits: (W -
            // w + 1) by (H - h + 1). For a 100x50 image and a 10x10 template that is 91x41. This
            // keeps the zeroed cells beyond those positions from being picked as the best fit.
            if (method == MatchMethod.SqDiff || method == MatchMethod.SqDiffNorm)
                Native.ippiMin_32f_C1R(ipDestT, destbm.Stride, new Size(RoiSize.Width - RoiSizeT.Width + 1, RoiSize.Height - RoiSizeT.Height + 1), out best);

            Max = MaxOut;
            bestmatch = 0;
            // A ceiling under 0.01 gives a best match of 0 rather than dividing by a tiny or zero
            // value. For the methods that use 1 as their ceiling, bestmatch is simply the best raw
            // score.
            if ((Max != 0) && (Max >= 0.01))
                bestmatch = ((double)best) / Max;
            else
                bestmatch = 0;

            // The float buffers are released only after the best score has been read from them.
            destfp.Dispose();
            destTfp.Dispose();
        }
    }
}
