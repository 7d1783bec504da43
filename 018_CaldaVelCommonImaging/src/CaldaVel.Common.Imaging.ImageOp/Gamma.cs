/*
 * Applies gamma correction to 24-bit or 8-bit images. It builds a 256-entry lookup table and
 * passes it to LutLinear, which maps each pixel. The Bitmap overload creates a destination if none
 * is given, locks both bitmaps through Util.Begin, runs the BitmapData overload over the whole
 * region, and unlocks in a finally block. The BitmapData overload is for callers that already hold
 * locked data and want only a sub-region processed.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOp
{
    public class Gamma
    {
        #region Constructor and Destructor

        public Gamma()
        {

        }
        #endregion

        #region Methods

        /// <summary>
        /// The ROIs are handed to Util.Begin by ref, so an empty ROI is widened there to the full
        /// bitmap. The widened rectangle then serves as both the locked region and the execution
        /// region.
        /// </summary>
        public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi, float gExp)
        {
            // Must run before locking. A null dstBmp is replaced by a new bitmap that matches the
            // source, and the caller sees it through ref.
            checkDstBmp(srcBmp, ref dstBmp);

            BitmapData srcBmpData = null;
            BitmapData dstBmpData = null;

            try
            {
                Util.Begin(srcBmp, ref srcRoi, out srcBmpData, dstBmp, ref dstRoi, out dstBmpData);
                Execute(srcBmpData, srcRoi, srcRoi, dstBmpData, dstRoi, dstRoi, gExp);
            }
            finally
            {
                Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData);
            }
        }

        /// <summary>
        /// srcRoi and dstRoi are the locked regions, and the Exec rectangles are the parts to
        /// process; Util.ExecutePtr turns the difference into start pointers. Both formats take one
        /// path because LutLinear dispatches on format itself.
        /// </summary>
        public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi,
            BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi, float gExp)
        {
            switch (srcBmpData.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    ExecuteBGR(srcBmpData, srcRoi, srcExecRoi, dstBmpData, dstRoi, dstExecRoi, gExp);
                    break;
                case PixelFormat.Format8bppIndexed:
                    ExecuteBGR(srcBmpData, srcRoi, srcExecRoi, dstBmpData, dstRoi, dstExecRoi, gExp);
                    break;
                default:
                    throw new CaldaVel.Common.CaldaVelException("Unsupported pixel format ({0}) for Gamma image operation", srcBmpData.PixelFormat.ToString());
            }
        }

        private static void ExecuteBGR(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi,
            BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi, float gExp)
        {
            int[] levels = new int[256];
            int[] values = new int[256];

            // The table uses the inverse of gExp, so gExp 2 brightens. Input 64 gives 255 *
            // (64/255)^0.5 = 127.75, which rounds to 128.
            gExp = 1.0f / gExp;
            for (int i = 0; i < 256; i++)
            {
                double dv = i / 255.0;
                double d1 = 255.0 * Math.Pow(dv, gExp);

                // levels is the identity 0..255, so LutLinear sends each input byte straight to
                // values[i].
                levels[i] = i;
                values[i] = (int)Math.Round(d1);
            }
            CaldaVel.Common.Imaging.ImageOp.LutLinear.Execute(srcBmpData, srcRoi, srcExecRoi, dstBmpData, dstRoi, dstExecRoi, values, levels);
        }

        /// <summary>
        /// Gives a new 8-bit destination a grayscale palette so index i shows as gray i. The
        /// palette is read, filled and assigned back because Bitmap.Palette returns a copy.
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
