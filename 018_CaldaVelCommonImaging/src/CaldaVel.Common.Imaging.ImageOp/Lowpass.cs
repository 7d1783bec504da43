/*
 * Smooths 24-bit or 8-bit images with a 5x5 IPP lowpass filter. The Bitmap overload creates a
 * destination if needed, locks both images and runs the BitmapData overload over the full ROI. The
 * filter reads two pixels beyond each edge of the processed area. So when that area lies within
 * two pixels of the locked data's edge, the source is first copied into a temporary padded
 * FastBitmap with replicated borders; the filter reads from the copy, which is disposed
 * afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOp
{
    public class Lowpass
    {
        #region Constructor and Destructor

        public Lowpass()
        {

        }

        #endregion

        #region Methods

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
            finally
            {
                Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData);
            }
        }

        public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi,
            BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi)
        {
            IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
            IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);

            FastBitmap bmp = null;

            try
            {
                // Example with locked width 100: an area at X 2 with width 96 ends at 98 and keeps
                // two real pixels on each side, so no copy is made. X 0, or width 97 at X 2,
                // triggers padding.
                if (srcExecRoi.X < 2 || srcExecRoi.X + srcExecRoi.Width > srcBmpData.Width - 2 ||
                    srcExecRoi.Y < 2 || srcExecRoi.Y + srcExecRoi.Height > srcBmpData.Height - 2)
                {
                    // The buffer is four pixels larger in each dimension, one two-pixel replicated
                    // border on every side of the copied area.
                    bmp = new FastBitmap(srcExecRoi.Size.Width + 4, srcExecRoi.Size.Height + 4, srcBmpData.PixelFormat);
                    IntPtr ptrInner = FastBitmap.GetPointer(bmp.Bits, 0, 0);

                    switch (srcBmpData.PixelFormat)
                    {
                        case PixelFormat.Format24bppRgb:
                            CaldaVel.Common.Imaging.Intel.Ipp.ippiCopyReplicateBorder_8u_C3R(srcPtr, srcBmpData.Stride, srcExecRoi.Size, ptrInner, bmp.Bits.Stride, bmp.Size, 2, 2);
                            break;
                        case PixelFormat.Format8bppIndexed:
                            CaldaVel.Common.Imaging.Intel.Ipp.ippiCopyReplicateBorder_8u_C1R(srcPtr, srcBmpData.Stride, srcExecRoi.Size, ptrInner, bmp.Bits.Stride, bmp.Size, 2, 2);
                            break;
                    }

                    // The filter now reads the padded copy from its inner (2,2) origin, so the
                    // border pixels feed the kernel. The copy keeps the source pixel format, so
                    // the next switch takes the same branch.
                    srcBmpData = bmp.Bits;
                    srcPtr = FastBitmap.GetPointer(bmp.Bits, 2, 2);
                }

                // Other pixel formats match no case, so nothing is written to the destination.
                switch (srcBmpData.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        CaldaVel.Common.Imaging.Intel.Ipp.ippiFilterLowpass_8u_C3R(srcPtr, srcBmpData.Stride,
                                                                                    dstPtr, dstBmpData.Stride,
                                                                                    srcExecRoi.Size, Ipp.FilterSize.Size5x5);
                        break;
                    case PixelFormat.Format8bppIndexed:
                        CaldaVel.Common.Imaging.Intel.Ipp.ippiFilterLowpass_8u_C1R(srcPtr, srcBmpData.Stride,
                                                                                    dstPtr, dstBmpData.Stride,
                                                                                    srcExecRoi.Size, Ipp.FilterSize.Size5x5);
                        break;
                }
            }
            finally
            {
                // Runs in finally so the temporary buffer is released even when an IPP call
                // throws.
                if (bmp != null) bmp.Dispose();
            }
        }

        /// <summary>
        /// Creates a missing destination with the source's size, format and resolution. For 8-bit
        /// it adds a grayscale palette, assigned back because Bitmap.Palette returns a copy.
        /// </summary>
        private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
        {
            if (dstBmp == null)
            {
                dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat);
                dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution);

                if (dstBmp.PixelFormat == PixelFormat.Format8bppIndexed)
                {
                    ColorPalette pal = dstBmp.Palette;
                    for (int i = 0; i < 256; i++)
                    {
                        pal.Entries[i] = Color.FromArgb(i, i, i);
                    }
                    dstBmp.Palette = pal;
                }
            }
        }

        #endregion
    }
}
