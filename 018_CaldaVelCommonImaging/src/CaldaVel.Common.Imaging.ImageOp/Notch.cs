/*
 * Keeps pixels whose value lies within 40 of a given threshold and sets every other pixel to 255,
 * using Intel IPP's less-than/greater-than threshold routine. The BitmapData overload derives a
 * clamped band [thresh - 40, thresh + 40] and applies it per byte; the Bitmap overload wraps it
 * with destination creation and the Util.Begin/Util.End bracket.
 */
using CaldaVel.Common.Imaging.Intel;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
  public class Notch
  {
    public static void Execute(Bitmap srcBmp, Rectangle srcRoi,
                              ref Bitmap dstBmp, Rectangle dstRoi, byte thresh)
    {
      BitmapData srcBmpData = null;
      BitmapData dstBmpData = null;

      checkDstBmp(srcBmp, ref dstBmp);
      try
      {
        Util.Begin(srcBmp, ref srcRoi, out srcBmpData,
                   dstBmp, ref dstRoi, out dstBmpData);

        Execute(srcBmpData, srcRoi, srcRoi,
                dstBmpData, dstRoi, dstRoi, thresh);
      }
      finally
      {
        Util.End(srcBmp, srcBmpData,
                 dstBmp, dstBmpData);
      }
    }
    public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi,
                                      BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi,
                                      byte thresh)
    {
      byte valueMin;
      byte valueMax;

      // Half-width of the kept band; the bounds are computed in int so thresh - range can go
      // negative before clamping.
      int range = 40;

      int valueMin2;
      valueMin2 = thresh - range;

      // Clamp to the byte range, e.g. thresh 21 gives 21 - 40 = -19, stored as 0.
      if (valueMin2 < 0)
      {
        valueMin2 = 0;
      }
      else if (valueMin2 > 255)
      {
        valueMin2 = 255;
      }

      valueMin = (byte)valueMin2;

      int valueMax2;
      // Upper bound, clamped the same way, e.g. thresh 21 gives 61 and thresh 230 gives 270,
      // stored as 255.
      valueMax2 = thresh + range;

      if (valueMax2 < 0)
      {
        valueMax2 = 0;
      }
      else if (valueMax2 > 255)
      {
        valueMax2 = 255;
      }

      valueMax = (byte)valueMax2;

      // Logs the threshold on every call.
      Log.Info("thresh = " + thresh);

      IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
      IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);

      // Pixels below valueMin or above valueMax become 255 and pixels inside the band are copied
      // unchanged; with thresh 21 the band is 0..61, so 100 becomes 255 and 40 stays 40. Other
      // formats leave the destination unwritten.
      switch (srcBmpData.PixelFormat)
      {
        case PixelFormat.Format24bppRgb:
              // The three-channel routine takes per-channel bounds and replacements, so the same
              // limits are repeated for each of the three bytes.
              byte[] valueMin3 = new byte[3] { valueMin, valueMin, valueMin };
              byte[] valueMax3 = new byte[3] { valueMax, valueMax, valueMax };
              byte[] valueReplace3 = new byte[3] { 255, 255, 255 };
          CaldaVel.Common.Imaging.Intel.Ipp.ippiThreshold_LTValGTVal_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride,
                                         srcExecRoi.Size,
                                         valueMin3, valueReplace3,
                                         valueMax3, valueReplace3);
          break;
        case PixelFormat.Format8bppIndexed:
          CaldaVel.Common.Imaging.Intel.Ipp.ippiThreshold_LTValGTVal_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride,
                                         srcExecRoi.Size,
                                         valueMin, 255,
                                         valueMax, 255);
          break;
      }
    }

    /// <summary>
    /// Creates a missing destination with the source's size, format and resolution, and a grayscale
    /// palette for 8bpp indexed.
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
