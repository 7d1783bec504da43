/*
 * Bitwise-ORs the bytes of bitmap regions with Intel IPP, either in place (the source ORed into
 * the destination) or from two sources into a third bitmap. Bitmap overloads create a missing
 * destination, obtain BitmapData and ROIs from Util.Begin, run the matching BitmapData overload
 * with each ROI as its own execution ROI, and release through Util.End in finally. The first
 * source's pixel format selects a three-channel or one-channel routine; other formats do nothing.
 */
using CaldaVel.Common.Imaging.Intel;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
  public class Or
  {
    /// <summary>
    /// In-place form: the destination's current bytes are one operand and are overwritten with the
    /// result, so a freshly created destination contributes its initial content.
    /// </summary>
    public static void Execute(Bitmap src1Bmp, Rectangle src1Roi,
                              ref Bitmap dstBmp, Rectangle dstRoi)
    {
      BitmapData src1BmpData = null;
      BitmapData dstBmpData = null;

      checkDstBmp(src1Bmp, ref dstBmp);
      try
      {
        Util.Begin(src1Bmp, ref src1Roi, out src1BmpData,
                   dstBmp, ref dstRoi, out dstBmpData);

        Execute(src1BmpData, src1Roi, src1Roi,
                dstBmpData, dstRoi, dstRoi);
      }
      finally
      {
        Util.End(src1Bmp, src1BmpData,
                 dstBmp, dstBmpData);
      }
    }

    /// <summary>
    /// Two-source form: dst = src1 | src2; the destination's prior content is not read.
    /// </summary>
    public static void Execute(Bitmap src1Bmp, Rectangle src1Roi,
                                     Bitmap src2Bmp, Rectangle src2Roi,
                              ref Bitmap dstBmp, Rectangle dstRoi)
    {
      BitmapData src1BmpData = null;
      BitmapData src2BmpData = null;
      BitmapData dstBmpData = null;

      checkDstBmp(src1Bmp, ref dstBmp);
      try
      {
        Util.Begin(src1Bmp, ref src1Roi, out src1BmpData,
                   src2Bmp, ref src2Roi, out src2BmpData,
                   dstBmp, ref dstRoi, out dstBmpData);

        Execute(src1BmpData, src1Roi, src1Roi,
                src2BmpData, src2Roi, src2Roi,
                dstBmpData, dstRoi, dstRoi);
      }
      finally
      {
        Util.End(src1Bmp, src1BmpData,
                 src2Bmp, src2BmpData,
                 dstBmp, dstBmpData);
      }
    }
    /// <summary>
    /// Calculates the Execute operation for a group of pixels.
    /// </summary>
    public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi,
                                      BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi)
    {
      IntPtr src1Ptr = Util.ExecutePtr(src1BmpData, src1Roi, src1ExecRoi);
      IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);

      // Example for one byte: source 12 (0x0C) ORed with destination 10 (0x0A) leaves 14 (0x0E) in
      // the destination. The region size comes from src1ExecRoi only.
      switch (src1BmpData.PixelFormat)
      {
        case PixelFormat.Format24bppRgb:
          // C3 processes three bytes per pixel, one per channel.
          CaldaVel.Common.Imaging.Intel.Ipp.ippiOr_8u_C3IR(src1Ptr, src1BmpData.Stride, dstPtr, dstBmpData.Stride, src1ExecRoi.Size);
          break;
        case PixelFormat.Format8bppIndexed:            
          CaldaVel.Common.Imaging.Intel.Ipp.ippiOr_8u_C1IR(src1Ptr, src1BmpData.Stride, dstPtr, dstBmpData.Stride, src1ExecRoi.Size);
          break;
      }
    }

    /// <summary>
    /// Calculates the Execute operation for a group of pixels.
    /// </summary>
    public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi,
                                      BitmapData src2BmpData, Rectangle src2Roi, Rectangle src2ExecRoi,
                                      BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi)
    {
      IntPtr src1Ptr = Util.ExecutePtr(src1BmpData, src1Roi, src1ExecRoi);
      IntPtr src2Ptr = Util.ExecutePtr(src2BmpData, src2Roi, src2ExecRoi);
      IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);

      // Only src1BmpData.PixelFormat is checked and the same routine reads all three buffers, so
      // src2 and the destination must share src1's format.
      switch (src1BmpData.PixelFormat)
      {
        case PixelFormat.Format24bppRgb:
          CaldaVel.Common.Imaging.Intel.Ipp.ippiOr_8u_C3R(src1Ptr, src1BmpData.Stride, src2Ptr, src2BmpData.Stride, dstPtr, dstBmpData.Stride, src1ExecRoi.Size);
          break;
        case PixelFormat.Format8bppIndexed:
          CaldaVel.Common.Imaging.Intel.Ipp.ippiOr_8u_C1R(src1Ptr, src1BmpData.Stride, src2Ptr, src2BmpData.Stride, dstPtr, dstBmpData.Stride, src1ExecRoi.Size);
          break;
      }
    }

    /// <summary>
    /// Creates a missing destination matching the source, with a grayscale palette when it is 8bpp
    /// indexed.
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
