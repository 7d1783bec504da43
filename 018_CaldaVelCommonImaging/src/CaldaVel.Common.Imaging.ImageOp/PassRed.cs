/*
 * Derives an 8-bit mask of a colour region from comparisons between its red, green and blue
 * channels, and writes that mask, passed through Neg, to the destination. The channels are split
 * into three 8bpp buffers with Coi, compared pairwise with CompareGT, and combined with Not and
 * And; intermediate buffers are disposed once they are no longer read. The Bitmap overload creates
 * an 8bpp indexed grayscale destination when none is given and brackets the work with Util.Begin
 * and Util.End.
 */
using CaldaVel.Common.Imaging.Intel;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
  public class PassRed
  {
    public static void Execute(Bitmap srcBmp, Rectangle srcRoi,
                              ref Bitmap dstBmp, Rectangle dstRoi)
    {
      BitmapData srcBmpData = null;
      BitmapData dstBmpData = null;

      checkDstBmp(srcBmp, ref dstBmp);
      try
      {
        Util.Begin(srcBmp, ref srcRoi, out srcBmpData,
                   dstBmp, ref dstRoi, out dstBmpData);

        Execute(srcBmpData, srcRoi, srcRoi,
                dstBmpData, dstRoi, dstRoi);
      }
      finally
      {
        Util.End(srcBmp, srcBmpData,
                 dstBmp, dstBmpData);
      }
    }

    public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi,
                                      BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi)
    {
      // All working buffers are 8bpp indexed and sized to the execution ROI, so each holds one
      // channel or one mask.
      FastBitmap redBmpData = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
      Rectangle redBmpDataRoi = Rectangle.Empty;
      Util.SetRoi(redBmpData, ref redBmpDataRoi);

      FastBitmap greenBmpData = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
      Rectangle greenBmpDataRoi = Rectangle.Empty;
      Util.SetRoi(greenBmpData, ref greenBmpDataRoi);

      FastBitmap blueBmpData = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
      Rectangle blueBmpDataRoi = Rectangle.Empty;
      Util.SetRoi(blueBmpData, ref blueBmpDataRoi);
      // separate channel R,G,B
      Coi.Execute(srcBmpData, srcRoi, srcExecRoi, redBmpData.Bits, redBmpDataRoi, redBmpDataRoi, 2);
      Coi.Execute(srcBmpData, srcRoi, srcExecRoi, greenBmpData.Bits, greenBmpDataRoi, greenBmpDataRoi, 1);
      Coi.Execute(srcBmpData, srcRoi, srcExecRoi, blueBmpData.Bits, blueBmpDataRoi, blueBmpDataRoi, 0);

      // maskBmp1 receives the comparison of red against green.
      FastBitmap maskBmp1 = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
      Rectangle maskBmp1Roi = Rectangle.Empty;
      Util.SetRoi(maskBmp1, ref maskBmp1Roi);

      // find red area	
      CompareGT.Execute(redBmpData.Bits, redBmpDataRoi, redBmpDataRoi, greenBmpData.Bits, greenBmpDataRoi, greenBmpDataRoi,
                    maskBmp1.Bits, maskBmp1Roi, maskBmp1Roi);

      FastBitmap maskBmp2 = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
      Rectangle maskBmp2Roi = Rectangle.Empty;
      Util.SetRoi(maskBmp2, ref maskBmp2Roi);
      // maskBmp2 holds the comparison of blue against red; maskBmp3 below is its bytewise
      // complement.
      CompareGT.Execute(blueBmpData.Bits, blueBmpDataRoi, blueBmpDataRoi, redBmpData.Bits, redBmpDataRoi, redBmpDataRoi,
                    maskBmp2.Bits, maskBmp2Roi, maskBmp2Roi);

      FastBitmap maskBmp3 = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
      Rectangle maskBmp3Roi = Rectangle.Empty;
      Util.SetRoi(maskBmp3, ref maskBmp3Roi);
      Not.Execute(maskBmp2.Bits, maskBmp2Roi, maskBmp2Roi, maskBmp3.Bits, maskBmp3Roi, maskBmp3Roi);

      FastBitmap maskBmp4 = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, PixelFormat.Format8bppIndexed);
      Rectangle maskBmp4Roi = Rectangle.Empty;
      Util.SetRoi(maskBmp4, ref maskBmp4Roi);
      // maskBmp4 is the bytewise AND of maskBmp1 and maskBmp3, combining the red-green test with
      // the inverted blue-red test.
      And.Execute(maskBmp1.Bits, maskBmp1Roi, maskBmp1Roi, maskBmp3.Bits, maskBmp3Roi, maskBmp3Roi,
                  maskBmp4.Bits, maskBmp4Roi, maskBmp4Roi);

      // Green, blue and the first three masks are not read after this point; only maskBmp4 and the
      // red buffer stay alive.
      greenBmpData.Dispose();
      blueBmpData.Dispose();

      maskBmp1.Dispose();
      maskBmp2.Dispose();
      maskBmp3.Dispose();

      // Uses And's two-buffer form with the red buffer in the destination position.
      And.Execute(maskBmp4.Bits, maskBmp4Roi, maskBmp4Roi,
                  redBmpData.Bits, redBmpDataRoi, redBmpDataRoi);

      // The destination receives Neg of maskBmp4, with dstRoi as both its ROI and execution ROI.
      Neg.Execute(maskBmp4.Bits, maskBmp4Roi, maskBmp4Roi,
                  dstBmpData, dstRoi, dstRoi);

      maskBmp4.Dispose();

      // Red is released last because it is the destination of the preceding And.
      redBmpData.Dispose();
    }
    /// <summary>
    /// A missing destination is always created as 8bpp indexed with a grayscale palette, since the
    /// result is a single-channel mask.
    /// </summary>
    private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
    {
      if (dstBmp == null)
      {
        dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, PixelFormat.Format8bppIndexed);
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
