/*
 * Removes noise from a region of an 8-bit single-channel or 24-bit RGB image with a fixed 3x3
 * median filter. The Bitmap overload creates a missing destination, gets locked data from
 * Util.Begin, filters, and always calls Util.End. The BitmapData overload copies the region into a
 * buffer padded by one replicated pixel per side when the region touches the outermost row or
 * column of the image, then runs the median on 8-bit indexed or 24-bit RGB data.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using static CaldaVel.Common.Imaging.Intel.Ipp;
using CaldaVel.Common.Imaging.ImageOp;
namespace CaldaVel.Common.Imaging.ImageOp
{
    /// <summary>
    /// 이미지 원본에서 잡음등을 제거하기위해서 사용할 수 있다.
    /// </summary>
    public class FilterMedian
    {
        /// <summary>
        /// Every member used is static, so the instance holds nothing.
        /// </summary>
        public FilterMedian()
        {

        }

        #region public static void Excute(
        public static void Execute(Bitmap srcBmp, Rectangle srcRoi
            , ref Bitmap dstBmp, Rectangle dstRoi)
        {
            BitmapData srcBmpData = null, dstBmpData = null;

            // The destination must exist before Util.Begin can lock it, so a null destination is
            // created here and returned through ref.
            checkDstBmp(srcBmp, ref dstBmp);
            try
            {
                Util.Begin(srcBmp, ref srcRoi, out srcBmpData, dstBmp, ref dstRoi, out dstBmpData);
                Execute(srcBmpData, srcRoi, srcRoi, dstBmpData, dstRoi, dstRoi);
            }
            finally
            {
                Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData);
            }
        }

        /// <summary>
        /// Other pixel formats fall through both switches and leave the destination unwritten.
        /// </summary>
        public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi
            , BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi
            )
        {
            IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
            IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);
            FastBitmap tmpFBmp = null;

            try
            {
                // One pixel per side is enough because the mask below is fixed at 3x3.
                int borderX = 1;
                int borderY = 1;

                //Copy Border
                if (srcExecRoi.X < borderX
                    || srcExecRoi.X + srcExecRoi.Width > (srcBmpData.Width - borderX)
                    || srcExecRoi.Y < borderY
                    || srcExecRoi.Y + srcExecRoi.Height > (srcBmpData.Height - borderY))
                {
                    // For example, an 8x6 region at the image's left edge becomes a 10x8 buffer
                    // with the edge pixels copied into the extra frame.
                    tmpFBmp = new FastBitmap(srcExecRoi.Size.Width + 2*borderX, srcExecRoi.Size.Height + 2*borderY, srcBmpData.PixelFormat);
                    IntPtr pTop = FastBitmap.GetPointer(tmpFBmp.Bits, 0, 0);
                    
                    switch (srcBmpData.PixelFormat)
                    {
                        case PixelFormat.Format24bppRgb:
                            ippiCopyReplicateBorder_8u_C3R(srcPtr, srcBmpData.Stride, srcExecRoi.Size, pTop, tmpFBmp.Bits.Stride, tmpFBmp.Size, borderX, borderY);
                            break;
                        case PixelFormat.Format8bppIndexed:
                            ippiCopyReplicateBorder_8u_C1R(srcPtr, srcBmpData.Stride, srcExecRoi.Size, pTop, tmpFBmp.Bits.Stride, tmpFBmp.Size, borderX, borderY);
                            break;
                    }

                    // The median call must use the padded buffer's stride, so the buffer's data
                    // replaces the original before the pointer is reset.
                    srcBmpData = tmpFBmp.Bits;
                    // Starting at (1,1) leaves the replicated frame above and to the left for the
                    // 3x3 window to read.
                    srcPtr = FastBitmap.GetPointer(tmpFBmp.Bits, borderX, borderY);
                }

                switch (srcBmpData.PixelFormat)
                {
                    case PixelFormat.Format8bppIndexed:
                        // The anchor (1,1) is the centre of the 3x3 mask, so each output pixel is
                        // the median of itself and its eight neighbours.
                        ippiFilterMedian_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, new Size(3,3), new Point(1,1));
                        break;
                    case PixelFormat.Format24bppRgb:
                        ippiFilterMedian_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, new Size(3, 3), new Point(1, 1));
                        break;
                }
            }
            finally
            {
                // The temporary padded copy is disposed on every exit, including when the IPP call
                // throws.
                if (tmpFBmp != null)
                    tmpFBmp.Dispose();
            }
        }
        #endregion public static void Excute(

        #region Utils
        #region private static void checkDstBmp
        /// <summary>
        /// Only a null destination is replaced, by a bitmap with the source's size, format and
        /// resolution. An 8-bit indexed result gets a grey ramp palette so median values show as
        /// grey levels.
        /// </summary>
        private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
        {
            if (dstBmp == null)
            {
                dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat);
                dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution);
                if (dstBmp.PixelFormat == PixelFormat.Format8bppIndexed)
                {
                    ColorPalette colorPal = dstBmp.Palette;
                    for (int i = 0; i < 256; i++)
                        colorPal.Entries[i] = System.Drawing.Color.FromArgb(i, i, i);
                    dstBmp.Palette = colorPal;
                }
            }
        }
        #endregion private static void checkDstBmp

        #endregion Utils
    }
}
