/*
 * Adds two 8-bit images pixel by pixel over a sourceSize region, with each operand read at its own
 * offset, using the IPP saturating add with scaling. The instance ExecuteImpl passes the
 * ScaleFactor property to the static ExecuteImpl. The static method first checks that all three
 * pixel formats agree. It then picks the in-place IPP call when result is the same BitmapData as
 * an operand, and the three-buffer call otherwise.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;

using CaldaVel.Common.Imaging.ImageOp;
using static CaldaVel.Common.Imaging.Intel.Ipp;
using Ippi = CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public class Add : ImageOperationBase
	{
		/// <summary>
		/// Takes two 8-bit single-channel or 24-bit 3-channel images, adds them together, and places them in a result image.
		/// Supported Input Image Depths: 8u, C1/C3
		/// Result Image Types: 8-bit single-channel or 24-bit 3-channel
		/// </summary>
		public Add()
		{
		}

		/// <param name="scaleFactor">scale factor by ipp = 2 ^ (-1 * scaling)</param>
		public Add(int scaleFactor)
		{
			m_ScaleFactor = scaleFactor;
		}

		/// <summary>
		/// Power-of-two down-shift applied to each sum. The default of 0 leaves sums unscaled, but
		/// they are still clipped to 255.
		/// </summary>
		int m_ScaleFactor;
		public int ScaleFactor
		{
			get
			{
				return m_ScaleFactor;
			}
			set
			{
				m_ScaleFactor = value;
			}
		}

		public override ImageOpOperandsType OperandsType
		{
			get { return ImageOpOperandsType.Binary; }
		}

		public override ImageOpResultType ResultType
		{
			get { return ImageOpResultType.Image; }
		}

		public override ImageOpOperationType OperationType
		{
			get { return ImageOpOperationType.PixelData; }
		}

		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
		{
			ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, ScaleFactor);
		}

		public static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, int scaleFactor)
		{
			// All three formats must match, so each switch below tests the format of only one
			// operand.
			if (source1.PixelFormat != source2.PixelFormat || source1.PixelFormat != result.PixelFormat)
				throw new CaldaVelException("Pixel formats do not match for operands and result in Add image operation");

			Point internalOffset; IntPtr internalPointer = IntPtr.Zero; 
			if (source1 == result || source2 == result)  // Prevent duplicate instance
			{
				// When result is one of the operands, the other operand becomes the read-only
				// source. Result is then both the second addend and the destination, read and
				// written at resultOffset.
				BitmapData externalBitmap = source1 == result ? source2 : source1;
				internalOffset = source1 == result ? source2Offset : source1Offset;
				internalPointer = FastBitmap.GetPointer(externalBitmap, internalOffset.X, internalOffset.Y);

				IntPtr resultPointer = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

				switch (externalBitmap.PixelFormat)
				{
					case PixelFormat.Format24bppRgb:
						// Each byte becomes (a + b) * 2^-scaleFactor, rounded and saturated. For
						// example, 200 + 100 gives 150 with scale 1 and 255 with scale 0.
						Ippi.ippiAdd_8u_C3IRSfs(internalPointer, externalBitmap.Stride, resultPointer, result.Stride, sourceSize, scaleFactor);
						break;
					// Indexed 8-bit data is treated as one channel of gray bytes; the palette is
					// not consulted.
					case PixelFormat.Format8bppIndexed:
						Ippi.ippiAdd_8u_C1IRSfs(internalPointer, externalBitmap.Stride, resultPointer, result.Stride, sourceSize, scaleFactor);
						break;
					default:
						throw new CaldaVelException("Unsupported pixel type {0} in Add image operation", externalBitmap.PixelFormat);
				}
			}
			else
			{
				// Each pointer addresses the operand's pixel at its own offset, and the strides
				// let the region sit inside larger bitmaps.
				IntPtr source1Pointer = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
				IntPtr source2Pointer = FastBitmap.GetPointer(source2, source2Offset.X, source2Offset.Y);

				IntPtr resultPointer = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

				switch (source1.PixelFormat)
				{
					case PixelFormat.Format24bppRgb:
						Ippi.ippiAdd_8u_C3RSfs(source1Pointer, source1.Stride, source2Pointer, source2.Stride, resultPointer, result.Stride, sourceSize, scaleFactor);
						break;
					case PixelFormat.Format8bppIndexed:
						Ippi.ippiAdd_8u_C1RSfs(source1Pointer, source1.Stride, source2Pointer, source2.Stride, resultPointer, result.Stride, sourceSize, scaleFactor);
						break;
					default:
						throw new CaldaVelException("Unsupported pixel type {0} in Add image operation", source1.PixelFormat);
				}
			}
		}
	}
}
