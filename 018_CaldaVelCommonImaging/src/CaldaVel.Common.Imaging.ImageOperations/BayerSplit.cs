/*
 * Splits an 8-bit mosaic image into four half-size 8-bit planes. From each 2×2 block it takes the
 * top-left, top-right, bottom-left and bottom-right pixels as red, first green, second green and
 * blue. The result argument is ignored; the planes are kept in fields and read through the
 * properties after execution. Plane bitmaps are reused across calls while they are large enough,
 * so each call overwrites the previous contents. The instance ExecuteImpl sizes and locks the
 * planes, and the static ExecuteImpl does the copying.
 */
namespace CaldaVel.Common.Imaging.ImageOperations
{
   using System.Xml.Linq;
   using System.Drawing;
   using System.Drawing.Imaging;


   public class BayerSplit : ImageOperationBase
   {
      /// <summary>
      /// Output planes, created or replaced by ExecuteImpl; a plane that is already set and large
      /// enough is written into as is.
      /// </summary>
      private Bitmap m_Red1Bmp;
      private Bitmap m_Grn1Bmp;

      private Bitmap m_Grn2Bmp;
      private Bitmap m_Blu2Bmp;

      /// <summary>
      /// Top-left corner within each plane where writing starts; the region written is half the
      /// source region in each direction.
      /// </summary>
      private Point m_Red1Loc = Point.Empty;
      private Point m_Grn1Loc = Point.Empty;
      private Point m_Grn2Loc = Point.Empty;
      private Point m_Blu2Loc = Point.Empty;

      #region Contrsuctors
      /// <summary>
		/// Initializes a new instance of the BayerSplit class.
      /// </summary>
		public BayerSplit() { }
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
      public override ImageOpOperandsType OperandsType { get { return ImageOpOperandsType.Unary; } }
      
      /// <summary>
      /// Returned result type
      /// </summary>
      public override ImageOpResultType ResultType { get { return ImageOpResultType.Other; } }

      public override ImageOpOperationType OperationType
      {
         get { return ImageOpOperationType.PixelData; }
      }
      #endregion

      /// <summary>
      /// Splits source1 from source1Offset over sourceSize into the four plane fields, then unlocks
      /// them, leaving the planes ready to read.
      /// </summary>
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
            // An empty size means "to the edge of source1"; a 640×480 source at offset (0, 0)
            // gives four 320×240 planes.
            if (sourceSize.IsEmpty)
            {
               sourceSize.Width  = source1.Width  - source1Offset.X;
               sourceSize.Height = source1.Height - source1Offset.Y;
            }

            // A plane is reallocated only when missing or smaller than half the region, e.g. a
            // 320×240 plane is kept for a 600×400 split but replaced for 800×600. Odd sizes are
            // halved by truncation here, but the static routine rejects them later.
            if (m_Red1Bmp == null || m_Red1Bmp.Width < sourceSize.Width/2 || m_Red1Bmp.Height < sourceSize.Height/2)
            {
               m_Red1Bmp = new Bitmap(sourceSize.Width/2, sourceSize.Height/2, source1.PixelFormat);

               // Gray ramp palette, so each plane displays its byte values as intensities from
               // black to white.
               ColorPalette cp = m_Red1Bmp.Palette;
               for (int i=0; i<256; i++)
                  cp.Entries[i] = Color.FromArgb(i,i,i);

               m_Red1Bmp.Palette = cp;
            }
      
            if (m_Grn1Bmp == null || m_Grn1Bmp.Width < sourceSize.Width/2 || m_Grn1Bmp.Height < sourceSize.Height/2)
            {
               m_Grn1Bmp = new Bitmap(sourceSize.Width/2, sourceSize.Height/2, source1.PixelFormat);
                  
               ColorPalette cp = m_Grn1Bmp.Palette;
               for (int i=0; i<256; i++)
                  cp.Entries[i] = Color.FromArgb(i,i,i);

               m_Grn1Bmp.Palette = cp;
            }

            if (m_Grn2Bmp == null || m_Grn2Bmp.Width < sourceSize.Width/2 || m_Grn2Bmp.Height < sourceSize.Height/2)
            {
               m_Grn2Bmp = new Bitmap(sourceSize.Width/2, sourceSize.Height/2, source1.PixelFormat);
               
               ColorPalette cp = m_Grn2Bmp.Palette;
               for (int i=0; i<256; i++)
                  cp.Entries[i] = Color.FromArgb(i,i,i);

               m_Grn2Bmp.Palette = cp;
            }
            
            if (m_Blu2Bmp == null || m_Blu2Bmp.Width < sourceSize.Width/2 || m_Blu2Bmp.Height < sourceSize.Height/2)
            {
               m_Blu2Bmp = new Bitmap(sourceSize.Width/2, sourceSize.Height/2, source1.PixelFormat);
                  
               ColorPalette cp = m_Blu2Bmp.Palette;
               for (int i=0; i<256; i++)
                  cp.Entries[i] = Color.FromArgb(i,i,i);

               m_Blu2Bmp.Palette = cp;
            }

            // Planes are locked over their whole area even when they are larger than the region
            // being written.
            Red1Data = m_Red1Bmp.LockBits(new Rectangle(Point.Empty, m_Red1Bmp.Size), ImageLockMode.ReadWrite, m_Red1Bmp.PixelFormat);
            Grn1Data = m_Grn1Bmp.LockBits(new Rectangle(Point.Empty, m_Grn1Bmp.Size), ImageLockMode.WriteOnly, m_Grn1Bmp.PixelFormat);

            Grn2Data = m_Grn2Bmp.LockBits(new Rectangle(Point.Empty, m_Grn2Bmp.Size), ImageLockMode.WriteOnly, m_Grn2Bmp.PixelFormat);
            Blu2Data = m_Blu2Bmp.LockBits(new Rectangle(Point.Empty, m_Blu2Bmp.Size), ImageLockMode.WriteOnly, m_Blu2Bmp.PixelFormat);

            if (sourceSize.IsEmpty)
            {
               sourceSize.Width  = source1.Width  - source1Offset.X;
               sourceSize.Height = source1.Height - source1Offset.Y;
            }

            // Plane locations are passed unchanged, so they must leave room for half the source
            // region inside each plane.
            ExecuteImpl(source1, source1Offset, sourceSize, Red1Data, m_Red1Loc,
                        Grn1Data, m_Grn1Loc,
                        Grn2Data, m_Grn2Loc,
                        Blu2Data, m_Blu2Loc);
         }
         finally
         {
            // Unlocks only the planes that were locked, even if a lock or the split threw.
            if (Red1Data != null) m_Red1Bmp.UnlockBits(Red1Data);
            if (Grn1Data != null) m_Grn1Bmp.UnlockBits(Grn1Data);

            if (Grn2Data != null) m_Grn2Bmp.UnlockBits(Grn2Data);
            if (Blu2Data != null) m_Blu2Bmp.UnlockBits(Blu2Data);
         }
      }

      /// <summary>
      /// Reads a srcSize region of src1Data from src1Loc and writes srcSize/2 pixels in each
      /// direction into each plane at its location.
      /// </summary>
      public static unsafe void ExecuteImpl(BitmapData src1Data, Point src1Loc, Size srcSize,
                                          BitmapData red1Data, Point red1Loc, 
                                          BitmapData grn1Data, Point grn1Loc,
                                          BitmapData grn2Data, Point grn2Loc,
                                          BitmapData blu2Data, Point blu2Loc)
      {
         // The mosaic and all four planes must be 8bppIndexed, because every pixel is copied as a
         // single byte.
         if (src1Data.PixelFormat != PixelFormat.Format8bppIndexed ||
            red1Data.PixelFormat != PixelFormat.Format8bppIndexed ||
            grn1Data.PixelFormat != PixelFormat.Format8bppIndexed ||
            grn2Data.PixelFormat != PixelFormat.Format8bppIndexed ||
            blu2Data.PixelFormat != PixelFormat.Format8bppIndexed)
         {
            throw new CaldaVelException("Pixel formats are incorrect, BayerSplit image operation");
         }

         // An even corner and size keep each 2×2 block aligned so that every plane receives
         // exactly one pixel from each block.
         if (src1Loc.Y%2 == 1 || src1Loc.X%2 == 1 ||
            srcSize.Height%2 == 1 || srcSize.Width%2 == 1)
         {
            throw new CaldaVelException("Source image X, Y, Width, Height must be even, BayerSplit image operation");
         }

         // Each pass reads source rows y and y+1 and writes row y/2 of every plane.
         for (int y=0; y+2<=srcSize.Height; y+=2)
         {
            byte* src  = (byte*)src1Data.Scan0 + (src1Loc.Y + y)*src1Data.Stride + src1Loc.X;
            // Second source row of the pair, one stride below src.
            byte* nex  = src + src1Data.Stride;

            byte* red  = (byte*)red1Data.Scan0 + (red1Loc.Y + y/2)*red1Data.Stride + red1Loc.X;
            byte* grn1 = (byte*)grn1Data.Scan0 + (grn1Loc.Y + y/2)*grn1Data.Stride + grn1Loc.X;
            byte* grn2 = (byte*)grn2Data.Scan0 + (grn2Loc.Y + y/2)*grn2Data.Stride + grn2Loc.X;
            byte* blu  = (byte*)blu2Data.Scan0 + (blu2Loc.Y + y/2)*blu2Data.Stride + blu2Loc.X;
      
            // Source rows 10 20 30 40 and 50 60 70 80 give red 10 30, grn1 20 40, grn2 50 70 and
            // blue 60 80.
            for (int x=0; x+2<=srcSize.Width; x+=2)
            {
               *red++  = *src++;
               *grn1++ = *src++;

               *grn2++ = *nex++;
               *blu++  = *nex++;
            }
         }
      }
   }
}
