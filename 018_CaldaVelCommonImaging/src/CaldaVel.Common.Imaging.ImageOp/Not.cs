/*
 * Computes the bitwise complement of every byte of a bitmap region with Intel IPP, writing into a
 * separate destination. The Bitmap overload makes a destination if none is given, brackets the
 * work with Util.Begin and Util.End (the latter in finally), and calls the BitmapData overload
 * with the whole ROI as the execution ROI.
 */
using CaldaVel.Common.Imaging.Intel;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
  public class Not
  {

    public static  void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi)
    {
      BitmapData srcBmpData = null;
      BitmapData dstBmpData = null;

      checkDstBmp(srcBmp, ref dstBmp);
      try
      {
        Util.Begin(srcBmp, ref srcRoi, out srcBmpData, dstBmp, ref dstRoi, out dstBmpData);
        Execute(srcBmpData, srcRoi, srcRoi, dstBmpData, dstRoi, dstRoi);
      }
      finally
      {
        Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData);
      }
    }
    /// <summary>
    /// Calculates the Execute operation for a group of pixels.
    /// </summary>
    public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi,
                                      BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi)
    {
      IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
      IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);

      // For 8-bit data the complement equals 255 minus the value, e.g. 30 (0x1E) becomes 225
      // (0xE1); formats other than 24bpp RGB and 8bpp indexed are skipped without error.
      switch (srcBmpData.PixelFormat)
      {
        case PixelFormat.Format24bppRgb:
          // Three-channel variant: all three bytes of each pixel are inverted, and the size passed
          // is in pixels, taken from the source execution ROI.
          CaldaVel.Common.Imaging.Intel.Ipp.ippiNot_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
          break;
        case PixelFormat.Format8bppIndexed:
          CaldaVel.Common.Imaging.Intel.Ipp.ippiNot_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
          break;
      }

    }

    /// <summary>
    /// Creates a missing destination like the source in size, format and resolution, giving 8bpp
    /// indexed images a grayscale palette.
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
