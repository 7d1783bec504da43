/*
 * Rotates an 8-bit or 24-bit image by a multiple of 90 degrees through the IPP rotate routines
 * wrapped by Ipp. GetResultSize and GetResultSizeStatic apply the same size rule: width and height
 * swap for ±90 and ±270 and stay the same otherwise. The static executor uses that rule to set the
 * destination's dimensions. The instance ExecuteImpl forwards its angle and interpolation to
 * ExecuteImplStatic. That method checks the formats and the angle, picks shifts that bring the
 * rotated pixels into a region starting at (0,0), and calls the IPP function for the pixel format.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    public class Rotate90 : ImageOperationBase
    {
        /// <summary>
        /// In degrees. It is truncated to int and reduced modulo 360 when sizes and shifts are
        /// chosen, but it is passed to IPP unchanged.
        /// </summary>
        private double m_Angle = 0.0;
        private Ipp.InterpolationType m_Interpolation = Ipp.InterpolationType.NearestNeighbor;
        
        public Rotate90()
        { }

        public Rotate90(double angle)
        {
            m_Angle = angle;
        }

        public double Angle
        {
            get { return m_Angle; }
            set { m_Angle = value; }
        }

        public Ipp.InterpolationType Interpolation
        {
            get { return m_Interpolation; }
            set { m_Interpolation = value; }
        }

        #region ImageOperationBase Override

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

        /// <summary>
        /// C# % keeps the sign, so -90 swaps directly and 450 swaps after reducing to 90. For
        /// example, 640x480 becomes 480x640.
        /// </summary>
        protected override Size GetResultSize(BitmapData source1, BitmapData source2, System.Drawing.Size sourceSize, Point resultOffset)
        {
            int angle = (((int)m_Angle) % 360);
            Size resultSize = Size.Empty;
            switch (angle)
            {
                case 0:
                case -180:
                case 180:
                case 360:
                    resultSize.Width = sourceSize.Width;
                    resultSize.Height = sourceSize.Height;
                    break;
                case 90:
                case 270:
                case -90:
                case -270:
                    resultSize.Width = sourceSize.Height;
                    resultSize.Height = sourceSize.Width;
                    break;
                // Angles that are not multiples of 90 keep the source size here, but
                // ExecuteImplStatic throws for an angle such as 45.
                default:
                    resultSize.Width = sourceSize.Width;
                    resultSize.Height = sourceSize.Height;
                    break;
            }
            return resultSize;
        }

        public override void ExecuteImpl(
            BitmapData srcBmpData,
            BitmapData srcBmpData2,
            System.Drawing.Size srcBmpDataSize,
            Point srcBmpDataLoc,
            Point srcBmpData2Size,
            BitmapData dstBmpData,
            Point resultOffset)
        {
            // Only the first source is forwarded, since rotation has one operand.
            Rotate90.ExecuteImplStatic(srcBmpData, srcBmpDataSize, srcBmpDataLoc, dstBmpData, resultOffset, m_Angle, m_Interpolation);
        }

        #endregion

        public static void ExecuteImplStatic(
            BitmapData source,
            System.Drawing.Size sourceSize,
            Point sourceOffset,
            BitmapData result,
            Point resultOffset,
            double angle,
            Ipp.InterpolationType interpolation)
        {
            if (source.PixelFormat != result.PixelFormat || source.PixelFormat != result.PixelFormat)
                throw new CaldaVelException("Pixel formats do not match for operand and result in Rotate90 image operation");
            
            // Uses the same truncation and reduction as the size rule, so 450.7 becomes 90.
            int iAngle = (((int)angle) % 360);
            if ((iAngle % 90) > 0)
                throw new CaldaVelException("Angle is not a multiple of 90 degrees in Rotate90 image operation");

            // Both pointers are taken at their offsets, so the ROIs below are relative to those
            // corners.
            IntPtr pSource = FastBitmap.GetPointer(source, sourceOffset.X, sourceOffset.Y);
            IntPtr pResult = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

            // destination image size
            Size destSize = GetResultSizeStatic(source, null, sourceSize, System.Drawing.Point.Empty, angle);
            // The destination's BitmapData dimensions are overwritten with the rotated size, and
            // the buffer behind it must already hold that size.
            result.Width = destSize.Width;
            result.Height = destSize.Height;

            // source and destination ROIs
            Rectangle sourceROI = new Rectangle(new System.Drawing.Point(0, 0), sourceSize);
            Rectangle destROI = new Rectangle(new System.Drawing.Point(0, 0), destSize);
            
            double xShift;
            double yShift;
            // Rotating about the origin sends pixels to negative coordinates, and these shifts
            // move them back. For a 640x480 source, 90 gives yShift 639, 270 gives xShift 479, and
            // 180 gives 639 and 479.
            switch (iAngle)
            {
                case 0:
                case 360:
                    xShift = 0.0;
                    yShift = 0.0;
                    break;
                case 180:
                case -180:
                    xShift = sourceSize.Width - 1;
                    yShift = sourceSize.Height - 1;
                    break;
                case 90:
                case -270:
                    xShift = 0.0;
                    yShift = sourceSize.Width - 1;
                    break;
                case 270:
                case -90:
                    xShift = sourceSize.Height - 1;
                    yShift = 0.0;
                    break;
                default:
                    xShift = 0.0;
                    yShift = 0.0;
                    break;
            }
            // Supports 24-bit RGB through the three-channel call and 8-bit indexed through the
            // one-channel call.
            switch (source.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    Ipp.ippiRotate_8u_C3R(pSource, sourceSize, source.Stride, sourceROI, pResult, result.Stride, destROI, angle, xShift, yShift, interpolation);
                    break;
                case PixelFormat.Format8bppIndexed:
                    Ipp.ippiRotate_8u_C1R(pSource, sourceSize, source.Stride, sourceROI, pResult, result.Stride, destROI, angle, xShift, yShift, interpolation);
                    break;
                default:
                    throw new CaldaVelException("Pixel format is not supported in Rotate90 image operation");
            }
        }

        /// <summary>
        /// Only sourceSize and angle are read.
        /// </summary>
        public static Size GetResultSizeStatic(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset, double angle)
        {
            int iangle = (((int)angle) % 360);
            Size resultSize = Size.Empty;
            switch (iangle)
            {
                case 0:
                case -180:
                case 180:
                case 360:
                    resultSize.Width = sourceSize.Width;
                    resultSize.Height = sourceSize.Height;
                    break;
                case 90:
                case 270:
                case -90:
                case -270:
                    resultSize.Width = sourceSize.Height;
                    resultSize.Height = sourceSize.Width;
                    break;
                default:
                    resultSize.Width = sourceSize.Width;
                    resultSize.Height = sourceSize.Height;
                    break;
            }
            return resultSize;
        }      
    }
}
