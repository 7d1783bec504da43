/*
 * Computes the magnitude spectrum of an 8-bit gray or 24-bit colour region as 32-bit floats, with
 * zero frequency moved to the centre. The region is padded with zeros up to power-of-two sides,
 * optionally reduced to gray, converted to float, passed through an IPP real forward FFT scaled by
 * 1/N, and reduced to magnitudes. The four quadrants are then swapped into the result, and every
 * magnitude below the low threshold is raised to it. The caller must supply a 32bppRgb result of
 * exactly the padded size, or three times as wide on the colour path.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using CaldaVel.Common.Imaging.Intel;
using static CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public class FFT : ImageOperationBase
	{
		/// <summary>
		/// Floor for the output: after the quadrant swap, every result value below this is replaced
		/// by this same value, so the spectrum never holds anything smaller.
		/// </summary>
		private float m_ThresholdLT = (float)1e-10;
		/// <summary>
		/// When true, a 24-bit source becomes one gray channel before the transform. When false,
		/// the three channels are transformed separately and the result must be three times as
		/// wide.
		/// </summary>
		private bool m_convertColorToGray = true;

		public FFT()
		{
		}

		public FFT(float thresholdLT)
		{
			m_ThresholdLT = thresholdLT;
		}

		public FFT(bool convertColorToGray)
		{
			m_convertColorToGray = convertColorToGray;
		}

		public FFT(float thresholdLT, bool convertColorToGray)
		{
			m_ThresholdLT = thresholdLT;
			m_convertColorToGray = convertColorToGray;
		}

		public float LoThreshold
		{
			get
			{
				return m_ThresholdLT;
			}

			set
			{
				m_ThresholdLT = value;
			}
		}

		public bool ConvertColorToGray
		{
			get
			{
				return m_convertColorToGray;
			}

			set
			{
				m_convertColorToGray = value;
			}
		}


		#region ImageOperationBase implementation

		/// <summary>
		/// Only source1 is read; ExecuteImplStatic never touches source2.
		/// </summary>
		public override ImageOpOperandsType OperandsType
		{
			get
			{
				return ImageOpOperandsType.Unary;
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


		/// <summary>
		/// Always 32bppRgb, which ExecuteImplStatic uses as storage for 32-bit floats and insists
		/// on for the result.
		/// </summary>
		protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset)
		{
			return PixelFormat.Format32bppRgb;
		}


        public unsafe override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
		{
			// The current threshold and gray flag are read on each call, so changing them affects
			// the next execution.
			ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, m_ThresholdLT, m_convertColorToGray);
		}

		#endregion


		public unsafe static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, float thresholdLT, bool convertColortoGray)
		{
			if (source1.PixelFormat != PixelFormat.Format24bppRgb & source1.PixelFormat != PixelFormat.Format8bppIndexed)
			{
				throw new CaldaVelException("Source image must be a color (24-bit) or gray (8-bit) image.");
			}

			// A 32bppRgb pixel is 4 bytes, the size of one float, so the result is treated as a
			// float buffer.
			if (result.PixelFormat != PixelFormat.Format32bppRgb)
			{
				throw new CaldaVelException("Result image must be a floating point (32-bit) image.");
			}

			//padding sizes to the next bigger size which is a power of 2*
			int FFTOrderWidth = (int)(Math.Ceiling(Math.Log(sourceSize.Width, 2)));
			// Example: a 300x200 region gives log2 values of about 8.23 and 7.64. These round up
			// to orders 9 and 8, so the padded size is 512x256.
			int FFTOrderHeight = (int)(Math.Ceiling(Math.Log(sourceSize.Height, 2)));
			int RoiFFTWidth = (int)(Math.Pow(2, FFTOrderWidth));
			int RoiFFTHeight = (int)(Math.Pow(2, FFTOrderHeight));

			FastBitmap fastgray8UImage = null;
            BitmapData sourcedata = null;


			// The gray copy is written at (0,0) of a new buffer that already starts at
			// source1Offset, so that offset is not applied again when copying from it.
			if (source1.PixelFormat == PixelFormat.Format24bppRgb & convertColortoGray == true)
			{
				fastgray8UImage = new FastBitmap(sourceSize.Width, sourceSize.Height, PixelFormat.Format8bppIndexed);
				ColorToGray.ExecuteImplStatic(source1, null, sourceSize, source1Offset, Point.Empty, fastgray8UImage.Bits, Point.Empty);
                sourcedata = fastgray8UImage.Bits;
            }
			else
			{
                sourcedata = source1;
			}

			FastBitmap toSinglec1FFT = null;

            Size resultsize = new Size(RoiFFTWidth, RoiFFTHeight);


			// Gray path. It runs for an 8-bit source, or for a 24-bit source that was just
			// converted to gray. The result must be exactly RoiFFTWidth x RoiFFTHeight.
			if (sourcedata.PixelFormat == PixelFormat.Format8bppIndexed)
			{
				//Estimate the fft in gray scale

				if(result.Width != (RoiFFTWidth) | result.Height != RoiFFTHeight)
				{
					throw new CaldaVelException("Result image not sized correctly (use powers of 2)!");
				}
				
				//receives the source image converted in the power of 2 determined by:
				//RoiFFTWidth and RoiFFTHeight
				FastBitmap fastgray8UPaddedPowerOf2Image = new FastBitmap(RoiFFTWidth, RoiFFTHeight, PixelFormat.Format8bppIndexed);
                // The gray copy is read from its origin, while an 8-bit source1 is read from its
                // offset. Only sourceSize pixels are copied into the padded buffer.
                Ipp.ippiCopy_8u_C1R((fastgray8UImage != null) ? sourcedata.Scan0 : FastBitmap.GetPointer(sourcedata, source1Offset.X, source1Offset.Y), sourcedata.Stride, fastgray8UPaddedPowerOf2Image.Bits.Scan0, fastgray8UPaddedPowerOf2Image.Bits.Stride, sourceSize); //copy the source image to a bigger grey image padded with 0. 

				if ((fastgray8UImage != null))
				{
					fastgray8UImage.Dispose();
				}

				// Convert to 32F
				toSinglec1FFT = new FastBitmap(RoiFFTWidth, RoiFFTHeight, PixelFormat.Format32bppRgb);
				// Only the sourceSize area is converted to float, with the padded buffer at its
				// origin.
				Convert32f.ExecuteImplStatic(fastgray8UPaddedPowerOf2Image.Bits, null, sourceSize, Point.Empty, Point.Empty, toSinglec1FFT.Bits, Point.Empty);
				fastgray8UPaddedPowerOf2Image.Dispose();

                IntPtr sourceFFTSpec;
                // The FFT spec takes the orders (log2 sizes) rather than pixel sizes. It is
                // allocated and freed within this call.
                Ipp.ippiFFTInitAlloc_R_32f(out sourceFFTSpec, FFTOrderWidth, FFTOrderHeight, IppFFTNormalization.IPP_FFT_DIV_FWD_BY_N, IppHintAlgorithm.ippAlgHintAccurate);
                // The packed complex spectrum is written into result for the moment. Result is
                // used as scratch here and is overwritten by the quadrant copy further down.
                Ipp.ippiFFTFwd_RToPack_32f_C1R(toSinglec1FFT.Bits.Scan0, toSinglec1FFT.Bits.Stride, result.Scan0, result.Stride, sourceFFTSpec, IntPtr.Zero);
                Ipp.ippiFFTFree_R_32f(sourceFFTSpec);

                // Magnitudes go back into toSinglec1FFT, which from now on holds the values that
                // end up in the result.
                Ipp.ippiMagnitudePack_32f_C1R(result.Scan0, result.Stride, toSinglec1FFT.Bits.Scan0, toSinglec1FFT.Bits.Stride, resultsize);
			} 

			else
			{
				//Estimate the fft in color scale
				if (result.Width != (3 * RoiFFTWidth) | result.Height != RoiFFTHeight)
				{
					// Colour path: each 32bppRgb pixel holds one float and a colour pixel needs
					// three, so result width must be 3 x RoiFFTWidth. Example: a 512-wide pad
					// needs a result width of 1536.
					throw new CaldaVelException("Result image not sized correctly (use powers of 2)!");
				}
				
				//receives the source image converted in the power of 2 determined by:
				//RoiFFTWidth and RoiFFTHeight
                FastBitmap fastColor8UPaddedPowerOf2Image = new FastBitmap(RoiFFTWidth, RoiFFTHeight, PixelFormat.Format24bppRgb); 
                // The colour source is always read at source1Offset, because no gray copy exists
                // on this path.
                Ipp.ippiCopy_8u_C3R(FastBitmap.GetPointer(sourcedata, source1Offset.X, source1Offset.Y), sourcedata.Stride, fastColor8UPaddedPowerOf2Image.Bits.Scan0, fastColor8UPaddedPowerOf2Image.Bits.Stride, sourceSize); //copy the source image to a bigger color image padded with 0.


                // Three floats per padded colour pixel, stored as three 32-bit elements side by
                // side.
                toSinglec1FFT = new FastBitmap(resultsize.Width * 3, resultsize.Height, PixelFormat.Format32bppRgb);
                Ipp.ippiConvert_8u32f_C3R(fastColor8UPaddedPowerOf2Image.Bits.Scan0, fastColor8UPaddedPowerOf2Image.Bits.Stride, toSinglec1FFT.Bits.Scan0, toSinglec1FFT.Bits.Stride, sourceSize);
				fastColor8UPaddedPowerOf2Image.Dispose();

                IntPtr sourceFFTSpec;
                Ipp.ippiFFTInitAlloc_R_32f(out sourceFFTSpec, FFTOrderWidth, FFTOrderHeight, IppFFTNormalization.IPP_FFT_DIV_FWD_BY_N, IppHintAlgorithm.ippAlgHintAccurate);
                // The same spec serves all three channels; IPP transforms each channel
                // independently.
                Ipp.ippiFFTFwd_RToPack_32f_C3R(toSinglec1FFT.Bits.Scan0, toSinglec1FFT.Bits.Stride, result.Scan0, result.Stride, sourceFFTSpec, IntPtr.Zero);
                Ipp.ippiFFTFree_R_32f(sourceFFTSpec);
                Ipp.ippiMagnitudePack_32f_C3R(result.Scan0, result.Stride, toSinglec1FFT.Bits.Scan0, toSinglec1FFT.Bits.Stride, resultsize);
			}


			// Shift the FFT of each quadrant. Swap quadrants 
			int[] offsetXs = new int[] { 0, RoiFFTWidth / 2, 0, RoiFFTWidth / 2 };
			// Quadrant q moves from (offsetXs, offsetYs) to (newOffsetXs, newOffsetYs). Example
			// for 512x256: top-left (0,0) goes to (256,128), top-right (256,0) goes to (0,128),
			// and so on, so the zero-frequency corner ends up in the centre.
			int[] offsetYs = new int[] { 0, 0, RoiFFTHeight / 2, RoiFFTHeight / 2 };

			int[] newOffsetXs = new int[] { RoiFFTWidth / 2, 0, RoiFFTWidth / 2, 0 };
			int[] newOffsetYs = new int[] { RoiFFTHeight / 2, RoiFFTHeight / 2, 0, 0 };

			// Each quadrant is half the padded size, which always divides evenly because the sides
			// are powers of 2.
			Rectangle rect = new Rectangle(0, 0, RoiFFTWidth / 2, RoiFFTHeight / 2);

            for (int quad = 0; quad <= 3; quad++)
			{
                Rectangle source = new Rectangle(offsetXs[quad], offsetYs[quad], rect.Width, rect.Height);
                Rectangle destiny = new Rectangle(newOffsetXs[quad], newOffsetYs[quad], rect.Width, rect.Height);
				// Only the gray magnitude buffer is RoiFFTWidth wide; the colour one is three
				// times wider, so this width test picks the path.
				if (toSinglec1FFT.Width == RoiFFTWidth)
				{
					IntPtr sourceCopy = FastBitmap.GetPointer((toSinglec1FFT.Bits), source.X, source.Y);
					IntPtr destinyCopy = FastBitmap.GetPointer(result, destiny.X, destiny.Y);
					// The 8-bit four-channel copy moves 4 bytes per pixel, which is exactly one
					// float, so the values are copied bit for bit.
					Ipp.ippiCopy_8u_C4R(sourceCopy, toSinglec1FFT.Bits.Stride, destinyCopy, result.Stride, rect.Size);
				}
				else
				{
					// X is scaled by 3 because the buffer is addressed in 32-bit elements, three
					// per colour pixel.
					IntPtr sourceCopy = FastBitmap.GetPointer(toSinglec1FFT.Bits, 3 * source.X, source.Y);
					IntPtr destinyCopy = FastBitmap.GetPointer(result, 3 * destiny.X, destiny.Y);
					Ipp.ippiCopy_32f_C3R(sourceCopy, toSinglec1FFT.Bits.Stride, destinyCopy, result.Stride, rect.Size);
				}
			}

			if (toSinglec1FFT.Width == RoiFFTWidth)
			{
				// In place on the whole padded result, with comparison ippCmpLess. Any value below
				// thresholdLT becomes thresholdLT, and values equal to it stay unchanged.
				Ipp.ippiThreshold_Val_32f_C1IR(result.Scan0, result.Stride, resultsize, thresholdLT, thresholdLT, IppCmpOp.ippCmpLess);
			}
			else
			{
				float[] thresholds = new float[] { thresholdLT, thresholdLT, thresholdLT };
				Ipp.ippiThreshold_Val_32f_C3IR(result.Scan0, result.Stride, resultsize, thresholds, thresholds, IppCmpOp.ippCmpLess);
			}

			// The magnitude buffer is released only after the quadrant copy, since that copy reads
			// from it.
			toSinglec1FFT.Dispose();


		}
	}
}
