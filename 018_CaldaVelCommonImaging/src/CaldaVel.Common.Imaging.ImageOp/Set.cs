/*
 * Fills a region of the destination bitmap with one byte value. The source bitmap is used only to
 * create a missing destination, taking its size, resolution and pixel format, and to pick the Ipp
 * call from its pixel format.
 */
using CaldaVel.Common.Imaging.Intel;
using System;
using System.Drawing;
using System.Drawing.Imaging;
namespace CaldaVel.Common.Imaging.ImageOp
{
  public class Set
  {
    public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi, byte level)
    {
      BitmapData srcBmpData = null;
      BitmapData dstBmpData = null;
      checkDstBmp(srcBmp, ref dstBmp);
      try
      {
        Util.Begin(srcBmp, ref srcRoi, out srcBmpData, dstBmp, ref dstRoi, out dstBmpData);
        Execute(srcBmpData, srcRoi, srcRoi, dstBmpData, dstRoi, dstRoi, level);
      }
      finally { Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData); }
    }
    public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi, BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi, byte level)
    {
      // Holds one copy of the level for each channel, so a 24-bit pixel becomes the gray (level,
      // level, level).
      byte[] value = new byte[] { level, level, level };
      Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
      IntPtr dstBmpDataPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);
      // The format is read from the source, not the destination; formats other than these two
      // leave the destination unchanged.
      switch (srcBmpData.PixelFormat)
      {
        case PixelFormat.Format24bppRgb:
          Ipp.ippiSet_8u_C3R(value, dstBmpDataPtr, dstBmpData.Stride, dstExecRoi.Size);
          break;
        case PixelFormat.Format8bppIndexed:
          Ipp.ippiSet_8u_C1R(level, dstBmpDataPtr, dstBmpData.Stride, dstExecRoi.Size);
          break;
      }
    }
    private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
    {
      if (dstBmp == null)
      {
        dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat);
        dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution);
        // Testing the source format here gives the same result as testing the new destination,
        // which was created with the same format.
        if (srcBmp.PixelFormat == PixelFormat.Format8bppIndexed)
        {
          ColorPalette palette = dstBmp.Palette;
          for (int i = 0; i < 256; i++) palette.Entries[i] = Color.FromArgb(i, i, i);
          dstBmp.Palette = palette;
        }
      }
    }
  }
}
