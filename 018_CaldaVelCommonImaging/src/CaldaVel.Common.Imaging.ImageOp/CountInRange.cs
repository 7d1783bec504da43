/*
 * Counts, per channel, the pixels of a bitmap region whose values lie between two byte bounds,
 * using Intel IPP. The Bitmap overload locks the image, forwards to the BitmapData overload and
 * always unlocks it. Results come back in the caller's counts array, which is passed by ref so a
 * new array can be returned.
 */
using CaldaVel.Common.Imaging.Intel;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOp
{
    public class CountInRange
    {
        public CountInRange()
        {
        }

        public static void Execute(Bitmap srcBmp, Rectangle srcRoi, byte lowerBound, byte upperBound, ref int[] counts)
        {
            BitmapData srcBmpData = null;

            try
            {

                //claim image
                Util.Begin(srcBmp, ref srcRoi, out srcBmpData);

                //call others function
                Execute(srcBmpData, srcRoi, srcRoi, lowerBound, upperBound, ref counts);
            }
            finally
            {
                //unclaim image
                Util.End(srcBmp, srcBmpData);
            }
        }

        public static void Execute(BitmapData srcBmpData, Rectangle srcRoi, Rectangle srcExecRoi, byte lowerBound, byte upperBound, ref int[] counts)
        {
            IntPtr srcPtr = Util.ExecutePtr(srcBmpData, srcRoi, srcExecRoi);

            switch(srcBmpData.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    // The single pair of bounds is repeated for all three channels; in
                    // Format24bppRgb memory the bytes run blue, green, red, so counts[0] holds the
                    // blue count.
                    byte[] lowB = new byte[3] { lowerBound, lowerBound, lowerBound };
                    byte[] upproB = new byte[3] { upperBound, upperBound, upperBound };
                    // A null array is created with one slot per channel; a supplied array is
                    // reused without any check of its length.
                    if (counts == null)
                    {
                        counts = new int[3];
                    }
                    Ipp.ippiCountInRange_8u_C3R(srcPtr, srcBmpData.Stride,
                        srcExecRoi.Size,
                        counts,
                        lowB,
                        upproB);
                    break;
                case PixelFormat.Format8bppIndexed:
                    if (counts == null)
                    {
                        counts = new int[1];
                    }
                    Ipp.ippiCountInRange_8u_C1R(srcPtr, srcBmpData.Stride,
                        srcExecRoi.Size,
                        counts,
                        lowerBound,
                        upperBound);
                    break;
                default:
                    // For other formats nothing is counted: an existing array is zeroed so no
                    // earlier result is left in it, and a null array stays null.
                    if (counts != null)
                    {
                        for (int i = 0; i < counts.Length; i++)
                            counts[i] = 0;
                    }
                    break;
            }
        }
    }
}
