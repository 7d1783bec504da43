/*
 * Converts an image whose three bytes per pixel hold HLS values into the blue-green-red byte order
 * of 24-bit bitmaps. The Bitmap overload creates a same-size destination if needed, locks both
 * images and passes the full ROI to the BitmapData overload. That overload converts with IPP and
 * then reorders the channels in place.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOp
{
    public class HlsToBgr
    {
        #region Constructor and Destructor
        public HlsToBgr()
        {
        }
        #endregion

        #region Methods
        public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi)
        {
            if (dstBmp == null)
            {
                dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat);
            }

            BitmapData srcBmpData = null;
            BitmapData dstBmpData = null;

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
            // Only 24-bit data is handled. For other formats the method returns and leaves the
            // destination as it was.
            if (srcBmpData.PixelFormat != PixelFormat.Format24bppRgb) return;

            switch (srcBmpData.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    CaldaVel.Common.Imaging.Intel.Ipp.ippiHLSToRGB_8u_C3R(srcPtr, srcBmpData.Stride, dstPtr, dstBmpData.Stride, srcExecRoi.Size);
                    break;
            }

            // IPP writes red, green, blue. Reversing the channels in place with map {2, 1, 0}
            // gives the blue-green-red layout of Format24bppRgb.
            int[] swapMap = { 2, 1, 0 };
            CaldaVel.Common.Imaging.Intel.Ipp.ippiSwapChannels_8u_C3IR(dstPtr, dstBmpData.Stride, dstExecRoi.Size, swapMap);
        }

        #endregion
    }
}
