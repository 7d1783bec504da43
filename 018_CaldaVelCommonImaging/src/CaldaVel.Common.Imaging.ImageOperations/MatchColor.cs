/*
 * Finds where a second image best matches inside a first using normalized cross-correlation. It
 * writes the correlation map into the result and returns the peak value and its coordinates. The
 * instance ExecuteImpl passes its settings to the static routine and stores the outputs back in
 * its fields, which the properties expose. Before correlating, two RGB sources may be converted
 * into HLS or YCbCr temporaries; when colour matching is off or the formats differ, each RGB
 * source is reduced to gray instead. MatchImage then correlates, locates the peak and scales it to
 * about 0..1.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common.Imaging.Intel;
using static CaldaVel.Common.Imaging.Intel.Ipp;
using Native = CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    public class MatchColor : ImageOperationBase
    {
        /// <summary>
        /// Used only when colour matching applies to two 24bpp sources; HLS and YCbCr trigger a
        /// conversion, and any other value leaves the RGB data unchanged.
        /// </summary>
        private ColorSpaceType m_ColorSpace = ColorSpaceType.RGB;
        private bool m_ColorMatch = false;
        /// <summary>
        /// When true, forces HLS conversion whatever m_ColorSpace holds.
        /// </summary>
        private bool m_HLSMatch = false;
        /// <summary>
        /// Peak correlation from the last execution, scaled to about 0..1; also copied into
        /// m_BestMatch.
        /// </summary>
        private float m_MaxValue1 = 0.0f;
        /// <summary>
        /// Each execution overwrites this with 1.
        /// </summary>
        private float m_MaxValue2 = 0.0f;
        private double m_BestMatch = 0.0;

        /// <summary>
        /// Column and row of the peak in the correlation map from the last execution. They stay 0
        /// in the 24bpp case when every scanned value is zero, and for formats MatchImage does not
        /// handle.
        /// </summary>
        private int m_XMax;
        private int m_YMax;
        public MatchColor()
            : base()
        {
        }

        public double BestMatch
        {
            get { return m_BestMatch; }
            set { m_BestMatch = value; }
        }

        public bool ColorMatch
        {
            get { return m_ColorMatch; }
            set { m_ColorMatch = value; }
        }

        public bool HLSMatch
        {
            get { return m_HLSMatch; }
            set { m_HLSMatch = value; }
        }

        public ColorSpaceType ColorSpace
        {
            get { return m_ColorSpace; }
            set { m_ColorSpace = value; }
        }

        public float MaxValue1
        {
            get { return m_MaxValue1; }
            set { m_MaxValue1 = value; }
        }

        public float MaxValue2
        {
            get { return m_MaxValue2; }
            set { m_MaxValue2 = value; }
        }

        public int XMax
        {
            get { return m_XMax; }
            set { m_XMax = value; }
        }

        public int YMax
        {
            get { return m_YMax; }
            set { m_YMax = value; }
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
        /// The result format follows source1, or source2 when source1 is null. A 24bpp format
        /// becomes 8bpp unless ColorMatch is set, because in that case the sources are reduced to
        /// gray before correlation.
        /// </summary>
        protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset)
        {
            PixelFormat pf = PixelFormat.Undefined;

            if (source1 != null)
                pf = source1.PixelFormat;
            else if (source2 != null)
                pf = source2.PixelFormat;
            else
                throw new CaldaVelException("One or more source image operands are missing for image operation '{0}'", GetType().ToString());

            if ((pf == PixelFormat.Format24bppRgb) && !ColorMatch)
                pf = PixelFormat.Format8bppIndexed;

            return pf;
        }

        /// <summary>
        /// Outputs go straight into the fields through out arguments, so BestMatch, MaxValue1,
        /// MaxValue2, XMax and YMax reflect the latest call.
        /// </summary>
        public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize,
            Point source1Offset, Point source2Offset, 
            BitmapData result, Point resultOffset)
        {
            ExecuteImplStatic(source1, source2, sourceSize,
                source1Offset, source2Offset,
                result, resultOffset,
                m_ColorMatch, m_HLSMatch, m_ColorSpace,
                out m_BestMatch,
                out m_MaxValue1, out m_MaxValue2,
                out m_XMax, out m_YMax);
        }


        public static void ExecuteImplStatic(BitmapData source1Data, BitmapData source2Data, Size sourceSize,
            Point source1Offset, Point source2Offset, 
            BitmapData resultData, Point resultOffset,
            bool colormatch, bool hlsmatch, ColorSpaceType colorSpace, 
            out double bestmatch, out float maxValue1, out float maxValue2,
            out int xMax, out int yMax)
        {
            IntPtr pSource1 = FastBitmap.GetPointer(source1Data, source1Offset.X, source1Offset.Y);
            // Source1 is converted over sourceSize, while source2 is converted from its offset to
            // its bottom-right edge. For example, a 100x80 source2 at offset (10,5) converts a
            // 90x75 area.
            Size source1ROISize = sourceSize;

            IntPtr pSource2 = FastBitmap.GetPointer(source2Data, source2Offset.X, source2Offset.Y);
            Size source2ROISize = new Size(source2Data.Width - source2Offset.X, source2Data.Height - source2Offset.Y);

            FastBitmap temp1bitmap = null;
            FastBitmap temp2bitmap = null;

            // The colour path requires both sources to be 24bpp; if either is not, the else branch
            // reduces whichever ones are RGB to gray.
            if ((colormatch) && (source1Data.PixelFormat == PixelFormat.Format24bppRgb) && (source2Data.PixelFormat == PixelFormat.Format24bppRgb))
            {
                if (hlsmatch || colorSpace == ColorSpaceType.HLS)
                {
                    // Each temporary has the full size of its source and receives the converted
                    // pixels at the same offset, so positions line up with the original. The
                    // temporary then replaces the source for matching.
                    temp1bitmap = CreateTemporaryBitmap(source1Data.Width, source1Data.Height, PixelFormat.Format24bppRgb);
                    IntPtr pSource1HLS = FastBitmap.GetPointer(temp1bitmap.Bits, source1Offset.X, source1Offset.Y);
                    Native.ippiRGBToHLS_8u_C3R(pSource1, source1Data.Stride, pSource1HLS, temp1bitmap.Bits.Stride, source1ROISize);

                    source1Data = temp1bitmap.Bits;

                    temp2bitmap = CreateTemporaryBitmap(source2Data.Width, source2Data.Height, PixelFormat.Format24bppRgb);
                    IntPtr pSource2HLS = FastBitmap.GetPointer(temp2bitmap.Bits, source2Offset.X, source2Offset.Y);
                    Native.ippiRGBToHLS_8u_C3R(pSource2, source2Data.Stride, pSource2HLS, temp2bitmap.Bits.Stride, source2ROISize);

                    source2Data = temp2bitmap.Bits;
                }
                else if (colorSpace == ColorSpaceType.YCbCr)
                {
                    temp1bitmap = CreateTemporaryBitmap(source1Data.Width, source1Data.Height, PixelFormat.Format24bppRgb);
                    IntPtr pSource1YCbCr = FastBitmap.GetPointer(temp1bitmap.Bits, source1Offset.X, source1Offset.Y);
                    Native.ippiRGBToYCbCr_8u_C3R(pSource1, source1Data.Stride, pSource1YCbCr, temp1bitmap.Bits.Stride, source1ROISize);

                    source1Data = temp1bitmap.Bits;

                    temp2bitmap = CreateTemporaryBitmap(source2Data.Width, source2Data.Height, PixelFormat.Format24bppRgb);
                    IntPtr pSource2YCbCr = FastBitmap.GetPointer(temp2bitmap.Bits, source2Offset.X, source2Offset.Y);
                    Native.ippiRGBToYCbCr_8u_C3R(pSource2, source2Data.Stride, pSource2YCbCr, temp2bitmap.Bits.Stride, source2ROISize);

                    source2Data = temp2bitmap.Bits;
                }
            }
            else
            {
                if (source1Data.PixelFormat == PixelFormat.Format24bppRgb)
                {
                    temp1bitmap = CreateTemporaryBitmap(source1Data.Width, source1Data.Height, PixelFormat.Format8bppIndexed);
                    // ColorToGray runs with no second operand and writes one byte per pixel into
                    // the 8bpp temporary at the same offset.
                    new ColorToGray().ExecuteImpl(source1Data, null, source1ROISize, source1Offset,  Point.Empty,
                        temp1bitmap.Bits, source1Offset);
                    source1Data = temp1bitmap.Bits;
                }

                if (source2Data.PixelFormat == PixelFormat.Format24bppRgb)
                {
                    temp2bitmap = CreateTemporaryBitmap(source2Data.Width, source2Data.Height, PixelFormat.Format8bppIndexed);
                    new ColorToGray().ExecuteImpl(source2Data, null, source2ROISize, source2Offset,  Point.Empty,
                        temp2bitmap.Bits, source2Offset);
                    source2Data = temp2bitmap.Bits;
                }
            }

            // Matching happens while the temporaries are still alive; they are disposed only
            // afterwards.
            MatchImage(source1Data, source2Data, ref resultData, out maxValue1, out maxValue2,
                    out xMax, out yMax);

            if (temp1bitmap != null)
                temp1bitmap.Dispose();

            if (temp2bitmap != null)
                temp2bitmap.Dispose();

            bestmatch = maxValue1;
        }

        /// <summary>
        /// Correlates the whole of each bitmap from its top-left corner, with source2 acting as the
        /// template slid across source1. The offsets and ROI sizes above affect only the conversion
        /// step. Source1's format selects the one-channel or three-channel path.
        /// </summary>
        private static unsafe void MatchImage(BitmapData source1Data, BitmapData source2Data, ref BitmapData resultData,
            out float maxValue1, out float maxValue2,
            out int xMax, out int yMax)
        {
            Point ptROISrc1 = new Point(0, 0);
            IntPtr pixelSrc1 = FastBitmap.GetPointer(source1Data, ptROISrc1.X, ptROISrc1.Y);

            Point ptROISrc2 = new Point(0, 0);
            IntPtr pixelSrc2 = FastBitmap.GetPointer(source2Data, ptROISrc2.X, ptROISrc2.Y);

            Point ptROIDest = new Point(0, 0);
            IntPtr pixelDest = FastBitmap.GetPointer(resultData, ptROIDest.X, ptROIDest.Y);

            double maxval = 0;
            xMax = 0;
            yMax = 0;

            try
            {
                if (source1Data.PixelFormat == PixelFormat.Format8bppIndexed)
                {
                    // Valid mode gives one value per position where source2 fits wholly inside
                    // source1. Scale factor -8 multiplies the normalized correlation by 2^8 before
                    // saturating to a byte: 0.5 is stored as 128, and a perfect match saturates at
                    // 255.
                    Native.ippiCrossCorrValid_NormLevel_8u_C1RSfs(pixelSrc1, source1Data.Stride, new Size(source1Data.Width, source1Data.Height),
                        pixelSrc2, source2Data.Stride, new Size(source2Data.Width, source2Data.Height),
                        pixelDest, resultData.Stride, -8);

                    byte val;
                    Native.ippiMaxIndx_8u_C1R(pixelDest, resultData.Stride, new Size(resultData.Width, resultData.Height), out val, out xMax, out yMax);
                    maxval = (double)val;
                }
                else if (source1Data.PixelFormat == PixelFormat.Format24bppRgb)
                {
                    Native.ippiCrossCorrValid_NormLevel_8u_C3RSfs(pixelSrc1, source1Data.Stride, new Size(source1Data.Width, source1Data.Height),
                        pixelSrc2, source2Data.Stride, new Size(source2Data.Width, source2Data.Height),
                        pixelDest, resultData.Stride, -8);

                    byte[] val = new byte[3];
                    int[] xM = new int[3];
                    int[] yM = new int[3];

                    // Returns each channel's maximum and its location separately, and the three
                    // channels may peak at different positions.
                    Native.ippiMaxIndx_8u_C3R(pixelDest, resultData.Stride, new Size(resultData.Width, resultData.Height), val, xM, yM);

                    Rectangle ra = new Rectangle(xM[0], yM[0], 1, 1);
                    Rectangle rb = new Rectangle(xM[1], yM[1], 1, 1);
                    Rectangle rc = new Rectangle(xM[2], yM[2], 1, 1);

                    // The union of three 1x1 rectangles is their bounding box. For example,
                    // channel peaks at (2,5), (4,5) and (3,7) give X=2, Y=5, width 3 and height 3,
                    // so nine pixels are scanned.
                    Rectangle matchr = Rectangle.Union(Rectangle.Union(ra, rb), rc);

                    for (int y = 0; y < matchr.Height; y++)
                    {
                        for (int x = 0; x < matchr.Width; x++)
                        {
                            double d;

                            // Bytes are read in blue, green, red order, which is how 24bpp GDI+
                            // pixels are stored.
                            byte* p = (byte*)FastBitmap.GetPointer(resultData, matchr.X + x, matchr.Y + y);

                            byte b = *p++;
                            byte g = *p++;
                            byte r = *p;

                            // The root mean square of the three channels gives one combined value
                            // per pixel. For example, b=200, g=100, r=50 gives sqrt(52500/3) ≈
                            // 132.3. The int sum cannot exceed 3×255² = 195075.
                            d = Math.Sqrt((double)(r * r + g * g + b * b) / 3);
                            // Strict comparison keeps the earliest pixel in row-major order when
                            // values tie.
                            if (d > maxval)
                            {
                                maxval = d;
                                xMax = matchr.X + x;
                                yMax = matchr.Y + y;
                            }
                        }
                    }
                }
            }
            catch (IppException ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on every exit, including after an IppException is rethrown. Dividing by 255
                // maps the byte peak back to about 0..1; for example, 128 becomes 0.502.
                maxValue1 = (float)(maxval / 255.0);
                maxValue2 = 1.0f;
            }
        }
    }
}
