/*
 * Forwards background-normalization calls to Mul.Execute with a fixed shift of 6. Its three
 * overloads take whole bitmaps with ROIs, a single BitmapData source with execution ROIs, or two
 * BitmapData sources with execution ROIs. The class holds no state, and a private helper can
 * allocate a destination bitmap shaped like the first source.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOp
{
    public class BackNorm
    {
        public BackNorm() { }

        // 2입력 이미지 모드 + Scale 모드
        public static void Execute(
            Bitmap       src1Bmp, 
            Rectangle    src1Roi,
            Bitmap       src2Bmp,
            Rectangle    src2Roi,
            ref Bitmap   dstBmp,
            Rectangle    dstRoi)
        {
            // Every overload passes this same shift of 6, so changing it in one place alone would
            // make that overload scale differently from the others.
            int bitShift = 6; // dstImg value = (img1/img2) * 255 / (2^x) 이 되어야 하기 때문
            Mul.Execute(src1Bmp, src1Roi, src2Bmp, src2Roi, ref dstBmp, dstRoi, bitShift);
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
            int bitShift = 6; // dstImg value = (img1/img2) * 255 / (2^x) 이 되어야 하기 때문
            // Only one source is passed here, so the one-source Mul.Execute overload does the work
            // with the same shift.
            Mul.Execute(src1BmpData, src1Roi, src1ExecRoi, dstBmpData, dstRoi, dstExecRoi, bitShift);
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
            int bitShift = 6; // dstImg value = (img1/img2) * 255 / (2^x) 이 되어야 하기 때문
            Mul.Execute(src1BmpData, src1Roi, src1ExecRoi, src2BmpData, src2Roi, src2ExecRoi, dstBmpData, dstRoi, dstExecRoi, bitShift);
        }

        // checkDstBmp
        private static void checkDstBmp(Bitmap src1Bmp, ref Bitmap dstBmp)
        {
            // An existing dstBmp is kept as is, even if its size or format differs from src1Bmp.
            if (dstBmp == null)
            {
                dstBmp = new Bitmap(src1Bmp.Width, src1Bmp.Height, src1Bmp.PixelFormat);
                dstBmp.SetResolution(src1Bmp.HorizontalResolution, src1Bmp.VerticalResolution); // 해상도 설정

                // 8bpp Gray 일때 팔레트 체크
                if (PixelFormat.Format8bppIndexed != dstBmp.PixelFormat)
                    return;

                // Bitmap.Palette returns a copy, so entries are edited on pal and must be written
                // back by the assignment below, or the change is lost.
                ColorPalette pal = dstBmp.Palette;
                // Index i maps to gray (i,i,i); for example, 128 becomes RGB 128,128,128, so pixel
                // values read directly as gray levels.
                for (int i = 0; i < 256; i++)
                    pal.Entries[i] = Color.FromArgb(i, i, i);
                dstBmp.Palette = pal;
            }
        }
    }
}
