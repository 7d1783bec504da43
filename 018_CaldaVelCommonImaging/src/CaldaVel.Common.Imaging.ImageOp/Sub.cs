using CaldaVel.Common.Imaging.Intel;
using System;
using System.Drawing;
using System.Drawing.Imaging;
namespace CaldaVel.Common.Imaging.ImageOp
{
  /// <summary>
  /// Saturating 8-bit subtraction with a power-of-two scale. The result is (minuend - subtrahend) /
  /// 2^scale, clamped to 0..255. For example, 200 - 50 with scale 1 gives 75, and 50 - 200 gives 0.
  /// </summary>
  public class Sub
  {
    /// <summary>
    /// Subtracts the pixels of src from the pixels of dst. Result remains in dst.
    /// </summary>
    /// <param name="src1Bmp">Src image, Subtrahend</param>
    /// <param name="src1Roi">Src roi, Subtrahend</param>
    /// <param name="dst1Bmp">Src1, Minuend / Dst, Result</param>
    /// <param name="dst1Roi">Src1 roi, Minuend / Dst roi, Result</param>
    public static void Execute(Bitmap src1Bmp, Rectangle src1Roi, ref Bitmap dst1Bmp, Rectangle dst1Roi)
    {
      BitmapData src1BmpData = null;
      BitmapData dst1BmpData = null;
      // A null dst1Bmp is replaced by a new bitmap with src1Bmp's size, format and resolution, and
      // it then serves as the minuend.
      checkDstBmp(src1Bmp, ref dst1Bmp);
      try
      {
        Util.Begin(src1Bmp, ref src1Roi, out src1BmpData, dst1Bmp, ref dst1Roi, out dst1BmpData);
        Execute(src1BmpData, src1Roi, src1Roi, dst1BmpData, dst1Roi, dst1Roi);
      }
      finally { Util.End(src1Bmp, src1BmpData, dst1Bmp, dst1BmpData); }
    }
    /// <summary>
    /// Subtracts the pixels of src1 from the pixels of src2. Result is stored in dst.
    /// </summary>
    /// <param name="src1Bmp">Src1 image, Subtrahend</param>
    /// <param name="src1Roi">Src1 roi, Subtrahend</param>
    /// <param name="src2Bmp">Src2, Minuend</param>
    /// <param name="src2Roi">Src2 roi</param>
    /// <param name="dst1Bmp">Dst image,Result</param>
    /// <param name="dst1Roi">Dst roi, Result</param>
    public static void Execute(Bitmap src1Bmp, Rectangle src1Roi, Bitmap src2Bmp, Rectangle src2Roi, ref Bitmap dst1Bmp, Rectangle dst1Roi)
    {
      BitmapData src1BmpData = null;
      BitmapData src2BmpData = null;
      BitmapData dst1BmpData = null;
      // The new destination copies src1Bmp only. src2Bmp's size and format are not consulted.
      checkDstBmp(src1Bmp, ref dst1Bmp);
      try
      {
        Util.Begin(src1Bmp, ref src1Roi, out src1BmpData, src2Bmp, ref src2Roi, out src2BmpData, dst1Bmp, ref dst1Roi, out dst1BmpData);
        Execute(src1BmpData, src1Roi, src1Roi, src2BmpData, src2Roi, src2Roi, dst1BmpData, dst1Roi, dst1Roi);
      }
      finally { Util.End(src1Bmp, src1BmpData, src2Bmp, src2BmpData, dst1Bmp, dst1BmpData); }
    }

    /// <summary>
    /// Subtracts the pixels of src1 from the pixels of src2. Result is stored in dst.
    /// </summary>
    /// <param name="src1Bmp">Src1 image, Subtrahend</param>
    /// <param name="src1Roi">Src1 roi, Subtrahend</param>
    /// <param name="src2Bmp">Src2, Minuend</param>
    /// <param name="src2Roi">Src2 roi</param>
    /// <param name="dst1Bmp">Dst image,Result</param>
    /// <param name="dst1Roi">Dst roi, Result</param>
    /// <param name="Scale">Scale factor</param>
    public static void Execute(Bitmap src1Bmp, Rectangle src1Roi, Bitmap src2Bmp, Rectangle src2Roi, ref Bitmap dst1Bmp, Rectangle dst1Roi, int Scale)
    {
      BitmapData src1BmpData = null;
      BitmapData src2BmpData = null;
      BitmapData dst1BmpData = null;
      checkDstBmp(src1Bmp, ref dst1Bmp);
      try
      {
        Util.Begin(src1Bmp, ref src1Roi, out src1BmpData, src2Bmp, ref src2Roi, out src2BmpData, dst1Bmp, ref dst1Roi, out dst1BmpData);
        Execute(src1BmpData, src1Roi, src1Roi, src2BmpData, src2Roi, src2Roi, dst1BmpData, dst1Roi, dst1Roi, Scale);
      }
      finally { Util.End(src1Bmp, src1BmpData, src2Bmp, src2BmpData, dst1Bmp, dst1BmpData); }
    }
    /// <summary>
    /// Subtracts the pixels of src1 from the pixels of dst. Result remains in dst.
    /// </summary>
    /// <param name="src1BmpData">Src1 image, Subtrahend</param>
    /// <param name="src1Roi">Src1 roi, Subtrahend</param>
    /// <param name="src1ExecRoi">Src1 exec roi</param>
    /// <param name="dst1BmpData">Src2, Minuend / Result</param>
    /// <param name="dst1Roi">Dst1 roi, Minuend / Result</param>
    /// <param name="dst1ExecRoi">Dst1 exec roi</param>
    public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi, BitmapData dst1BmpData, Rectangle dst1Roi, Rectangle dst1ExecRoi)
    {
      // A scale factor of 0 gives the plain clamped difference.
      Execute(src1BmpData, src1Roi, src1ExecRoi, dst1BmpData, dst1Roi, dst1ExecRoi, 0);
    }
    /// <summary>
    /// Subtracts the pixels of src1 from the pixels of dst. Result remains in dst.
    /// </summary>
    /// <param name="src1BmpData">Src1 image, Subtrahend</param>
    /// <param name="src1Roi">Src1 roi, Subtrahend</param>
    /// <param name="src1ExecRoi">Src1 exec roi</param>
    /// <param name="dst1BmpData">Src2, Minuend / Result</param>
    /// <param name="dst1Roi">Dst1 roi, Minuend / Result</param>
    /// <param name="dst1ExecRoi">Dst1 exec roi</param>
    /// <param name="scaleFactor">Scale factor</param>
    public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi, BitmapData dst1BmpData, Rectangle dst1Roi, Rectangle dst1ExecRoi, int scaleFactor)
    {
      IntPtr src1BmpDataPtr = Util.ExecutePtr(src1BmpData, src1Roi, src1ExecRoi);
      IntPtr dst1BmpDataPtr = Util.ExecutePtr(dst1BmpData, dst1Roi, dst1ExecRoi);
      // The format is taken from src1 alone, so dst1 must have the same layout. Formats other than
      // the two below leave dst1 untouched.
      switch (src1BmpData.PixelFormat)
      {
        case PixelFormat.Format24bppRgb:
          // The processed size comes from src1ExecRoi, so dst1ExecRoi must be at least that large.
          // IPP subtracts the first image from the second, which makes dst1 the minuend.
          Ipp.ippiSub_8u_C3IRSfs(src1BmpDataPtr, src1BmpData.Stride, dst1BmpDataPtr, dst1BmpData.Stride, src1ExecRoi.Size, scaleFactor);
          break;
        case PixelFormat.Format8bppIndexed:
          Ipp.ippiSub_8u_C1IRSfs(src1BmpDataPtr, src1BmpData.Stride, dst1BmpDataPtr, dst1BmpData.Stride, src1ExecRoi.Size, scaleFactor);
          break;
      }
    }
    public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi, BitmapData src2BmpData, Rectangle src2Roi, Rectangle src2ExecRoi, BitmapData dst1BmpData, Rectangle dst1Roi, Rectangle dst1ExecRoi)
    {
      // A scale factor of 0 gives the plain clamped difference.
      Execute(src1BmpData, src1Roi, src1ExecRoi, src2BmpData, src2Roi, src2ExecRoi, dst1BmpData, dst1Roi, dst1ExecRoi, 0);
    }
    public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi, BitmapData src2BmpData, Rectangle src2Roi, Rectangle src2ExecRoi, BitmapData dst1BmpData, Rectangle dst1Roi, Rectangle dst1ExecRoi, int scaleFactor)
    {
      IntPtr src1BmpDataPtr = Util.ExecutePtr(src1BmpData, src1Roi, src1ExecRoi);
      IntPtr src2BmpDataPtr = Util.ExecutePtr(src2BmpData, src2Roi, src2ExecRoi);
      IntPtr dst1BmpDataPtr = Util.ExecutePtr(dst1BmpData, dst1Roi, dst1ExecRoi);
      // src1 alone decides the format and, below, the processed size. src2 and dst1 must match it
      // and cover src1ExecRoi.
      switch (src1BmpData.PixelFormat)
      {
        case PixelFormat.Format24bppRgb:
          // Operand order matters: IPP computes dst = src2 - src1, so src1 is the subtrahend, as
          // documented above.
          Ipp.ippiSub_8u_C3RSfs(src1BmpDataPtr, src1BmpData.Stride, src2BmpDataPtr, src2BmpData.Stride, dst1BmpDataPtr, dst1BmpData.Stride, src1ExecRoi.Size, scaleFactor);
          break;
        case PixelFormat.Format8bppIndexed:
          Ipp.ippiSub_8u_C1RSfs(src1BmpDataPtr, src1BmpData.Stride, src2BmpDataPtr, src2BmpData.Stride, dst1BmpDataPtr, dst1BmpData.Stride, src1ExecRoi.Size, scaleFactor);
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
