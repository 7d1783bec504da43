/*
 * Runs native Ipp imaging routines on System.Drawing Bitmaps, and does one managed pointer scan
 * for a focus centre. Each wrapper replaces an all-zero ROI with the whole bitmap, locks that
 * region with LockBits, passes the region's Scan0, Stride and size to the native call, and unlocks
 * in a finally block. The bitmap's pixel format picks the one-, three- or four-channel native
 * variant; formats with no matching case leave the pixels unchanged. The BGR conversions reverse
 * the source's channel order in place, convert, and then reverse it back, so the source is changed
 * for the length of the call.
 */
namespace CaldaVel.Common.Imaging.Intel
{
    using CaldaVel.Common.Imaging.ImageOp;
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;

    /// <summary>
    /// Holds no state; every member is static and works only on its arguments.
    /// </summary>
    public class IppNET
    {
        /// <summary>
        /// Writes the per-pixel absolute difference of two 8-bit single-channel regions into the
        /// diff region, checking only src1's format. All three buffers are given diffRoi.Size, so
        /// each source region needs at least that many rows and columns. For example, source bytes
        /// 40 and 100 give 60.
        /// </summary>
        public static void AbsDiff(Bitmap src1Bmp, Rectangle src1Roi, Bitmap src2Bmp, Rectangle src2Roi, Bitmap diffBmp, Rectangle diffRoi)
        {
            // Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero, so the
            // substituted region starts at (0,0). A zero-size region with a nonzero offset goes to
            // LockBits unchanged.
            if (src1Roi.IsEmpty)
            {
                src1Roi.Width = src1Bmp.Width;
                src1Roi.Height = src1Bmp.Height;
            }
            if (src2Roi.IsEmpty)
            {
                src2Roi.Width = src2Bmp.Width;
                src2Roi.Height = src2Bmp.Height;
            }
            if (diffRoi.IsEmpty)
            {
                diffRoi.Width = diffBmp.Width;
                diffRoi.Height = diffBmp.Height;
            }
            // These start as null before the try so that the finally block unlocks only the
            // bitmaps whose LockBits call succeeded.
            BitmapData onelockedBITS = null;
            BitmapData twolockedBITS = null;
            BitmapData difflockedBITS = null;
            try
            {
                // Each locked Scan0 points at the region's top-left pixel, so the native calls
                // need no extra offset.
                onelockedBITS = src1Bmp.LockBits(src1Roi, ImageLockMode.ReadWrite, src1Bmp.PixelFormat);
                twolockedBITS = src2Bmp.LockBits(src2Roi, ImageLockMode.ReadWrite, src2Bmp.PixelFormat);
                difflockedBITS = diffBmp.LockBits(diffRoi, ImageLockMode.ReadWrite, diffBmp.PixelFormat);
                if (src1Bmp.PixelFormat == PixelFormat.Format8bppIndexed)
                {
                    Ipp.ippiAbsDiff_8u_C1R(onelockedBITS.Scan0, onelockedBITS.Stride, twolockedBITS.Scan0, twolockedBITS.Stride, difflockedBITS.Scan0, difflockedBITS.Stride, diffRoi.Size);
                }
            }
            finally
            {
                if (onelockedBITS != null)
                {
                    src1Bmp.UnlockBits(onelockedBITS);
                }
                if (twolockedBITS != null)
                {
                    src2Bmp.UnlockBits(twolockedBITS);
                }
                if (difflockedBITS != null)
                {
                    diffBmp.UnlockBits(difflockedBITS);
                }
            }
        }

        /// <summary>
        /// Counts the pixels of an 8-bit single-channel region whose values lie between lowerBound
        /// and upperBound, writing the result into the caller's counts array.
        /// </summary>
        public static void CountInRange(Bitmap bmp, Rectangle roi, int[] counts, byte lowerBound, byte upperBound)
        {
            if (roi.IsEmpty)
            {
                roi.Width = bmp.Width;
                roi.Height = bmp.Height;
            }
            BitmapData lockedBITS = bmp.LockBits(roi, ImageLockMode.ReadWrite, bmp.PixelFormat);
            try
            {
                if (bmp.PixelFormat == PixelFormat.Format8bppIndexed)
                {
                    Ipp.ippiCountInRange_8u_C1R(lockedBITS.Scan0, lockedBITS.Stride, roi.Size, counts, lowerBound, upperBound);
                }
                else
                {
                    // For other formats every element of counts is set to zero, so the caller sees
                    // zero instead of values left from an earlier call.
                    for (int index = 0; index < counts.Length; index++)
                    {
                        counts[index] = 0;
                    }
                }
            }
            finally
            {
                bmp.UnlockBits(lockedBITS);
            }
        }

        /// <summary>
        /// Applies the horizontal 3x3 Sobel kernel to the source region and writes the result into
        /// the destination. The kernel reads one pixel beyond each edge, so the source region is
        /// first copied into a FastBitmap that is one pixel larger on every side, with its edge
        /// pixels replicated. The filter then reads from the inner origin of that copy.
        /// </summary>
        public static void FilterSobelHorz(Bitmap srcBmp, Rectangle srcRoi, Bitmap dstBmp, Rectangle dstRoi)
        {
            if (srcRoi.IsEmpty)
            {
                srcRoi.Width = srcBmp.Width;
                srcRoi.Height = srcBmp.Height;
            }
            if (dstRoi.IsEmpty)
            {
                dstRoi.Width = dstBmp.Width;
                dstRoi.Height = dstBmp.Height;
            }
            BitmapData onelockedBITS = null;
            BitmapData twolockedBITS = null;
            try
            {
                onelockedBITS = srcBmp.LockBits(srcRoi, ImageLockMode.ReadWrite, srcBmp.PixelFormat);
                twolockedBITS = dstBmp.LockBits(dstRoi, ImageLockMode.ReadWrite, dstBmp.PixelFormat);
                FastBitmap border = null;
                try
                {
                    IntPtr src = Util.ExecutePtr(onelockedBITS, srcRoi, srcRoi);
                    IntPtr dst = Util.ExecutePtr(twolockedBITS, dstRoi, dstRoi);
                    int borderX = 1;
                    int borderY = 1;
                    int srcStride = onelockedBITS.Stride;
                    // onelockedBITS.Width and Height equal the region's size, so the second test
                    // is true whenever srcRoi.X is 0 or more, and the padded copy is made. For
                    // example, with X=0 and W=100, 100 > 99.
                    if (srcRoi.X < borderX || (srcRoi.X + srcRoi.Width) > (onelockedBITS.Width - borderX) || srcRoi.Y < borderY || (srcRoi.Y + srcRoi.Height) > (onelockedBITS.Height - borderY))
                    {
                        // For example, a 100x50 region gives a 102x52 buffer in the same pixel
                        // format.
                        border = new FastBitmap(srcRoi.Size.Width + (2 * borderX), srcRoi.Size.Height + (2 * borderY), onelockedBITS.PixelFormat);
                        IntPtr borderPtr = FastBitmap.GetPointer(border.Bits, 0, 0);
                        switch (srcBmp.PixelFormat)
                        {
                            case PixelFormat.Format8bppIndexed:
                                Ipp.ippiCopyReplicateBorder_8u_C1R(src, onelockedBITS.Stride, srcRoi.Size, borderPtr, border.Bits.Stride, border.Size, borderX, borderY);
                                break;

                            case PixelFormat.Format24bppRgb:
                                Ipp.ippiCopyReplicateBorder_8u_C3R(src, onelockedBITS.Stride, srcRoi.Size, borderPtr, border.Bits.Stride, border.Size, borderX, borderY);
                                break;
                        }
                        // The stride and the pointer switch to the padded copy together. src now
                        // points at (1,1), so the row and column in front of it hold the
                        // replicated border.
                        srcStride = border.Bits.Stride;
                        src = FastBitmap.GetPointer(border.Bits, borderX, borderY);
                    }
                    switch (srcBmp.PixelFormat)
                    {
                        case PixelFormat.Format8bppIndexed:
                            Ipp.ippiFilterSobelHoriz_8u_C1R(src, srcStride, dst, twolockedBITS.Stride, srcRoi.Size);
                            break;

                        case PixelFormat.Format24bppRgb:
                            Ipp.ippiFilterSobelHoriz_8u_C3R(src, srcStride, twolockedBITS.Scan0, twolockedBITS.Stride, srcRoi.Size);
                            break;
                    }
                }
                finally
                {
                    // The padded copy is disposed only after the native filter has finished
                    // reading it, and before the bitmaps are unlocked.
                    if (border != null)
                    {
                        border.Dispose();
                    }
                }
            }
            finally
            {
                if (onelockedBITS != null)
                {
                    srcBmp.UnlockBits(onelockedBITS);
                }
                if (twolockedBITS != null)
                {
                    dstBmp.UnlockBits(twolockedBITS);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as FilterSobelHorz with the vertical Sobel kernel, so changes to
        /// padding or locking need to be made in both methods.
        /// </summary>
        public static void FilterSobelVert(Bitmap srcBmp, Rectangle srcRoi, Bitmap dstBmp, Rectangle dstRoi)
        {
            if (srcRoi.IsEmpty)
            {
                srcRoi.Width = srcBmp.Width;
                srcRoi.Height = srcBmp.Height;
            }
            if (dstRoi.IsEmpty)
            {
                dstRoi.Width = dstBmp.Width;
                dstRoi.Height = dstBmp.Height;
            }
            BitmapData onelockedBITS = null;
            BitmapData twolockedBITS = null;
            try
            {
                onelockedBITS = srcBmp.LockBits(srcRoi, ImageLockMode.ReadWrite, srcBmp.PixelFormat);
                twolockedBITS = dstBmp.LockBits(dstRoi, ImageLockMode.ReadWrite, dstBmp.PixelFormat);
                FastBitmap border = null;
                try
                {
                    IntPtr src = Util.ExecutePtr(onelockedBITS, srcRoi, srcRoi);
                    IntPtr dst = Util.ExecutePtr(twolockedBITS, dstRoi, dstRoi);
                    int borderX = 1;
                    int borderY = 1;
                    int srcStride = onelockedBITS.Stride;
                    if (srcRoi.X < borderX || (srcRoi.X + srcRoi.Width) > (onelockedBITS.Width - borderX) || srcRoi.Y < borderY || (srcRoi.Y + srcRoi.Height) > (onelockedBITS.Height - borderY))
                    {
                        border = new FastBitmap(srcRoi.Size.Width + (2 * borderX), srcRoi.Size.Height + (2 * borderY), onelockedBITS.PixelFormat);
                        IntPtr borderPtr = FastBitmap.GetPointer(border.Bits, 0, 0);
                        switch (srcBmp.PixelFormat)
                        {
                            case PixelFormat.Format8bppIndexed:
                                Ipp.ippiCopyReplicateBorder_8u_C1R(src, onelockedBITS.Stride, srcRoi.Size, borderPtr, border.Bits.Stride, border.Size, borderX, borderY);
                                break;

                            case PixelFormat.Format24bppRgb:
                                Ipp.ippiCopyReplicateBorder_8u_C3R(src, onelockedBITS.Stride, srcRoi.Size, borderPtr, border.Bits.Stride, border.Size, borderX, borderY);
                                break;
                        }
                        srcStride = border.Bits.Stride;
                        src = FastBitmap.GetPointer(border.Bits, borderX, borderY);
                    }
                    switch (srcBmp.PixelFormat)
                    {
                        case PixelFormat.Format8bppIndexed:
                            Ipp.ippiFilterSobelVert_8u_C1R(src, srcStride, dst, twolockedBITS.Stride, srcRoi.Size);
                            break;

                        case PixelFormat.Format24bppRgb:
                            Ipp.ippiFilterSobelVert_8u_C3R(src, srcStride, twolockedBITS.Scan0, twolockedBITS.Stride, srcRoi.Size);
                            break;
                    }
                }
                finally
                {
                    if (border != null)
                    {
                        border.Dispose();
                    }
                }
            }
            finally
            {
                if (onelockedBITS != null)
                {
                    srcBmp.UnlockBits(onelockedBITS);
                }
                if (twolockedBITS != null)
                {
                    dstBmp.UnlockBits(twolockedBITS);
                }
            }
        }

        /// <summary>
        /// Returns a 256-bin histogram of an 8-bit single-channel region. For any other format the
        /// returned array is still allocated but stays all zeros.
        /// </summary>
        public static int[] Histogram(Bitmap bmp, Rectangle roi)
        {
            if (roi.IsEmpty)
            {
                roi.Width = bmp.Width;
                roi.Height = bmp.Height;
            }
            int[] hist = null;
            BitmapData lockedBITS = bmp.LockBits(roi, ImageLockMode.ReadWrite, bmp.PixelFormat);
            try
            {
                hist = new int[256];
                // The call asks for 257 evenly spaced levels from 0 to 256, which gives 256 bins
                // of width one. A pixel value of 37 falls in [37,38) and is counted in hist[37].
                int[] levels = new int[0x101];
                if (bmp.PixelFormat == PixelFormat.Format8bppIndexed)
                {
                    Ipp.ippiHistogramEven_8u_C1R(lockedBITS.Scan0, lockedBITS.Stride, roi.Size, hist, levels, hist.Length + 1, 0, hist.Length);
                }
            }
            finally
            {
                bmp.UnlockBits(lockedBITS);
            }
            return hist;
        }

        /// <summary>
        /// Fills caller-supplied mean and stdDev arrays. An 8-bit image writes only index 0, and a
        /// 24-bit image writes indexes 0 to 2, so the arrays need three elements for colour input.
        /// </summary>
        public static void MeanStdDev(Bitmap bmp, Rectangle roi, double[] mean, double[] stdDev)
        {
            if (roi.IsEmpty)
            {
                roi.Width = bmp.Width;
                roi.Height = bmp.Height;
            }
            BitmapData lockedBITS = bmp.LockBits(roi, ImageLockMode.ReadWrite, bmp.PixelFormat);
            try
            {
                switch (bmp.PixelFormat)
                {
                    case PixelFormat.Format8bppIndexed:
                        Ipp.ippiMean_StdDev_8u_C1R(lockedBITS.Scan0, lockedBITS.Stride, roi.Size, out double grayMean, out double grayStdDev);
                        mean[0] = grayMean;
                        stdDev[0] = grayStdDev;
                        break;

                    case PixelFormat.Format24bppRgb:
                        // The native channel-of-interest index starts at 1, so i runs from 1 to 3
                        // and results are stored at i - 1. Index 0 is the first byte of each
                        // pixel, which GDI+ stores as blue in Format24bppRgb.
                        for (int i = 1; i <= 3; i++)
                        {
                            Ipp.ippiMean_StdDev_8u_C3CR(lockedBITS.Scan0, lockedBITS.Stride, roi.Size, i, out double channelMean, out double channelStdDev);
                            mean[i - 1] = channelMean;
                            stdDev[i - 1] = channelStdDev;
                        }
                        break;
                }
            }
            finally
            {
                bmp.UnlockBits(lockedBITS);
            }
        }

        /// <summary>
        /// 영상의 특정 영역 내의 픽셀 값의 상하좌우 반전에 대한 함수입니다.
        /// </summary>
        /// <param name="bmp">특정 영역 내의 픽셀 값을 변경할 원본 영상</param>
        /// <param name="roi">특정 영역 지정</param>
        /// <param name="axis">Horizontal Axis 또는 Vertical Axis 지정 </param>
        public static void Mirror(Bitmap bmp, Rectangle roi, Ipp.Axis axis)
        {
            if (roi.IsEmpty)
            {
                roi.Width = bmp.Width;
                roi.Height = bmp.Height;
            }
            // The region is locked ReadWrite because the mirror works in place on the bitmap's own
            // pixels.
            BitmapData lockedBITS = bmp.LockBits(roi, ImageLockMode.ReadWrite, bmp.PixelFormat);
            try
            {
                // Format32bppRgb uses the four-channel variant, so all four bytes of each pixel
                // move together; formats without a case are left unchanged.
                switch (bmp.PixelFormat)
                {
                    case PixelFormat.Format8bppIndexed:
                        Ipp.ippiMirror_8u_C1IR(lockedBITS.Scan0, lockedBITS.Stride, roi.Size, axis);
                        break;

                    case PixelFormat.Format24bppRgb:
                        Ipp.ippiMirror_8u_C3IR(lockedBITS.Scan0, lockedBITS.Stride, roi.Size, axis);
                        break;

                    case PixelFormat.Format32bppRgb:
                        Ipp.ippiMirror_8u_C4IR(lockedBITS.Scan0, lockedBITS.Stride, roi.Size, axis);
                        break;
                }
            }
            finally
            {
                bmp.UnlockBits(lockedBITS);
            }
        }

        /// <summary>
        /// Converts a 24-bit region to HLS in the destination bitmap. The source is locked
        /// ReadWrite because its channels are reversed in place around the conversion.
        /// </summary>
        public static void BGRToHLS(Bitmap bgrBmp, Rectangle bgrRoi, Bitmap hlsBmp, Rectangle hlsRoi)
        {
            if (bgrRoi.IsEmpty)
            {
                bgrRoi.Width = bgrBmp.Width;
                bgrRoi.Height = bgrBmp.Height;
            }
            if (hlsRoi.IsEmpty)
            {
                hlsRoi.Width = hlsBmp.Width;
                hlsRoi.Height = hlsBmp.Height;
            }
            BitmapData bgrLockedBITS = null;
            BitmapData hlsLockedBITS = null;
            try
            {
                bgrLockedBITS = bgrBmp.LockBits(bgrRoi, ImageLockMode.ReadWrite, bgrBmp.PixelFormat);
                hlsLockedBITS = hlsBmp.LockBits(hlsRoi, ImageLockMode.ReadWrite, hlsBmp.PixelFormat);
                // Output channel 0 takes input channel 2, and so on, so each pixel's three bytes
                // are reversed; doing this twice restores the original order.
                int[] destChannels = new int[] { 2, 1, 0 };
                //ipp에서는 C#과 반대로 b,g,r순이므로 변환 함수의 사용을 위회 swap
                if (bgrBmp.PixelFormat == PixelFormat.Format24bppRgb)
                {
                    Ipp.ippiSwapChannels_8u_C3IR(bgrLockedBITS.Scan0, bgrLockedBITS.Stride, bgrRoi.Size, destChannels);
                    // Both buffers use hlsRoi.Size, so the source region must be at least that
                    // large.
                    Ipp.ippiRGBToHLS_8u_C3R(bgrLockedBITS.Scan0, bgrLockedBITS.Stride, hlsLockedBITS.Scan0, hlsLockedBITS.Stride, hlsRoi.Size);
                    // This second swap restores the source. If the conversion throws, this swap is
                    // skipped and the source stays in reversed order.
                    Ipp.ippiSwapChannels_8u_C3IR(bgrLockedBITS.Scan0, bgrLockedBITS.Stride, bgrRoi.Size, destChannels);
                }
            }
            finally
            {
                if (bgrLockedBITS != null)
                {
                    bgrBmp.UnlockBits(bgrLockedBITS);
                }
                if (hlsLockedBITS != null)
                {
                    hlsBmp.UnlockBits(hlsLockedBITS);
                }
            }
        }

        /// <summary>
        /// Converts a 24-bit region to 8-bit gray using one region for both bitmaps, and then gives
        /// the gray bitmap a grayscale palette.
        /// </summary>
        public static void BGRToGray(Bitmap bgrBmp, Bitmap gryBmp, Rectangle roi)
        {
            if (roi.IsEmpty)
            {
                roi.Width = bgrBmp.Width;
                roi.Height = bgrBmp.Height;
            }
            BitmapData bgrLockedBITS = null;
            BitmapData gryLockedBITS = null;
            try
            {
                bgrLockedBITS = bgrBmp.LockBits(roi, ImageLockMode.ReadWrite, bgrBmp.PixelFormat);
                gryLockedBITS = gryBmp.LockBits(roi, ImageLockMode.ReadWrite, gryBmp.PixelFormat);
                int[] destChannels = new int[] { 2, 1, 0 };
                // ipp에서는 C#과 반대로 b,g,r순이므로 변환 함수의 사용을 위회 swap
                if (bgrBmp.PixelFormat == PixelFormat.Format24bppRgb)
                {
                    Ipp.ippiSwapChannels_8u_C3IR(bgrLockedBITS.Scan0, bgrLockedBITS.Stride, roi.Size, destChannels);
                    if (gryBmp.PixelFormat == PixelFormat.Format8bppIndexed)
                    {
                        // The gray bytes are written only when the target is Format8bppIndexed,
                        // but the source is swapped and restored either way.
                        Ipp.ippiRGBToGray_8u_C3C1R(bgrLockedBITS.Scan0, bgrLockedBITS.Stride, gryLockedBITS.Scan0, gryLockedBITS.Stride, roi.Size);
                    }
                    // Swap 해줘 Input Bmp의 순서 변경
                    Ipp.ippiSwapChannels_8u_C3IR(bgrLockedBITS.Scan0, bgrLockedBITS.Stride, roi.Size, destChannels);
                }

                // 0x808080의 그레이로 만들면 Native 단에서는 Format24bppRgb로 풀려있지만 C#에서 gryLockedBITS.PixelFormat은 Format8bppIndexed로 
                // 8비트 레벨 팔레트로 설정되어있어 Native 결과에서 픽쳐박스문제가 발생한다 따라서 BGRToGray 팔레트 레벨 작업 필요
                ColorPalette palette = gryBmp.Palette;
                // Entry i becomes (i,i,i), so a stored byte of 128 displays as mid gray instead of
                // whatever colour the indexed palette held before.
                for (int i = 0; i < 256; i++)
                {
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                }
                // The Palette getter returns a copy, so the edited entries take effect only once
                // the copy is assigned back.
                gryBmp.Palette = palette;
            }
            finally
            {
                if (bgrLockedBITS != null)
                {
                    bgrBmp.UnlockBits(bgrLockedBITS);
                }
                if (gryLockedBITS != null)
                {
                    gryBmp.UnlockBits(gryLockedBITS);
                }
            }
        }

        /// <summary>
        /// Does the same as BGRToGray without the channel swap, so the native routine treats the
        /// first byte of each pixel as red. A pure-blue GDI+ pixel (bytes 255,0,0) gives about
        /// 0.299*255 = 76 here, but about 0.114*255 = 29 in BGRToGray.
        /// </summary>
        public static void RGBToGray(Bitmap rgbBmp, Bitmap gryBmp, Rectangle roi)
        {
            if (roi.IsEmpty)
            {
                roi.Width = rgbBmp.Width;
                roi.Height = rgbBmp.Height;
            }
            BitmapData rgbLockedBITS = null;
            BitmapData gryLockedBITS = null;
            try
            {
                rgbLockedBITS = rgbBmp.LockBits(roi, ImageLockMode.ReadWrite, rgbBmp.PixelFormat);
                gryLockedBITS = gryBmp.LockBits(roi, ImageLockMode.ReadWrite, gryBmp.PixelFormat);

                if (rgbBmp.PixelFormat == PixelFormat.Format24bppRgb)
                {
                    if (gryBmp.PixelFormat == PixelFormat.Format8bppIndexed)
                    {
                        Ipp.ippiRGBToGray_8u_C3C1R(rgbLockedBITS.Scan0, rgbLockedBITS.Stride, gryLockedBITS.Scan0, gryLockedBITS.Stride, roi.Size);
                    }
                }

                // 0x808080의 그레이로 만들면 Native 단에서는 Format24bppRgb로 풀려있지만 C#에서 gryLockedBITS.PixelFormat은 Format8bppIndexed로 
                // 8비트 레벨 팔레트로 설정되어있어 Native 결과에서 픽쳐박스문제가 발생한다 따라서 BGRToGray 팔레트 레벨 작업 필요
                ColorPalette palette = gryBmp.Palette;
                for (int i = 0; i < 256; i++)
                {
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                }
                gryBmp.Palette = palette;
            }
            finally
            {
                if (rgbLockedBITS != null)
                {
                    rgbBmp.UnlockBits(rgbLockedBITS);
                }
                if (gryLockedBITS != null)
                {
                    gryBmp.UnlockBits(gryLockedBITS);
                }
            }
        }

        /// <summary>
        /// 입력받은 영상에서 가로방향과 세로 방향 값을 뽑아 Focus의 중심점을 찾는다.
        /// </summary>
        public static unsafe void FindFocusCenter(Bitmap horzBmp, Bitmap vertBmp, out int x, out int y, Rectangle roi)
        {
            // Finds the centre as the midpoint between the first and last bytes above 200,
            // scanning row 5 of the vertical-edge image for x and the first byte of each row of
            // the horizontal-edge image for y. It steps one byte per column, so x is a column
            // index only for one-byte-per-pixel data. The empty-ROI substitution used elsewhere is
            // not applied here.
            int xPos = 0, yPos = 0, edgeCont = 0;
            var vertlockedBITS = vertBmp.LockBits(roi, ImageLockMode.ReadWrite, vertBmp.PixelFormat);
            var horzlockedBITS = horzBmp.LockBits(roi, ImageLockMode.ReadWrite, horzBmp.PixelFormat);

            try
            {
                //원본 이미지가 구해진 세로방향 이미지로 부터 가로 방향으로 중심점을 찾는다.

                //가로라인 5를 기준으로 처리
                byte* vertPtrScan0 = ((byte*)vertlockedBITS.Scan0) + vertlockedBITS.Stride * 5;
                // Position 0 also means "not found", so an edge in column 0 cannot be told apart
                // from no edge; both give xPos1 = 0.
                int leftPos = 0;
                int xPos1 = 0;

                for (xPos = 0; xPos < roi.Width; xPos++)
                {
                    if (*(vertPtrScan0++) > 200)
                    {
                        if (leftPos == 0)
                        {
                            leftPos = xPos;
                        }
                        edgeCont++;
                    }
                }

                if (leftPos > 0)
                {
                    xPos1 = leftPos;
                }
                else
                {
                    xPos1 = 0;
                }

                int rightPos = 0; int xPos3 = 0;

                // The pointer left at the end of the row by the first loop is walked back, so the
                // loop index and the byte offset stay equal.
                for (xPos = roi.Width; xPos >= 0; xPos--)
                {
                    if (*(vertPtrScan0--) > 200)
                    {
                        if ((rightPos == 0))
                        {
                            rightPos = xPos;
                        }
                        edgeCont++;
                    }
                }

                if (rightPos > 0)
                {
                    xPos3 = rightPos;
                }
                else
                {
                    xPos3 = 0;
                }

                // For example, with edges at columns 12 and 48, x = (48 + 12) / 2 = 30. If neither
                // side found an edge, both are 0 and x is 0.
                if (xPos3 >= xPos1)
                {
                    x = (xPos3 + xPos1) / 2;
                }
                else
                {
                    x = 0;
                }

                yPos = 0; edgeCont = 0; int topPos = 0; int yPos1 = 0;

                //원본 이미지가 구해진 가로방향 이미지로 부터 세로방향으로 중심점을 찾는다.
                for (yPos = 0; yPos < roi.Height; yPos++)
                {
                    // Only the first byte of each row in the region is tested.
                    byte* horzPtrScan0 = ((byte*)horzlockedBITS.Scan0) + horzlockedBITS.Stride * yPos;
                    if (*(horzPtrScan0++) > 200)
                    {
                        if (topPos == 0)
                        {
                            topPos = yPos;
                        }
                        edgeCont++;
                    }
                }

                if (topPos > 0)
                {
                    yPos1 = topPos;
                }
                else
                {
                    yPos1 = 0;
                }

                int bottomPos = 0; int yPos2 = 0;

                // The scan stops before row 0, which matches 0 being used as "not found".
                for (yPos = roi.Height - 1; yPos > 0; yPos--)
                {
                    byte* horzPtrScan0 = ((byte*)horzlockedBITS.Scan0) + horzlockedBITS.Stride * yPos;
                    if (*(horzPtrScan0++) > 200)
                    {
                        if (bottomPos == 0)
                        {
                            bottomPos = yPos;
                        }
                        edgeCont++;
                    }
                }

                if (bottomPos > 0)
                {
                    yPos2 = bottomPos;
                }
                else
                {
                    yPos2 = 0;
                }

                // For example, with hits from row 10 to row 30, y = 20. A region with no hits
                // gives 0.
                if (yPos2 >= yPos1)
                {
                    y = (yPos2 + yPos1) / 2;
                }
                else
                {
                    y = 0;
                }
            }
            finally
            {
                // Both bitmaps were locked before the try, so both are unlocked in every case once
                // the try has been entered.
                horzBmp.UnlockBits(horzlockedBITS);
                vertBmp.UnlockBits(vertlockedBITS);
            }
        }

        /// <summary>
        /// Replaces pixels below thresholdLT with valueLT and pixels above thresholdGT with
        /// valueGT, in place. For example, with 50→0 and 200→255, a pixel of 30 becomes 0, 120 is
        /// unchanged and 220 becomes 255.
        /// </summary>
        public static void ThresholdLTValGTVal(Bitmap bmp, Rectangle roi, byte[] thresholdLT, byte[] valueLT, byte[] thresholdGT, byte[] valueGT)
        {
            if (roi.IsEmpty)
            {
                roi.Width = bmp.Width;
                roi.Height = bmp.Height;
            }
            BitmapData lockedBITS = bmp.LockBits(roi, ImageLockMode.ReadWrite, bmp.PixelFormat);
            try
            {
                switch (bmp.PixelFormat)
                {
                    case PixelFormat.Format8bppIndexed:
                        // Single-channel data uses only element 0 of each array.
                        Ipp.ippiThreshold_LTValGTVal_8u_C1IR(lockedBITS.Scan0, lockedBITS.Stride, roi.Size, thresholdLT[0], valueLT[0], thresholdGT[0], valueGT[0]);
                        break;

                    case PixelFormat.Format24bppRgb:
                        // The three-channel variant takes the whole arrays, one value per channel,
                        // so each array needs three elements.
                        Ipp.ippiThreshold_LTValGTVal_8u_C3IR(lockedBITS.Scan0, lockedBITS.Stride, roi.Size, thresholdLT, valueLT, thresholdGT, valueGT);
                        break;
                }
            }
            finally
            {
                bmp.UnlockBits(lockedBITS);
            }
        }

        /// <summary>
        /// A scalar overload that thresholds only Format8bppIndexed bitmaps; other formats are left
        /// unchanged.
        /// </summary>
        public static void ThresholdLTValGTVal(Bitmap bmp, Rectangle roi, byte thresholdLT, byte valueLT, byte thresholdGT, byte valueGT)
        {
            if (roi.IsEmpty)
            {
                roi.Width = bmp.Width;
                roi.Height = bmp.Height;
            }
            BitmapData lockedBITS = bmp.LockBits(roi, ImageLockMode.ReadWrite, bmp.PixelFormat);
            try
            {
                if (bmp.PixelFormat == PixelFormat.Format8bppIndexed)
                {
                    Ipp.ippiThreshold_LTValGTVal_8u_C1IR(lockedBITS.Scan0, lockedBITS.Stride, roi.Size, thresholdLT, valueLT, thresholdGT, valueGT);
                }
            }
            finally
            {
                bmp.UnlockBits(lockedBITS);
            }
        }
    }
}
