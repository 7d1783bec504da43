using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;

using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    /// <summary>
    /// ColorDifference represents image operation which obtains grayscale image representing difference of two color images.
    /// </summary>
    /// <remarks>
    /// <para>The operation allows to obtain [1] difference of two color (RGB24 color space) images. By default the difference is calculated
    /// using CIE-L*a*b* color space using equation dE = ((L1-L2)^2+(a1-a2)^2+(b1-b2)^2)^(0.5). If <b>Lightness</b> property is set to false,
    /// the luminance difference is being discarded from the overall difference. The resulting grayscale image in less perceptual due
    /// to the fact, that &Delta; E corresponds to sqrt of the value. For displaying purposes either the square needs to be applied or
    /// the image needs to be gamma corrected (gamma = 2). ColorDifference is intended for data processing, one application of it would be
    /// for automated target recognition - ATR.</para>
    /// <para>When <b>RGBColor</b> operation is operating only on a single color image and the difference is from a single color (as it is with camouflage
    /// applications).</para>
    /// <para>[1] - B.A. Wandell, "Foundations of Vision", Sinauer 1995, chapter 7 is a good source of informations of CIE-Lab color space.</para>
    /// </remarks>
    public partial class ColorDifference : ImageOperationBase
    {
        private bool m_Lightness = true;
        private Color m_RGBColor = Color.Gray;

        /// <summary>
        /// Initializes a new instance of <see cref="ColorDifference"/> class.
        /// </summary>
        public ColorDifference() {}

        /// <summary>
        /// Initializes a new instance of <see cref="ColorDifference"/> class.
        /// </summary>
        /// <param name="lightness">Apply luminance to the difference map.</param>
        public ColorDifference(bool lightness) { m_Lightness = lightness; }

        /// <summary>
        /// Enable/Disable application of luminance difference to the image.
        /// </summary>
        /// <value>Either true or false - default is true.</value>
        public bool Lightness { get { return m_Lightness; } set { m_Lightness = value; } }

        /// <summary>
        /// Color to which difference (dE) is computed.
        /// </summary>
        /// <value>RGB color</value>
        public Color RGBColor { get { return m_RGBColor; } set { m_RGBColor = value; } }

        #region ImageOperationBase properties
        public override ImageOpOperandsType OperandsType { get { return ImageOpOperandsType.Unary; } }

        public override ImageOpResultType ResultType { get { return ImageOpResultType.Image; } }

        public override ImageOpOperationType OperationType { get { return ImageOpOperationType.PixelData; } }
        #endregion

        #region Methods overrides
        protected override PixelFormat GetResultPixelFormat( BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset )
        {
            // The output is always a single 8-bit gray plane, whatever the source format.
            return PixelFormat.Format8bppIndexed;
        }

        public override void ExecuteImpl( BitmapData source1, BitmapData source2, Size sourceSize,
                                          Point source1Offset, Point source2Offset,
                                          BitmapData result, Point resultOffset )
        {
            ExecuteImplStatic( source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, m_Lightness, m_RGBColor );
        }
        #endregion

        /// <summary>
        /// Computes per-pixel dE between source1 and either source2 or, when source2 is null, the
        /// constant rgbColor. Only the sourceSize region starting at each offset is processed. The
        /// result is dE / sqrt(3) with lightness on, or dE_ab / sqrt(2) with it off, so it always
        /// fits in 8 bits.
        /// </summary>
        public static void ExecuteImplStatic( BitmapData source1, BitmapData source2, Size sourceSize,
                                              Point source1Offset, Point source2Offset,
                                              BitmapData result, Point resultOffset,
                                              bool lightness, Color rgbColor)
        {
            if ( source1.PixelFormat != PixelFormat.Format24bppRgb )
            {
                throw new CaldaVelException( "Source images must be a color (24-bit) image." );
            }
            // source2 is optional; null selects the single-colour comparison against rgbColor.
            if (source2!=null && source2.PixelFormat != PixelFormat.Format24bppRgb)
            {
                throw new CaldaVelException("Source images must be a color (24-bit) image.");
            }
            if ( result.PixelFormat != PixelFormat.Format8bppIndexed )
            {
                throw new CaldaVelException( "Result image must be a gray (8-bit) image." );
            }


            IntPtr source1Ptr = FastBitmap.GetPointer( source1, source1Offset.X, source1Offset.Y );
            IntPtr source2Ptr = IntPtr.Zero;
            if (source2 != null)
            {
                source2Ptr = FastBitmap.GetPointer(source2, source2Offset.X, source2Offset.Y);
            }
            IntPtr resultPtr = FastBitmap.GetPointer( result, resultOffset.X, resultOffset.Y );

            // The temporary buffers are disposed as soon as each one is consumed, which limits
            // peak memory to a few planes at a time.
            FastBitmap source1LAB  = new FastBitmap( sourceSize.Width, sourceSize.Height, PixelFormat.Format24bppRgb );
            FastBitmap source1L    = new FastBitmap( sourceSize.Width, sourceSize.Height, PixelFormat.Format8bppIndexed );
            FastBitmap source1a    = new FastBitmap( sourceSize.Width, sourceSize.Height, PixelFormat.Format8bppIndexed );
            FastBitmap source1b    = new FastBitmap( sourceSize.Width, sourceSize.Height, PixelFormat.Format8bppIndexed );

            IntPtr[] ptrs = new IntPtr[3];

            // GDI+ stores 24-bit pixels in B, G, R byte order, which is why the BGR variant is
            // used.
            Intel.Ipp.ippiBGRToLab_8u_C3R( source1Ptr, source1.Stride, source1LAB.Bits.Scan0, source1LAB.Bits.Stride, sourceSize );

            ptrs[0] = source1L.Bits.Scan0;
            ptrs[1] = source1a.Bits.Scan0;
            ptrs[2] = source1b.Bits.Scan0;
            // All three planes share one size and format, so the L plane's stride serves as the
            // destination stride for each of them.
            Intel.Ipp.ippiCopy_8u_C3P3R( source1LAB.Bits.Scan0, source1LAB.Bits.Stride, ptrs, source1L.Bits.Stride, sourceSize );

            FastBitmap dL = new FastBitmap( sourceSize.Width, sourceSize.Height, PixelFormat.Format8bppIndexed );
            FastBitmap da = new FastBitmap( sourceSize.Width, sourceSize.Height, PixelFormat.Format8bppIndexed );
            FastBitmap db = new FastBitmap( sourceSize.Width, sourceSize.Height, PixelFormat.Format8bppIndexed );
            if (source2!=null)
            {
                FastBitmap source2L   = new FastBitmap( sourceSize.Width, sourceSize.Height, PixelFormat.Format8bppIndexed );
                FastBitmap source2a   = new FastBitmap( sourceSize.Width, sourceSize.Height, PixelFormat.Format8bppIndexed );
                FastBitmap source2b   = new FastBitmap( sourceSize.Width, sourceSize.Height, PixelFormat.Format8bppIndexed );

                // This reuses the source1LAB buffer for the second image, so it must run after
                // source1's planes have been split out above.
                Intel.Ipp.ippiBGRToLab_8u_C3R( source2Ptr, source2.Stride, source1LAB.Bits.Scan0, source1LAB.Bits.Stride, sourceSize );

                ptrs[0] = source2L.Bits.Scan0;
                ptrs[1] = source2a.Bits.Scan0;
                ptrs[2] = source2b.Bits.Scan0;
                Intel.Ipp.ippiCopy_8u_C3P3R( source1LAB.Bits.Scan0, source1LAB.Bits.Stride, ptrs, source2L.Bits.Stride, sourceSize );
                source1LAB.Dispose();

                Intel.Ipp.ippiAbsDiff_8u_C1R( source1L.Bits.Scan0, source1L.Bits.Stride, source2L.Bits.Scan0, source2L.Bits.Stride, 
                                              dL.Bits.Scan0, dL.Bits.Stride, sourceSize );
                source1L.Dispose();
                source2L.Dispose();
                Intel.Ipp.ippiAbsDiff_8u_C1R( source1a.Bits.Scan0, source1a.Bits.Stride, source2a.Bits.Scan0, source2a.Bits.Stride, 
                                              da.Bits.Scan0, da.Bits.Stride, sourceSize );
                source1a.Dispose();
                source2a.Dispose();
                Intel.Ipp.ippiAbsDiff_8u_C1R( source1b.Bits.Scan0, source1b.Bits.Stride, source2b.Bits.Scan0, source2b.Bits.Stride, 
                                              db.Bits.Scan0, db.Bits.Stride, sourceSize );
                source1b.Dispose();
                source2b.Dispose();
            }
            else
            {
                source1LAB.Dispose();

                byte colorL, colorA, colorB;
                // The constant L, a and b must be on the same 8-bit scale as the planes produced
                // by ippiBGRToLab, because they are subtracted from those planes directly.
                RGBToLAB( rgbColor.R, rgbColor.G, rgbColor.B, out colorL, out colorA, out colorB );

                Intel.Ipp.ippiAbsDiffC_8u_C1R( source1L.Bits.Scan0, source1L.Bits.Stride, dL.Bits.Scan0, dL.Bits.Stride, sourceSize, colorL );
                source1L.Dispose();
                Intel.Ipp.ippiAbsDiffC_8u_C1R( source1a.Bits.Scan0, source1a.Bits.Stride, da.Bits.Scan0, da.Bits.Stride, sourceSize, colorA );
                source1a.Dispose();
                Intel.Ipp.ippiAbsDiffC_8u_C1R( source1b.Bits.Scan0, source1b.Bits.Stride, db.Bits.Scan0, db.Bits.Stride, sourceSize, colorB );
                source1b.Dispose();
            }

            // The differences are widened to 16 bits because their squares (up to 65025) do not
            // fit in 8 bits.
            FastBitmap dLs = new FastBitmap( sourceSize.Width, sourceSize.Height, PixelFormat.Format16bppGrayScale );
            FastBitmap das = new FastBitmap( sourceSize.Width, sourceSize.Height, PixelFormat.Format16bppGrayScale );
            FastBitmap dbs = new FastBitmap( sourceSize.Width, sourceSize.Height, PixelFormat.Format16bppGrayScale );
            Intel.Ipp.ippiConvert_8u16u_C1R( dL.Bits.Scan0, dL.Bits.Stride, dLs.Bits.Scan0, dLs.Bits.Stride, sourceSize );
            Intel.Ipp.ippiConvert_8u16u_C1R( da.Bits.Scan0, da.Bits.Stride, das.Bits.Scan0, das.Bits.Stride, sourceSize );
            Intel.Ipp.ippiConvert_8u16u_C1R( db.Bits.Scan0, db.Bits.Stride, dbs.Bits.Scan0, dbs.Bits.Stride, sourceSize );
            dL.Dispose();
            da.Dispose();
            db.Dispose();

            // This is the IPP scale factor, and results are divided by 2^scaleFactor. It stays 0
            // when lightness is off, so a and b are squared unscaled.
            int scaleFactor = 0;
            if (lightness==true)
            {
                // Dividing each square by 4 keeps the three-term sum in 16 bits: 255^2 / 4 =
                // 16256, and 3 * 16256 = 48768.
                scaleFactor = 2;
                // dst = (src * src) / 2^scaleFactor
                Intel.Ipp.ippiSqr_16u_C1IRSfs( dLs.Bits.Scan0, dLs.Bits.Stride, sourceSize, scaleFactor );
            }
            // dst = (src * src) / 2^scaleFactor
            Intel.Ipp.ippiSqr_16u_C1IRSfs( das.Bits.Scan0, das.Bits.Stride, sourceSize, scaleFactor );
            Intel.Ipp.ippiSqr_16u_C1IRSfs( dbs.Bits.Scan0, dbs.Bits.Stride, sourceSize, scaleFactor );

            // Sum of L^2/4 + a^2/4 + b^2/4
            if (lightness==true)
            {
                scaleFactor = 0;
                // The IPP in-place add accumulates into its second buffer, so dbs gathers the
                // whole sum and must outlive dLs and das.
                Intel.Ipp.ippiAdd_16u_C1IRSfs( dLs.Bits.Scan0, dLs.Bits.Stride, dbs.Bits.Scan0, dbs.Bits.Stride, sourceSize, scaleFactor );
            }
            else
            {
                // Without lightness, the squares are unscaled (up to 65025 each), so the sum is
                // halved instead: (da^2 + db^2) / 2 is at most 65025.
                scaleFactor = 1;
            }
            Intel.Ipp.ippiAdd_16u_C1IRSfs( das.Bits.Scan0, das.Bits.Stride, dbs.Bits.Scan0, dbs.Bits.Stride, sourceSize, scaleFactor );

            dLs.Dispose();
            das.Dispose();
            
            // scale by 4/3 when lightness is being enabled
            if ( lightness==true )
            {
                scaleFactor = 15;
                // 43691 / 2^15 is about 1.33334, so this scales by 4/3. Each square was divided by
                // 4, so the sum becomes (dL^2 + da^2 + db^2) / 3, at most 65024, which still fits
                // 16 bits.
                Intel.Ipp.ippiMulC_16u_C1IRSfs( 43691, dbs.Bits.Scan0, dbs.Bits.Stride, sourceSize, scaleFactor );
            }
            // sqrt
            Intel.Ipp.ippiSqrt_16u_C1IRSfs( dbs.Bits.Scan0, dbs.Bits.Stride, sourceSize, 0 );
            // convert to the 8-bit result
            Intel.Ipp.ippiConvert_16u8u_C1R( dbs.Bits.Scan0, dbs.Bits.Stride, resultPtr, result.Stride, sourceSize );

            dbs.Dispose();
        }
    }
}
