/*
 * Applies one arithmetic or pixel-function operation, picked from an Arith1Oper value, to a
 * rectangle of one locked bitmap by calling Intel IPP routines. An instance only stores the
 * operation and its integer parameters. ExecuteImpl passes them to the static ExecuteImplStatic,
 * which does all the work. That method first chooses in-place or separate-destination mode by
 * comparing result with source1. It then branches on pixel format (8-bit single channel, 24-bit
 * three channel, and one 32-bit case) and then on the operation, throwing CaldaVelException for
 * any combination without a branch.
 */
using System;
using CaldaVel.Common.Imaging.Intel;
using static CaldaVel.Common.Imaging.Intel.Ipp;
using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    /// <summary>
    /// Holds the settings for one single-image arithmetic pass. Every public property reads or
    /// writes its backing field with no checks, so any int can be stored; values are only narrowed
    /// when the operation runs.
    /// </summary>
    public class Arith1 : ImageOperationBase
    {
        /// <summary>
        /// Operation to run. The parameterless constructor leaves it at the enum's zero value.
        /// ExecuteImplStatic throws for any value that has no branch for the image's pixel format.
        /// </summary>
        private Arith1Oper m_Oper = 0;

        /// <summary>
        /// Main operand. It is narrowed to a byte for the constant operations, except AbsDiffC on
        /// 8-bit data, which receives the full int. For AddRU and AddRG it is the second
        /// distribution argument.
        /// </summary>
        private int m_iValue;

        /// <summary>
        /// Read only by AddRU and AddRG, where it is narrowed to a byte and passed as the first
        /// distribution argument. No constructor sets it, so it can only be given through the
        /// property.
        /// </summary>
        private int m_iValue2;

        /// <summary>
        /// Scale factor for the IPP Sfs routines, whose integer results are multiplied by 2 to the
        /// power of minus scaleFactor and then saturated to 0..255; 0 leaves results unscaled.
        /// SetC, MulCScale, AbsDiffC and the noise operations ignore it, and Neg replaces it with
        /// 0.
        /// </summary>
        private int m_ScaleFactor = 0;

        /// <summary>
        /// Leaves the operation at the enum's zero value and both operands and the scale factor at
        /// 0.
        /// </summary>
        public Arith1()
        {
        }

        public Arith1(Arith1Oper oper)
        {
            m_Oper = oper;
        }

        public Arith1(Arith1Oper oper, int ivalue)
        {
            m_Oper = oper;
            m_iValue = ivalue;
        }

        public Arith1(Arith1Oper oper, int ivalue, int scaleFactor)
        {
            m_Oper = oper;
            m_iValue = ivalue;
            m_ScaleFactor = scaleFactor;
        }

        public Arith1Oper Oper
        {
            get
            {
                return m_Oper;
            }
            set
            {
                m_Oper = value;
            }
        }

        public int iValue
        {
            get
            {
                return m_iValue;
            }
            set
            {
                m_iValue = value;
            }
        }

        public int iValue2
        {
            get
            {
                return m_iValue2;
            }
            set
            {
                m_iValue2 = value;
            }
        }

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

        /// <summary>
        /// Tells the base class that the operation takes a single input image.
        /// </summary>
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
        /// Instance entry point for locked bitmap data. It forwards the current property values
        /// unchanged, so changing a property between calls changes the next run.
        /// </summary>
        public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize,
                                 Point source1Offset, Point source2Offset,
                                BitmapData result, Point resultOffset)
        {
            Arith1.ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset,
                                     this.Oper, this.iValue, this.iValue2, this.ScaleFactor);
        }

        /// <summary>
        /// Works on a sourceSize rectangle whose top-left corner is source1Offset in source1 and,
        /// when writing elsewhere, resultOffset in result. IPP receives only a raw pointer, the
        /// bitmap's Stride and the size, so the rectangle has to lie inside each bitmap it touches.
        /// </summary>
        public static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize,
                                     Point source1Offset, Point source2Offset,
                                     BitmapData result, Point resultOffset,
                                     Arith1Oper oper, int iValue, int iValue2, int scaleFactor)
        {
            // Keeps the low 8 bits of the operand in the default unchecked context, so 300 becomes
            // 44 and -1 becomes 255. bValues repeats that byte so the three-channel calls apply
            // the same constant to every channel.
            byte bValue = (byte)iValue;
            byte[] bValues = new byte[] { bValue, bValue, bValue };
            // This is a reference comparison. The in-place routines are used only when the caller
            // passes the very same BitmapData object as result; resultOffset is then ignored and
            // the output goes to source1Offset.
            if (source1 == result)
            {
                IntPtr ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
                switch (source1.PixelFormat)
                {
                    // 8-bit indexed data is handled as one intensity byte per pixel. The palette
                    // is never read or changed here.
                    case PixelFormat.Format8bppIndexed:
                        switch (oper)
                        {
                            case Arith1Oper.AddC:
                                // Example with bValue 100: a pixel of 200 gives 300, which
                                // saturates to 255 at scaleFactor 0; at scaleFactor 1 it gives
                                // 150.
                                Ipp.ippiAddC_8u_C1IRSfs(bValue, ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.SubC:
                                Ipp.ippiSubC_8u_C1IRSfs(bValue, ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.MulC:
                                Ipp.ippiMulC_8u_C1IRSfs(bValue, ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.DivC:
                                Ipp.ippiDivC_8u_C1IRSfs(bValue, ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.AbsDiffC:
                                // No in-place absolute-difference branch exists, so AbsDiffC on
                                // 8-bit data needs a separate result bitmap.
                                throw new CaldaVelException("Inplace not unsupported for AbsDiffC in Arith1 image operation");
                            case Arith1Oper.MulCScale:
                                // No scale factor is passed to MulCScale, so ScaleFactor has no
                                // effect on this case.
                                Ipp.ippiMulCScale_8u_C1IR(bValue, ptr, source1.Stride, sourceSize);
                                break;
                            case Arith1Oper.SetC:
                                // Overwrites the rectangle with bValue whatever it held before.
                                Ipp.ippiSet_8u_C1R(bValue, ptr, source1.Stride, sourceSize);
                                break;
                            case Arith1Oper.Exp:
                                // The function operations ignore iValue, and only scaleFactor
                                // shapes their output. Exp of 5 is about 148, but exp of 6 is
                                // about 403, which saturates at scaleFactor 0.
                                Ipp.ippiExp_8u_C1IRSfs(ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Ln:
                                Ipp.ippiLn_8u_C1IRSfs(ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Sqr:
                                // Sqr of 20 is 400, which saturates to 255 at scaleFactor 0 but
                                // gives 200 at scaleFactor 1.
                                Ipp.ippiSqr_8u_C1IRSfs(ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Sqrt:
                                Ipp.ippiSqrt_8u_C1IRSfs(ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Neg:
                                {
                                    // Negation is computed as 255 minus each pixel, so 40 becomes
                                    // 215 and 0 becomes 255. A temporary single-channel bitmap the
                                    // size of the whole source is filled with 255. The source
                                    // rectangle is subtracted from it, and the difference is
                                    // copied back over the source.
                                    FastBitmap tmpBmp = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
                                    IntPtr tmpPtr = FastBitmap.GetPointer(tmpBmp.Bits, 0, 0);
                                    bValue = 255;
                                    Ipp.ippiSet_8u_C1R(bValue, tmpPtr, tmpBmp.Bits.Stride, sourceSize);
                                    // Set to 0 so the caller's ScaleFactor cannot rescale the
                                    // negated values. Only the local parameter changes; the field
                                    // keeps its value.
                                    scaleFactor = 0;
                                    // The in-place subtraction writes into its second image, so
                                    // here the temporary receives 255 minus source. The copy on
                                    // the next line then moves that result back into the source
                                    // rectangle.
                                    Ipp.ippiSub_8u_C1IRSfs(ptr, source1.Stride, tmpPtr, tmpBmp.Bits.Stride, sourceSize, scaleFactor);
                                    Ipp.ippiCopy_8u_C1R(tmpPtr, tmpBmp.Bits.Stride, ptr, source1.Stride, sourceSize);
                                    tmpBmp.Dispose();
                                }
                                break;
                            case Arith1Oper.AddRU:
                                // The fixed local seed makes the noise identical on every call
                                // with the same size and parameters. The updated seed written back
                                // through ref is thrown away when the case ends.
                                int seedRU_1 = 123456;
                                // iValue2 and iValue are each narrowed to a byte and passed as the
                                // two distribution arguments, iValue2 first. The noise is added to
                                // the pixels in place.
                                Ipp.ippiAddRandUniform_Direct_8u_C1IR(ptr, source1.Stride, sourceSize, (byte)iValue2, (byte)iValue, ref seedRU_1);
                                break;
                            case Arith1Oper.AddRG:
                                int seedRU_2 = 123456;
                                Ipp.ippiAddRandGauss_Direct_8u_C1IR(ptr, source1.Stride, sourceSize, (byte)iValue2, (byte)iValue, ref seedRU_2);
                                break;
                            default:
                                throw new CaldaVelException("Unsupported operation type {0} in Arith1 inplace image operation", oper);
                        }
                        break;
                    // 24-bit data is three interleaved byte channels. The C3 routines take
                    // bValues, so every channel gets the same constant.
                    case PixelFormat.Format24bppRgb:
                        switch (oper)
                        {
                            case Arith1Oper.AddC:
                                Ipp.ippiAddC_8u_C3IRSfs(bValues, ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.SubC:
                                Ipp.ippiSubC_8u_C3IRSfs(bValues, ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.MulC:
                                Ipp.ippiMulC_8u_C3IRSfs(bValues, ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.DivC:
                                Ipp.ippiDivC_8u_C3IRSfs(bValues, ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.AbsDiffC:
                                // As in the 8-bit branch, absolute difference has no in-place
                                // form.
                                throw new CaldaVelException("Inplace not unsupported for AbsDiffC in Arith1 image operation");
                            case Arith1Oper.MulCScale:
                                Ipp.ippiMulCScale_8u_C3IR(bValues, ptr, source1.Stride, sourceSize);
                                break;
                            case Arith1Oper.SetC:
                                Ipp.ippiSet_8u_C3R(bValues, ptr, source1.Stride, sourceSize);
                                break;
                            case Arith1Oper.Exp:
                                Ipp.ippiExp_8u_C3IRSfs(ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Ln:
                                Ipp.ippiLn_8u_C3IRSfs(ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Sqr:
                                Ipp.ippiSqr_8u_C3IRSfs(ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Sqrt:
                                Ipp.ippiSqrt_8u_C3IRSfs(ptr, source1.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Neg:
                                {
                                    FastBitmap tmpImgBmp_C3 = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format24bppRgb);
                                    IntPtr tmpImgPtr_C3 = FastBitmap.GetPointer(tmpImgBmp_C3.Bits, 0, 0);
                                    // All three channels of the temporary are set to 255 so every
                                    // channel is negated. bValues is reused because the constant
                                    // is no longer needed in this case.
                                    bValues[0] = bValues[1] = bValues[2] = 255;
                                    Ipp.ippiSet_8u_C3R(bValues, tmpImgPtr_C3, tmpImgBmp_C3.Bits.Stride, sourceSize);
                                    // Forced to 0 for the same reason as in the 8-bit negation.
                                    scaleFactor = 0;
                                    Ipp.ippiSub_8u_C3IRSfs(ptr, source1.Stride, tmpImgPtr_C3, tmpImgBmp_C3.Bits.Stride, sourceSize, scaleFactor);
                                    Ipp.ippiCopy_8u_C3R(tmpImgPtr_C3, tmpImgBmp_C3.Bits.Stride, ptr, source1.Stride, sourceSize);
                                    tmpImgBmp_C3.Dispose();
                                }
                                break;
                            case Arith1Oper.AddRU:
                                // Same fixed seed as the 8-bit case, so the pattern repeats on
                                // every call.
                                int seedRU_C3 = 123456;
                                Ipp.ippiAddRandUniform_Direct_8u_C3IR(ptr, source1.Stride, sourceSize, (byte)iValue2, (byte)iValue, ref seedRU_C3);
                                break;
                            case Arith1Oper.AddRG:
                                int seedRG_C3 = 123456;
                                Ipp.ippiAddRandGauss_Direct_8u_C3IR(ptr, source1.Stride, sourceSize, (byte)iValue2, (byte)iValue, ref seedRG_C3);
                                break;
                            default:
                                throw new CaldaVelException("Unsupported operation type {0} in Arith1 inplace image operation", oper);
                        }
                        break;
                    // Every other pixel format, including the 32-bit one handled below, is
                    // rejected in in-place mode.
                    default:
                        throw new CaldaVelException("Unsupported pixel type {0} in Arith1 image operation", source1.PixelFormat);
                }
            }
            else
            {
                // In separate-destination mode each bitmap gets its own pointer at its own offset
                // and is walked with its own Stride. The two bitmaps can therefore differ in
                // width, as long as the rectangle fits both.
                IntPtr ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
                IntPtr ptrDst = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);
                switch (source1.PixelFormat)
                {
                    // Only Ln has a branch for 32-bit pixels. Each 4-byte pixel is handed to the
                    // single-channel 32-bit float routine, so its bytes are read as one float
                    // value; iValue and scaleFactor are not used.
                    case PixelFormat.Format32bppRgb:
                        if (oper == Arith1Oper.Ln)
                        {
                            Ipp.ippiLn_32f_C1R(ptr, source1.Stride, ptrDst, result.Stride, sourceSize);
                        }
                        else
                        {
                            throw new CaldaVelException("Unsupported operation type {0} in Arith1 not inplace image operation", oper);
                        }
                        break;
                    case PixelFormat.Format8bppIndexed:
                        switch (oper)
                        {
                            case Arith1Oper.AddC:
                                Ipp.ippiAddC_8u_C1RSfs(ptr, source1.Stride, bValue, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.SubC:
                                Ipp.ippiSubC_8u_C1RSfs(ptr, source1.Stride, bValue, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.MulC:
                                Ipp.ippiMulC_8u_C1RSfs(ptr, source1.Stride, bValue, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.DivC:
                                Ipp.ippiDivC_8u_C1RSfs(ptr, source1.Stride, bValue, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.AbsDiffC:
                                // Unlike the other constant cases, this one passes the full int
                                // iValue rather than bValue, so no narrowing to a byte happens
                                // here.
                                Ipp.ippiAbsDiffC_8u_C1R(ptr, source1.Stride, ptrDst, result.Stride, sourceSize, iValue);
                                break;
                            case Arith1Oper.MulCScale:
                                Ipp.ippiMulCScale_8u_C1R(ptr, source1.Stride, bValue, ptrDst, result.Stride, sourceSize);
                                break;
                            case Arith1Oper.SetC:
                                // SetC never reads the source; it writes only the result
                                // rectangle.
                                Ipp.ippiSet_8u_C1R(bValue, ptrDst, result.Stride, sourceSize);
                                break;
                            case Arith1Oper.Exp:
                                Ipp.ippiExp_8u_C1RSfs(ptr, source1.Stride, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Ln:
                                Ipp.ippiLn_8u_C1RSfs(ptr, source1.Stride, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Sqr:
                                Ipp.ippiSqr_8u_C1RSfs(ptr, source1.Stride, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Sqrt:
                                Ipp.ippiSqrt_8u_C1RSfs(ptr, source1.Stride, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Neg:
                                {
                                    // The temporary is sized from source1's full width and height,
                                    // not from sourceSize, and only its top-left sourceSize region
                                    // is used.
                                    FastBitmap tmpBmp = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
                                    IntPtr tmpPtr = FastBitmap.GetPointer(tmpBmp.Bits, 0, 0);
                                    bValue = 255;
                                    Ipp.ippiSet_8u_C1R(bValue, tmpPtr, tmpBmp.Bits.Stride, sourceSize);
                                    scaleFactor = 0;
                                    // Writes 255 minus the source straight into the result, so no
                                    // copy-back is needed, unlike the in-place path. The source is
                                    // left unchanged.
                                    Ipp.ippiSub_8u_C1RSfs(ptr, source1.Stride, tmpPtr, tmpBmp.Bits.Stride, ptrDst, result.Stride, sourceSize, scaleFactor);

                                    tmpBmp.Dispose();
                                }
                                break;
                            case Arith1Oper.AddRU:
                                int seedRU_1 = 123456;
                                // The noise routines used here are the in-place forms. The source
                                // rectangle is first copied to the result, and the noise is then
                                // added there, so the source keeps its original pixels.
                                Ipp.ippiCopy_8u_C1R(ptr, source1.Stride, ptrDst, result.Stride, sourceSize);
                                Ipp.ippiAddRandUniform_Direct_8u_C1IR(ptrDst, result.Stride, sourceSize, (byte)iValue2, (byte)iValue, ref seedRU_1);
                                break;
                            case Arith1Oper.AddRG:
                                int seedRU_2 = 123456;
                                Ipp.ippiCopy_8u_C1R(ptr, source1.Stride, ptrDst, result.Stride, sourceSize);
                                Ipp.ippiAddRandGauss_Direct_8u_C1IR(ptrDst, result.Stride, sourceSize, (byte)iValue2, (byte)iValue, ref seedRU_2);
                                break;
                            default:
                                throw new CaldaVelException("Unsupported operation type {0} in Arith1 not inplace image operation", oper);
                        }
                        break;
                    case PixelFormat.Format24bppRgb:
                        switch (oper)
                        {
                            case Arith1Oper.AddC:
                                Ipp.ippiAddC_8u_C3RSfs(ptr, source1.Stride, bValues, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.SubC:
                                Ipp.ippiSubC_8u_C3RSfs(ptr, source1.Stride, bValues, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.MulC:
                                Ipp.ippiMulC_8u_C3RSfs(ptr, source1.Stride, bValues, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.DivC:
                                Ipp.ippiDivC_8u_C3RSfs(ptr, source1.Stride, bValues, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.AbsDiffC:
                                // 24-bit absolute difference has no branch in either mode, so it
                                // always throws.
                                throw new CaldaVelException("Color not in place not unsupported for AbsDiffC in Arith1 image operation");
                            case Arith1Oper.MulCScale:
                                Ipp.ippiMulCScale_8u_C3R(ptr, source1.Stride, bValues, ptrDst, result.Stride, sourceSize);
                                break;
                            case Arith1Oper.SetC:
                                Ipp.ippiSet_8u_C3R(bValues, ptrDst, result.Stride, sourceSize);
                                break;
                            case Arith1Oper.Exp:
                                Ipp.ippiExp_8u_C3RSfs(ptr, source1.Stride, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Ln:
                                Ipp.ippiLn_8u_C3RSfs(ptr, source1.Stride, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Sqr:
                                Ipp.ippiSqr_8u_C3RSfs(ptr, source1.Stride, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Sqrt:
                                Ipp.ippiSqrt_8u_C3RSfs(ptr, source1.Stride, ptrDst, result.Stride, sourceSize, scaleFactor);
                                break;
                            case Arith1Oper.Neg:
                                {
                                    FastBitmap tmpImgBmp_C3 = ImageOperationBase.CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format24bppRgb);
                                    IntPtr tmpImgPtr_C3 = FastBitmap.GetPointer(tmpImgBmp_C3.Bits, 0, 0);
                                    bValues[0] = bValues[1] = bValues[2] = 255;
                                    Ipp.ippiSet_8u_C3R(bValues, tmpImgPtr_C3, tmpImgBmp_C3.Bits.Stride, sourceSize);
                                    scaleFactor = 0;
                                    // Subtracts the source from the all-255 temporary directly
                                    // into the result, matching the 8-bit separate-destination
                                    // negation.
                                    Ipp.ippiSub_8u_C3RSfs(ptr, source1.Stride, tmpImgPtr_C3, tmpImgBmp_C3.Bits.Stride, ptrDst, result.Stride, sourceSize, scaleFactor);
                                    tmpImgBmp_C3.Dispose();
                                }
                                break;
                            case Arith1Oper.AddRU:
                                int seedRU_C3 = 123456;
                                // As in the 8-bit case, the copy must come first because the noise
                                // call only modifies the result in place.
                                Ipp.ippiCopy_8u_C3R(ptr, source1.Stride, ptrDst, result.Stride, sourceSize);
                                Ipp.ippiAddRandUniform_Direct_8u_C3IR(ptrDst, result.Stride, sourceSize, (byte)iValue2, (byte)iValue, ref seedRU_C3);
                                break;
                            case Arith1Oper.AddRG:
                                int seedRG_C3 = 123456;
                                Ipp.ippiCopy_8u_C3R(ptr, source1.Stride, ptrDst, result.Stride, sourceSize);
                                Ipp.ippiAddRandGauss_Direct_8u_C3IR(ptrDst, result.Stride, sourceSize, (byte)iValue2, (byte)iValue, ref seedRG_C3);
                                break;
                            default:
                                throw new CaldaVelException("Unsupported operation type {0} in Arith1 not inplace image operation", oper);
                        }
                        break;
                    // Formats other than 8-bit indexed, 24-bit RGB and the 32-bit Ln case are
                    // rejected.
                    default:
                        throw new CaldaVelException("Unsupported pixel type {0} in Arith1 image operation", source1.PixelFormat);
                }
            }
        }
    }
}
