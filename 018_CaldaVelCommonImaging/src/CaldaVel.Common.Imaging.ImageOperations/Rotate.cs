/*
 * Rotates an image by an arbitrary angle in degrees, about its center or about a point given to
 * the constructor, using IPP's RotateCenter on 24bpp color or 8bpp data. GetResultSize sets the
 * result bitmap's dimensions from the angle, swapping width and height for angles near ±90. The
 * base-class ExecuteImpl override forwards to the worker overload with the stored angle and
 * interpolation.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;

using CaldaVel.Common.Imaging.Intel;
using static CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    /// <summary>
    /// Rotate the source image at an arbitrary angle and place in the result image.
    /// </summary>
    public class Rotate : ImageOperationBase
    {
        /// <summary>
        /// Angle in degrees to rotate the image
        /// </summary>
        private double m_Angle;
        /// <summary>
        /// Linear by default; handed to every rotation call.
        /// </summary>
        private InterpolationType m_Interpolation = InterpolationType.Linear;
        private double m_centerX;
        private double m_centerY;


        /// <summary>
        /// Stays true for the parameterless and one-argument constructors; the three-argument
        /// constructor clears it so the stored center is used instead.
        /// </summary>
        private bool m_rotateCenterOfImage = true;

        public Rotate()
        {
        }
        
        public Rotate(double angle)
        {
            m_Angle = angle;
        }
        /// <summary>
        /// centerX and centerY are in source pixels, measured from the source offset, because the
        /// rotation reads the source through a pointer placed at that offset.
        /// </summary>
        public Rotate(double angle, double centerX, double centerY)
        {
            m_Angle = angle;
            m_rotateCenterOfImage = false;
            m_centerX = centerX;
            m_centerY = centerY;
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
            get { return ImageOpOperationType.PixelData; }
        }

        
        public override void ExecuteImpl(BitmapData srcBmpData, 
            BitmapData srcBmpData2, Size srcBmpDataSize, Point srcBmpDataLoc,
            Point srcBmpData2Size,
            BitmapData dstBmpData, Point resultOffset)
        {
            ExecuteImpl(srcBmpData, srcBmpDataSize, srcBmpDataLoc, dstBmpData, resultOffset,
                m_Angle, m_Interpolation);
        }

        protected override Size GetResultSize(BitmapData source1, BitmapData source2,
            Size sourceSize, Point resultOffset)
        {
            //dimensions of the result to accommodate the transformation: between -45 and 45 degrees the size stays the same,
            //between 45 and 135 degrees (either direction) width and height are swapped
            Size resultSize = Size.Empty;
            // IEEERemainder maps the angle into -180..180. Example: 270 becomes -90 and 100 stays
            // 100, both swapping dimensions; 180 keeps them.
            double angle = Math.IEEERemainder(m_Angle, 360);
            
            if (angle >= -45 && angle < 45)
            {
                resultSize.Width = sourceSize.Width;
                resultSize.Height = sourceSize.Height;
            }
            else if (angle >= 45 && angle < 135 || angle < -45 && angle >= -135)
            {
                resultSize.Width = sourceSize.Height;
                resultSize.Height = sourceSize.Width;
            }
            else
            {
                resultSize.Width = sourceSize.Width;
                resultSize.Height = sourceSize.Height;
            }

            // Adds room for the offset at which the rotated image is drawn in the result.
            resultSize.Width += resultOffset.X;
            resultSize.Height += resultOffset.Y;
            return resultSize;
        }

        public void ExecuteImpl(BitmapData source, Size sourceSize, Point sourceOffset, 
            BitmapData result, Point resultOffset, double angle, InterpolationType interpolation)
        {
            // Source and result must share a pixel format because one IPP call, chosen by the
            // source format, reads and writes both.
            if (source.PixelFormat != result.PixelFormat
                || source.PixelFormat != result.PixelFormat)
                throw new CaldaVelException("Pixel formats do not match for operand and result in Rotate image operation");

            double centerX; double centerY;
            if (m_rotateCenterOfImage)
            {
                // Integer division happens before widening to double: a width of 101 gives a
                // center of 50, not 50.5.
                centerX = sourceSize.Width / 2;
                centerY = sourceSize.Height / 2;
            }
            else
            {
                centerX = m_centerX;
                centerY = m_centerY;
            }
                     
            IntPtr ptr = FastBitmap.GetPointer(source, sourceOffset.X, sourceOffset.Y);
            IntPtr ptrOut = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

            Rectangle srcROI = new Rectangle(
                new Point(0, 0),
                sourceSize);

            int srcHeight = sourceSize.Height;
            int srcWidth = sourceSize.Width;


            Rectangle resultRect;
            double xshift = 0;
            double newwidth = sourceSize.Width;
            
            // The destination region covers the whole result beyond resultOffset.
            resultRect = new Rectangle(Point.Empty, new Size(result.Width - resultOffset.X, result.Height - resultOffset.Y));

            // Now do transformation

            switch (source.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    {
                        if (srcWidth > srcHeight)
                        {
                            Ipp.ippiRotateCenter_8u_C3R(ptr, sourceSize, source.Stride, srcROI, ptrOut, result.Stride, resultRect, angle, centerX, centerY, interpolation);
                      }
                        else
                        {
                            Ipp.ippiRotateCenter_8u_C3R(ptr, sourceSize, source.Stride, srcROI, ptrOut, result.Stride, resultRect, angle, centerX, centerY, interpolation);
                    }
                    break;
                }
                case PixelFormat.Format8bppIndexed:
                    {
                        if (srcWidth > srcHeight)
                        {
                            Ipp.ippiRotateCenter_8u_C1R(ptr, sourceSize, source.Stride, srcROI, ptrOut, result.Stride, resultRect, angle, centerX, centerY, interpolation);
                        }
                        else
                        {
                            Ipp.ippiRotateCenter_8u_C1R(ptr, sourceSize, source.Stride, srcROI, ptrOut, result.Stride, resultRect, angle, centerX, centerY, interpolation);
                        }
                    break;
                }
                // Only 24bpp and 8bpp indexed data are handled; any other format throws.
                default:
                    throw new CaldaVelException("Unsupported pixel format in Rotate image operation");
            }
        }
    }
}
