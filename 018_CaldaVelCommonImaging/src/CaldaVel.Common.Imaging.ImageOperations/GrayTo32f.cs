/*
 * Converts an 8-bit grayscale region into one 32-bit float per pixel through IPP.
 * GetResultPixelFormat makes the base class supply a result 4 bytes per pixel wide. The static
 * method then checks both formats before converting from the source offset to the result offset.
 * Only sourceSize pixels of the result are written.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common;
using ipp = CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    public class GrayTo32f : ImageOperationBase
    {
        public GrayTo32f()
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

        /// <summary>
        /// Format32bppRgb is used for its 4-byte pixel, which holds one float per pixel.
        /// </summary>
        protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset)
        {
            return PixelFormat.Format32bppRgb;
        }

        public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
        {
            ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);
        }

        /// <summary>
        /// A static entry point that needs no instance and ignores source2 and source2Offset. Both
        /// format checks run before any pixel is touched, so a mismatch leaves the result
        /// unchanged.
        /// </summary>
        public static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
        {
            if (source1.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                throw new CaldaVelException("Source image must be a grayscale (8-bit) image.");
            }
            if (result.PixelFormat != PixelFormat.Format32bppRgb)
            {
                throw new CaldaVelException("Result image must be a 32-bit image.");
            }

            IntPtr pSource = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
            IntPtr pResult = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

            // Each byte becomes a float of the same value without scaling, so gray 128 becomes
            // 128.0f and the range stays 0 to 255. Each image's own stride steps between rows.
            ipp.ippiConvert_8u32f_C1R(pSource, source1.Stride, pResult, result.Stride, sourceSize);
        }
    }
}
