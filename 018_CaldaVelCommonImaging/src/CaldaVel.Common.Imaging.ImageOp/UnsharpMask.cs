using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
  public class UnsharpMask
  {
    public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi)
    {
      BitmapData srcBmpData = null;
      BitmapData dstBmpData = null;
      checkDstBmp(srcBmp, ref dstBmp);
      try
      {
        Util.Begin(srcBmp, ref srcRoi, out srcBmpData, dstBmp, ref dstRoi, out dstBmpData);
        Execute(srcBmpData, srcRoi, srcRoi, dstBmpData, dstRoi, dstRoi);
      }
      finally { Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData); }
    }
    /// <summary>
    /// Executes an unsharp mask on the specified bitmap.
    /// </summary>
    /// <param name="srcBmpData">The image on which the unsharp mask is executed.</param>
    /// <param name="srcRoi">The srcRoi.</param>
    /// <param name="srcExecRoi">The src exec roi.</param>
    /// <param name="dstBmpData">The result of the unsharp mask.</param>
    /// <param name="dstRoi">The dst roi.</param>
    /// <param name="dstExecRoi">The dst exec roi.</param>
    public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi, BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi)
    {
      //Lowpass
      FastBitmap tA = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, srcBmpData.PixelFormat);
      // tA holds the low-pass of the source exec region. It is sized to srcExecRoi, and its ROI is
      // taken from SetRoi.
      Rectangle tARoi = Rectangle.Empty;
      Util.SetRoi(tA, ref tARoi);
      // The result is 2*S - L built from saturating 8-bit steps. dst = S - L keeps the positive
      // detail, tB = L - S keeps the negative detail, then S is added to dst and tB subtracted.
      // For S=100, L=80 this gives 20, then 120, then 120. For S=80, L=100 it gives 0, then 80,
      // then 60.
      Lowpass.Execute(srcBmpData, srcRoi, srcExecRoi, tA.Bits, tARoi, tARoi);
      //Sub
      Sub.Execute(tA.Bits, tARoi, tARoi, srcBmpData, srcRoi, srcExecRoi, dstBmpData, dstRoi, dstExecRoi);
      //Sub
      FastBitmap tB = new FastBitmap(srcExecRoi.Width, srcExecRoi.Height, srcBmpData.PixelFormat);
      // A single unsigned image would clamp negative differences to 0, so the negative part needs
      // its own image.
      Rectangle tBRoi = Rectangle.Empty;
      Util.SetRoi(tB, ref tBRoi);
      Sub.Execute(srcBmpData, srcRoi, srcExecRoi, tA.Bits, tARoi, tARoi, tB.Bits, tBRoi, tBRoi);
      //Add
      Add.Execute(srcBmpData, srcRoi, srcExecRoi, dstBmpData, dstRoi, dstExecRoi);
      //Sub
      Sub.Execute(tB.Bits, tBRoi, tBRoi, dstBmpData, dstRoi, dstExecRoi);

      // The temporaries are released only after the last step that reads tB.
      tA.Dispose();
      tB.Dispose();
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
