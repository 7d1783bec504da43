/*
 * Maps pixel values through a piecewise-linear table given as matching levels and values arrays,
 * using IPP for 24-bit and 8-bit data. The Bitmap overload creates a destination if needed, locks
 * both images and calls the BitmapData overload. That overload picks the in-place IPP variant when
 * source and destination start at the same address, and the copying variant otherwise. Gamma
 * builds its table and calls this class.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOp
{
    public class LutLinear
    {
        #region Constructor and Destructor
        public LutLinear()
        {

        }
        #endregion

        #region Methods
        /// <summary>
        /// values is read at as many points as levels has entries. Inputs between two levels are
        /// interpolated between the matching values. For example, levels {0, 255} with values {255,
        /// 0} turn input 100 into 155, which inverts the image.
        /// </summary>
        public static void Execute(Bitmap srcBmp, Rectangle srcRoi, ref Bitmap dstBmp, Rectangle dstRoi, Int32[] values, Int32[] levels)
        {
            BitmapData srcBmpData = null;
            BitmapData dstBmpData = null;

            checkDstBmp(srcBmp, ref dstBmp);

            try
            {
                Util.Begin(srcBmp, ref srcRoi, out srcBmpData, dstBmp, ref dstRoi, out dstBmpData);
                Execute(srcBmpData, srcRoi, srcRoi, dstBmpData, dstRoi, dstRoi, values, levels);
            }
            finally
            {
                Util.End(srcBmp, srcBmpData, dstBmp, dstBmpData);
            }
        }

        public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi,
            BitmapData dstBmpData, Rectangle dstRoi, Rectangle dstExecRoi, Int32[] values, Int32[] levels)
        {
            IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);
            IntPtr dstPtr = Util.ExecutePtr(dstBmpData, dstRoi, dstExecRoi);

            // Equal pointers mean one buffer serves as source and destination, for instance when
            // the caller passes the same BitmapData twice. The in-place variant then reads and
            // writes that buffer.
            if (srcPtr == dstPtr)
            {
                switch (srcBmpData.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        CaldaVel.Common.Imaging.Intel.Ipp.ippiLUT_Linear_8u_C3IR(srcPtr, srcBmpData.Stride,
                                                                                  srcExecRoi.Size, values, levels,
                                                                                  levels.Length);
                        break;
                    case PixelFormat.Format8bppIndexed:
                        CaldaVel.Common.Imaging.Intel.Ipp.ippiLUT_Linear_8u_C1IR(srcPtr, srcBmpData.Stride,
                                                                                  srcExecRoi.Size, values, levels,
                                                                                  levels.Length);
                        break;
                }
            }
            else
            {
                // Formats other than 24-bit and 8-bit match no case in either branch and leave the
                // destination unchanged.
                switch (srcBmpData.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        CaldaVel.Common.Imaging.Intel.Ipp.ippiLUT_Linear_8u_C3R(srcPtr, srcBmpData.Stride,
                                                                                 dstPtr, dstBmpData.Stride,
                                                                                 srcExecRoi.Size, values, levels,
                                                                                 levels.Length);
                        break;
                    case PixelFormat.Format8bppIndexed:
                        CaldaVel.Common.Imaging.Intel.Ipp.ippiLUT_Linear_8u_C1R(srcPtr, srcBmpData.Stride,
                                                                                 dstPtr, dstBmpData.Stride,
                                                                                 srcExecRoi.Size, values, levels,
                                                                                 levels.Length);
                        break;
                }
            }
        }

        /// <summary>
        /// Tests the source format, which equals the new bitmap's format because the bitmap was
        /// created from it. The grayscale palette lets index i display as gray i.
        /// </summary>
        private static void checkDstBmp(Bitmap srcBmp, ref Bitmap dstBmp)
        {
            if (dstBmp == null)
            {
                dstBmp = new Bitmap(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat);
                dstBmp.SetResolution(srcBmp.HorizontalResolution, srcBmp.VerticalResolution);
                if (srcBmp.PixelFormat == PixelFormat.Format8bppIndexed)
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
