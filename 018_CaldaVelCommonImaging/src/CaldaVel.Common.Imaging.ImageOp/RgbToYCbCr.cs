/*
 * Converts a 24-bit bitmap region to YCbCr with Ipp. It creates a destination of the same size and
 * format when none is given, and locks both bitmaps around the BitmapData overload, which does the
 * work.
 */
using CaldaVel.Common.Imaging.Intel;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
  public class RgbToYCbCr
  {
    public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi)
    {
      if (dstBmp == null) dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat);
      BitmapData srcBmpData = null;
      BitmapData dstBmpData = null;
      try
      {
        Util.Begin(srcBmp, ref srcRoi, out srcBmpData, dstBmp, ref dstRoi, out dstBmpData);
        Execute(srcBmpData, srcRoi, srcRoi, dstBmpData, dstRoi, dstRoi);
      }
      finally { Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData); }
    }
    public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi, BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi)
    {
      IntPtr srcBmpDataPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
      IntPtr dstBmpDataPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);
      // Swapping with channel order 2,1,0 reverses the three bytes of each pixel, so applying it
      // twice restores the original order.
      int[] mapping = new int[] { 2, 1, 0 };
      // Any other format returns before the source is altered, leaving the destination untouched.
      if (srcBmpData.PixelFormat != PixelFormat.Format24bppRgb) return;
      // we use BGR order, but ippi expect RGB order
      // we first change to RGB order ...
      Ipp.ippiSwapChannels_8u_C3IR(srcBmpDataPtr, srcBmpData.Stride, srcExecRoi.Size, mapping);
      switch (srcBmpData.PixelFormat)
      {
        case PixelFormat.Format24bppRgb:
          // Reads the swapped source and writes the destination; the source is then swapped back
          // because the first swap changed it in place.
          Ipp.ippiRGBToYCbCr_8u_C3R(srcBmpDataPtr, srcBmpData.Stride, dstBmpDataPtr, dstBmpData.Stride, srcExecRoi.Size);
          break;
      }
      // ... change back to BGR order
      Ipp.ippiSwapChannels_8u_C3IR(srcBmpDataPtr, srcBmpData.Stride, srcExecRoi.Size, mapping);
    }
  }
}
