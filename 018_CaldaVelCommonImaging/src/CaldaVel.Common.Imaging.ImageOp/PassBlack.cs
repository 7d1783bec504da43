/*
 * Builds a result from a colour region by running it through a fixed chain: RgbToYCbCr, BgrToHls
 * twice, Coi with channel 0, a Notch band around 21, and finally UnsharpMask into the destination.
 * Each stage writes into a fresh FastBitmap sized to the execution ROI, and the previous buffer is
 * disposed right after it has been read, so at most two intermediate buffers exist at once. The
 * Bitmap overload creates an 8bpp indexed destination when none is given and brackets the work
 * with Util.Begin and Util.End.
 */
using CaldaVel.Common.Imaging.Intel;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
  public class PassBlack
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
      int width = srcExecRoi.Width;
      int height = srcExecRoi.Height;

      // Intermediate buffers take the source's pixel format; each ROI starts empty and Util.SetRoi
      // sets it for its own buffer.
      FastBitmap convertBmp1 = new FastBitmap(width, height, srcBmpData.PixelFormat);
      Rectangle convertBmp1Roi = Rectangle.Empty;
      Util.SetRoi(convertBmp1, ref convertBmp1Roi);

      RgbToYCbCr.Execute(srcBmpData, srcRoi, srcExecRoi,
                         convertBmp1.Bits, convertBmp1Roi, convertBmp1Roi);

      FastBitmap convertBmp2 = new FastBitmap(width, height, srcBmpData.PixelFormat);
      Rectangle convertBmp2Roi = Rectangle.Empty;
      Util.SetRoi(convertBmp2, ref convertBmp2Roi);

      // The HLS conversion is applied twice in a row, the second time to the output of the first.
      BgrToHls.Execute(convertBmp1.Bits, convertBmp1Roi, convertBmp1Roi, convertBmp2.Bits,
                  convertBmp2Roi, convertBmp2Roi);

      convertBmp1.Dispose();

      FastBitmap convertBmp3 = new FastBitmap(width, height, srcBmpData.PixelFormat);
      Rectangle convertBmp3Roi = Rectangle.Empty;
      Util.SetRoi(convertBmp3, ref convertBmp3Roi);

      BgrToHls.Execute(convertBmp2.Bits, convertBmp2Roi, convertBmp2Roi, convertBmp3.Bits,
                  convertBmp3Roi, convertBmp3Roi);

      convertBmp2.Dispose();

      FastBitmap convertBmp4 = new FastBitmap(width, height, srcBmpData.PixelFormat);
      Rectangle convertBmp4Roi = Rectangle.Empty;
      Util.SetRoi(convertBmp4, ref convertBmp4Roi);

      int channel = 0;
      // Coi is given channel index 0 of the second HLS result; the three-stage buffer is released
      // right after.
      Coi.Execute(convertBmp3.Bits, convertBmp3Roi, convertBmp3Roi, convertBmp4.Bits, convertBmp4Roi, convertBmp4Roi, channel);

      convertBmp3.Dispose();

      FastBitmap convertBmp5 = new FastBitmap(width, height, srcBmpData.PixelFormat);
      Rectangle convertBmp5Roi = Rectangle.Empty;
      Util.SetRoi(convertBmp5, ref convertBmp5Roi);

      // Notch keeps values within 40 of 21, that is 0..61, and turns everything above 61 into 255.
      byte thresh = 21;
      Notch.Execute(convertBmp4.Bits, convertBmp4Roi, convertBmp4Roi, convertBmp5.Bits, convertBmp5Roi, convertBmp5Roi, thresh);

      convertBmp4.Dispose();

      // UnsharpMask writes straight into the caller's destination, with dstRoi as both its ROI and
      // execution ROI.
      UnsharpMask.Execute(convertBmp5.Bits, convertBmp5Roi, convertBmp5Roi,
                          dstBmpData, dstRoi, dstRoi);

      convertBmp5.Dispose();
    }
    /// <summary>
    /// Unlike most operations, a missing destination is always created as 8bpp indexed with a
    /// grayscale palette, whatever the source format, so the format test below is always true for a
    /// bitmap made here.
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
