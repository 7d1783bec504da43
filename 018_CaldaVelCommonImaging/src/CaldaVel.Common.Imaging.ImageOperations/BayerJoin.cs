/*
 * Rebuilds a single 8-bit mosaic image from four quarter-size 8-bit planes by interleaving them.
 * Each 2×2 output block takes red and first green on its top row, and second green and blue on its
 * bottom row. The planes and their read locations are supplied through properties before
 * execution; the source arguments of ExecuteImpl are not read. The instance ExecuteImpl locks the
 * four plane bitmaps, passes their data to the static ExecuteImpl that does the copying, and
 * unlocks them in a finally block.
 */
namespace CaldaVel.Common.Imaging.ImageOperations
{
   using System.Xml.Linq;
   using System.Drawing;
   using System.Drawing.Imaging;
   using CaldaVel.Common.Imaging;


   public class BayerJoin : ImageOperationBase
   {
      /// <summary>
      /// Plane bitmaps read by ExecuteImpl; all four must be set and 8bppIndexed, and each must
      /// hold at least half the output width and height past its location.
      /// </summary>
      private Bitmap m_Red1Bmp;
      private Bitmap m_Grn1Bmp;

      private Bitmap m_Grn2Bmp;
      private Bitmap m_Blu2Bmp;

      /// <summary>
      /// Top-left corner within each plane where reading starts, in plane pixels; these need not be
      /// even.
      /// </summary>
      private Point m_Red1Loc = Point.Empty;
      private Point m_Grn1Loc = Point.Empty;
      private Point m_Grn2Loc = Point.Empty;
      private Point m_Blu2Loc = Point.Empty;
      #region Contrsuctors
      /// <summary>
		/// Initializes a new instance of the BayerJoin class.
      /// </summary>
		public BayerJoin() { }
      #endregion

      #region Properties

      public Bitmap Red1Bmp
      {
         get { return m_Red1Bmp; }
         set { m_Red1Bmp = value; }
      }

      public Point Red1Loc
      {
         get { return m_Red1Loc; }
         set { m_Red1Loc = value; }
      }

      public Bitmap Grn1Bmp
      {
         get { return m_Grn1Bmp; }
         set { m_Grn1Bmp = value; }
      }

      public Point Grn1Loc
      {
         get { return m_Grn1Loc; }
         set { m_Grn1Loc = value; }
      }

      public Bitmap Grn2Bmp
      {
         get { return m_Grn2Bmp; }
         set { m_Grn2Bmp = value; }
      }

      public Point Grn2Loc
      {
         get { return m_Grn2Loc; }
         set { m_Grn2Loc = value; }
      }

      public Bitmap Blu2Bmp
      {
         get { return m_Blu2Bmp; }
         set { m_Blu2Bmp = value; }
      }

      public Point Blu2Loc
      {
         get { return m_Blu2Loc; }
         set { m_Blu2Loc = value; }
      }

      /// <summary>
      /// Number and type of operands for operation
      /// </summary>
      public override ImageOpOperandsType OperandsType { get { return ImageOpOperandsType.Other; } }
      
      /// <summary>
      /// Returned result type
      /// </summary>
      public override ImageOpResultType ResultType { get { return ImageOpResultType.Image; } }

      public override ImageOpOperationType OperationType
      {
         get { return ImageOpOperationType.PixelData; }
      }
      #endregion

      protected override Size GetResultSize(BitmapData source1, BitmapData source2,
                                         Size sourceSize, Point resultOffset)
      {
         Size resultSize = Size.Empty;
         // The result is sized from Red1Bmp alone, so Red1Bmp must be set before the result is
         // allocated; a 320×240 red plane gives a 640×480 result.
         resultSize.Width  = Red1Bmp.Width  * 2;
         resultSize.Height = Red1Bmp.Height * 2;
         return resultSize;
      }

      protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2,
                                            Size sourceSize, Point resultOffset)
      {
         // Always 8bppIndexed, matching the format the static join routine requires for its
         // destination.
         return PixelFormat.Format8bppIndexed;
      }

      public override void ExecuteImpl(BitmapData source1, BitmapData source2, 
                                    Size sourceSize, Point source1Offset, Point source2Offset,
                                    BitmapData result, Point resultOffset)
      {
         BitmapData Red1Data = null;
         BitmapData Grn1Data = null;
         BitmapData Grn2Data = null;
         BitmapData Blu2Data = null;

         try
         {
            // An empty size means "to the edge of the result"; a 640×480 result with offset (0, 0)
            // joins 640×480 pixels, reading 320×240 from each plane.
            if (sourceSize.IsEmpty)
            {
               sourceSize.Width  = result.Width  - resultOffset.X;
               sourceSize.Height = result.Height - resultOffset.Y;
            }

            // Every plane is locked over its whole area in its own format; any format other than
            // 8bppIndexed is rejected later by the static routine.
            Red1Data = m_Red1Bmp.LockBits(new Rectangle(Point.Empty, m_Red1Bmp.Size), ImageLockMode.ReadWrite, m_Red1Bmp.PixelFormat);
            Grn1Data = m_Grn1Bmp.LockBits(new Rectangle(Point.Empty, m_Grn1Bmp.Size), ImageLockMode.ReadOnly, m_Grn1Bmp.PixelFormat);

            Grn2Data = m_Grn2Bmp.LockBits(new Rectangle(Point.Empty, m_Grn2Bmp.Size), ImageLockMode.ReadOnly, m_Grn2Bmp.PixelFormat);
            Blu2Data = m_Blu2Bmp.LockBits(new Rectangle(Point.Empty, m_Blu2Bmp.Size), ImageLockMode.ReadOnly, m_Blu2Bmp.PixelFormat);

            ExecuteImpl(Red1Data, m_Red1Loc,
                        Grn1Data, m_Grn1Loc,
                        Grn2Data, m_Grn2Loc,
                        Blu2Data, m_Blu2Loc,
                        result, resultOffset, sourceSize);
         }
         finally
         {
            // Only planes that were locked get unlocked, so a failure partway through locking does
            // not trigger an unlock on an unlocked bitmap.
            if (Red1Data != null) m_Red1Bmp.UnlockBits(Red1Data);
            if (Grn1Data != null) m_Grn1Bmp.UnlockBits(Grn1Data);

            if (Grn2Data != null) m_Grn2Bmp.UnlockBits(Grn2Data);
            if (Blu2Data != null) m_Blu2Bmp.UnlockBits(Blu2Data);
         }
      }

      /// <summary>
      /// Writes a dstSize region of dst1Data starting at dst1Loc, reading dstSize/2 pixels in each
      /// direction from every plane, starting at that plane's location.
      /// </summary>
      public static unsafe void ExecuteImpl(BitmapData red1Data, Point red1Loc, 
                                          BitmapData grn1Data, Point grn1Loc,
                                          BitmapData grn2Data, Point grn2Loc,
                                          BitmapData blu2Data, Point blu2Loc,
                                          BitmapData dst1Data, Point dst1Loc, Size dstSize)
      {
         if (red1Data.PixelFormat != PixelFormat.Format8bppIndexed ||
            grn1Data.PixelFormat != PixelFormat.Format8bppIndexed ||
            grn2Data.PixelFormat != PixelFormat.Format8bppIndexed ||
            blu2Data.PixelFormat != PixelFormat.Format8bppIndexed ||
            dst1Data.PixelFormat != PixelFormat.Format8bppIndexed)
         {
            throw new CaldaVelException("Pixel formats are incorrect, BayerJoin image operation");
         }

         // The output corner and size must be even, so every 2×2 block lines up with one pixel
         // from each plane.
         if (dst1Loc.Y%2 == 1 || dst1Loc.X%2 == 1 ||
            dstSize.Height%2 == 1 || dstSize.Width%2 == 1)
         {
            throw new CaldaVelException("Source image X, Y, Width, Height must be even, BayerJoin image operation");
         }

         // Each pass fills two output rows, y and y+1, from row y/2 of each plane.
         for (int y=0; y+2<=dstSize.Height; y+=2)
         {
            byte* red  = (byte*)red1Data.Scan0 + (red1Loc.Y + y/2)*red1Data.Stride + red1Loc.X;
            byte* grn1 = (byte*)grn1Data.Scan0 + (grn1Loc.Y + y/2)*grn1Data.Stride + grn1Loc.X;
            byte* grn2 = (byte*)grn2Data.Scan0 + (grn2Loc.Y + y/2)*grn2Data.Stride + grn2Loc.X;
            byte* blu  = (byte*)blu2Data.Scan0 + (blu2Loc.Y + y/2)*blu2Data.Stride + blu2Loc.X;
            
            byte* dst  = (byte*)dst1Data.Scan0 + (dst1Loc.Y + y)*dst1Data.Stride + dst1Loc.X;
            // Second output row of the current pair, one stride below dst.
            byte* nex  = dst + dst1Data.Stride;
            // For a 4-wide pair of rows with red 1,2 / grn1 3,4 / grn2 5,6 / blue 7,8, the top row
            // becomes 1 3 2 4 and the bottom row 5 7 6 8.
            for (int x=0; x+2<=dstSize.Width; x+=2)
            {
               *dst++ = *red++;
               *dst++ = *grn1++;

               *nex++ = *grn2++;
               *nex++ = *blu++;
            }
         }
      }
   }
}
