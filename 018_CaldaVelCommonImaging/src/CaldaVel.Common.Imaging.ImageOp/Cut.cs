/*
 * Extracts a region of a bitmap into a separate bitmap with the Intel IPP copy routines. Unlike a
 * plain copy, a missing destination is sized to the requested region rather than the whole source.
 * An 8-bit destination always gets a grayscale palette, whether it is new or supplied. Locking,
 * forwarding to the BitmapData overload and unlocking in finally follow the same pattern as the
 * other operations.
 */
using CaldaVel.Common.Imaging.Intel;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
    public class Cut
    {
        public Cut()
        {
        }

        public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi)
        {

            BitmapData srcBmpData = null;
            BitmapData dstBmpData = null;

            if (dstBmp == null)
            {
                // Zero or negative sizes are raised to 1 because a Bitmap cannot have an empty
                // dimension; for example, srcRoi (10, 20, 0, 5) gives a 1 x 5 destination. The
                // adjusted srcRoi is also what Util.Begin receives.
                if (srcRoi.Width <= 0) srcRoi.Width = 1;
                if (srcRoi.Height <= 0) srcRoi.Height = 1;
                dstBmp = new Bitmap(srcRoi.Width, srcRoi.Height, srcBmp.PixelFormat);
                dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution);

                //if source is 8 bits
                if (dstBmp.PixelFormat == PixelFormat.Format8bppIndexed)
                {
                    //modify palette
                    ColorPalette palette = dstBmp.Palette;
                    // Index i maps to gray (i, i, i), and the palette is written back because
                    // Bitmap.Palette returns a copy.
                    for (int i = 0; i < 256; i++)
                    {
                        palette.Entries[i] = Color.FromArgb(i, i, i);
                    }
                    dstBmp.Palette = palette;
                }
            }
            else
            {
                // A caller-supplied 8-bit destination has its palette replaced too, so its pixel
                // indices read as gray levels after the cut.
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

            // The region coming back from Util.Begin serves as both the full and the executed
            // region, so the whole region is cut out and written starting at dstRoi.
            try
            {
                //claim both images as change
                Util.Begin(srcBmp, ref srcRoi, out srcBmpData,
                    dstBmp, ref dstRoi, out dstBmpData);

                //call others function
                Execute(srcBmpData, srcRoi, srcRoi,
                    dstBmpData, dstRoi, dstRoi);
            }
            finally
            {
                //unclaim images
                Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData);
            }
        }

        public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi,
                BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi)
        {
            // The pixel count comes from srcExecRoi; only 24-bit RGB and 8-bit indexed are
            // handled, and any other format leaves the destination untouched.
            IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
            IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);

            switch (srcBmpData.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    Ipp.ippiCopy_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride,
                                            srcExecRoi.Size);
                    break;
                case PixelFormat.Format8bppIndexed:
                    Ipp.ippiCopy_8u_C1R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride,
                                            srcExecRoi.Size);
                    break;
            }
        }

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
