/*
 * Combines 8-bit images with a bitwise AND through Intel IPP. One source can mask the destination
 * in place, or the AND of two sources can be written into the destination. The Bitmap overloads
 * create a missing destination matching the first source and obtain BitmapData for each bitmap
 * through Util.Begin. They delegate to the BitmapData overloads with each ROI as its execution ROI
 * and release the bitmaps through Util.End in finally. The BitmapData overloads compute start
 * pointers with Util.ExecutePtr and choose the three- or one-channel routine by the first source's
 * pixel format; no scale factor is taken.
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
    public class And
    {
        public And() { }

        // 단일 입력 이미지 모드
        public static void Execute(
            Bitmap           src1Bmp, 
            Rectangle        src1Roi,
            ref Bitmap       dstBmp, 
            Rectangle        dstRoi)
        {
            BitmapData src1BmpData = null;
            BitmapData dstBmpData = null;

            // 출력 이미지 할당
            checkDstBmp(src1Bmp, ref dstBmp);

            try
            {
                Util.Begin(
                    src1Bmp, ref src1Roi, out src1BmpData,
                    dstBmp, ref dstRoi, out dstBmpData);

                // In-place mode ANDs the source into whatever dstBmp already holds, so a
                // destination created just above contributes its initial contents.
                Execute(
                    src1BmpData, src1Roi, src1Roi,
                    dstBmpData, dstRoi, dstRoi);
            }
            finally
            {
                Util.End(src1Bmp, src1BmpData, dstBmp, dstBmpData);
            }
        }

        // 2입력 이미지 모드
        public static void Execute(
            Bitmap           src1Bmp, 
            Rectangle        src1Roi,
            Bitmap           src2Bmp,
            Rectangle        src2Roi,
            ref Bitmap       dstBmp,
            Rectangle        dstRoi)
        {
            BitmapData src1BmpData = null;
            BitmapData src2BmpData = null;
            BitmapData dstBmpData = null;

            // 출력 이미지 할당
            checkDstBmp(src1Bmp, ref dstBmp);

            try
            {
                Util.Begin(
                    src1Bmp, ref src1Roi, out src1BmpData,
                    src2Bmp, ref src2Roi, out src2BmpData,
                    dstBmp, ref dstRoi, out dstBmpData);

                // Each ROI doubles as its execution ROI, and the size of src1Roi governs all three
                // buffers.
                Execute(
                    src1BmpData, src1Roi, src1Roi, src2BmpData, src2Roi, src2Roi,
                    dstBmpData, dstRoi, dstRoi);
            }
            finally
            {
                Util.End(src1Bmp, src1BmpData, src2Bmp, src2BmpData, dstBmp, dstBmpData);
            }
        }

        // ROI 방식 (System.Drawing.Rectangle 객체 사용)
        public static void Execute(
            BitmapData       src1BmpData,
            Rectangle        src1Roi,
            Rectangle        src1ExecRoi,
            BitmapData       dstBmpData,
            Rectangle        dstRoi,
            Rectangle        dstExecRoi)
        {
            // Pointers start at each execution ROI, and src1ExecRoi.Size sets how many rows and
            // columns both buffers are walked.
            IntPtr src1Ptr = Util.ExecutePtr(src1BmpData, src1Roi, src1ExecRoi);
            IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);

            // Formats other than 24bpp RGB and 8bpp indexed match no case, and the call does
            // nothing.
            switch (src1BmpData.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    // Each byte is ANDed on its own, so 0xF0 & 0x3C gives 0x30. A source byte of
                    // 0xFF keeps the destination value and 0x00 clears it.
                    Ipp.ippiAnd_8u_C3IR(src1Ptr, src1BmpData.Stride, 
                        dstPtr, dstBmpData.Stride, 
                        src1ExecRoi.Size);
                    break;

                case PixelFormat.Format8bppIndexed:
                    Ipp.ippiAnd_8u_C1IR(src1Ptr, src1BmpData.Stride, 
                        dstPtr, dstBmpData.Stride, 
                        src1ExecRoi.Size);
                    break;
            }
        }

        // ROI 방식 (System.Drawing.Rectangle 객체 사용)
        public static void Execute(
            BitmapData       src1BmpData,
            Rectangle        src1Roi,
            Rectangle        src1ExecRoi,
            BitmapData       src2BmpData,
            Rectangle        src2Roi,
            Rectangle        src2ExecRoi,
            BitmapData       dstBmpData,
            Rectangle        dstRoi,
            Rectangle        dstExecRoi)
        {
            IntPtr src1Ptr = Util.ExecutePtr(src1BmpData, src1Roi, src1ExecRoi);
            IntPtr src2Ptr = Util.ExecutePtr(src2BmpData, src2Roi, src2ExecRoi);
            IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);

            switch (src1BmpData.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    // The destination receives src1 AND src2. Both src2 and dst must reach at
                    // least src1ExecRoi's rows and columns from their pointers.
                    Ipp.ippiAnd_8u_C3R(src1Ptr, src1BmpData.Stride, 
                        src2Ptr, src2BmpData.Stride, 
                        dstPtr, dstBmpData.Stride, 
                        src1ExecRoi.Size);
                    break;

                case PixelFormat.Format8bppIndexed:
                    Ipp.ippiAnd_8u_C1R(src1Ptr, src1BmpData.Stride, 
                        src2Ptr, src2BmpData.Stride, 
                        dstPtr, dstBmpData.Stride, 
                        src1ExecRoi.Size);
                    break;
            }
        }

        private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
        {
            if (dstBmp == null)
            {
                // Mirrors the source's size, format and resolution, but only when the caller
                // passed null.
                dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat);
                dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution); // 해상도 설정

                // 8bpp Gray 일때 팔레트 체크
                if (PixelFormat.Format8bppIndexed != dstBmp.PixelFormat)
                    return;

                // Gray ramp so index i shows as gray level i. The palette copy is edited and then
                // assigned back, because Palette returns a copy.
                ColorPalette pal = dstBmp.Palette;
                for (int i = 0; i < 256; i++)
                    pal.Entries[i] = Color.FromArgb(i, i, i);
                dstBmp.Palette = pal;
            }
        }
    }
}
