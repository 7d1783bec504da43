/*
 * Scales a region of a 24-bit RGB or 8-bit indexed bitmap by separate horizontal and vertical
 * factors through the Ipp resize routine. The Bitmap overloads create a destination when none is
 * given and lock both bitmaps with Util.Begin. They then pass the locked data to the BitmapData
 * overload and unlock in a finally block, so the locks are released even if the resize throws. The
 * single-factor overloads pass one factor for both axes.
 */
using CaldaVel.Common.Imaging.Intel;
using System;
using System.Drawing;
using System.Drawing.Imaging;
namespace CaldaVel.Common.Imaging.ImageOp
{
  public class Resize
  {
    public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi, double Factor, Ipp.InterpolationType Interpolation)
    {
      Execute(srcBmp, srcRoi, ref dstBmp, dstRoi, Factor, Factor, Interpolation);
    }

    public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi, double FactorHorizontal, double FactorVertical, Ipp.InterpolationType Interpolation)
    {
      BitmapData srcBmpData = null;
      BitmapData dstBmpData = null;
      // Runs before locking because a null destination must exist before Util.Begin can lock it; a
      // destination that already exists is used as is, whatever its size.
      checkDstBmp(srcBmp, ref dstBmp, FactorHorizontal, FactorVertical, Interpolation);
      try
      {
        // Util.Begin takes the ROIs by ref, so the rectangles it leaves behind are used below as
        // both the ROI and the execution ROI.
        Util.Begin(srcBmp, ref srcRoi, out srcBmpData, dstBmp, ref dstRoi, out dstBmpData);
        Execute(srcBmpData, srcRoi, srcRoi, dstBmpData, dstRoi, dstRoi, FactorHorizontal, FactorVertical, Interpolation);
      }
      finally { Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData); }
    }
    public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi, BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi, double Factor, Ipp.InterpolationType Interpolation)
    {
      Execute(srcBmpData, srcRoi, srcExecRoi, dstBmpData, dstRoi, dstExecRoi, Factor, Factor, Interpolation);
    }

    public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi, BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi, double FactorHorizontal, double FactorVertical, Ipp.InterpolationType Interpolation)
    {
      IntPtr src1BmpDataPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
      IntPtr dstBmpDataPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);
      // Pixel formats other than these two fall through and leave the destination unchanged.
      switch (srcBmpData.PixelFormat)
      {
        case PixelFormat.Format24bppRgb:
          // The two zeros are the x and y shifts, so the scaled image is not offset inside the
          // destination ROI.
          Ipp.ippiResizeSqrPixel_8u_C3R(src1BmpDataPtr, srcExecRoi.Size, srcBmpData.Stride, srcExecRoi, dstBmpDataPtr, dstBmpData.Stride, dstExecRoi, FactorHorizontal, FactorVertical, 0, 0, Interpolation);
          break;
        case PixelFormat.Format8bppIndexed:
          Ipp.ippiResizeSqrPixel_8u_C1R(src1BmpDataPtr, srcExecRoi.Size, srcBmpData.Stride, srcExecRoi, dstBmpDataPtr, dstBmpData.Stride, dstExecRoi, FactorHorizontal, FactorVertical, 0, 0, Interpolation);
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

    /// <summary>
    /// Sizes a new destination to the scaled source: 640x480 with factors 0.5 and 0.25 gives
    /// 320x120, and Math.Round rounds halves to even, so 101 x 0.5 = 50.5 gives 50.
    /// </summary>
    private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp, double FactorHorizontal, double FactorVertical, Ipp.InterpolationType Interpolation)
    {
      if (dstBmp == null)
      {
        int iWidth = (int)Math.Round((srcBmp.Width * FactorHorizontal));
        int iHeight = (int)Math.Round((srcBmp.Height * FactorVertical));
        dstBmp = new Bitmap(iWidth, iHeight, srcBmp.PixelFormat);
        // Resolution is scaled by the same factors, so 96 dpi at factor 0.5 becomes 48 dpi.
        dstBmp.SetResolution(srcBmp.HorizontalResolution * (float)FactorHorizontal, srcBmp.VerticalResolution * (float)FactorVertical);
        // The new 8-bit palette becomes a grayscale ramp where entry i is (i, i, i), so index
        // values read as gray levels.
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
