using CaldaVel.Common.Imaging.Intel;
using System;
using System.Drawing;
using System.Drawing.Imaging;
namespace CaldaVel.Common.Imaging.ImageOp
{
  /// <summary>
  /// Bitwise XOR of each byte; in 24bpp every channel byte is XORed. For example, 0xF0 ^ 0x3C =
  /// 0xCC. XORing an image with itself gives zero, and XORing twice with the same image restores
  /// the original.
  /// </summary>
  public class Xor
  {
    /// <summary>
    /// Xor the pixels of src with the pixels of dst. Result remains in dst.
    /// </summary>
    /// <param name="src1Bmp">Src image </param>
    /// <param name="src1Roi"> Src roi</param>
    /// <param name="dstBmp"> Dst image</param>
    /// <param name="dstRoi">Dst roi</param>
    public static void Execute(Bitmap src1Bmp, Rectangle src1Roi, ref Bitmap dstBmp, Rectangle dstRoi)
    {
      BitmapData src1BmpData = null;
      BitmapData dstBmpData = null;
      // A null dstBmp is replaced by a new bitmap with src1Bmp's size, format and resolution, and
      // src1 is then XORed into it in place.
      checkDstBmp(src1Bmp, ref dstBmp);
      try
      {
        Util.Begin(src1Bmp, ref src1Roi, out src1BmpData, dstBmp, ref dstRoi, out dstBmpData);
        Execute(src1BmpData, src1Roi, src1Roi, dstBmpData, dstRoi, dstRoi);
      }
      finally { Util.End(src1Bmp, src1BmpData, dstBmp, dstBmpData); }
    }
    /// <summary>
    /// Xor the pixels of src1 with the pixels of src2. Result is stored in dst.
    /// </summary>
    /// <param name="src1Bmp">Src image 1 </param>
    /// <param name="src1Roi">Src roi 1</param>
    /// <param name="src2Bmp">Src image 2</param>
    /// <param name="src2Roi">Src roi 2</param>
    /// <param name="dstBmp">Dst image</param>
    /// <param name="dstRoi">Dst roi</param>
    public static void Execute(Bitmap src1Bmp, Rectangle src1Roi, Bitmap src2Bmp, Rectangle src2Roi, ref Bitmap dstBmp, Rectangle dstRoi)
    {
      BitmapData src1BmpData = null;
      BitmapData src2BmpData = null;
      BitmapData dstBmpData = null;
      // The new destination copies src1Bmp only. src2Bmp's size and format are not consulted.
      checkDstBmp(src1Bmp, ref dstBmp);
      try
      {
        Util.Begin(src1Bmp, ref src1Roi, out src1BmpData, src2Bmp, ref src2Roi, out src2BmpData, dstBmp, ref dstRoi, out dstBmpData);
        Execute(src1BmpData, src1Roi, src1Roi, src2BmpData, src2Roi, src2Roi, dstBmpData, dstRoi, dstRoi);
      }
      finally { Util.End(src1Bmp, src1BmpData, src2Bmp, src2BmpData, dstBmp, dstBmpData); }
    }
    /// <summary>
    /// Xor the pixels of src with the pixels of dst. Result remains in dst.
    /// </summary>
    /// <param name="src1BmpData"> Src image </param>
    /// <param name="src1Roi"> Src roi</param>
    /// <param name="src1ExecRoi"> Src exec roi</param>
    /// <param name="dstBmpData">Src2 / Dst image</param>
    /// <param name="dstRoi">Src2 roi</param>
    /// <param name="dstExecRoi">Src2 exec roi / Dst roi</param>
    public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi, BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi)
    {
      IntPtr src1BmpDataPtr = Util.ExecutePtr(src1BmpData, src1Roi, src1ExecRoi);
      IntPtr dstBmpDataPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);
      // The format is read from src1 only, and formats other than the two below leave dst
      // untouched.
      switch (src1BmpData.PixelFormat)
      {
        case PixelFormat.Format24bppRgb:
          // The processed size comes from src1ExecRoi, so dstExecRoi must cover at least that
          // area.
          Ipp.ippiXor_8u_C3IR(src1BmpDataPtr, src1BmpData.Stride, dstBmpDataPtr, dstBmpData.Stride, src1ExecRoi.Size);
          break;
        case PixelFormat.Format8bppIndexed:
          Ipp.ippiXor_8u_C1IR(src1BmpDataPtr, src1BmpData.Stride, dstBmpDataPtr, dstBmpData.Stride, src1ExecRoi.Size);
          break;
      }
    }
    /// <summary>
    /// Xor the pixels of src1 with the pixels of src2. Result is stored in dst.
    /// </summary>
    /// <param name="src1BmpData"> Src image 1 </param>
    /// <param name="src1Roi"> Src roi 1</param>
    /// <param name="src1ExecRoi"> Src exec roi 1</param>
    /// <param name="src2BmpData"> Src image 2</param>
    /// <param name="src2Roi"> Src roi 2</param>
    /// <param name="src2ExecRoi"> Src exec roi 2</param>
    /// <param name="dstBmpData"> Dst image</param>
    /// <param name="dstRoi"> Dst roi</param>
    /// <param name="dstExecRoi"> Dst exec roi</param>
    public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi, BitmapData src2BmpData, Rectangle src2Roi, Rectangle src2ExecRoi, BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi)
    {
      IntPtr src1BmpDataPtr = Util.ExecutePtr(src1BmpData, src1Roi, src1ExecRoi);
      IntPtr src2BmpDataPtr = Util.ExecutePtr(src2BmpData, src2Roi, src2ExecRoi);
      IntPtr dstBmpDataPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);
      // XOR is symmetric, so the order of src1 and src2 does not change the result. Only src1
      // decides the format and the processed size.
      switch (src1BmpData.PixelFormat)
      {
        case PixelFormat.Format24bppRgb:
          Ipp.ippiXor_8u_C3R(src1BmpDataPtr, src1BmpData.Stride, src2BmpDataPtr, src2BmpData.Stride, dstBmpDataPtr, dstBmpData.Stride, src1ExecRoi.Size);
          break;
        case PixelFormat.Format8bppIndexed:
          Ipp.ippiXor_8u_C1R(src1BmpDataPtr, src1BmpData.Stride, src2BmpDataPtr, src2BmpData.Stride, dstBmpDataPtr, dstBmpData.Stride, src1ExecRoi.Size);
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
