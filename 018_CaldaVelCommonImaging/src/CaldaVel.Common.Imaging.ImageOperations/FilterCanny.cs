/*
 * Finds edges in an 8-bit grayscale region by Gaussian smoothing, Sobel gradients and Canny
 * hysteresis through IPP, and writes an 8-bit edge map into the result at resultOffset. The
 * instance ExecuteImpl passes the stored thresholds to a static overload, which callers can also
 * use directly with their own thresholds. The static path first makes sure a one-pixel border
 * exists around the region, then blurs, pads again, computes both gradients, negates the vertical
 * one and runs Canny into the result. Scratch bitmaps and the IPP buffer are allocated on each
 * call and released after use.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using ipp = CaldaVel.Common.Imaging.Intel.Ipp;
using CaldaVel.Common;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    public class FilterCanny : ImageOperationBase
    {
        /// <summary>
        /// Lower and upper hysteresis thresholds for the Canny call. The parameterless constructor
        /// leaves them at 64 and 192.
        /// </summary>
        private float m_LoThreshold = 64.0f;
        private float m_HiThreshold = 192.0f;

        public FilterCanny()
        {
        }

        public FilterCanny(float loThreshold, float hiThreshold)
        {
            m_LoThreshold = loThreshold;
            m_HiThreshold = hiThreshold;
        }

        public float LoThreshold
        {
            get { return m_LoThreshold; }
            set { m_LoThreshold = value; }
        }

        public float HiThreshold
        {
            get { return m_HiThreshold; }
            set { m_HiThreshold = value; }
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

        /// <summary>
        /// Forwards the current property values, so a change to LoThreshold or HiThreshold applies
        /// from the next run.
        /// </summary>
        public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
        {
            ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, m_LoThreshold, m_HiThreshold);
        }

        /// <summary>
        /// source2 and source2Offset are not read here.
        /// </summary>
        public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, float loThreshold, float hiThreshold)
        {
            // Only Format8bppIndexed is accepted below, so in practice the result must also be
            // 8-bit indexed.
            if (source1.PixelFormat != result.PixelFormat)
            {
                throw new CaldaVelException("Pixel formats do not match for operands and result in Not image operation");
            }

            IntPtr pSrcLine = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
            IntPtr pDstLine = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

            FastBitmap fastBitmap = null;
            IntPtr fastBitmapLine = IntPtr.Zero;

            // The 3x3 kernels read one pixel beyond each edge of the region. If source1 lacks that
            // margin, the region is copied into a buffer two pixels larger with its edge pixels
            // replicated. Example: with source width 100 and offset X 1, a region 98 wide gives 99
            // > 98 and is padded, while a region 97 wide is read in place.
            if (source1Offset.X < 1 || source1Offset.X + sourceSize.Width > (source1.Width - 2) ||
                source1Offset.Y < 1 || source1Offset.Y + sourceSize.Height > (source1.Height - 2))
            {
                fastBitmap = new FastBitmap(sourceSize.Width + 2, sourceSize.Height + 2, source1.PixelFormat);
                fastBitmapLine = FastBitmap.GetPointer(fastBitmap.Bits, 0, 0);
                ipp.ippiCopyReplicateBorder_8u_C1R(pSrcLine, source1.Stride, sourceSize, fastBitmapLine, fastBitmap.Bits.Stride, fastBitmap.Size, 1, 1);

                // source1 is swapped so that later Stride reads match the padded buffer. pSrcLine
                // skips the one-pixel border.
                source1 = fastBitmap.Bits;
                pSrcLine = FastBitmap.GetPointer(fastBitmap.Bits, 1, 1);
            }

            switch (source1.PixelFormat)
            {
                case PixelFormat.Format8bppIndexed:
                    {
                        // The Gaussian output is region-sized with no border, so it needs padding
                        // again before the Sobel passes.
                        FastBitmap fastBitmapFG = new FastBitmap(sourceSize.Width, sourceSize.Height, source1.PixelFormat);
                        ipp.ippiFilterGauss_8u_C1R(pSrcLine, source1.Stride, fastBitmapFG.Bits.Scan0, fastBitmapFG.Bits.Stride, sourceSize, ipp.FilterSize.Size3x3);

                        // reallocate the FastBitmap with border used by the ipp functions
                        if (fastBitmap == null)
                        {
                            fastBitmap = new FastBitmap(sourceSize.Width + 2, sourceSize.Height + 2, source1.PixelFormat);
                            fastBitmapLine = FastBitmap.GetPointer(fastBitmap.Bits, 0, 0);
                            // From here on source1 and pSrcLine point at smoothed pixels, so the
                            // Sobel filters never see the unblurred input.
                            source1 = fastBitmap.Bits;
                            pSrcLine = FastBitmap.GetPointer(fastBitmap.Bits, 1, 1);
                        }
    
                        // Writes the blurred pixels with a replicated one-pixel border. If the
                        // buffer came from the earlier padding step, its copy of the original
                        // pixels is overwritten.
                        ipp.ippiCopyReplicateBorder_8u_C1R(fastBitmapFG.Bits.Scan0, fastBitmapFG.Bits.Stride, sourceSize, fastBitmapLine, fastBitmap.Bits.Stride, fastBitmap.Size, 1, 1);
                        if (fastBitmapFG != null)
                        {
                            fastBitmapFG.Dispose();
                        }
                        // Gradients are signed 16-bit values stored in region-sized 16bpp buffers.
                        FastBitmap fastBitmapSX = new FastBitmap(sourceSize.Width, sourceSize.Height, PixelFormat.Format16bppGrayScale);
                        FastBitmap fastBitmapSY = new FastBitmap(sourceSize.Width, sourceSize.Height, PixelFormat.Format16bppGrayScale);
                        IntPtr pSX = FastBitmap.GetPointer(fastBitmapSX.Bits, 0, 0);
                        IntPtr pSY = FastBitmap.GetPointer(fastBitmapSY.Bits, 0, 0);
                        ipp.ippiFilterSobelHoriz_8u16s_C1R(pSrcLine, source1.Stride, pSX, fastBitmapSX.Bits.Stride, sourceSize, ipp.FilterSize.Size3x3);
                        ipp.ippiFilterSobelVert_8u16s_C1R(pSrcLine, source1.Stride, pSY, fastBitmapSY.Bits.Stride, sourceSize, ipp.FilterSize.Size3x3);

                        // The padded buffer is no longer needed once both gradients exist. Nothing
                        // below reads pSrcLine or source1.
                        if (fastBitmap != null)
                        {
                            fastBitmap.Dispose();
                        }
                        // XOR with 0xFFFF followed by adding 1 is two's-complement negation, which
                        // flips the sign of every vertical gradient. For example, 5 becomes 0xFFFA
                        // and then 0xFFFB, which is -5.
                        ipp.ippiXorC_16u_C1IR(0xFFFF, pSY, fastBitmapSY.Bits.Stride, sourceSize);
                        ipp.ippiAddC_16s_C1IRSfs(1, pSY, fastBitmapSY.Bits.Stride, sourceSize, 0);

                        // IPP reports the scratch size Canny needs for this region. The scratch is
                        // allocated as a one-row 8-bit image and freed straight after the call.
                        int bufferSize;
                        int stepResult = 0;
                        ipp.ippiCannyGetSize(sourceSize, out bufferSize);
                        IntPtr cannyBuffer = ipp.ippiMalloc_8u_C1(bufferSize, 1, ref stepResult);
                        // The negated vertical gradient goes in the first derivative argument and
                        // the horizontal gradient in the second. Edge bytes are written straight
                        // into result.
                        ipp.ippiCanny_16s8u_C1R(pSY, fastBitmapSY.Bits.Stride, pSX, fastBitmapSX.Bits.Stride, pDstLine, result.Stride, sourceSize, loThreshold, hiThreshold, cannyBuffer);
                        ipp.ippiFree(cannyBuffer);
                        fastBitmapSX.Dispose();
                        fastBitmapSY.Dispose();

                        break;
                    }
                // This case is reached for any format other than 8bpp indexed, and the padding
                // copy above may already have run by then.
                default:
                    {
                        throw new CaldaVelException("Unsupported pixel type {0} in Not image operation", source1.PixelFormat);
                    }
            }
        }
    }
}
