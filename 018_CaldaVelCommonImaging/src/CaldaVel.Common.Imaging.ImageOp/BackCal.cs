/*
 * Divides an 8-bit image by a constant reference level, thresholds the quotient, and then
 * median-smooths each of the four Bayer phases separately. Execute fills a bitmap with
 * referenceLevel through Set and divides the source by it into dstBmp through Div. It then
 * thresholds the whole result in place with IPP and runs SmoothBayerCell once for each 2x2 phase
 * offset. SmoothBayerCell copies one phase into a half-size bitmap, median-filters it 3x3 through
 * FilterMask, and writes the filtered values back to the same positions. A separate BitmapData
 * overload applies a 5x5 Gaussian filter from a source ROI to a destination ROI.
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
    public class BackCal
    {
        public BackCal() { }

        // 단일입력이미지 모드
        public static void Execute(
            Bitmap       srcBmp,
            Rectangle    srcRoi,
            ref Bitmap   dstBmp,
            Rectangle    dstRoi,
            byte         referenceLevel)
        {
            // backImg is passed null by ref and must come back non-null, since it is disposed at
            // the end.
            Bitmap backImg = null;
            ImageOp.Set.Execute(srcBmp, srcRoi, ref backImg, srcRoi, referenceLevel);
            // Div gets scale factor -6. dstBmp must hold a bitmap after this call, because it is
            // locked next.
            ImageOp.Div.Execute(srcBmp, srcRoi, backImg, srcRoi, ref dstBmp, dstRoi, -6);

            // The lock covers the whole destination, not only dstRoi, so the threshold below also
            // changes pixels outside the ROI.
            BitmapData dstData = dstBmp.LockBits(
                new Rectangle(Point.Empty, dstBmp.Size), ImageLockMode.ReadWrite, dstBmp.PixelFormat);

            try
            {
                // The C1 routine reads one byte per pixel, so this path expects an 8bpp
                // destination. The four numbers are passed straight through as the lower and upper
                // thresholds and their replacement values.
                Ipp.ippiThreshold_LTValGTVal_8u_C1IR(dstData.Scan0, dstData.Stride, dstBmp.Size,
                    16, 64, 255, 255);
            }
            finally
            {
                dstBmp.UnlockBits(dstData);
            }

            // The four offsets cover every cell of a 2x2 Bayer tile. Each call reads and writes
            // only pixels whose row and column parity match its offset, so each phase is smoothed
            // only with neighbours of the same parity.
            SmoothBayerCell(new Point(0,0), dstBmp);
            SmoothBayerCell(new Point(0,1), dstBmp);
            SmoothBayerCell(new Point(1,0), dstBmp);
            SmoothBayerCell(new Point(1,1), dstBmp);

            // 메모리 해제
            backImg.Dispose();
            backImg = null;
        }

        /// <summary>
        /// The working image is half size in each direction. For a 640x480 bitmap it is 320x240,
        /// and offset (1,0) samples columns 1, 3, ..., 639 of rows 0, 2, ..., 478. With an odd
        /// width or height, the last column or row is never sampled.
        /// </summary>
        private static unsafe void SmoothBayerCell(Point bayerOffset, Bitmap bitmap)
        {
            Bitmap img = new Bitmap(
                bitmap.Width/2, bitmap.Height/2, bitmap.PixelFormat);

            BitmapData srcData = null;
            BitmapData dstData = null;
            try
            {
                srcData = bitmap.LockBits(
                    new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, bitmap.PixelFormat);
                dstData = img.LockBits(
                    new Rectangle(Point.Empty, img.Size), ImageLockMode.WriteOnly, img.PixelFormat);

                // Source rows start at bayerOffset.Y and advance two strides per output row.
                // Pixels are indexed as single bytes, so the bitmap must be 8bpp.
                byte* pSrcLine = (byte*)(srcData.Scan0 + bayerOffset.Y * srcData.Stride);
                byte* pDstLine = (byte*)dstData.Scan0;

                for (int y = bayerOffset.Y, scanY = 0; scanY < dstData.Height; scanY++)
                {
                    // x steps through bayerOffset.X, +2, +4, ... in the source, while scanX fills
                    // consecutive bytes of the half-size row.
                    for (int x = bayerOffset.X, scanX = 0; scanX < dstData.Width; scanX++)
                    {
                        pDstLine[scanX] = pSrcLine[x];
                        x = (x + 2);
                    }

                    pSrcLine = (pSrcLine + (srcData.Stride*2));
                    pDstLine = (pDstLine + dstData.Stride);
                    y = (y + 2);
                }
            }
            finally
            {
                if (srcData != null)
                    bitmap.UnlockBits(srcData);
                if (dstData != null)
                    img.UnlockBits(dstData);
            }

            // A mask of 3 gives anchor (1,1), since (3-1)/2 = 1, so the median window is centred
            // on each pixel of the phase image.
            int maskSize = 3;
            Size mask = new Size(maskSize, maskSize);
            Point anchor = new Point((maskSize-1)/2, (maskSize-1)/2);

            Bitmap dstImg = null;
            // Both ROIs are Rectangle.Empty and dstImg starts null. FilterMask must leave a bitmap
            // in dstImg, since it is locked and disposed below.
            ImageOp.FilterMask.Execute(img, Rectangle.Empty, ref dstImg, Rectangle.Empty, 
                mask, anchor, CaldaVel.Common.Imaging.Intel.Ipp.FilterMaskType.Median);

            srcData = null;
            dstData = null;

            try
            {
                srcData = dstImg.LockBits(
                    new Rectangle(Point.Empty, dstImg.Size), ImageLockMode.ReadOnly, dstImg.PixelFormat);
                dstData = bitmap.LockBits(
                    new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.WriteOnly, bitmap.PixelFormat);

                byte* pSrcLine = (byte*)srcData.Scan0;
                // Writing back mirrors the extraction: same start row and column parity, with two
                // destination strides per filtered row.
                byte* pDstLine = (byte*)(dstData.Scan0 + bayerOffset.Y * dstData.Stride);

                for (int y = bayerOffset.Y, scanY = 0; scanY < srcData.Height; scanY++)
                {
                    for (int x = bayerOffset.X, scanX = 0; scanX < srcData.Width; scanX++)
                    {
                        pDstLine[x] = pSrcLine[scanX];
                        x = (x + 2);
                    }

                    pSrcLine = (pSrcLine + (srcData.Stride));
                    pDstLine = (pDstLine + (dstData.Stride*2));
                    y = (y + 2);
                }
            }
            finally
            {
                if (dstData != null)
                    bitmap.UnlockBits(dstData);
                if (srcData != null)
                    dstImg.UnlockBits(srcData);
            }

            // 메모리 해제
            img.Dispose();
            dstImg.Dispose();
        }

        // ROI 방식 (System.Drawing.Rectangle 객체 사용)
        public static void Execute(
            BitmapData       srcBmpData,
            Rectangle        srcRoi,
            Rectangle        srcExecRoi,
            BitmapData       dstBmpData,
            Rectangle        dstRoi,
            Rectangle        dstExecRoi)
        {
            // Smooths with a 5x5 Gaussian from the source ROI into a separate destination ROI,
            // sized by srcExecRoi.
            IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
            IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);

            // Only 24bpp RGB and 8bpp indexed are filtered; other formats leave the destination
            // untouched.
            switch (srcBmpData.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    Ipp.ippiFilterGauss_8u_C3R(srcPtr, srcBmpData.Stride, 
                        dstPtr, dstBmpData.Stride, 
                        srcExecRoi.Size, Ipp.FilterSize.Size5x5);
                    break;

                case PixelFormat.Format8bppIndexed:
                    Ipp.ippiFilterGauss_8u_C1R(srcPtr, srcBmpData.Stride, 
                        dstPtr, dstBmpData.Stride, 
                        srcExecRoi.Size, Ipp.FilterSize.Size5x5);
                    break;
            }
        }

        // checkDstBmp
        private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
        {
            if (dstBmp == null)
            {
                dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat);
                dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution); // 해상도 설정

                // 8bpp Gray 일때 팔레트 체크
                if (PixelFormat.Format8bppIndexed != dstBmp.PixelFormat)
                    return;

                ColorPalette pal = dstBmp.Palette;
                for (int i = 0; i < 256; i++)
                    pal.Entries[i] = Color.FromArgb(i, i, i);
                dstBmp.Palette = pal;
            }
        }
    }
}
