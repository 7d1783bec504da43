/*
 * Converts a 24bpp colour image to 8bpp gray as a weighted sum of its three channels, computed by
 * IPP. The Bitmap overload creates a missing destination as 8bpp indexed with a gray ramp palette.
 * It then locks both bitmaps through Util.Begin, runs the BitmapData overload with each ROI as its
 * execution ROI, and releases them with Util.End in finally.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOp
{
    // Color에서 Gray 변환

    public class BgrToGray
    {
        public BgrToGray() { }

        // ROI 방식 (System.Drawing.Rectangle 객체 사용)
        public static void Execute(
            Bitmap            srcBmp,
            Rectangle         srcRoi,
            ref Bitmap        dstBmp,
            Rectangle         dstRoi)
        {
            BitmapData srcBmpData = null;
            BitmapData dstBmpData = null;

            // 출력 이미지 할당
            checkDstBmp(srcBmp, ref dstBmp);

            try
            {
                Util.Begin(
                    srcBmp, ref srcRoi, out srcBmpData,
                    dstBmp, ref dstRoi, out dstBmpData);

                Execute(
                    srcBmpData, srcRoi, srcRoi,
                    dstBmpData, dstRoi, dstRoi);
            }
            finally
            {
                Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData);
            }
        }

        // ROI 방식 (System.Drawing.Rectangle 객체 사용)
        public static void Execute(
            BitmapData        srcBmpData,
            Rectangle         srcRoi,
            Rectangle         srcExecRoi,
            BitmapData        dstBmpData,
            Rectangle         dstRoi,
            Rectangle         dstExecRoi)
        {
            // The weights apply in memory byte order, which for 24bpp GDI+ pixels is blue, green,
            // red, so red gets 0.299. A pure red pixel (B=0, G=0, R=255) gives about 0.299 × 255 ≈
            // 76.
            float[] grayCoeffs = new float[3]{0.114f, 0.587f, 0.299f};

            IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
            IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);

            // Only 24bpp input is converted; any other format leaves the destination untouched.
            switch (srcBmpData.PixelFormat) 
            {
                case PixelFormat.Format24bppRgb:
                    Ipp.ippiColorToGray_8u_C3C1R(srcPtr, srcBmpData.Stride, 
                        dstPtr, dstBmpData.Stride, 
                        srcExecRoi.Size, grayCoeffs);
                    break;
            }
        }

        // checkDstBmp
        private static void checkDstBmp(Bitmap  srcBmp, ref Bitmap dstBmp)
        {
            if (dstBmp == null)
            {
                // The destination is always 8bpp indexed whatever the source format. Its palette
                // maps index i to gray level i, so the stored values display as gray.
                dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, PixelFormat.Format8bppIndexed);
                dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution); // 해상도 설정

                ColorPalette pal = dstBmp.Palette;
                for (int i = 0; i < 256; i++)
                    pal.Entries[i] = Color.FromArgb(i, i, i);
                dstBmp.Palette = pal;
            }
        }
    }
}
