/*
 * Converts a region of a 24-bit RGB bitmap into HSV values written into a region of a 24-bit
 * result bitmap, as a unary image operation. The instance ExecuteImpl forwards to the static
 * method. That method checks both pixel formats, finds the start pointer of each region from its
 * offset, and passes the region to the Intel IPP conversion.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;

using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    /// <summary>
    /// Convert an image from RGB to HSV
    /// </summary>
    public class RGBToHSV : ImageOperationBase
    {
        public RGBToHSV()
        {

        }
         
        
        public override ImageOpOperandsType OperandsType
        {
            get { return ImageOpOperandsType.Unary; }
        }

        public override ImageOpResultType ResultType
        {
            get { return ImageOpResultType.Image; }
        }

        public override ImageOpOperationType OperationType
        {
            get { return ImageOpOperationType.PixelFormat; }
        }

        public override void ExecuteImpl(BitmapData source1, BitmapData source2, 
            Size sourceSize, Point source1Offset, Point source2Offset,
            BitmapData result, Point resultOffset)
        {
            ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset,
                result, resultOffset);
        }


        /// <summary>
        /// Callable without an instance. source2 and source2Offset are accepted but not read.
        /// </summary>
        public static void ExecuteImplStatic(
            BitmapData source1, BitmapData source2,
            Size sourceSize, Point source1Offset, Point source2Offset,
            BitmapData result, Point resultOffset)
        {
            // Both formats are checked before any pointers are taken, so an image in another
            // format throws instead of being read as three bytes per pixel.
            if (source1.PixelFormat != PixelFormat.Format24bppRgb)
                throw new CaldaVelException("Source image must be a color (24-bit) image.");
            if (result.PixelFormat != PixelFormat.Format24bppRgb)
                throw new CaldaVelException("Result image must be a color (24-bit) image.");
            IntPtr ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
            IntPtr ptrOut = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);
            // Each bitmap's own stride is passed so that row padding is skipped. sourceSize sets
            // the width and height of both regions.
            Ipp.ippiRGBToHSV_8u_C3R(ptr, source1.Stride, ptrOut, result.Stride, sourceSize);
        }
         
    }
}
