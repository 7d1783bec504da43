/*
 * Runs a neighbourhood filter with a caller-chosen mask size and anchor (box average, maximum,
 * median or minimum) over a region of an 8-bit single-channel or 24-bit RGB image. The Bitmap
 * overload creates a missing destination and brackets the work with Util.Begin and Util.End. The
 * BitmapData overload sizes a replicated border from half the mask size. It copies the region into
 * a padded temporary buffer when the region is that close to an image edge, then dispatches on
 * filter type and pixel format.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using static CaldaVel.Common.Imaging.Intel.Ipp;
using CaldaVel.Common.Imaging.ImageOp;
namespace CaldaVel.Common.Imaging.ImageOp
{
    /// <summary>
    /// A stateless holder for the static variable-mask filter methods.
    /// </summary>
    public class FilterMask
    {
        public FilterMask()
        {

        }

        #region public static void Excute(
        /// <summary>
        /// The mask size and anchor are passed through unchanged to the BitmapData overload, which
        /// applies the median-specific mask adjustment itself.
        /// </summary>
        public static void Execute(Bitmap srcBmp, Rectangle srcRoi
            , ref Bitmap dstBmp, Rectangle dstRoi
            , Size maskSize, Point anchor, FilterMaskType type)
        {
            BitmapData srcBmpData = null, dstBmpData = null;

            // A null destination is replaced and handed back through ref before Begin needs its
            // data.
            checkDstBmp(srcBmp, ref dstBmp);
            try
            {
                Util.Begin(srcBmp, ref srcRoi, out srcBmpData, dstBmp, ref dstRoi, out dstBmpData);
                Execute(srcBmpData, srcRoi, srcRoi, dstBmpData, dstRoi, dstRoi, maskSize, anchor, type);
            }
            finally
            {
                Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData);
            }
        }

        /// <summary>
        /// The mask size and anchor feed both the border calculation and the IPP call. Only 8-bit
        /// indexed and 24-bit RGB are filtered, and other formats or types return without writing.
        /// </summary>
        public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi,
            BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi, Size maskSize, Point anchor, FilterMaskType fType)
        {
            // For the median filter, even mask dimensions are bumped to the next odd value, for
            // example 4x4 to 5x5, so the median has a central pixel. Size is a struct, so this
            // changes only the local copy. The anchor is not adjusted.
            if (fType == FilterMaskType.Median)
            {
                if (maskSize.Width % 2 == 0)
                    maskSize.Width++;
                if (maskSize.Height % 2 == 0)
                    maskSize.Height++;
            }

            IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
            IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);
            FastBitmap tmpFBmp = null;

            try
            {
                // The border is half the mask size, rounded down, on each side. A 5x5 mask gives 2
                // and a 3x3 mask gives 1. A 1-pixel mask gives 0, which never triggers padding for
                // a region inside the image.
                int borderX = maskSize.Width / 2;
                int borderY = maskSize.Height / 2;
                //Copy Border
                if (srcExecRoi.X < borderX
                    || srcExecRoi.X + srcExecRoi.Width > (srcBmpData.Width - borderX)
                    || srcExecRoi.Y < borderY
                    || srcExecRoi.Y + srcExecRoi.Height > (srcBmpData.Height - borderY))
                {
                    // The padded buffer adds borderX columns and borderY rows on each side. For
                    // example, a 20x10 region with a 5x3 mask becomes 24x12.
                    tmpFBmp = new FastBitmap(srcExecRoi.Size.Width + 2 * borderX, srcExecRoi.Size.Height + 2 * borderY, srcBmpData.PixelFormat);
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

                    // Swapping to the buffer's data makes the filter calls use the padded buffer's
                    // stride and format.
                    srcBmpData = tmpFBmp.Bits;
                    // The pointer skips the replicated frame so it starts on the first real pixel
                    // of the region.
                    srcPtr = FastBitmap.GetPointer(tmpFBmp.Bits, borderX, borderY);
                }

                switch (fType)
                {
                    case FilterMaskType.Box:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            // The region's size, not the padded size, is filtered, and the mask
                            // and anchor are passed through as given.
                            ippiFilterBox_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, maskSize, anchor);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterBox_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, maskSize, anchor);
                            return;
                        }
                        break;
                    case FilterMaskType.Max:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterMax_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, maskSize, anchor);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterMax_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, maskSize, anchor);
                            return;
                        }
                        break;
                    case FilterMaskType.Median:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterMedian_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, maskSize, anchor);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            // Any exception from the three-channel median call is caught, and the
                            // method then returns normally, so the caller receives no error for
                            // that case.
                            try
                            {
                                ippiFilterMedian_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, maskSize, anchor);
                            }
                            catch
                            {
                                return;
                            }

                            return;
                        }
                        break;
                    case FilterMaskType.Min:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterMin_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, maskSize, anchor);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterMin_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, maskSize, anchor);
                            return;
                        }
                        break;
                }
            }
            finally
            {
                // The padded copy belongs to this call and is disposed on every exit path,
                // including the early returns from the switch.
                if (tmpFBmp != null)
                    tmpFBmp.Dispose();
            }
        }
        #endregion public static void Excute(

        #region Utils
        #region private static void checkDstBmp
        /// <summary>
        /// Only a null destination is replaced, by a bitmap matching the source's size, format and
        /// resolution. For 8-bit indexed images the palette becomes a grey ramp, with entry i set
        /// to (i,i,i).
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
