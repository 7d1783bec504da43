/*
 * Applies one bitwise operation to each 8-bit channel value of a unary image region through IPP
 * native routines: AND, OR or XOR with a constant, a left or right shift by a constant, or NOT. An
 * instance holds the operator and the constant. ExecuteImpl is called by the base class after it
 * has validated the operands, the region and the result offset, and it forwards to
 * ExecuteImplStatic, which callers can also use directly. That method uses the in-place routine
 * when the source and the result are the same BitmapData object, otherwise the out-of-place one.
 * Only 24bpp RGB and 8bpp indexed sources are handled; any other format throws.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging;
using CaldaVel.Common;
using CaldaVel.Common.Imaging.Intel;
using static CaldaVel.Common.Imaging.Intel.Ipp;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	/// <summary>
	/// Performs logical bit operations on image pixel values on a pixel value
	/// and a constant operand.
	/// </summary>
	public class Logic1 : ImageOperationBase
	{
		/// <summary>
		/// Left at the enum's zero value when the default constructor is used, just as m_iValue is
		/// left at 0.
		/// </summary>
		private Logic1Oper m_Oper;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Logic1()
		{
        }
 
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="Oper">The operand.</param>
        public Logic1(Logic1Oper Oper)
		{
			m_Oper = Oper;
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="Oper">The operator.</param>
        /// <param name="ivalue">The rhs constant.</param>
		public Logic1(Logic1Oper Oper, int ivalue)
		{
			m_Oper = Oper;
			// Kept as an int because the shifts take it unchanged, while AND, OR and XOR use only
			// its low byte; for example 300 becomes 44 and 0x1FF becomes 0xFF.
			m_iValue = ivalue;
		}

		/// <summary>
		/// Specifies the operand.
		/// </summary>
		public Logic1Oper Oper
		{
			get { return m_Oper; }
			set { m_Oper = value; }
		}

        private int m_iValue;
        /// <summary>
        /// Specifies the B constant value.
        /// </summary>
        public int iValue
        {
            get { return m_iValue; }
            set { m_iValue = value; }
        }



        #region IImageOperation Members

        public override ImageOpOperandsType OperandsType
        {
            // Unary means the base Execute throws when source1 is missing and never requires
            // source2; ExecuteImplStatic ignores source2.
            get { return ImageOpOperandsType.Unary; }
        }

        public override ImageOpResultType ResultType
        {
            // With an Image result type, the base wrappers create a result bitmap when none is
            // passed. It has the source pixel format and is sized sourceSize plus the result
            // offset. The base throws when the result bits are still null.
            get { return ImageOpResultType.Image; }
        }

        public override ImageOpOperationType OperationType
        {
            get { return ImageOpOperationType.PixelData; }
        }

        public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
        {
            // Passes the instance's current Oper and iValue, so changing the properties between
            // runs changes the next result.
            ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, this.Oper, this.iValue);
        } 
        #endregion


        public static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, Logic1Oper Oper, int iValue)
        {
            // The three-channel routines take one constant per channel, so the value is repeated
            // to treat B, G and R alike; the byte array is used by AND/OR/XOR and the int array by
            // the shifts.
            byte[] bValues3C = new byte[] { (byte)iValue, (byte)iValue, (byte)iValue };
            int[] iValues3C = new int[] { iValue, iValue, iValue };

            // This is a reference comparison, so only the very same BitmapData object takes the
            // in-place path. The base Bitmap wrappers pass source1's bits when result is source1.
            // In place, the region starts at source1Offset and resultOffset is not used.
            if (source1 == result)
            {
                IntPtr ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
                // The routine is chosen from source1's format alone, and the result buffer is
                // written with that same channel layout.
                switch (source1.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        // An Oper value outside these six cases matches no branch, so no routine
                        // runs and the pixels stay unchanged.
                        switch (Oper)
                        {
                            case Logic1Oper.AndC:
                                Ipp.ippiAndC_8u_C3IR(bValues3C, ptr, source1.Stride, sourceSize);
                                break;
                            case Logic1Oper.OrC:
                                Ipp.ippiOrC_8u_C3IR(bValues3C, ptr, source1.Stride, sourceSize);
                                break;
                            case Logic1Oper.XorC:
                                Ipp.ippiXorC_8u_C3IR(bValues3C, ptr, source1.Stride, sourceSize);
                                break;
                            case Logic1Oper.LShiftC:
                                Ipp.ippiLShiftC_8u_C3IR(iValues3C, ptr, source1.Stride, sourceSize);
                                break;
                            case Logic1Oper.RShiftC:
                                Ipp.ippiRShiftC_8u_C3IR(iValues3C, ptr, source1.Stride, sourceSize);
                                break;
                            case Logic1Oper.Not:
                                Ipp.ippiNot_8u_C3IR(ptr, source1.Stride, sourceSize);
                                break;						
                        }
                        break;
                    // In 8bpp indexed images the operation acts on the palette indices, not on the
                    // colours they map to; the result bitmap the base creates copies the source
                    // palette.
                    case PixelFormat.Format8bppIndexed:
                        switch (Oper)
                        {
                            case Logic1Oper.AndC:
                                Ipp.ippiAndC_8u_C1IR((byte)iValue, ptr, source1.Stride, sourceSize);
                                break;
                            case Logic1Oper.OrC:
                                Ipp.ippiOrC_8u_C1IR((byte)iValue, ptr, source1.Stride, sourceSize);
                                break;
                            case Logic1Oper.XorC:
                                Ipp.ippiXorC_8u_C1IR((byte)iValue, ptr, source1.Stride, sourceSize);
                                break;
                            case Logic1Oper.LShiftC:
                                Ipp.ippiLShiftC_8u_C1IR(iValue, ptr, source1.Stride, sourceSize);
                                break;
                            case Logic1Oper.RShiftC:
                                Ipp.ippiRShiftC_8u_C1IR(iValue, ptr, source1.Stride, sourceSize);
                                break;
                            case Logic1Oper.Not:
                                Ipp.ippiNot_8u_C1IR(ptr, source1.Stride, sourceSize);
                                break;						
                        }
                        break;
                    default:
                        // Reached for any format other than 24bpp RGB or 8bpp indexed, before any
                        // pixel is touched.
                        throw new CaldaVelException("Unsupported pixel type {0} in Logic1 image operation", new object[] { source1.PixelFormat });
                }
            }
            else
            {
                // Out of place, a region of sourceSize is read from source1 at its offset and
                // written into result at resultOffset. Each image steps rows by its own stride, so
                // the source and result may differ in width.
                IntPtr ptrSource1 = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
                IntPtr ptrResult = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

                switch (source1.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        switch (Oper)
                        {
                            case Logic1Oper.AndC:
                                Ipp.ippiAndC_8u_C3R(ptrSource1, source1.Stride, bValues3C, ptrResult, result.Stride, sourceSize);
                                break;
                            case Logic1Oper.OrC:
                                Ipp.ippiOrC_8u_C3R(ptrSource1, source1.Stride, bValues3C, ptrResult, result.Stride, sourceSize);
                                break;
                            case Logic1Oper.XorC:
                                Ipp.ippiXorC_8u_C3R(ptrSource1, source1.Stride, bValues3C, ptrResult, result.Stride, sourceSize);
                                break;
                            case Logic1Oper.LShiftC:
                                Ipp.ippiLShiftC_8u_C3R(ptrSource1, source1.Stride, iValues3C, ptrResult, result.Stride, sourceSize);
                                break;
                            case Logic1Oper.RShiftC:
                                Ipp.ippiRShiftC_8u_C3R(ptrSource1, source1.Stride, iValues3C, ptrResult, result.Stride, sourceSize);
                                break;
                            case Logic1Oper.Not:
                                Ipp.ippiNot_8u_C3R(ptrSource1, source1.Stride, ptrResult, result.Stride, sourceSize);
                                break;						
                        }
                        break;
                    // Single-channel variants take the constant as a scalar rather than an array:
                    // a truncated byte for AND, OR and XOR, and the full int for the shifts.
                    case PixelFormat.Format8bppIndexed:
                        switch (Oper)
                        {
                            case Logic1Oper.AndC:
                                Ipp.ippiAndC_8u_C1R(ptrSource1, source1.Stride, (byte)iValue, ptrResult, result.Stride, sourceSize);
                                break;
                            case Logic1Oper.OrC:
                                Ipp.ippiOrC_8u_C1R(ptrSource1, source1.Stride, (byte)iValue, ptrResult, result.Stride, sourceSize);
                                break;
                            case Logic1Oper.XorC:
                                Ipp.ippiXorC_8u_C1R(ptrSource1, source1.Stride, (byte)iValue, ptrResult, result.Stride, sourceSize);
                                break;
                            case Logic1Oper.LShiftC:
                                Ipp.ippiLShiftC_8u_C1R(ptrSource1, source1.Stride, iValue, ptrResult, result.Stride, sourceSize);
                                break;
                            case Logic1Oper.RShiftC:
                                Ipp.ippiRShiftC_8u_C1R(ptrSource1, source1.Stride, iValue, ptrResult, result.Stride, sourceSize);
                                break;
                            case Logic1Oper.Not:
                                Ipp.ippiNot_8u_C1R(ptrSource1, source1.Stride, ptrResult, result.Stride, sourceSize);
                                break;						
                        }
                        break;
                    default:
                        throw new CaldaVelException("Unsupported pixel type {0} in Logic1 image operation", new object[] { source1.PixelFormat });
                }
            }
        }
	}
}
