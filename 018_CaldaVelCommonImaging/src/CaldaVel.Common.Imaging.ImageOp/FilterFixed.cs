/*
 * Applies one of a set of fixed-kernel IPP filters (smoothing, sharpening, edge detection) to a
 * rectangular region, for 8-bit single-channel or 24-bit RGB images. The Bitmap overload creates a
 * destination when needed, gets locked data through Util.Begin, and hands it to the BitmapData
 * overload; Util.End always runs afterwards. The BitmapData overload works out start pointers.
 * When the region is too close to an image edge for a 3x3 neighbourhood, it first copies the
 * region into a temporary buffer padded by one replicated pixel on each side. It then dispatches
 * on filter type and pixel format.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using static CaldaVel.Common.Imaging.Intel.Ipp;
using CaldaVel.Common.Imaging.ImageOp;
namespace CaldaVel.Common.Imaging.ImageOp
{
    /// <summary>
    /// Holds only static members, so an instance carries no state and the filters can be called
    /// without creating one.
    /// </summary>
    public class FilterFixed
    {
        /// <summary>
        /// Nothing is initialised here because every method in the class is static.
        /// </summary>
        public FilterFixed()
        {

        }

        #region Excute
        /// <summary>
        /// Entry point for callers holding a Bitmap. dstBmp is passed by ref because a null
        /// destination is replaced by a new bitmap that the caller receives back. The filter type
        /// selects the kernel, and the result is written into dstRoi of the destination.
        /// </summary>
        public static void Execute(Bitmap srcBmp, Rectangle srcRoi,  ref Bitmap dstBmp, Rectangle dstRoi
            , FilterFixedType ftype)
        {
            // Both start as null so the finally block can hand Util.End whatever Util.Begin
            // managed to assign before any failure.
            BitmapData srcBmpData = null, dstBmpData = null;
            // This must happen before Util.Begin, because Begin needs a non-null destination
            // bitmap to produce dstBmpData.
            checkDstBmp(srcBmp, ref dstBmp);
            try
            {
                // Both ROIs go in by ref, so Begin may adjust them, and the adjusted values are
                // the ones forwarded on the next line.
                Util.Begin(srcBmp, ref srcRoi, out srcBmpData, dstBmp, ref dstRoi, out dstBmpData);
                // The same rectangle is passed as both ROI and execution ROI, so the whole
                // requested region is filtered.
                Execute(srcBmpData, srcRoi, srcRoi, dstBmpData, dstRoi, dstRoi, ftype);
            }
            finally
            {
                // Runs even when filtering throws, so the BitmapData produced by Begin is always
                // given back to End along with its bitmap.
                Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData);
            }
        }

        /// <summary>
        /// Overload for callers that already hold locked BitmapData. Here the execution ROI can be
        /// a sub-area of the ROI, which lets a caller filter part of a region. Only
        /// Format8bppIndexed and Format24bppRgb are filtered. Any other format, or a filter type
        /// not listed in the switch, returns without writing to the destination.
        /// </summary>
        public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi
            , BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi, FilterFixedType ftype)
        {
            // Util.ExecutePtr turns each data, ROI and execution-ROI triple into the pointer that
            // the IPP calls start reading or writing from.
            IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
            IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);

            // This stays null unless padding is needed, and the finally block disposes it only in
            // that case.
            FastBitmap tmpFBmp = null;
            try
            {
                //Copy Border 만약. 필터링 영역이 테두리 부분에대해서 수행되는 경우 테두리를 확장 복사한다.
                if (srcExecRoi.X < 1
                    || srcExecRoi.X + srcExecRoi.Width > (srcBmpData.Width - 1)
                    || srcExecRoi.Y < 1
                    || srcExecRoi.Y + srcExecRoi.Height > (srcBmpData.Height - 1))
                {
                    // The buffer is the execution ROI grown by one pixel per side. For example, a
                    // 10x8 region at the image origin gives a 12x10 buffer, so every pixel of the
                    // region has a full 3x3 neighbourhood. The condition above triggers that copy:
                    // in a 100-pixel-wide image, X=1 with width 98 gives 99, which is not greater
                    // than 99, so no copy is made. X=0 triggers one.
                    tmpFBmp = new FastBitmap(srcExecRoi.Size.Width + 2, srcExecRoi.Size.Height + 2, srcBmpData.PixelFormat);
                    // The replicate-border copy writes the padded block starting from the buffer's
                    // top-left corner.
                    IntPtr pTop = FastBitmap.GetPointer(tmpFBmp.Bits, 0, 0);

                    // The last two arguments are the top and left border widths. IPP copies the
                    // region into the middle of the padded buffer and fills the one-pixel frame
                    // with copies of the nearest edge pixels.
                    if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        ippiCopyReplicateBorder_8u_C3R(srcPtr, srcBmpData.Stride, srcExecRoi.Size, pTop, tmpFBmp.Bits.Stride, tmpFBmp.Size, 1, 1);
                    else if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        ippiCopyReplicateBorder_8u_C1R(srcPtr, srcBmpData.Stride, srcExecRoi.Size, pTop, tmpFBmp.Bits.Stride, tmpFBmp.Size, 1, 1);

                    // Replacing srcBmpData matters because the filter calls below read
                    // srcBmpData.Stride and PixelFormat. Without this they would use the original
                    // image's stride on the temporary buffer.
                    srcBmpData = tmpFBmp.Bits;
                    // The pointer moves to (1,1), the first real pixel inside the frame, so the
                    // kernel's reads one pixel up and to the left land on replicated pixels
                    // instead of outside the buffer.
                    srcPtr = FastBitmap.GetPointer(tmpFBmp.Bits, 1, 1);
                }

                // Every branch filters srcExecRoi.Size pixels, even after padding, so the output
                // has the region's size. Results go to dstPtr, which always points into the
                // caller's destination and never into the temporary buffer.
                switch (ftype)
                {
                    // Gauss here always uses the 3x3 kernel. A 5x5 Gaussian needs a two-pixel
                    // border and is done by a separate filter class.
                    case FilterFixedType.Gauss:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterGauss_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, FilterSize.Size3x3);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterGauss_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, FilterSize.Size3x3);
                            return;
                        }
                        // Reached only when the pixel format is neither 8-bit indexed nor 24-bit
                        // RGB, in which case nothing is written.
                        break;
                    case FilterFixedType.Hipass:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterHipass_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, FilterSize.Size3x3);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterHipass_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, FilterSize.Size3x3);
                            return;
                        }
                        break;
                    case FilterFixedType.Laplace:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterLaplace_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, FilterSize.Size3x3);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterLaplace_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, FilterSize.Size3x3);
                            return;
                        }
                        break;
                    case FilterFixedType.Lowpass:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterLowpass_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, FilterSize.Size3x3);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterLowpass_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size, FilterSize.Size3x3);
                            return;
                        }
                        break;
                    // The Prewitt, Roberts, Scharr, Sharpen and Sobel calls take no size argument
                    // because their kernel size is fixed by the IPP function itself. The one-pixel
                    // border prepared above is what they read around each pixel.
                    case FilterFixedType.PrewittHoriz:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterPrewittHoriz_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterPrewittHoriz_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        break;
                    case FilterFixedType.PrewittVert:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterPrewittVert_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterPrewittVert_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        break;
                    case FilterFixedType.RobertsDown:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterRobertsDown_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterRobertsDown_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        break;
                    case FilterFixedType.RobertsUp:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterRobertsUp_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterRobertsUp_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        break;
                    case FilterFixedType.ScharrHoriz:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterScharrHoriz_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterScharrHoriz_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        break;
                    case FilterFixedType.ScharrVert:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterScharrVert_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterScharrVert_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        break;
                    case FilterFixedType.Sharpen:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterSharpen_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterSharpen_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        break;
                    case FilterFixedType.SobelHoriz:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterSobelHoriz_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterSobelHoriz_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        break;
                    case FilterFixedType.SobelVert:
                        if (srcBmpData.PixelFormat == PixelFormat.Format8bppIndexed)
                        {
                            ippiFilterSobelVert_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        else if (srcBmpData.PixelFormat == PixelFormat.Format24bppRgb)
                        {
                            ippiFilterSobelVert_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                            return;
                        }
                        break;
                }
            }
            finally
            {
                // The temporary padded buffer is owned by this call, so it is disposed here
                // whether filtering returned early, fell through or threw.
                if (tmpFBmp != null)
                    tmpFBmp.Dispose();
            }
        }
        #endregion Excute

        #region Util
        #region private static void checkDstBmp(ref Bitmap srcBmp, ref Bitmap dstBmp)
        /// <summary>
        /// A caller-supplied destination is used as given. Only a null destination is replaced, by
        /// a bitmap with the source's width, height, pixel format and resolution, so the
        /// destination ROI can use the same coordinates as the source.
        /// </summary>
        private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
        {
            if (dstBmp == null)
            {
                // The resolution is copied along with size and format so the filtered image keeps
                // the source's physical scale.
                dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat);
                dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution);
                // The filters treat 8-bit indexed pixels as intensities, so the new bitmap's
                // palette is set to a grey ramp where entry i is the colour (i,i,i). For example,
                // index 128 then shows as mid-grey.
                if (dstBmp.PixelFormat == PixelFormat.Format8bppIndexed)
                {
                    ColorPalette colorPal = dstBmp.Palette;
                    for (int i = 0; i < 256; i++)
                        colorPal.Entries[i] = System.Drawing.Color.FromArgb(i, i, i);
                    // Palette returns a copy, so the edited palette only takes effect once it is
                    // assigned back.
                    dstBmp.Palette = colorPal;
                }
            }
        }
        #endregion private static void checkDstBmp(ref Bitmap srcBmp, ref Bitmap dstBmp)

        #endregion Util

    }
}
