/*
 * Converts a 24bpp image to HLS with IPP, storing hue, lightness and saturation as the three bytes
 * of each destination pixel. GDI+ keeps 24bpp pixels in blue, green, red order, while the IPP
 * routine takes red first. The BitmapData overload therefore reverses the source channels in
 * place, converts, and reverses them back. The Bitmap overload creates a missing destination,
 * locks both bitmaps through Util.Begin, and unlocks them through Util.End in finally.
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
    // Color에서 HLS 변환
    // 주의!!! 반드시 R-B 변환을 해줘야 함.
    // Brg => Rgb 순서로 변환해 줘야함.

    public class BgrToHls
    {
        public BgrToHls() { }

        // ROI 방식 (System.Drawing.Rectangle 객체 사용)
        public static void Execute(
            Bitmap            srcBmp,
            Rectangle         srcRoi,
            ref Bitmap        dstBmp,
            Rectangle         dstRoi)
        {
            // A missing destination copies the source's size and format, but not its resolution.
            if (dstBmp == null)
                dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat);

            BitmapData srcBmpData = null;
            BitmapData dstBmpData = null;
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
            IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
            IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);
            // Non-24bpp input returns here, before any source byte is swapped.
            if (srcBmpData.PixelFormat != PixelFormat.Format24bppRgb) return;

            // Brg => Rgb 순서 변환
            int[] dstOrder = new int[3]{2, 1, 0};
            // Order {2,1,0} reverses the three bytes, so applying it twice restores the source.
            // The swap writes into the source buffer, so that lock must allow writing. If the
            // conversion throws, the source is left in reversed order.
            Ipp.ippiSwapChannels_8u_C3IR(srcPtr, srcBmpData.Stride, 
                srcExecRoi.Size, dstOrder);

            switch (srcBmpData.PixelFormat) 
            {
                case PixelFormat.Format24bppRgb:
                    Ipp.ippiRGBToHLS_8u_C3R(srcPtr, srcBmpData.Stride, 
                        dstPtr, dstBmpData.Stride, 
                        srcExecRoi.Size);
                    break;
            }

            // The second reversal restores the source ROI's original blue, green, red byte order.
            Ipp.ippiSwapChannels_8u_C3IR(srcPtr, srcBmpData.Stride, 
                srcExecRoi.Size, dstOrder);
        }
    }
}
