/*
 * Divides 8-bit pixel values region by region with Intel IPP, with an optional power-of-two scale
 * factor. It either divides a destination by one source in place or writes the quotient of two
 * sources into a destination. Each Bitmap overload creates a missing destination shaped like the
 * first source, locks every image through Util.Begin, forwards to the matching BitmapData overload
 * and unlocks all images in finally. Overloads without a scale factor pass 0, which gives the
 * plain quotient.
 */
using CaldaVel.Common.Imaging.Intel;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
    public class Div
    {
        public Div()
        {
        }

        /// <summary>
        /// One-source form: the destination's existing pixels are divided by the source's pixels
        /// and overwritten with the result.
        /// </summary>
        public static void Execute(Bitmap src1Bmp, Rectangle src1Roi, ref Bitmap dst1Bmp, Rectangle dst1Roi)
        {
            BitmapData src1BmpData = null;
            BitmapData dst1BmpData = null;

            checkDstBmp(src1Bmp, ref dst1Bmp);

            try
            {

                //claim both images as change
                Util.Begin(src1Bmp, ref src1Roi, out src1BmpData,
                    dst1Bmp, ref dst1Roi, out dst1BmpData);

                //call others function
                Execute(src1BmpData, src1Roi, src1Roi,
                    dst1BmpData, dst1Roi, dst1Roi);
            }
            finally
            {
                //unclaim images
                Util.End(src1Bmp, src1BmpData, dst1Bmp, dst1BmpData);
            }
        }

        /// <summary>
        /// Two-source form; the destination is shaped after src1 even when src2 differs in size.
        /// </summary>
        public static void Execute(Bitmap src1Bmp, Rectangle src1Roi, Bitmap src2Bmp, Rectangle src2Roi,
                    ref Bitmap dst1Bmp, Rectangle dst1Roi)
        {
            BitmapData src1BmpData = null;
            BitmapData src2BmpData = null;
            BitmapData dst1BmpData = null;

            checkDstBmp(src1Bmp, ref dst1Bmp);

            try
            {

                //claim both images as change
                Util.Begin(src1Bmp, ref src1Roi, out src1BmpData,
                    src2Bmp, ref src2Roi, out src2BmpData,
                    dst1Bmp, ref dst1Roi, out dst1BmpData);

                //call others function
                Execute(src1BmpData, src1Roi, src1Roi,
                    src2BmpData, src2Roi, src2Roi,
                    dst1BmpData, dst1Roi, dst1Roi);
            }
            finally
            {
                //unclaim images
                Util.End(src1Bmp, src1BmpData, src2Bmp, src2BmpData, dst1Bmp, dst1BmpData);
            }
        }

        /// <summary>
        /// Same as the two-source form, but Scale is passed on as the IPP scale factor.
        /// </summary>
        public static void Execute(Bitmap src1Bmp, Rectangle src1Roi, Bitmap src2Bmp, Rectangle src2Roi,
                    ref Bitmap dst1Bmp, Rectangle dst1Roi, int Scale)
        {
            BitmapData src1BmpData = null;
            BitmapData src2BmpData = null;
            BitmapData dst1BmpData = null;

            checkDstBmp(src1Bmp, ref dst1Bmp);

            try
            {

                //claim both images as change
                Util.Begin(src1Bmp, ref src1Roi, out src1BmpData,
                    src2Bmp, ref src2Roi, out src2BmpData,
                    dst1Bmp, ref dst1Roi, out dst1BmpData);

                //call others function
                Execute(src1BmpData, src1Roi, src1Roi,
                    src2BmpData, src2Roi, src2Roi,
                    dst1BmpData, dst1Roi, dst1Roi, Scale);
            }
            finally
            {
                //unclaim images
                Util.End(src1Bmp, src1BmpData, src2Bmp, src2BmpData, dst1Bmp, dst1BmpData);
            }
        }

        public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi,
                BitmapData dst1BmpData, Rectangle dst1Roi, Rectangle dst1ExecRoi)
        {
            Execute(src1BmpData, src1Roi, src1ExecRoi, dst1BmpData, dst1Roi, dst1ExecRoi, 0);
        }

        /// <summary>
        /// scaleFactor is forwarded unchanged: positive values shrink results by powers of two and
        /// negative values enlarge them before saturation.
        /// </summary>
        public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi,
                BitmapData dst1BmpData, Rectangle dst1Roi, Rectangle dst1ExecRoi, int scaleFactor)
        {
            IntPtr src1Ptr = Util.ExecutePtr(src1BmpData, src1Roi, src1ExecRoi);
            IntPtr dst1Ptr = Util.ExecutePtr(dst1BmpData, dst1Roi, dst1ExecRoi);

            switch (src1BmpData.PixelFormat)
            {
                
                // In-place IPP call: src1 is the divisor and dst1 is both the dividend and the
                // result, over the src1ExecRoi size; only 24-bit RGB and 8-bit indexed are
                // handled.
                case PixelFormat.Format24bppRgb:
                    Intel.Ipp.ippiDiv_8u_C3IRSfs(src1Ptr, src1BmpData.Stride,
                        dst1Ptr, dst1BmpData.Stride, src1ExecRoi.Size, scaleFactor);
                    break;
                case PixelFormat.Format8bppIndexed:
                    Intel.Ipp.ippiDiv_8u_C1IRSfs(src1Ptr, src1BmpData.Stride,
                    dst1Ptr, dst1BmpData.Stride, src1ExecRoi.Size, scaleFactor);
                    break;
            }
        }

        public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi,
                BitmapData src2BmpData, Rectangle src2Roi, Rectangle src2ExecRoi,
                BitmapData dst1BmpData, Rectangle dst1Roi, Rectangle dst1ExecRoi)
        {
            Execute(src1BmpData, src1Roi, src1ExecRoi, src2BmpData, src2Roi, src2ExecRoi, dst1BmpData, dst1Roi, dst1ExecRoi, 0);
        }

        public static void Execute(BitmapData src1BmpData, Rectangle src1Roi, Rectangle src1ExecRoi,
                BitmapData src2BmpData, Rectangle src2Roi, Rectangle src2ExecRoi,
                BitmapData dst1BmpData, Rectangle dst1Roi, Rectangle dst1ExecRoi, int scaleFactor)
        {
            // Each pointer uses its own region pair, but the pixel count comes from src1ExecRoi
            // alone, so the src2 and dst1 regions must be at least that large.
            IntPtr src1Ptr = Util.ExecutePtr(src1BmpData, src1Roi, src1ExecRoi);
            IntPtr src2Ptr = Util.ExecutePtr(src2BmpData, src2Roi, src2ExecRoi);
            IntPtr dst1Ptr = Util.ExecutePtr(dst1BmpData, dst1Roi, dst1ExecRoi);
            try
            {
                // Following IPP's argument order, the second source is divided by the first: dst1
                // = src2 / src1 * 2^-scaleFactor, saturated to 0..255. With src2 = 200 and src1 =
                // 4, scale 0 gives 50, scale 1 gives 25 and scale -1 gives 100.
                switch (src1BmpData.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        Ipp.ippiDiv_8u_C3RSfs(src1Ptr, src1BmpData.Stride,
                            src2Ptr, src2BmpData.Stride,
                            dst1Ptr, dst1BmpData.Stride, src1ExecRoi.Size, scaleFactor);
                        break;
                    case PixelFormat.Format8bppIndexed:
                        Ipp.ippiDiv_8u_C1RSfs(src1Ptr, src1BmpData.Stride,
                        src2Ptr, src2BmpData.Stride, dst1Ptr, dst1BmpData.Stride, src1ExecRoi.Size, scaleFactor);
                        break;
                }
            }catch
            {}
        }

        /// <summary>
        /// Creates the destination from the first source's size, format and resolution only when
        /// the caller passed null. For 8-bit images a gray ramp palette maps index i to (i, i, i)
        /// and is assigned back because Bitmap.Palette hands out a copy.
        /// </summary>
        private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
        {
            if (dstBmp == null)
            {
                dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat);
                dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution);

                //if source is 8 bits
                if (dstBmp.PixelFormat == PixelFormat.Format8bppIndexed)
                {
                    //modify palette
                    ColorPalette palette = dstBmp.Palette;
                    for (int i = 0; i < 256; i++)
                    {
                        palette.Entries[i] = Color.FromArgb(i, i, i);
                    }
                    dstBmp.Palette = palette;
                }
            }
        }
    }
}
