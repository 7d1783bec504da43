/*
 * Binarizes a region of a 24-bit or 8-bit bitmap against one threshold through Ipp and logs the
 * threshold on each call. The Bitmap overload creates a missing destination with the source's
 * size, resolution and format. It then locks both bitmaps, runs the BitmapData overload and
 * unlocks in a finally block.
 */
using CaldaVel.Common.Imaging.Intel;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
  public class Threshold
  {
    public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi, byte thresh)
    {
      BitmapData srcBmpData = null;
      BitmapData dstBmpData = null;
      checkDstBmp(srcBmp, ref dstBmp);
      try
      {
        Util.Begin(srcBmp, ref srcRoi, out srcBmpData, dstBmp, ref dstRoi, out dstBmpData);
        Execute(srcBmpData, srcRoi, srcRoi, dstBmpData, dstRoi, dstRoi, thresh);
      }
      finally { Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData); }
    }
    public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi, BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi, byte thresh)
    {
      CaldaVel.Common.Log.Info("thresh = " + thresh);
      IntPtr srcBmpDataPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
      IntPtr dstBmpDataPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);
      switch (srcBmpData.PixelFormat)
      {
        case PixelFormat.Format24bppRgb:
          // The same threshold applies to each of the three channels on its own.
          byte[] threshold = new byte[] { thresh, thresh, thresh };
          byte[] greaterThanValue = new byte[] { 255, 255, 255 };
          byte[] lessThanValue = new byte[3];
          // Values below the threshold become 0, values above it become 255, and values equal to
          // it pass through: with thresh 128, 100 gives 0, 200 gives 255 and 128 stays 128.
          Ipp.ippiThreshold_LTValGTVal_8u_C3R(srcBmpDataPtr, srcBmpData.Stride, dstBmpDataPtr, dstBmpData.Stride, srcExecRoi.Size, threshold, lessThanValue, threshold, greaterThanValue);
          break;
        case PixelFormat.Format8bppIndexed:
          // The single-channel call uses the same bounds and output values, passed as scalars.
          Ipp.ippiThreshold_LTValGTVal_8u_C1R(srcBmpDataPtr, srcBmpData.Stride, dstBmpDataPtr, dstBmpData.Stride, srcExecRoi.Size, thresh, 0, thresh, 255);
          break;
      }
    }

    private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
    {
      if (dstBmp == null)
      {
        dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat);
        dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution);
        if (dstBmp.PixelFormat == PixelFormat.Format8bppIndexed)
        {
          ColorPalette palette = dstBmp.Palette;
          for (int i = 0; i < 256; i++) palette.Entries[i] = Color.FromArgb(i, i, i);
          dstBmp.Palette = palette;
        }
      }
    }
  }
}
