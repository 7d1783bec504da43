using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging.Intel;
using static CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	/// <summary>
	/// Filters an image in the frequency domain. The padded, centered spectrum of source1 is
	/// multiplied by the complex mask in source2, then transformed back into an 8-bit gray result
	/// of the source size.
	/// </summary>
	public class FFTFilter : ImageOperationBase
	{

		#region ImageOperationBase implementation

		public override ImageOpOperandsType OperandsType
		{
			get
			{
				return ImageOpOperandsType.Binary;
			}
		}

		public override ImageOpResultType ResultType
		{
			get
			{
				return ImageOpResultType.Image;
			}
		}

		public override ImageOpOperationType OperationType
		{
			get
			{
				return ImageOpOperationType.PixelData;
			}
		}

		public unsafe override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
		{
			ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);
		}

		#endregion


		public unsafe static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
		{
			if ((source1.PixelFormat != PixelFormat.Format24bppRgb) & (source1.PixelFormat != PixelFormat.Format8bppIndexed))
			{
				throw new CaldaVelException("Source image must be a color (24-bit) or gray (8-bit) image.");
			}
			if (source2.PixelFormat != PixelFormat.Format32bppRgb)
			{
				throw new CaldaVelException("Filter image must be a floating point (32-bit) image.");
			}
			if (result.PixelFormat != PixelFormat.Format8bppIndexed)
			{
				throw new CaldaVelException("Result image must be a gray (8-bit) image.");
			}

			//padding sizes to the next bigger size which is a power of 2*
			int powerOrderWidth = (int)(Math.Ceiling(Math.Log(sourceSize.Width, 2)));
			int powerOrderHeight = (int)(Math.Ceiling(Math.Log(sourceSize.Height, 2)));
			int powerWidth = (int)(Math.Pow(2, powerOrderWidth));
			int powerHeight = (int)(Math.Pow(2, powerOrderHeight));


			if ((result.Width != sourceSize.Width) | (result.Height != sourceSize.Height))
			{
				throw new CaldaVelException("Result image not sized correctly! Needs to be the same size than the source image.");
			}
			// Each complex mask value takes two Format32bppRgb slots. For example, a 300x200
			// source pads to 512x256, so the mask must be 1024 wide.
			if ((source2.Width != 2 * powerWidth))
			{
				throw new CaldaVelException("Filter image not sized correctly! Needs to be complex data (32fc) and therefore double the width of the result image (when using Format32bppRgb).");
			}

			Size getDFTsize = new Size(powerWidth, powerHeight);

			FastBitmap grayImage = null;
            BitmapData sourceCh;
            Point sourceOffset;

			//Estimate the intensity image - GRAY SCALE - from a color image
			if ((source1.PixelFormat == PixelFormat.Format24bppRgb))
			{
				grayImage = new FastBitmap(sourceSize.Width, sourceSize.Height, PixelFormat.Format8bppIndexed);
				ColorToGray.ExecuteImplStatic(source1, null, sourceSize, source1Offset, Point.Empty, grayImage.Bits, Point.Empty);

                sourceCh = grayImage.Bits;
                sourceOffset = Point.Empty;
			}
			else
			{
                sourceCh = source1;
                sourceOffset = source1Offset;
			}

            FastBitmap PowerOfSourceImage = new FastBitmap(powerWidth, powerHeight, PixelFormat.Format8bppIndexed);
            // One byte per 8-bit pixel, so the offset is Y*Stride + X bytes.
            Ipp.ippiCopy_8u_C1R(IntPtr.Add(sourceCh.Scan0, sourceOffset.Y * sourceCh.Stride + sourceOffset.X), sourceCh.Stride, PowerOfSourceImage.Bits.Scan0, PowerOfSourceImage.Bits.Stride, sourceSize); //copy the source image to a bigger image padded to the next power of 2. Because the IPP FFT functions only can calculate FFTs with maximum resolution/size = power of 2  

            FastBitmap toSinglec1FFT = new FastBitmap(powerWidth, powerHeight, PixelFormat.Format32bppRgb);
            Convert32f.ExecuteImplStatic(PowerOfSourceImage.Bits, null, sourceSize, Point.Empty, Point.Empty, toSinglec1FFT.Bits, Point.Empty);
            PowerOfSourceImage.Dispose();

            if ((grayImage != null))
            {
                grayImage.Dispose();
            }

            // Multiplying by (-1)^(x+y) moves zero frequency to (powerWidth/2, powerHeight/2), so
            // the mask must be laid out with its center at that point.
            CenterSpectrumSpatial(ref toSinglec1FFT); //centering the spectrum ("multiply by -1 ^ (x+y)")


            IntPtr sourceFFTSpec;
            Ipp.ippiFFTInitAlloc_R_32f(out sourceFFTSpec, powerOrderWidth, powerOrderHeight, IppFFTNormalization.IPP_FFT_DIV_FWD_BY_N, IppHintAlgorithm.ippAlgHintAccurate);
            FastBitmap fftSCR = new FastBitmap(powerWidth, powerHeight, PixelFormat.Format32bppRgb); //with these parameters the memory location - output of FFT = Pointer(x) and Pointer(x+1) are the Real and Imaginary parts of the FFT
            Ipp.ippiFFTFwd_RToPack_32f_C1R(toSinglec1FFT.Bits.Scan0, toSinglec1FFT.Bits.Stride, fftSCR.Bits.Scan0, fftSCR.Bits.Stride, sourceFFTSpec, IntPtr.Zero);
            Ipp.ippiFFTFree_R_32f(sourceFFTSpec);
            toSinglec1FFT.Dispose();


			//PRODUCT, MASK x F=DFT(source image)
			//complex filter mask is multiplied by 2 (see support) BUT it is not necessary
			//append one vector (ippRe,0) to the [2WIDTH x HEIGHT] of the filter mask
			//support: http://software.intel.com/en-us/articles/intel-integrated-performance-primitives-101-recommendations-for-optimized-initialization-of-ipmdft-data/
			//result should be 64-bit (Format64bppArgb), but Ipp does not support it 
			//Format32bppRgb = C2 = 2 iquals one complex number
			FastBitmap fftfilter_DFTsource = new FastBitmap(2 * powerWidth, powerHeight, PixelFormat.Format32bppRgb);
            // The real FFT output is packed. Expanding it to a full complex array lets it be
            // multiplied element by element with the mask.
            Ipp.ippiPackToCplxExtend_32f32fc_C1R(fftSCR.Bits.Scan0, getDFTsize, fftSCR.Bits.Stride, fftfilter_DFTsource.Bits.Scan0, fftfilter_DFTsource.Bits.Stride);

			FastBitmap filteredIMAGE_cplx = new FastBitmap(fftfilter_DFTsource.Width, fftfilter_DFTsource.Height, fftfilter_DFTsource.PixelFormat); //complex
			Ipp.ippiMul_32fc_C1R(source2.Scan0, source2.Stride, fftfilter_DFTsource.Bits.Scan0, fftfilter_DFTsource.Bits.Stride, filteredIMAGE_cplx.Bits.Scan0, filteredIMAGE_cplx.Bits.Stride, getDFTsize);
            fftfilter_DFTsource.Dispose();
            fftSCR.Dispose();


			//INVERSE FFT 
			FastBitmap fftfilter_input = new FastBitmap(getDFTsize.Width, getDFTsize.Height, PixelFormat.Format32bppRgb);
            // ippiFFTInv_PackToR takes packed input, so the product is packed again.
            Ipp.ippiCplxExtendToPack_32fc32f_C1R(filteredIMAGE_cplx.Bits.Scan0, filteredIMAGE_cplx.Bits.Stride, getDFTsize, fftfilter_input.Bits.Scan0, fftfilter_input.Bits.Stride);

            IntPtr sourceFFTSpec2;
            // This uses the same DIV_FWD_BY_N spec as the forward pass, so the inverse is not
            // scaled. A mask of (1,0) everywhere returns the original values.
            Ipp.ippiFFTInitAlloc_R_32f(out sourceFFTSpec2, powerOrderWidth, powerOrderHeight, IppFFTNormalization.IPP_FFT_DIV_FWD_BY_N, IppHintAlgorithm.ippAlgHintAccurate);
            FastBitmap inverseFFT = new FastBitmap(getDFTsize.Width, getDFTsize.Height, PixelFormat.Format32bppRgb); 
            Ipp.ippiFFTInv_PackToR_32f_C1R(fftfilter_input.Bits.Scan0, fftfilter_input.Bits.Stride, inverseFFT.Bits.Scan0, inverseFFT.Bits.Stride, sourceFFTSpec2, IntPtr.Zero);
            Ipp.ippiFFTFree_R_32f(sourceFFTSpec2);

            fftfilter_input.Dispose();
            filteredIMAGE_cplx.Dispose();

			//DE-CENTERING the SPECTRUM     //multiply by -1 ^ (x+y)
			CenterSpectrumSpatial(ref inverseFFT);

            // The sign flip just above undoes the first one, since each pixel ends up negated
            // twice or not at all. Only the top-left result-size area is converted, dropping the
            // padding. Values round to nearest and saturate to 0..255.
            Ipp.ippiConvert_32f8u_C1R(inverseFFT.Bits.Scan0, inverseFFT.Bits.Stride, result.Scan0, result.Stride, new Size(result.Width, result.Height), RoundMode.RndNear);
            inverseFFT.Dispose();
		}


		/// <summary>
		/// Negates the float at every pixel whose x+y is odd, so applying it twice restores the
		/// image. Bitmaps of any other format are returned unchanged.
		/// </summary>
		private unsafe static void CenterSpectrumSpatial(ref FastBitmap image)
		{
			if (image.PixelFormat != PixelFormat.Format32bppRgb)
			{
				return;
			}
			for (int x = 0; x < image.Width; x++)
			{
				for (int y = 0; y < image.Height; y++)
				{
					// Control frequency
					if ((x + y) % 2 != 0)
					{
						// Multiply pixel value with -1
						float* pixel = (float*)(void*)image[x, y];
						*pixel = *pixel * -1;
					}
				}
			}
		}

	}
}
