/*
 * Applies a 5x5 Gaussian blur to a rectangular region of an 8-bit single-channel or 24-bit RGB
 * image. The Bitmap overload creates a missing destination, gets locked data through Util.Begin,
 * filters, and always calls Util.End. The BitmapData overload pads the region with a two-pixel
 * replicated border in a temporary buffer whenever it lies within two pixels of an image edge, so
 * the 5x5 kernel never reads outside valid memory.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using static CaldaVel.Common.Imaging.Intel.Ipp;
using CaldaVel.Common.Imaging.ImageOp;
namespace CaldaVel.Common.Imaging.ImageOp
{
    /// <summary>
    /// A stateless holder for the static 5x5 Gaussian filter methods.
    /// </summary>
    public class FilterGauss
    {
        public FilterGauss()
        {

        }

        #region public static void Excute(
        public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi)
        {
            BitmapData srcBmpData = null, dstBmpData = null;

            // The destination must exist before Util.Begin can produce its BitmapData, so a null
            // dstBmp is created first and returned through ref.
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
        /// The execution ROI may be a sub-area of the ROI. Formats other than 8-bit indexed and
        /// 24-bit RGB produce no output, because neither switch has a matching case.
        /// </summary>
        public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi
            , BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi)
        {
            IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
            IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);
            FastBitmap tmpFBmp = null;

            try
            {
                //Copy Border
                if (srcExecRoi.X < 2
                    || srcExecRoi.X + srcExecRoi.Width > (srcBmpData.Width - 2)
                    || srcExecRoi.Y < 2
                    || srcExecRoi.Y + srcExecRoi.Height > (srcBmpData.Height - 2))
                {
                    // The border is two pixels per side because a 5x5 kernel reaches two pixels
                    // from its centre. For example, a 10x10 region becomes a 14x14 buffer.
                    tmpFBmp = new FastBitmap(srcExecRoi.Size.Width + 4, srcExecRoi.Size.Height + 4, srcBmpData.PixelFormat);
                    IntPtr pTop = FastBitmap.GetPointer(tmpFBmp.Bits, 0, 0);

                    switch (srcBmpData.PixelFormat)
                    {
                        case PixelFormat.Format24bppRgb:
                            ippiCopyReplicateBorder_8u_C3R(srcPtr, srcBmpData.Stride, srcExecRoi.Size, pTop, tmpFBmp.Bits.Stride, tmpFBmp.Size, 2, 2);
                            break;
                        case PixelFormat.Format8bppIndexed:
                            ippiCopyReplicateBorder_8u_C1R(srcPtr, srcBmpData.Stride, srcExecRoi.Size, pTop, tmpFBmp.Bits.Stride, tmpFBmp.Size, 2, 2);
                            break;
                    }

                    // The filter below must read the padded buffer's stride, not the original
                    // image's, so srcBmpData is swapped for the buffer's data.
                    srcBmpData = tmpFBmp.Bits;
                    // Offsetting by (2,2) makes the pointer land on the first real pixel, leaving
                    // the two replicated rows and columns above and to the left for the kernel to
                    // read.
                    srcPtr = FastBitmap.GetPointer(tmpFBmp.Bits, 2, 2);
                }

                switch (srcBmpData.PixelFormat)
                {
                    case PixelFormat.Format8bppIndexed:
                        // The output size is the execution ROI's size, and it is written to the
                        // destination pointer, not to the temporary buffer.
                        ippiFilterGauss_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, FilterSize.Size5x5);
                        break;
                    case PixelFormat.Format24bppRgb:
                        ippiFilterGauss_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, FilterSize.Size5x5);
                        break;
                }
            }
            finally
            {
                // Only a padded copy is created here, and it is released on every exit path.
                if (tmpFBmp != null)
                    tmpFBmp.Dispose();
            }
        }
        #endregion public static void Excute(

        #region Utils
        #region private static void checkDstBmp
        /// <summary>
        /// Only a null destination is replaced, by a bitmap with the source's size, format and
        /// resolution. An 8-bit indexed result gets a grey ramp palette so pixel values display as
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
