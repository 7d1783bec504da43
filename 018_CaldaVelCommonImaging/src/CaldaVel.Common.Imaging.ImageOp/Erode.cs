/*
 * Applies morphological erosion to a bitmap region with Intel IPP, replacing each pixel by the
 * minimum over the mask neighbourhood. The Bitmap overload creates a missing destination, locks
 * both images, calls the full BitmapData overload and always unlocks them. That overload supplies
 * an all-set mask when none is given. It then uses IPP's plain erosion when the whole
 * neighbourhood lies inside the image, or the border-replicating variant, with its own allocated
 * state, when it would reach past an edge.
 */
using CaldaVel.Common.Imaging.Intel;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
    public class Erode
    {
        public Erode()
        {
        }

        /// <summary>
        /// The ref mask lets a mask created during the call return to the caller for reuse.
        /// </summary>
        public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi, ref byte[,] mask, Size maskSize, Point anchor)
        {
            BitmapData srcBmpData = null;
            BitmapData dstBmpData = null;

            checkDstBmp(srcBmp, ref dstBmp);

            try
            {

                //claim both images as change
                Util.Begin(srcBmp, ref srcRoi, out srcBmpData,
                    dstBmp, ref dstRoi, out dstBmpData);

                //call others function
                Execute(srcBmpData, srcRoi, srcRoi,
                    dstBmpData, dstRoi, dstRoi, ref mask, maskSize, anchor);
            }
            finally
            {
                //unclaim images
                Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData);
            }
        }

        /// <summary>
        /// Erodes with a 3 x 3 square mask anchored at (1, 1), built fresh for this call.
        /// </summary>
        public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi,
                BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi)
        {
            byte[,] mask = null;
            Execute(srcBmpData, srcRoi, srcExecRoi, dstBmpData, dstRoi, dstExecRoi,
                        ref mask, new Size(3, 3), new Point(1, 1));
        }

        public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi,
                BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi, ref byte[,] mask, Size maskSize, Point anchor)
        {
            if (mask == null)
            {
                // With no mask given, every one of the Height x Width entries is 255, so all
                // neighbours take part and a dark pixel spreads over the full rectangle.
                mask = new byte[maskSize.Height, maskSize.Width];
                for (int i = 0; i < maskSize.Height; i++)
                {
                    for (int j = 0; j < maskSize.Width; j++)
                    {
                        mask[i, j] = 255;
                    }
                }
            }
            IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
            IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);

            // dx and dy are the mask's reach from its centre. A 5 x 3 mask gives dx = 2 and dy =
            // 1, so to skip border handling the region must start at least 2 columns and 1 row
            // inside the image and end as far before the right and bottom edges.
            int dx = maskSize.Width / 2;
            int dy = maskSize.Height / 2;

            //check region to erode
            if (srcExecRoi.X < dx ||
                srcExecRoi.X + srcExecRoi.Width > srcBmpData.Width - dx ||
                srcExecRoi.Y < dy ||
                srcExecRoi.Y + srcExecRoi.Height > srcBmpData.Height - dy)
            {
                //if matrix reaches outside image boundaries
                //apply erode with border replication
                IntPtr ptr = IntPtr.Zero;
                // The state from InitAlloc is sized for the region width and released in finally
                // even if erosion throws; ptr is assigned before the try because the finally block
                // reads it.
                try
                {
                    switch (srcBmpData.PixelFormat)
                    {
                        case PixelFormat.Format8bppIndexed:
                            Ipp.ippiMorphologyInitAlloc_8u_C1R(srcExecRoi.Width, mask, maskSize, anchor, out ptr);
                            Ipp.ippiErodeBorderReplicate_8u_C1R(srcPtr, srcBmpData.Stride,
                                    dstPtr, dstBmpData.Stride,
                                    srcExecRoi.Size, Ipp.BorderType.BorderRepl, ptr);
                            break;
                        case PixelFormat.Format24bppRgb:
                            Ipp.ippiMorphologyInitAlloc_8u_C3R(srcExecRoi.Width, mask, maskSize, anchor, out ptr);
                            Ipp.ippiErodeBorderReplicate_8u_C3R(srcPtr, srcBmpData.Stride,
                                    dstPtr, dstBmpData.Stride,
                                    srcExecRoi.Size, Ipp.BorderType.BorderRepl, ptr);
                            break;
                    }
                }
                finally
                {
                    Ipp.ippiMorphologyFree(ptr);
                }
            }
            else
            {
                // Plain erosion reads real pixels around the region, and the boundary test ensures
                // they exist; only 8-bit indexed and 24-bit RGB are handled, and other formats
                // leave the destination unchanged.
                switch (srcBmpData.PixelFormat)
                {
                    case PixelFormat.Format8bppIndexed:
                        Ipp.ippiErode_8u_C1R(srcPtr, srcBmpData.Stride,
                                dstPtr, dstBmpData.Stride,
                                srcExecRoi.Size, mask, maskSize, anchor);
                        break;
                    case PixelFormat.Format24bppRgb:
                        Ipp.ippiErode_8u_C3R(srcPtr, srcBmpData.Stride,
                                    dstPtr, dstBmpData.Stride,
                                    srcExecRoi.Size, mask, maskSize, anchor);
                        break;
                }
            }
        }

        private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
        {
            if (dstBmp == null)
            {
                // A missing destination copies the source's size, pixel format and resolution, and
                // an 8-bit one gets a gray ramp palette with index i as (i, i, i).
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
