/*
 * Multiplies the 8-bit pixel values of one or two bitmaps with Intel IPP, for 24bpp RGB (three
 * channels) and 8bpp indexed (one channel) images. The Bitmap overloads create a destination when
 * none is given, obtain BitmapData and ROIs through Util.Begin, delegate to the matching
 * BitmapData overload, and hand everything back to Util.End in a finally block. The BitmapData
 * overloads turn each ROI into a start pointer with Util.ExecutePtr and choose the IPP routine
 * from the first source's pixel format. Overloads without a scale factor pass 0.
 */
using CaldaVel.Common.Imaging.Intel;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
  public class Mul
  {

    /// <summary>
    /// Single-source form: the destination is the second factor and receives the product in place,
    /// so its existing pixels matter. The whole ROI serves as both ROI and execution ROI.
    /// </summary>
    public static  void Execute(Bitmap src1Bmp, Rectangle src1Roi, ref Bitmap dst1Bmp, Rectangle dst1Roi)
    {
      BitmapData src1BmpData= null;
      BitmapData dst1BmpData= null;

      // Runs before Util.Begin so that a destination exists to hand to it; a caller-supplied
      // destination is used as is, with no check of its size or format.
      checkDstBmp(src1Bmp, ref dst1Bmp);
      try
      {
        // Begin receives the ROIs by ref, so the values that reach Execute are whatever Begin
        // leaves in them.
        Util.Begin(src1Bmp, ref src1Roi, out src1BmpData, dst1Bmp, ref dst1Roi, out dst1BmpData);
        Execute(src1BmpData, src1Roi, src1Roi, dst1BmpData, dst1Roi, dst1Roi);
      }
      finally
      {
        // Placed in finally so End runs even when the multiply throws; the data variables start as
        // null for the case where Begin fails before setting them.
        Util.End(src1Bmp, src1BmpData, dst1Bmp, dst1BmpData);
      }
    }

    /// <summary>
    /// Two-source form: dst1 = src1 * src2 with scale factor 0, so products above 255 saturate,
    /// e.g. 20 * 20 = 400 becomes 255.
    /// </summary>
    public static  void Execute(Bitmap src1Bmp  , Rectangle src1Roi  ,
                                       Bitmap src2Bmp  , Rectangle src2Roi  ,
                                ref  Bitmap dst1Bmp    , Rectangle dst1Roi)
    {
      BitmapData src1BmpData        = null;
      BitmapData src2BmpData        = null;
      BitmapData dst1BmpData      = null;

      checkDstBmp(src1Bmp, ref dst1Bmp);
      try
      {
        Util.Begin(src1Bmp  , ref src1Roi  , out src1BmpData  ,
                   src2Bmp  , ref src2Roi  , out src2BmpData  ,
                   dst1Bmp  , ref dst1Roi  , out dst1BmpData);

        Execute(src1BmpData, src1Roi, src1Roi   ,
                src2BmpData, src2Roi, src2Roi   ,
                dst1BmpData, dst1Roi, dst1Roi);
      }
      finally
      {
        Util.End(src1Bmp  , src1BmpData  ,
                 src2Bmp  , src2BmpData  ,
                 dst1Bmp  , dst1BmpData);
      }
    }


    /// <summary>
    /// Same as the two-source form but with a caller-chosen scale factor that divides the product
    /// by 2^Scale, e.g. 20 * 20 = 400 with Scale 1 gives 200.
    /// </summary>
    public static  void Execute(Bitmap src1Bmp, Rectangle src1Roi,
                                        Bitmap src2Bmp, Rectangle src2Roi,
                                 ref Bitmap dst1Bmp, Rectangle dst1Roi,
                                        int Scale)
    {
      BitmapData src1BmpData = null;
      BitmapData src2BmpData = null;
      BitmapData dst1BmpData = null;

      checkDstBmp(src1Bmp, ref dst1Bmp);
      try
      {
        Util.Begin(src1Bmp, ref src1Roi, out src1BmpData,
                   src2Bmp, ref src2Roi, out src2BmpData,
                   dst1Bmp, ref dst1Roi, out dst1BmpData);

        Execute(src1BmpData, src1Roi, src1Roi,
                src2BmpData, src2Roi, src2Roi,
                dst1BmpData, dst1Roi, dst1Roi, Scale);
      }
      finally
      {
        Util.End(src1Bmp, src1BmpData,
                 src2Bmp, src2BmpData,
                 dst1Bmp, dst1BmpData);
      }
    }
    /// <summary>
    /// Calculates the Execute operation for a group of pixels.
    /// </summary>
    public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi,
                                      BitmapData dst1BmpData, Rectangle dst1Roi, Rectangle dst1ExecRoi)
    {
      Execute(src1BmpData , src1Roi, src1ExecRoi,
              dst1BmpData , dst1Roi, dst1ExecRoi, 0);
    }

    /// <summary>
    /// In-place multiply: the destination pixels are multiplied by the source pixels and
    /// overwritten. The size comes from src1ExecRoi alone, so the destination execution ROI must be
    /// at least that large.
    /// </summary>
    public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi,
                                      BitmapData dst1BmpData, Rectangle dst1Roi, Rectangle dst1ExecRoi,
                                      int scaleFactor)
    {
      IntPtr src1Ptr = Util.ExecutePtr(src1BmpData, src1Roi, src1ExecRoi);
      IntPtr dst1Ptr = Util.ExecutePtr(dst1BmpData, dst1Roi, dst1ExecRoi);
      // Only 24bpp RGB and 8bpp indexed are handled; any other format leaves the destination
      // untouched and reports nothing.
      switch (src1BmpData.PixelFormat)
      {
        case PixelFormat.Format24bppRgb:
          // The C3 routine treats each pixel as three bytes, so every channel is multiplied
          // separately.
          CaldaVel.Common.Imaging.Intel.Ipp.ippiMul_8u_C3IRSfs(src1Ptr, src1BmpData.Stride, dst1Ptr, dst1BmpData.Stride, src1ExecRoi.Size, scaleFactor);
          break;
        case PixelFormat.Format8bppIndexed:
          // Byte = Byte * Byte
          // A special case is needed for scaleFactor = 0. In this case, integers are rounded,
          // so the scaled result is rounded toward the nearest integer. If:
          // - scaleFactor < 0 - intermediate result has smaller bit width
          //   than the output data, the result is upshifted 
          // - scaleFactor > 0 - intermediate result has larger bit width
          //   than the output data, the result is downshifted
          CaldaVel.Common.Imaging.Intel.Ipp.ippiMul_8u_C1IRSfs(src1Ptr, src1BmpData.Stride, dst1Ptr, dst1BmpData.Stride, src1ExecRoi.Size, scaleFactor);
          break;
      }

    }

    /// <summary>
    /// Calculates the Execute operation for a group of pixels.
    /// </summary>
    public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi,
                                      BitmapData src2BmpData, Rectangle src2Roi, Rectangle src2ExecRoi,
                                      BitmapData dst1BmpData, Rectangle dst1Roi, Rectangle dst1ExecRoi)
    {
      Execute(src1BmpData , src1Roi, src1ExecRoi,
              src2BmpData , src2Roi, src2ExecRoi,
              dst1BmpData , dst1Roi, dst1ExecRoi, 0);
    }

    /// <summary>
    /// Out-of-place multiply: dst1 = src1 * src2 scaled by 2^-scaleFactor and clamped to 0..255,
    /// with neither source changed. All three buffers are processed with src1ExecRoi's size.
    /// </summary>
    public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi,
                                      BitmapData src2BmpData, Rectangle src2Roi, Rectangle src2ExecRoi,
                                      BitmapData dst1BmpData, Rectangle dst1Roi, Rectangle dst1ExecRoi,
                                      int scaleFactor)
    {
      IntPtr src1Ptr = Util.ExecutePtr(src1BmpData, src1Roi, src1ExecRoi);
      IntPtr src2Ptr = Util.ExecutePtr(src2BmpData, src2Roi, src2ExecRoi);
      IntPtr dst1Ptr = Util.ExecutePtr(dst1BmpData, dst1Roi, dst1ExecRoi);

      switch (src1BmpData.PixelFormat)
      {
        case PixelFormat.Format24bppRgb:
          try
          {
            CaldaVel.Common.Imaging.Intel.Ipp.ippiMul_8u_C3RSfs(src1Ptr, src1BmpData.Stride, src2Ptr, src2BmpData.Stride, dst1Ptr, dst1BmpData.Stride, src1ExecRoi.Size, scaleFactor);
          }
#pragma warning disable CS0168 // The variable 'ex' is declared but never used
          catch (Exception ex)
#pragma warning restore CS0168 // The variable 'ex' is declared but never used
          {
          }
          break;
        case PixelFormat.Format8bppIndexed:
          try
          {
            // Byte = Byte * Byte
            // A special case is needed for scaleFactor = 0. In this case, integers are rounded,
            // so the scaled result is rounded toward the nearest integer. If:
            // - scaleFactor < 0 - intermediate result has smaller bit width
            //   than the output data, the result is upshifted 
            // - scaleFactor > 0 - intermediate result has larger bit width
            //   than the output data, the result is downshifted
            CaldaVel.Common.Imaging.Intel.Ipp.ippiMul_8u_C1RSfs(src1Ptr, src1BmpData.Stride, src2Ptr, src2BmpData.Stride, dst1Ptr, dst1BmpData.Stride, src1ExecRoi.Size, scaleFactor);
          }
#pragma warning disable CS0168 // The variable 'ex' is declared but never used
          catch (Exception ex)
#pragma warning restore CS0168 // The variable 'ex' is declared but never used
          {

          }
          break;
      }
    }

    /// <summary>
    /// Creates a destination matching the source's size, pixel format and resolution, only when
    /// none was given. For 8bpp indexed it installs a grayscale palette so index p shows as (p, p,
    /// p), e.g. index 128 as RGB(128,128,128).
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
          // The Palette getter returns a copy, so the edited palette must be assigned back to take
          // effect.
          dstBmp.Palette = dstBmpPalette;
        }
      }
    }
  }
}
