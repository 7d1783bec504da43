/*
 * Combines two images of the same pixel format pixel by pixel with a bitwise AND, OR or XOR over a
 * sourceSize rectangle, each operand found at its own offset. The instance keeps the chosen
 * operator and passes it to a static routine. That routine first checks that both sources and the
 * result share one pixel format. When the result is the same BitmapData object as one source, the
 * in-place IPP functions overwrite that source; otherwise the three-pointer functions write a
 * separate result. Only 24bpp RGB (three byte channels) and 8bpp indexed (one byte) are handled.
 */
using System;

using static CaldaVel.Common.Imaging.Intel.Ipp;
using Native = CaldaVel.Common.Imaging.Intel.Ipp;

using System.Drawing;
using System.Drawing.Imaging;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    public class Logic2 : ImageOperationBase
    {
        /// <summary>
        /// Operator used by the instance ExecuteImpl; the parameterless constructor leaves it at
        /// default(Logic2Oper) until Oper is set.
        /// </summary>
        private Logic2Oper m_Oper;

        public Logic2()
            : base()
        {
        }

        public Logic2(Logic2Oper Oper)
            : base()
        {
            m_Oper = Oper;
        }

        public Logic2Oper Oper
        {
            get { return m_Oper; }
            set { m_Oper = value; }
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

        /// <summary>
        /// Forwards to the static overload with the stored operator, so Oper must be set before
        /// execution to choose the bitwise function.
        /// </summary>
        public override void ExecuteImpl(BitmapData source1, BitmapData source2,
            Size sourceSize, Point source1Offset, Point source2Offset,
            BitmapData result, Point resultOffset)
        {
            ExecuteImpl(source1, source2, sourceSize,
                source1Offset, source2Offset,
                result, resultOffset, m_Oper);
        }

        /// <summary>
        /// Each pointer is taken at its operand's offset and each stride comes from its own
        /// BitmapData. The three images may therefore differ in size, provided a sourceSize
        /// rectangle fits at each offset. An Oper value other than And, Or or Xor matches no case
        /// and returns without touching the result.
        /// </summary>
        public static void ExecuteImpl(BitmapData source1, BitmapData source2,
            Size sourceSize, Point source1Offset, Point source2Offset,
            BitmapData result, Point resultOffset, Logic2Oper Oper)
        {
            // Because the formats must match exactly, the switches below only need to test one
            // operand's format.
            if ((source1.PixelFormat != source2.PixelFormat)
                || (source1.PixelFormat != result.PixelFormat))
                throw new CaldaVelException("Pixel formats do not match for operands and result in Logic2 image operation");

            // Reference comparison, true only when the very same BitmapData object is passed both
            // as a source and as the result.
            if ((source1 == result) || (source2 == result))
            {
                // The other operand is only read, while the result is read and written. AND, OR
                // and XOR are commutative, so it does not matter which source was the result. The
                // offset of the source that is also the result is not used; resultOffset alone
                // places that operand.
                BitmapData otherSource = (source1 == result) ? source2 : source1;
                Point otherSourceOffset = (source1 == result) ? source2Offset : source1Offset;

                IntPtr pSrc = FastBitmap.GetPointer(otherSource, otherSourceOffset.X, otherSourceOffset.Y);
                IntPtr pRes = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

                // Three byte channels per pixel (C3): sourceSize width counts pixels, so each row
                // covers width times three bytes.
                switch (otherSource.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        switch (Oper)
                        {
                            case Logic2Oper.And:
                                Native.ippiAnd_8u_C3IR(pSrc, otherSource.Stride, pRes, result.Stride, sourceSize);
                                break;
                            case Logic2Oper.Or:
                                Native.ippiOr_8u_C3IR(pSrc, otherSource.Stride, pRes, result.Stride, sourceSize);
                                break;
                            case Logic2Oper.Xor:
                                Native.ippiXor_8u_C3IR(pSrc, otherSource.Stride, pRes, result.Stride, sourceSize);
                                break;
                        }
                        break;

                    // Indexed pixels are combined as raw one-byte palette indices (C1), not as the
                    // colours they index.
                    case PixelFormat.Format8bppIndexed:
                        switch (Oper)
                        {
                            case Logic2Oper.And:
                                Native.ippiAnd_8u_C1IR(pSrc, otherSource.Stride, pRes, result.Stride, sourceSize);
                                break;
                            case Logic2Oper.Or:
                                Native.ippiOr_8u_C1IR(pSrc, otherSource.Stride, pRes, result.Stride, sourceSize);
                                break;
                            case Logic2Oper.Xor:
                                Native.ippiXor_8u_C1IR(pSrc, otherSource.Stride, pRes, result.Stride, sourceSize);
                                break;
                        }
                        break;

                    default:
                        throw new CaldaVelException("Unsupported pixel type {0} in Logic2 image operation", otherSource.PixelFormat);
                }
            }
            else
            {
                // Distinct buffers: result = source1 op source2, each operand read at its own
                // offset and stride.
                IntPtr pSrc1 = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
                IntPtr pSrc2 = FastBitmap.GetPointer(source2, source2Offset.X, source2Offset.Y);
                IntPtr pResult = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);

                switch (source1.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        switch (Oper)
                        {
                            case Logic2Oper.And:
                                Native.ippiAnd_8u_C3R(pSrc1, source1.Stride, pSrc2, source2.Stride, pResult, result.Stride, sourceSize);
                                break;
                            case Logic2Oper.Or:
                                Native.ippiOr_8u_C3R(pSrc1, source1.Stride, pSrc2, source2.Stride, pResult, result.Stride, sourceSize);
                                break;
                            case Logic2Oper.Xor:
                                Native.ippiXor_8u_C3R(pSrc1, source1.Stride, pSrc2, source2.Stride, pResult, result.Stride, sourceSize);
                                break;
                        }
                        break;

                    case PixelFormat.Format8bppIndexed:
                        switch (Oper)
                        {
                            case Logic2Oper.And:
                                Native.ippiAnd_8u_C1R(pSrc1, source1.Stride, pSrc2, source2.Stride, pResult, result.Stride, sourceSize);
                                break;
                            case Logic2Oper.Or:
                                Native.ippiOr_8u_C1R(pSrc1, source1.Stride, pSrc2, source2.Stride, pResult, result.Stride, sourceSize);
                                break;
                            case Logic2Oper.Xor:
                                Native.ippiXor_8u_C1R(pSrc1, source1.Stride, pSrc2, source2.Stride, pResult, result.Stride, sourceSize);
                                break;
                        }
                        break;

                    default:
                        throw new CaldaVelException("Unsupported pixel type {0} in Logic2 image operation", source1.PixelFormat);
                }
            }
        }
    }
}
