/*
 * Straightens an image by rotating it through a skew angle, then works out an axis-aligned crop
 * rectangle sized from that angle. Angles in [-45, 45) get a single Rotate pass. Angles in [45,
 * 135) or [-135, -45) first get a quarter turn with Rotate90, then a second Rotate by the
 * remaining angle. Both paths copy the source region into a temporary FastBitmap, rotate it, copy
 * the result into the destination at the result offset, and finish with calcCropRoi. GetResultSize
 * uses the same angle ranges as ExecuteImpl, so the destination swaps width and height whenever
 * the quarter-turn path runs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common;
using ipp = CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    /// <summary>
    /// A unary pixel-data operation. It is configured with an angle and an interpolation before it
    /// runs, and it exposes the computed crop rectangle afterwards.
    /// </summary>
    public class Deskew : ImageOperationBase
    {
        private Rectangle m_SrcRoi;
        private Rectangle m_DstRoi;
        /// <summary>
        /// Filled through the out parameter of the static ExecuteImpl, so CropRoi returns
        /// Rectangle.Empty until the operation has run once.
        /// </summary>
        private Rectangle m_CropRoi;
        /// <summary>
        /// Skew angle in degrees. Its range picks both the result size in GetResultSize and the
        /// rotation path in ExecuteImpl, so the two must see the same value.
        /// </summary>
        private double m_Angle;
        private ipp.InterpolationType m_Interpolation;
        /// <summary>
        /// The parameterless form leaves the angle at 0 and the interpolation at the enum's default
        /// value until the setters are used.
        /// </summary>
        public Deskew()
        {
            this.m_SrcRoi = Rectangle.Empty;
            this.m_DstRoi = Rectangle.Empty;
        }
        public Deskew(double angle, ipp.InterpolationType interpolation)
        {
            this.m_SrcRoi = Rectangle.Empty;
            this.m_DstRoi = Rectangle.Empty;
            this.m_Angle = angle;
            this.m_Interpolation = interpolation;
        }
        /// <summary>
        /// Write-only. Set it before the operation is sized and executed, because both steps read
        /// the stored field.
        /// </summary>
        public double SkewAngle
        {
            set
            {
                this.m_Angle = value;
            }
        }
        
        public ipp.InterpolationType Interpolation
        {
            set
            {
                this.m_Interpolation = value;
            }
        }
        /// <summary>
        /// Holds the rectangle from the most recent execution, relative to the rotated image passed
        /// to calcCropRoi.
        /// </summary>
        public Rectangle CropRoi
        {
            get
            {
                return m_CropRoi;
            }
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

        /// <summary>
        /// Ignores the second-operand parameters, since the operation is unary. It forwards the
        /// stored angle and interpolation and keeps the computed crop rectangle in m_CropRoi.
        /// </summary>
        public override void ExecuteImpl(BitmapData srcBmpData, BitmapData srcBmpData2, Size srcBmpDataSize, Point srcBmpDataLoc, Point srcBmpData2Size, BitmapData dstBmpData, Point resultOffset)
        {
            ExecuteImpl(srcBmpData, srcBmpDataSize, srcBmpDataLoc, dstBmpData, resultOffset, m_Angle, m_Interpolation, out m_CropRoi);
        }

        /// <summary>
        /// For example, a 1000x800 source at 100 degrees gives 800x1000, and at 10 degrees it stays
        /// 1000x800. The result offset is then added to both sides.
        /// </summary>
        protected override Size GetResultSize(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset)
        {
            Size resultSize = Size.Empty;
            if (this.m_Angle >= -45.0 && this.m_Angle < 45.0)
            {
                resultSize.Width = sourceSize.Width;
                resultSize.Height = sourceSize.Height;
            }
            else if ((this.m_Angle >= 45.0 && this.m_Angle < 135.0) ||
                     (this.m_Angle < -45.0 && this.m_Angle >= -135.0))
            {
                // The quarter-turn path transposes the image, so width and height trade places.
                resultSize.Width = sourceSize.Height;
                resultSize.Height = sourceSize.Width;
            }
            // An angle at or beyond ±135 matches neither branch, so width and height stay zero and
            // the size equals the offset alone.
            resultSize.Width += resultOffset.X;
            resultSize.Height += resultOffset.Y;
            return resultSize;
        }
        /// <summary>
        /// Static core that performs the work. Both paths copy the source region into the
        /// destination starting at resultOffset, so the destination must hold the rotated size from
        /// that point.
        /// </summary>
        public static void ExecuteImpl(BitmapData srcBmpData, Size srcBmpDataSize, Point  srcBmpDataLoc,
                                 BitmapData dstBmpData, Point resultOffset, double  angle, ipp.InterpolationType interpolation, out Rectangle cropRoi)
        {
            if ((angle >= 45.0 && angle < 135.0) ||
                (angle < -45.0 && angle >= -135.0))
            {
                // Removes the quarter turn, leaving a residual within ±45. For example, 100 gives
                // 100 - 90 = 10 and -100 gives -100 + 90 = -10.
                double forAngle = angle - Math.Sign(angle) * 90.0;
                Size rotatedFracBmpSize;
                try
                {
                    Point srcOffset = Point.Empty;
                    Point dstOffset = Point.Empty;
                    FastBitmap preRotatedVertBmp = null;

                    // The temporary has the same size as the source region, not the whole source
                    // bitmap.
                    switch (srcBmpData.PixelFormat)
                    {
                        case PixelFormat.Format24bppRgb:
                            {
                                preRotatedVertBmp = CreateTemporaryBitmap(srcBmpDataSize.Width, srcBmpDataSize.Height, PixelFormat.Format24bppRgb);
                                break;
                            }
                        case PixelFormat.Format8bppIndexed:
                            {
                                preRotatedVertBmp = CreateTemporaryBitmap(srcBmpDataSize.Width, srcBmpDataSize.Height, PixelFormat.Format8bppIndexed);
                                break;
                            }

                    }

                    BitmapData preRotatedVertBmpData = preRotatedVertBmp.Bits;
                    // Points at the region's top-left corner, so the copy starts at srcBmpDataLoc
                    // rather than at the bitmap origin.
                    IntPtr pSrcLine = FastBitmap.GetPointer(srcBmpData, srcBmpDataLoc.X, srcBmpDataLoc.Y);
                    IntPtr pPreRotatedVertLine = FastBitmap.GetPointer(preRotatedVertBmpData, 0, 0);
                    switch (preRotatedVertBmp.PixelFormat)
                    {
                        case PixelFormat.Format24bppRgb:
                            {
                                // IPP copy of 8-bit, three-channel rows. Each side uses its own
                                // stride, so row padding may differ between the two bitmaps.
                                ipp.ippiCopy_8u_C3R(pSrcLine, srcBmpData.Stride, pPreRotatedVertLine, preRotatedVertBmp.Bits.Stride, preRotatedVertBmp.Size);
                                break;
                            }
                        case PixelFormat.Format8bppIndexed:
                            {
                                ipp.ippiCopy_8u_C1R(pSrcLine, srcBmpData.Stride, pPreRotatedVertLine, preRotatedVertBmp.Bits.Stride, preRotatedVertBmp.Size);
                                break;
                            }
                        default:
                            {
                                throw new CaldaVelException("Unsupported pixel type {0} in rotate operation", preRotatedVertBmp.PixelFormat);
                            }
                    }
                    Bitmap test = preRotatedVertBmp.ToBitmap();
                    test.Save(@"C:\bitmaps\rotate\preRotatedVertBmp.bmp", System.Drawing.Imaging.ImageFormat.Bmp);
                    test.Dispose();
                    FastBitmap rotated90Bmp = null;
                    // The sign of the angle sets the quarter-turn direction, +90 or -90, to match
                    // the residual computed above.
                    Rotate90 rotate90 = new Rotate90(Math.Sign(angle) * 90.0);
                    rotate90.Execute(preRotatedVertBmp, ref rotated90Bmp);
                    test = rotated90Bmp.ToBitmap();
                    test.Save(@"C:\bitmaps\rotate\rotated90Bmp.bmp", System.Drawing.Imaging.ImageFormat.Bmp);
                    test.Dispose();

                    Size sourceSize = new Size();
                    sourceSize.Width = rotated90Bmp.Width;
                    sourceSize.Height = rotated90Bmp.Height;

                    FastBitmap rotatedFracBmp = null;
                    // Second pass through the residual angle, applied to the already transposed
                    // image.
                    Rotate rotateFrac = new Rotate(forAngle);
                    rotateFrac.Execute(rotated90Bmp, ref rotatedFracBmp);
                    test = rotatedFracBmp.ToBitmap();
                    test.Save(@"C:\bitmaps\rotate\rotatedFracBmp.bmp", System.Drawing.Imaging.ImageFormat.Bmp);
                    test.Dispose();
                    BitmapData rotatedFracBmpData = rotatedFracBmp.Bits;

                    rotatedFracBmpSize = new Size(rotatedFracBmp.Width, rotatedFracBmp.Height);
                    IntPtr pRotatedFrac = FastBitmap.GetPointer(rotatedFracBmpData, 0, 0);
                    // The destination pointer is offset by resultOffset, and the copied area is
                    // the full rotated size.
                    IntPtr pDst = FastBitmap.GetPointer(dstBmpData, resultOffset.X, resultOffset.Y);
                    switch (rotatedFracBmp.PixelFormat)
                    {
                        case PixelFormat.Format24bppRgb:
                            {
                                ipp.ippiCopy_8u_C3R(pRotatedFrac, rotatedFracBmp.Bits.Stride, pDst, dstBmpData.Stride, rotatedFracBmpSize);
                                break;
                            }
                        case PixelFormat.Format8bppIndexed:
                            {
                                ipp.ippiCopy_8u_C1R(pRotatedFrac, rotatedFracBmp.Bits.Stride, pDst, dstBmpData.Stride, rotatedFracBmpSize);
                                break;
                            }
                        default:
                            {
                                throw new CaldaVelException("Unsupported pixel type {0} in deskew operation", rotatedFracBmp.PixelFormat);
                            }
                    }

                    // Temporaries are released once the destination holds the pixels.
                    preRotatedVertBmp.Dispose();
                    rotated90Bmp.Dispose();
                    rotatedFracBmp.Dispose();
                }
                catch (Exception e)
                {
                    // Any failure in this block, including the CaldaVelException for an
                    // unsupported format, is logged and replaced by a plain Exception. Callers
                    // therefore see neither the original type nor its message.
                    Log.Error(e, "Identify Device): An exception occurred in the rotate method");
                    throw new Exception("DeskewImageOperation: RotateImageOperation: A Rotate method failed");
                }
                // The crop uses the residual angle and the rotated image's size, because that
                // rotation is the one that adds empty corners.
                calcCropRoi(forAngle, rotatedFracBmpSize, out cropRoi, true);
            }
            else
            {
                FastBitmap preRotatedHorizBmp = null;
                // In this path only the allocation and the first copy are inside the try. Failures
                // in Rotate or in the final copy propagate unchanged.
                try
                {

                    switch (srcBmpData.PixelFormat)
                    {
                        case PixelFormat.Format24bppRgb:
                            {
                                preRotatedHorizBmp = CreateTemporaryBitmap(srcBmpDataSize.Width, srcBmpDataSize.Height, PixelFormat.Format24bppRgb);
                                break;
                            }
                        case PixelFormat.Format8bppIndexed:
                            {
                                preRotatedHorizBmp = CreateTemporaryBitmap(srcBmpDataSize.Width, srcBmpDataSize.Height, PixelFormat.Format8bppIndexed);
                                break;
                            }
                        default:
                            {
                                throw new CaldaVelException("Unsupported pixel type {0} in rotate operation", srcBmpData.PixelFormat);
                            }
                    }

                    BitmapData preRotatedHorizBmpData = preRotatedHorizBmp.Bits;
                    IntPtr pSrcLine = FastBitmap.GetPointer(srcBmpData, srcBmpDataLoc.X, srcBmpDataLoc.Y);
                    IntPtr pPreRotatedHorizLine = FastBitmap.GetPointer(preRotatedHorizBmpData, 0 ,0);
                    switch (preRotatedHorizBmp.PixelFormat)
                    {
                        case PixelFormat.Format24bppRgb:
                            {
                                ipp.ippiCopy_8u_C3R(pSrcLine, srcBmpData.Stride, pPreRotatedHorizLine, preRotatedHorizBmp.Bits.Stride, preRotatedHorizBmp.Size);
                                break;
                            }
                        case PixelFormat.Format8bppIndexed:
                            {
                                ipp.ippiCopy_8u_C1R(pSrcLine, srcBmpData.Stride, pPreRotatedHorizLine, preRotatedHorizBmp.Bits.Stride, preRotatedHorizBmp.Size);
                                break;
                            }
                        default:
                            {
                                throw new CaldaVelException("Unsupported pixel type {0} in rotate operation", preRotatedHorizBmp.PixelFormat);
                            }
                    }
                }
                catch (Exception e)
                {
                   Log.Error(e, "Identify Device): An exception occurred in the rotate operation");
                   throw new Exception("DeskewImageOperation: RotateImageOperation: Rotate method failure");
                }

                Bitmap test = preRotatedHorizBmp.ToBitmap();
                test.Save(@"C:\bitmaps\rotate\preRotatedHorizBmp.bmp", System.Drawing.Imaging.ImageFormat.Bmp);
                test.Dispose();

                Size sourceSize = new Size();
                sourceSize.Width = preRotatedHorizBmp.Width;
                sourceSize.Height = preRotatedHorizBmp.Height;

                FastBitmap rotatedHorizBmp = null;
                // A single pass with the full angle, which lies in [-45, 45) here.
                Rotate rotate = new Rotate(angle);
                rotate.Execute(preRotatedHorizBmp, ref rotatedHorizBmp);
                test = rotatedHorizBmp.ToBitmap();
                test.Save(@"C:\bitmaps\rotate\rotatedHorizBmp.bmp", System.Drawing.Imaging.ImageFormat.Bmp);
                test.Dispose();
                BitmapData rotatedHorizBmpData = rotatedHorizBmp.Bits;
                Size rotatedHorizBmpSize = new Size(rotatedHorizBmp.Width, rotatedHorizBmp.Height);
                IntPtr pRotatedHoriz = FastBitmap.GetPointer(rotatedHorizBmpData, 0 , 0);
                IntPtr pDst = FastBitmap.GetPointer(dstBmpData, resultOffset.X, resultOffset.Y);
                switch (rotatedHorizBmp.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        {
                            ipp.ippiCopy_8u_C3R(pRotatedHoriz, rotatedHorizBmp.Bits.Stride, pDst, dstBmpData.Stride, rotatedHorizBmpSize);
                            break;
                        }
                    case PixelFormat.Format8bppIndexed:
                        {
                            ipp.ippiCopy_8u_C1R(pRotatedHoriz, rotatedHorizBmp.Bits.Stride, pDst, dstBmpData.Stride, rotatedHorizBmpSize);
                            break;
                        }
                    default:
                        {
                            throw new CaldaVelException("Unsupported pixel type {0} in Crop image operation", rotatedHorizBmp.PixelFormat);
                        }
                }

                preRotatedHorizBmp.Dispose();
                rotatedHorizBmp.Dispose();
                // The crop is computed from the source region size and the full angle.
                calcCropRoi(angle, srcBmpDataSize,  out cropRoi, false);
            }

        }
        /// <summary>
        /// Finds the axis-aligned rectangle for an image of the given size rotated by the angle.
        /// For example, 1000x800 at 10 degrees gives a crop of about 900.18 by 653.61, which
        /// becomes X 49, Y 73, width 900, height 654.
        /// </summary>
        public static void calcCropRoi(double angle, Size imgBmpDataSize,  out Rectangle cropRoi, bool vertical)
        {
            // Converts degrees to radians with a factor of pi/180. The % 360 keeps the sign of the
            // angle, which is handled next.
            double alpha = (angle % 360) * 0.0174532925199432954743;
            //Alpha angle cannot be negative!
            if (alpha < 0)
            {
                // The formulas depend only on the size of the tilt, so a negative angle gives the
                // same rectangle as its positive counterpart.
                alpha = -1 * alpha;
            }
            double width = (double)(imgBmpDataSize.Width);
            double height = (double)(imgBmpDataSize.Height);
            double cos = Math.Cos(alpha);
            double sin = Math.Sin(alpha);
            double cos2 = cos * cos;
            double sin2 = sin * sin;
            double hcos = height * cos;
            double hsin = height * sin;
            double wcos = width * cos;
            double wsin = width * sin;
            double cos2_sin2 = cos2 - sin2;
            // The denominator cos² - sin² equals cos 2α. It stays positive while α is below 45
            // degrees and nears zero close to 45, where the crop size grows without bound.
            double cropWidth = (wcos - hsin) / cos2_sin2;
            double cropHeight = (hcos - wsin) / cos2_sin2;
            // The cast binds before the division, so the margin is truncated first and then halved
            // with integer division. For example, 1000 - 900.18 = 99.82 becomes 99, then 49.
            int x = (int)(width - cropWidth) / 2;
            int y = (int)(height - cropHeight) / 2;
            cropRoi = Rectangle.Empty;
            // The absolute value keeps the offset non-negative even if the computed crop is larger
            // than the image.
            cropRoi.X = Math.Abs(x);
            cropRoi.Y = Math.Abs(y);
            //Round the crop width and heigth to nearest integer
            cropRoi.Width = (int)(cropWidth + 0.5);
            cropRoi.Height = (int)(cropHeight + 0.5);
        }
    }
}
