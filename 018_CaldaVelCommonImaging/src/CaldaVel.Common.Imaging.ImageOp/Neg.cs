/*
 * Negates a bitmap region by filling a temporary buffer with 255 through Set and then combining it
 * with the source through Sub into the destination. The Bitmap overload creates a destination if
 * needed, gets BitmapData through Util.Begin and releases it with Util.End in a finally block; the
 * BitmapData overload does the work and is also called directly by other operations.
 */
using CaldaVel.Common.Imaging.Intel;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
  public class Neg
  {
    public static  void Execute(Bitmap srcBmp  , Rectangle srcRoi  ,
                                ref Bitmap dstBmp    , Rectangle dstRoi)
    {
      BitmapData srcBmpData = null;
      BitmapData dstBmpData = null;

      checkDstBmp(srcBmp, ref dstBmp);

      try
      {
        Util.Begin(srcBmp  , ref srcRoi  , out srcBmpData,
                   dstBmp  , ref dstRoi  , out dstBmpData);

        Execute(srcBmpData, srcRoi, srcRoi,
                dstBmpData, dstRoi, dstRoi);
      }
      finally
      {
        Util.End(srcBmp  , srcBmpData,
                 dstBmp  , dstBmpData);
      }
    }
    public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi,
                                      BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi)
    {
      // The working buffer is only as large as the execution ROI and takes the source's pixel
      // format, so Set and Sub work on matching channel layouts; its ROI starts empty and
      // Util.SetRoi fills it in for that buffer.
      FastBitmap workingBmp = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, srcBmpData.PixelFormat);
      Rectangle workingBmpRoi  = Rectangle.Empty;
      Util.SetRoi(workingBmp, ref workingBmpRoi);

      // 1. Create White Image
      Set.Execute(srcBmpData , srcRoi, srcExecRoi   ,
                  workingBmp.Bits, workingBmpRoi, workingBmpRoi, (byte)255);

      // 2. Calculate Neg using subtraction.
      Sub.Execute(srcBmpData , srcRoi  , srcExecRoi,
                  workingBmp.Bits, workingBmpRoi, workingBmpRoi  ,
                  dstBmpData , dstRoi  , dstExecRoi);

      // Disposed only after Sub has written the destination, since Sub reads from this buffer.
      workingBmp.Dispose();
    }
    /// <summary>
    /// Same destination creation as the other operations: source size, format and resolution, plus
    /// a grayscale palette for 8bpp indexed.
    /// </summary>
    private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
    {
      if (dstBmp == null)
      {
        dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat);
        dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution);
        if (dstBmp.PixelFormat == PixelFormat.Format8bppIndexed)
        {
          ColorPalette dstBmpPalette = dstBmp.Palette;
          for (int p = 0; p < 256; p++)
          {
            dstBmpPalette.Entries[p] = Color.FromArgb(p, p, p);
          }
          dstBmp.Palette = dstBmpPalette;
        }
      }
    }
  }
}
