/*
 * Flips an 8-bit, 24-bit or 32-bit image region about the chosen axis using IPP. If source1 and
 * result are the same BitmapData object, the region at source1Offset is mirrored within itself.
 * Otherwise it is mirrored into result at resultOffset, and both must share a pixel format. The
 * instance stores only the axis; the static ExecuteImpls takes it directly.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.Intel;
using static CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public class Mirror : ImageOperationBase
	{
		/// <summary>
		/// Vertical unless set through the constructor or the Axis property.
		/// </summary>
		private Axis m_Axis = Axis.Vertical;


		#region Constructors

		public Mirror()
		{
		}

		#region (new constructors)

		public Mirror(Axis axis)
		{
			m_Axis = axis;
		}

		#endregion (new constructors)

		#endregion


        public Axis Axis
        {
            get
            {
                return m_Axis;
            }

            set
            {
                m_Axis = value;
            }
        }

        #region ImageOperationBase implementation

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


        public unsafe override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset,
            Point source2Offset, BitmapData result, Point resultOffset)
        {
            // The local Axis value is converted to Ipp.Axis by its numeric value.
            ExecuteImpls(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, (Ipp.Axis)m_Axis);
        }

        #endregion


        #region Global

		public unsafe static void ExecuteImpls(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset,
			BitmapData result, Point resultOffset, Ipp.Axis axis)
		{
			IntPtr source1ptr;
			IntPtr dstPtr;

			// This is reference equality on BitmapData, so two separate BitmapData objects over
			// the same memory take the out-of-place path.
			if (source1 == result)
			{
				// On the in-place path resultOffset is ignored; the region at source1Offset is
				// overwritten.
				source1ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
				switch (source1.PixelFormat)
				{
					case PixelFormat.Format24bppRgb:
                        Ipp.ippiMirror_8u_C3IR(source1ptr, source1.Stride, sourceSize, axis);
						break;
					case PixelFormat.Format32bppRgb:
                        Ipp.ippiMirror_8u_C4IR(source1ptr, source1.Stride, sourceSize, axis);
						break;
					case PixelFormat.Format8bppIndexed:
                        Ipp.ippiMirror_8u_C1IR(source1ptr, source1.Stride, sourceSize, axis);
						break;
					default:
						throw new CaldaVelException("Unsupported pixel type {0} in Mirror image operation", source1.PixelFormat);
				}
			}
			else
			{
				// The format is checked only on the out-of-place path; the in-place path has one
				// image and nothing to compare.
				if (source1.PixelFormat != result.PixelFormat)
				{
					throw new CaldaVelException("Pixel formats do not match for operands and result in Mirror image operation");
				}

				source1ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
				dstPtr = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);
				// The IPP variant is chosen by channel count: three bytes, four bytes or one byte
				// per pixel.
				switch (source1.PixelFormat)
				{
					case PixelFormat.Format24bppRgb:
                        Ipp.ippiMirror_8u_C3R(source1ptr, source1.Stride, dstPtr, result.Stride, sourceSize, axis);
						break;
					case PixelFormat.Format32bppRgb:
                        Ipp.ippiMirror_8u_C4R(source1ptr, source1.Stride, dstPtr, result.Stride, sourceSize, axis);
						break;
					case PixelFormat.Format8bppIndexed:
                        Ipp.ippiMirror_8u_C1R(source1ptr, source1.Stride, dstPtr, result.Stride, sourceSize, axis);
						break;
					default:
						throw new CaldaVelException("Unsupported pixel type {0} in Mirror image operation", source1.PixelFormat);
				}
			}
		}

        #endregion
    }
}
