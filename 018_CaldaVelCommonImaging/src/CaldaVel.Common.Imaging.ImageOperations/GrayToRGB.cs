/*
 * Turns an 8-bit grayscale region into 24-bit RGB by treating the output row as a single-channel
 * image three times as wide and resizing into it with IPP. GetResultPixelFormat asks the base
 * class for a 24bpp result. The static method checks both formats before reading from the source
 * offset and writing to the result offset.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common;
using ipp = CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    public class GrayToRGB : ImageOperationBase
    {
        public GrayToRGB()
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

        protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset)
        {
            return PixelFormat.Format24bppRgb;
        }

        public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
        {
            ExecuteImplementation(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);
        }

        /// <summary>
        /// A static entry point that needs no instance and ignores source2 and source2Offset. A
        /// wrong format on either side throws before anything is written.
        /// </summary>
        public static void ExecuteImplementation(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
        {
            if (source1.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                throw new CaldaVelException("Source image must be a grayscale (8-bit) image.");
            }
            if (result.PixelFormat != PixelFormat.Format24bppRgb)
            {
                throw new CaldaVelException("Result image must be an RGB (24-bit) image.");
            }
            IntPtr pSource = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
            IntPtr pResult = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);
            // The x factor is 3.0 and the y factor is 1.0, with nearest-neighbour sampling, so
            // each gray byte fills three consecutive bytes (one B, G, R pixel) and rows map one to
            // one. For example, source bytes 10, 20 become 10, 10, 10, 20, 20, 20. The zero shifts
            // keep output column 0 aligned with source column 0.
            ipp.ippiResizeSqrPixel_8u_C1R(pSource, sourceSize, source1.Stride, new Rectangle(Point.Empty, sourceSize), pResult, result.Stride, new Rectangle(0, 0, sourceSize.Width * 3, sourceSize.Height), 3.0, 1.0, 0.0, 0.0, ipp.InterpolationType.NearestNeighbor);
        }
    }
}
