/*
 * Static helpers that wrap Intel IPP routines to rotate 8-bit single-channel and 24-bit
 * three-channel images, apply median, min, max and float-kernel filters to 8-bit buffers, and
 * compute row steps and rotated image sizes. Each rotation method first asks IPP for the shift and
 * bounding box of the rotated source rectangle. It then calls the IPP rotate routine with the
 * caller's destination size as the output region, and writes that destination size back into the
 * source width and height references. The filter methods pin the managed arrays, move both
 * pointers to the mask anchor and run IPP over the interior region. GetResultantImageSize and
 * GetResultantImageSize_ext let a caller size an output buffer before rotating.
 */
using System;
using System.Drawing;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.Processing
{
    public class IppWrapper
    {
        public IppWrapper()
        {
        }

        #region IRotate
        #region IRotate24Bit
        /// <summary>
        /// Rotates a packed 24-bit image into the caller's output array so that the whole rotated
        /// image starts at the top-left corner, and always returns 1.
        /// </summary>
        [CLSCompliant(false)]
        public static int IRotate24Bit(byte[] pvtInputImage, ref short psWidth, ref short psHeight, Rectangle srcROI, double dbAngle, byte[] pvtOutputImage, ref short pdWidth, ref short pdHeight)
        {
            
            // Filled by IPP with the rotated rectangle's corners: row 0 holds the minimum x and y,
            // and row 1 holds the maximum x and y.
            double[,] bound = new double[2, 2];
            Rectangle roiRect = new Rectangle(0, 0, psWidth, psHeight);
            double shift_x = 0;
            double shift_y = 0;
            // With a centre of (0, 0) this gives the shift for rotating about the origin.
            // Subtracting the minimum bound then moves the result right and down: a minimum x of
            // -35.4 gives shift_x = 35.4, so no pixel lands at a negative coordinate.
            Ipp.ippiGetRotateShift(0, 0, dbAngle, ref shift_x, ref shift_y);
            Ipp.ippiGetRotateBound(roiRect, bound, dbAngle, shift_x, shift_y);
            shift_x = shift_x - bound[0, 0];
            shift_y = shift_y - bound[0, 1];
            // The output region is the full caller-supplied destination size, so pvtOutputImage
            // must hold pdHeight rows at the step that GetStride returns.
            Rectangle DstROIRect = new Rectangle(0, 0, pdWidth, pdHeight);
            unsafe
            {
                // Pinning keeps the arrays from moving while IPP writes through the raw pointers;
                // an empty array throws here because element 0 does not exist.
                fixed (byte* pByte = &pvtInputImage[0])
                {
                    IntPtr inputImage = new IntPtr(pByte);
                    unsafe
                    {
                        fixed (byte* pByte1 = &pvtOutputImage[0])
                        {
                            IntPtr outputImage = new IntPtr(pByte1);
                            Size SrcImageSize = new Size(psWidth, psHeight);
                            Size DstImageSize = new Size(pdWidth, pdHeight);
                            // An empty source ROI means the whole source image.
                            if (srcROI.IsEmpty == true)
                            {
                                srcROI = new Rectangle(0, 0, psWidth, psHeight);

                            }
                            // The source step is width times 3, so input rows must be packed with
                            // no padding, while the destination uses IPP's own aligned step for a
                            // three-channel image.
                            Ipp.ippiRotate_8u_C3R(inputImage, SrcImageSize, SrcImageSize.Width * 3, srcROI, outputImage, GetStride(DstImageSize.Width, DstImageSize.Height, 3),
                                DstROIRect, dbAngle, shift_x, shift_y, Intel.Ipp.InterpolationType.Linear);

                        }
                    }
                }
            }
            // On return, psWidth and psHeight hold the destination size, not the source size.
            psWidth = Convert.ToInt16(DstROIRect.Width);
            psHeight = Convert.ToInt16(DstROIRect.Height);
            return 1;
        }
        #endregion

        #region IRotate24BitByPtr
        /// <summary>
        /// Same rotation as IRotate24Bit, but on unmanaged buffers that the caller must keep valid
        /// for the length of the call.
        /// </summary>
        [CLSCompliant(false)]
        public static int IRotate24BitByPtr(IntPtr pvtInputImage, ref short psWidth, ref short psHeight, Rectangle srcROI, double dbAngle, IntPtr pvtOutputImage, ref short pdWidth, ref short pdHeight)
        {

            double[,] bound = new double[2, 2];
            Rectangle roiRect = new Rectangle(0, 0, psWidth, psHeight);
            double shift_x = 0;
            double shift_y = 0;
            Ipp.ippiGetRotateShift(0, 0, dbAngle, ref shift_x, ref shift_y);
            Ipp.ippiGetRotateBound(roiRect, bound, dbAngle, shift_x, shift_y);
            shift_x = shift_x - bound[0, 0];
            shift_y = shift_y - bound[0, 1];
            Rectangle DstROIRect = new Rectangle(0, 0, pdWidth, pdHeight);
            Size SrcImageSize = new Size(psWidth, psHeight);
            Size DstImageSize = new Size(pdWidth, pdHeight);
            if (srcROI.IsEmpty == true)
            {
                srcROI = new Rectangle(0, 0, psWidth, psHeight);

            }
            Ipp.ippiRotate_8u_C3R(pvtInputImage, SrcImageSize, SrcImageSize.Width * 3, srcROI, pvtOutputImage, GetStride(DstImageSize.Width, DstImageSize.Height, 3),
                DstROIRect, dbAngle, shift_x, shift_y, Intel.Ipp.InterpolationType.Linear);
         
            psWidth = Convert.ToInt16(DstROIRect.Width);
            psHeight = Convert.ToInt16(DstROIRect.Height);
            return 1;
        }
        #endregion

        #region IRotate
        /// <summary>
        /// Rotates an 8-bit single-channel image about its own centre, placing the result in the
        /// middle of a frame widened to a multiple of 4.
        /// </summary>
        [CLSCompliant(false)]
        public static int IRotate(byte[] pvtInputImage, ref short psWidth, ref short psHeight, Rectangle srcROI, double dbAngle, byte[] pvtOutputImage, ref short pdWidth, ref short pdHeight)
        {
            
            double[,] bound = new double[2, 2];
            Rectangle roiRect = new Rectangle(0, 0, psWidth, psHeight);
            double shift_x = 0;
            double shift_y=0;


            // The rotation centre uses integer halves, so a 101-pixel-wide source rotates about x
            // = 50.
            Ipp.ippiGetRotateShift(roiRect.Width / 2, roiRect.Height / 2, dbAngle, ref shift_x, ref shift_y);
            // A zero shift here gives only the size of the rotated rectangle, not its final
            // position.
            Ipp.ippiGetRotateBound(roiRect, bound, dbAngle, 0, 0);
            double w = bound[1, 0] - bound[0, 0];
            double h = bound[1, 1] - bound[0, 1];
            // Adding 1 before truncating counts both edge pixels: a span of 99.6 gives 100.
            int Width = (int)(w + 1.0);
            int Height = (int)(h + 1.0);
            // Rounds the frame width up to a multiple of 4, so 101 becomes 104.
            if (Convert.ToBoolean(Width % 4)) {
                Width += 4 - Width % 4;
            }
            // Half of the growth is added to the centre shift so that the rotated image sits in
            // the middle of the frame: (104 - 100) / 2 = 2. These frame sizes only affect the
            // shift; the output region still comes from pdWidth and pdHeight.
            shift_x = (Width - roiRect.Width) / 2 + shift_x;
            shift_y = (Height - roiRect.Height)/2 + shift_y;
            Rectangle DstROIRect = new Rectangle(0, 0, pdWidth, pdHeight);
            unsafe
            {
                fixed (byte* pByte = &pvtInputImage[0])
                {
                    IntPtr inputImage = new IntPtr(pByte);
                    unsafe
                    {
                        fixed (byte* pByte1 = &pvtOutputImage[0])
                        {
                            IntPtr outputImage = new IntPtr(pByte1);
                            Size SrcImageSize = new Size(psWidth, psHeight);
                            Size DstImageSize = new Size(pdWidth, pdHeight);
                            if (srcROI.IsEmpty == true)
                            {
                                srcROI = new Rectangle(0, 0, psWidth, psHeight);

                            }
                            if (SrcImageSize.Width == 1280)
                            {
                                // Both steps equal the image widths, so the source and destination
                                // buffers must be packed 8-bit rows with no padding.
                                Ipp.ippiRotate_8u_C1R(inputImage, SrcImageSize, SrcImageSize.Width, srcROI, outputImage, DstImageSize.Width,
                                DstROIRect, dbAngle, shift_x, shift_y, Intel.Ipp.InterpolationType.Linear);
                            }
                            else {

                                Ipp.ippiRotate_8u_C1R(inputImage, SrcImageSize, SrcImageSize.Width, srcROI, outputImage, DstImageSize.Width,
                                DstROIRect, dbAngle, shift_x, shift_y, Intel.Ipp.InterpolationType.Linear);
                            }

                        }
                    }
                }
            }
            // As in the other rotations, the destination size is written back through the source
            // references.
            psWidth = Convert.ToInt16(DstROIRect.Width);
            psHeight = Convert.ToInt16(DstROIRect.Height);

            return 1;
        }

        /// <summary>
        /// Copies NumLines packed rows of NumPixels bytes into a column-first array. For example,
        /// the byte at row 2, column 5 comes from pIn + 2 * NumPixels + 5 and goes to
        /// IndexedBuffer[5, 2]. The array must be at least [NumPixels, NumLines].
        /// </summary>
        [CLSCompliant(false)]
        public static unsafe void ConvertToIndexedByteArray(IntPtr pIn, ref byte[,] IndexedBuffer, int NumPixels, int NumLines)
        {
            byte* pTemp = (byte*)pIn;
            byte* pImage;

            // copy the data into the buffer
            for (int i = 0; i < NumLines; i++)
            {
                pImage = pTemp + (i * NumPixels);
                for (int j = 0; j < NumPixels; j++)
                {
                    IndexedBuffer[j, i] = *pImage;
                    pImage++;
                }
            }
        }

        #endregion
        #region IRotateByPtr
        /// <summary>
        /// Pointer-based 8-bit rotation that shifts the result to the top-left corner in the same
        /// way as IRotate24Bit. The source step is the width and the destination step comes from
        /// GetStride.
        /// </summary>
        [CLSCompliant(false)]
        public static int IRotateByPtr(IntPtr pvtInputImage, 
            ref short psWidth, ref short psHeight, 
            Rectangle srcROI, double dbAngle, IntPtr pvtOutputImage, 
            ref short pdWidth, ref short pdHeight)
        {
            double[,] bound = new double[2,2];
            Rectangle roiRect = new Rectangle(0,0,psWidth,psHeight);
            double shift_x = 0;
            double shift_y=0;


            Ipp.ippiGetRotateShift(0, 0, dbAngle, ref shift_x, ref shift_y);
            Ipp.ippiGetRotateBound(roiRect, bound, dbAngle,shift_x,shift_y);
            shift_x = shift_x - bound[0,0];
            shift_y = shift_y - bound[0,1];


            Rectangle DstROIRect = new Rectangle(0,0,pdWidth,pdHeight);
            Size SrcImageSize = new Size(psWidth,psHeight);
            Size DstImageSize = new Size(pdWidth,pdHeight);
            if (srcROI.IsEmpty == true)
            {
                srcROI = new Rectangle(0, 0, psWidth, psHeight);

            }


            Ipp.ippiRotate_8u_C1R(pvtInputImage, SrcImageSize, SrcImageSize.Width, srcROI, pvtOutputImage, GetStride(DstImageSize.Width, DstImageSize.Height, 1),
                DstROIRect, dbAngle, shift_x, shift_y, Intel.Ipp.InterpolationType.Linear);
            // The destination size is returned through psWidth and psHeight.
            psWidth = Convert.ToInt16(DstROIRect.Width);
            psHeight = Convert.ToInt16(DstROIRect.Height);
            return 1;
        }
        #endregion    
        #endregion

        #region IFilterMedian
         /// <summary>
         /// Median-filters a packed 8-bit image. For a 3x3 mask on a 100x50 image, the anchor is
         /// (1,1), the pointer offset is 101 and the processed region is 97x47; output pixels
         /// outside that region are not written by this call.
         /// </summary>
         [CLSCompliant(false)]
        public static int IFilterMedian(byte[] pvtInputImage, ref short sWidth, ref short sHeight, ref short sMaskWidth, ref short sMaskHeight, byte[] pvtOutputImage)
        {
            Size MaskSize = new Size(sMaskWidth, sMaskHeight);
            Point anchorPoint = new Point(sMaskWidth / 2, sMaskHeight / 2);
            Size outsize = new Size(sWidth - sMaskWidth, sHeight - sMaskHeight);
            // Moving both pointers to the anchor pixel lets IPP read the neighbours above and to
            // the left without leaving the buffer.
            int iOffset = sWidth * anchorPoint.Y + anchorPoint.X;
            unsafe
            {
                fixed (byte* pByte = &pvtInputImage[0])
                {
                    IntPtr inputImage = new IntPtr(pByte);
                    unsafe
                    {
                        fixed (byte* pByte1 = &pvtOutputImage[0])
                        {
                            IntPtr outputImage = new IntPtr(pByte1);
                            IntPtr inImage1 = new IntPtr(inputImage.ToInt64() + iOffset);
                            IntPtr outImage1 = new IntPtr(outputImage.ToInt64() + iOffset);
                            Size ImageSize = new Size(sWidth, sHeight);
                            Size ROISize = new Size(sWidth, sHeight);
                            // Input and output both use sWidth as their step, so the two arrays
                            // share one packed layout.
                            Ipp.ippiFilterMedian_8u_C1R(inImage1, ImageSize.Width, outImage1, ROISize.Width, outsize,
                                                                                    MaskSize, anchorPoint);
                        }
                    }
                }
            }      
           
            return 1;
        }
         #endregion

        #region IFilterMin
         /// <summary>
         /// Minimum filter, with the same anchor, offset and region rules as IFilterMedian.
         /// </summary>
         [CLSCompliant(false)]
        public static int IFilterMin(byte[] pvtInputImage, ref short sWidth, ref short sHeight, ref short sMaskWidth, ref short sMaskHeight, byte[] pvtOutputImage)
        {
            Size MaskSize = new Size(sMaskWidth, sMaskHeight);
            Point anchorPoint = new Point(sMaskWidth / 2, sMaskHeight / 2);
            Size outsize = new Size(sWidth - sMaskWidth, sHeight - sMaskHeight);
            int iOffset = sWidth * anchorPoint.Y + anchorPoint.X;
            unsafe
            {
                fixed (byte* pByte = &pvtInputImage[0])
                {
                    IntPtr inputImage = new IntPtr(pByte);
                    unsafe
                    {
                        fixed (byte* pByte1 = &pvtOutputImage[0])
                        {
                            IntPtr outputImage = new IntPtr(pByte1);
                            IntPtr inImage1 = new IntPtr(inputImage.ToInt64() + iOffset);
                            IntPtr outImage1 = new IntPtr(outputImage.ToInt64() + iOffset);
                            Size ImageSize = new Size(sWidth, sHeight);
                            Size ROISize = new Size(sWidth, sHeight);
                            Ipp.ippiFilterMin_8u_C1R(inImage1, ImageSize.Width, outImage1, ROISize.Width, outsize,
                                                                                    MaskSize, anchorPoint);
                        }
                    }
                }
            }          
           
            return 1;
        }
         #endregion

        #region IFilterMax
         /// <summary>
         /// Maximum filter, with the same anchor, offset and region rules as IFilterMedian.
         /// </summary>
         [CLSCompliant(false)]
        public static int IFilterMax(byte[] pvtInputImage, ref short sWidth, ref short sHeight, ref short sMaskWidth, ref short sMaskHeight, byte[] pvtOutputImage)
        {
            Size MaskSize = new Size(sMaskWidth, sMaskHeight);
            Point anchorPoint = new Point(sMaskWidth / 2, sMaskHeight / 2);
            Size outsize = new Size(sWidth - sMaskWidth, sHeight - sMaskHeight);
            int iOffset = sWidth * anchorPoint.Y + anchorPoint.X;
            unsafe
            {
                fixed (byte* pByte = &pvtInputImage[0])
                {
                    IntPtr inputImage = new IntPtr(pByte);
                    unsafe
                    {
                        fixed (byte* pByte1 = &pvtOutputImage[0])
                        {
                            IntPtr outputImage = new IntPtr(pByte1);
                            IntPtr inImage1 = new IntPtr(inputImage.ToInt64() + iOffset);
                            IntPtr outImage1 = new IntPtr(outputImage.ToInt64() + iOffset);
                            Size ImageSize = new Size(sWidth, sHeight);
                            Size ROISize = new Size(sWidth, sHeight);
                            Ipp.ippiFilterMax_8u_C1R(inImage1, ImageSize.Width, outImage1, ROISize.Width, outsize,
                                                                                    MaskSize, anchorPoint);
                        }
                    }
                }
            }           
           
            return 1;
        }
         #endregion

        #region IFilterConv
         /// <summary>
         /// Convolves a packed 8-bit image with a float kernel that is passed by reference to its
         /// first element, so the kernel values must be contiguous after it.
         /// </summary>
         [CLSCompliant(false)]
        public static int IFilterConv(byte[] pvtInputImage, ref short sWidth, ref short sHeight, ref float pvtKernel, ref int nKernelWidth, ref int nKernelHeight, byte[] pvtOutputImage)
        {
            
            Int64 kernelSizeX = 1, kernelSizeY = 1; //dimension of the kernel
            kernelSizeX = nKernelWidth;
            kernelSizeY = nKernelHeight;
            Size kernelSize = new Size(Convert.ToInt32(kernelSizeX),Convert.ToInt32(kernelSizeY));
            Point anchorPoint = new Point(Convert.ToInt32(kernelSizeX / 2),Convert.ToInt32(kernelSizeY / 2));
            Size outputImageSize = new Size(sWidth, sHeight);
            // This region is the full area the kernel covers: a 3x3 kernel on 100x50 gives 98x48,
            // starting at the anchor offset of 101.
            Size filterSize = new Size(sWidth - kernelSize.Width + 1, sHeight - kernelSize.Height + 1);
            int offset = sWidth * anchorPoint.Y + anchorPoint.X;
            
                unsafe
                {
                    fixed (byte* pByte = &pvtInputImage[0])
                    {
                    IntPtr inputImage = new IntPtr(pByte);
                        unsafe
                        {
                            fixed (byte* pByte1 = &pvtOutputImage[0])
                            {
                            IntPtr outputImage = new IntPtr(pByte1);
                                IntPtr inImage1 = new IntPtr(inputImage.ToInt64() + offset);
                                IntPtr outImage1 = new IntPtr(outputImage.ToInt64() + offset);
                                Size ImageSize = new Size(sWidth, sHeight);
                                Size ROISize = new Size(sWidth, sHeight);
                                Ipp.ippiFilter32f_8u_C1R(inImage1, ImageSize.Width, outImage1, ROISize.Width,
                                               filterSize, ref pvtKernel, kernelSize, anchorPoint);
                        }
                    }
                  }
                }
           
            return 1;
        }
         #endregion

        #region GetStridewithROI
         /// <summary>
         /// Returns the row step in bytes that IPP chooses for an 8-bit image of this size; any
         /// channel count other than 1 is treated as 3.
         /// </summary>
         [CLSCompliant(false)]
        public static int GetStride(int Width, int Height, int channelcount)
        {
            int nStep = 0;
            if (channelcount == 1)
            {
                // Allocates a matching IPP image only to read the step that IPP fills in, then
                // frees it at once.
                Ipp.ippiFree(Ipp.ippiMalloc_8u_C1(Width, Height, ref nStep));
            }
            else
            {
                Ipp.ippiFree(Ipp.ippiMalloc_8u_C3(Width, Height, ref nStep));
            }
           
            return nStep;
        }
         #endregion

        #region GetResultantImageSize_ext
         /// <summary>
         /// Computes the frame size that IRotate uses: the bounding box of the rotated rectangle
         /// plus one pixel, with the width rounded up to a multiple of 4. For example, a rotated
         /// width of 100.3 gives 101 and then 104. The result replaces sWidth and sHeight.
         /// </summary>
         [CLSCompliant(false)]
         public static int GetResultantImageSize_ext(ref short sWidth, ref short sHeight,double angle)
        {
            double[,] bound = new double[2, 2];
            Rectangle roiRect = new Rectangle(0, 0, sWidth, sHeight);
            Ipp.ippiGetRotateBound(roiRect, bound, angle, 0, 0);           
            double w = bound[1, 0] - bound[0, 0];
            double h = bound[1, 1] - bound[0, 1];
            int Width = (int)(w+1.0);
            int Height = (int)(h+1.0);            
            if (Convert.ToBoolean(Width % 4))
            {
                Width += 4 - Width % 4;
            }
            sWidth = Convert.ToInt16(Width);
            sHeight = Convert.ToInt16(Height);
            return 1;
        }
         #endregion

        #region GetResultantImageSize
         /// <summary>
         /// Computes the size of a rotation shifted to the top-left corner, using the same shift
         /// and bounds as IRotateByPtr and the 24-bit rotations, so it can be used to size their
         /// destination.
         /// </summary>
         [CLSCompliant(false)]
        public static int GetResultantImageSize(ref short sWidth, ref short sHeight, double angle)
        {
            double[,] bound = new double[2, 2];
            double shift_x = 0;
            double shift_y = 0;
            Rectangle roiRect = new Rectangle(0, 0, sWidth, sHeight);
            Ipp.ippiGetRotateShift(0, 0, angle, ref shift_x, ref shift_y);
            Ipp.ippiGetRotateBound(roiRect, bound, angle, shift_x, shift_y);           
            // Rounds both bounds outward and counts both edges: x bounds of -0.3 and 99.6 give 100
            // - 0 + 1 = 101.
            int Width = (int)((int)(bound[1, 0] + 0.5) - (int)(bound[0, 0] - 0.5) + 1.0);
            int Height = (int)((int)(bound[1, 1] + 0.5) - (int)(bound[0, 1] - 0.5) + 1.0);
            sWidth = Convert.ToInt16(Width);
            sHeight = Convert.ToInt16(Height);
            return 1;
        }
        #endregion


        #region IFormatProvider Members

        /// <summary>
        /// Returns this object when asked for an ICustomFormatter, and null for any other type.
        /// </summary>
        public object GetFormat(Type argType)
        {
            if (argType == typeof(System.ICustomFormatter))
                return this;
            return null;
        }

        #endregion
    }
}
