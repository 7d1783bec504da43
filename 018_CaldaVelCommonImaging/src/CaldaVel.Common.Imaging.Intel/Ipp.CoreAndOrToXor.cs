/*
 * Wraps native image-processing calls in managed methods that turn each returned status into an
 * exception, so callers never check codes themselves. Nearly every public method forwards its
 * arguments unchanged to a private counterpart with a leading underscore and passes the result
 * through CheckRC, which throws IppException on anything but success. The resize methods also
 * size, allocate and release a scratch buffer around the native call. The allocation helpers turn
 * a zero pointer into the same exception path. ippInit initializes the library and logs its
 * version, and the enums fix the integer values their codes carry.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;

namespace CaldaVel.Common.Imaging.Intel
{
    public partial class Ipp
    {
        #region Intel IPP - Image Processing
        /// <summary>
        /// Each member carries an explicit value from 0 to 15 in steps of one, so casting any int
        /// from 0 to 15 always yields a named member.
        /// </summary>
        public enum DataType
        {
            ipp1u = 0,
            ipp8u = 1,
            ipp8s = 2,
            ipp16u = 3,
            ipp16s = 4,
            ipp16sc = 5,
            ipp32u = 6,
            ipp32s = 7,
            ipp32sc = 8,
            ipp32f = 9,
            ipp32fc = 10,
            ipp64u = 11,
            ipp64s = 12,
            ipp64sc = 13,
            ipp64f = 14,
            ipp64fc = 15
        }

        /// <summary>
        /// Values 0 through 6 form one run, while BorderInMemTop (16) and BorderInMemBottom (32)
        /// each use a single bit above that run. For example, BorderRepl | BorderInMemTop gives 17,
        /// and both parts can be recovered by masking: 17 &amp; 16 = 16 and 17 &amp; 15 = 1.
        /// </summary>
        public enum BorderType
        {
            BorderConst = 0,
            BorderRepl = 1,
            BorderWrap = 2,
            BorderMirror = 3,
            BorderMirrorR = 4,
            BorderMirror2 = 5,
            BorderInMem = 6,
            BorderInMemTop = 16,
            BorderInMemBottom = 32
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1,
            Both = 2
        }        

        /// <summary>
        /// No explicit values, so members count up from Gray = 0 to YCbCr = 4; inserting a member
        /// in the middle renumbers every later one.
        /// </summary>
        public enum ColorSpaceType
        {
            Gray,
            RGB,
            HLS,
            CMYK,
            YCbCr
        }

        /// <summary>
        /// Sequential layout keeps rho before theta in memory, each a 4-byte float, giving an
        /// 8-byte struct; swapping the field order would change which value a native reader sees
        /// first.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct IppPointPolar
        {
            public float rho, theta;
            public IppPointPolar(float rho, float theta)
            {
                this.rho = rho;
                this.theta = theta;
            }
        }

        public enum Arith1Oper
        {
            AddC = 0,
            SubC = 1,
            MulC = 2,
            DivC = 3,
            AbsDiffC = 4,
            MulCScale = 5,
            SetC = 6,
            Exp = 7,
            Ln = 8,
            Sqr = 9,
            Sqrt = 10,
            Neg = 11,
            AddRU = 12,
            AddRG = 13
        }

        /// <summary>
        /// Absolute and Avg are aliases rather than new codes: Absolute equals AbsDiff (5) and Avg
        /// equals Add (0). A switch therefore cannot hold separate cases for Add and Avg, and
        /// ToString on value 0 may report either name.
        /// </summary>
        public enum Arith2Oper
        {
            Add = 0,
            Sub = 1,
            Mul = 2,
            Div = 3,
            MulScale = 4,
            AbsDiff = 5,
            Absolute = AbsDiff,
            Avg = Add       // the average when executed with scale factor 1
        }

        /// <summary>
        /// Implicit numbering gives LT 0, LE 1, EQ 2, GE 3 and GT 4; Greater is another name for 4.
        /// </summary>
        public enum CompareType
        {
            LT,
            LE,
            EQ,
            GE,
            GT,
            Greater = GT
        }

        /// <summary>
        /// Members are numbered by position, from None = 0 through Bayer = 4.
        /// </summary>
        public enum DitherType
        {
            None, FS, JJN, Stucki, Bayer
        }

        /// <summary>
        /// Aliases change the implicit count. Color through B run 0 to 6, and CToGray, CToRed,
        /// CToGreen and CToBlue reuse 3 to 6. An unvalued member follows the previous one, so H
        /// continues from CToBlue as 7, then L 8, S 9, CMY 10, C 11, M 12, Y 13, K 14, yCbCr 15, y
        /// 16, Cb 17, Cr 18, hsv 19, h 20, s 21 and v 22. Moving or removing an alias line would
        /// renumber everything after it.
        /// </summary>
        public enum ConvertOper
        {
            Color,  //gray <-> color
            RGB,    //BGR -> Color  
            HLS,    //RGB -> HLS
            Gray,   //RGB -> Gray
            R,      //BGR -> R
            G,      //BGR -> G
            B,      //BGR - >B
            CToGray = Gray,
            CToRed = R,
            CToGreen = G,
            CToBlue = B,
            H,      //HLS -> H
            L,      //HLS -> L
            S,      //HLS -> S
            CMY,    //RGB -> CMY
            C,      //CMYk -> C
            M,      //CMYk-> M
            Y,      //CMYk-> Y
            K,      //CMYk-> K  
            yCbCr,
            y,      //yCbCr -> y
            Cb,     //yCbCr -> Cb
            Cr,     //yCbCr -> Cr
            hsv,
            h,      //hsv -> h
            s,      //hsv -> s
            v       //hsv -> v
        }

        /// <summary>
        /// Sole gate between native status codes and managed errors: ippStsNoErr returns silently,
        /// and every other value throws an IppException carrying that status. Any non-success code
        /// therefore aborts the calling method.
        /// </summary>
        private static void CheckRC(IppStatus status)
        {
            if (status != IppStatus.ippStsNoErr)
            {
                throw new IppException(status);
            }
        }

        /// <summary>
        /// In-place form: besides dst1 only one source is passed, and dst1 serves as both second
        /// operand and destination.
        /// </summary>
        public static void ippiOr_8u_C3IR(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiOr_8u_C3IR(src1, src1Step, dst1, dst1Step, roiSize));
        }
        /// <summary>
        /// Two-source form: src1 and src2 are combined pixel by pixel into dst1 over roiSize. Each
        /// buffer has its own row step in bytes, so differently padded images can be mixed.
        /// </summary>
        public static void ippiOr_8u_C1R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiOr_8u_C1R(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize));
        }

        public static void ippiOr_8u_C3R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiOr_8u_C3R(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize));
        }
        /// <summary>
        /// OR with a constant can only set bits: with value 15 the low four bits are set, so a
        /// pixel of 160 becomes 175.
        /// </summary>
        public static void ippiOrC_8u_C1IR(byte value, IntPtr src1, int src1Step, Size roiSize)
        {
            CheckRC(_ippiOrC_8u_C1IR(value, src1, src1Step, roiSize));
        }
        /// <summary>
        /// The values array is handed to the native call as it is, with no length check here; the
        /// three-channel variant reads one byte per channel, so it needs at least three entries.
        /// </summary>
        public static void ippiOrC_8u_C3IR(byte[] values, IntPtr src1, int src1Step, Size roiSize)
        {
            CheckRC(_ippiOrC_8u_C3IR(values, src1, src1Step, roiSize));
        }
        public static void ippiOrC_8u_C1R(IntPtr src1, int src1Step, byte value, IntPtr dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiOrC_8u_C1R(src1, src1Step, value, dst1, dst1Step, roiSize));
        }
        public static void ippiOrC_8u_C3R(IntPtr src1, int src1Step, byte[] values, IntPtr dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiOrC_8u_C3R(src1, src1Step, values, dst1, dst1Step, roiSize));
        }

        /// <summary>
        /// Asks the library how many bytes of scratch memory a resize between the two regions needs
        /// for nChannel channels. The count comes back through the out argument, and a failing
        /// status throws before the value is used.
        /// </summary>
        private static int ippiResizeGetBufSize(Rectangle srcRoi, Rectangle dstRoi, int nChannel, InterpolationType interpolation)
        {
            int bufferSize = 0;
            CheckRC(_ippiResizeGetBufSize(srcRoi, dstRoi, nChannel, interpolation, out bufferSize));
            return bufferSize;
        }
        
        public static void ippiResizeSqrPixel_8u_C1R(IntPtr pSrc, Size srcSize, int srcStep, Rectangle srcRoi, IntPtr pDst, int dstStep, Rectangle dstRoi, double xFactor, double yFactor, double xShift, double yShift, InterpolationType interpolation)
        {
            // Buffer size is queried with channel count 1 to match this single-channel variant.
            // ippMalloc throws on a null result, so the try block is only entered holding a valid
            // buffer.
            IntPtr pBuf = ippMalloc(ippiResizeGetBufSize(srcRoi, dstRoi, 1, interpolation));
            try
            {
                // xFactor and yFactor scale the source region (0.5 turns a 640-pixel-wide region
                // into 320), and xShift and yShift then offset the result.
                CheckRC(_ippiResizeSqrPixel_8u_C1R(pSrc, srcSize, srcStep, srcRoi, pDst, dstStep, dstRoi, xFactor, yFactor, xShift, yShift, interpolation, pBuf));
            }
            finally
            {
                // Released in finally so the scratch memory is returned even when CheckRC throws;
                // without it, every failed resize would leak the allocation.
                ippFree(pBuf);
            }
            
        }
        public static void ippiResizeSqrPixel_8u_C3R(IntPtr pSrc, Size srcSize, int srcStep, Rectangle srcRoi, IntPtr pDst, int dstStep, Rectangle dstRoi, double xFactor, double yFactor, double xShift, double yShift, InterpolationType interpolation)
        {
            // Same pattern with channel count 3; passing 1 here would size the buffer for one
            // channel while the native call processes three.
            IntPtr pBuf = ippMalloc(ippiResizeGetBufSize(srcRoi, dstRoi, 3, interpolation));
            try
            {
                CheckRC(_ippiResizeSqrPixel_8u_C3R(pSrc, srcSize, srcStep, srcRoi, pDst, dstStep, dstRoi, xFactor, yFactor, xShift, yShift, interpolation, pBuf));
            }
            finally
            {
                ippFree(pBuf);
            }
        }
        /// <summary>
        /// Each pixel is shifted right by value bits; value 2 turns 200 into 50 (200 &gt;&gt; 2).
        /// </summary>
        public static void ippiRShiftC_8u_C1IR(int value, IntPtr src1, int src1Step, Size roiSize)
        {
            CheckRC(_ippiRShiftC_8u_C1IR(value, src1, src1Step, roiSize));
        }
        /// <summary>
        /// values holds one shift count per channel and is not length-checked here.
        /// </summary>
        public static void ippiRShiftC_8u_C3IR(int[] values, IntPtr src1, int src1Step, Size roiSize)
        {
            CheckRC(_ippiRShiftC_8u_C3IR(values, src1, src1Step, roiSize));
        }
        public static void ippiRShiftC_8u_C1R(IntPtr src1, int src1Step, int value, IntPtr dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiRShiftC_8u_C1R(src1, src1Step, value, dst1, dst1Step, roiSize));
        }
        public static void ippiRShiftC_8u_C3R(IntPtr src1, int src1Step, int[] values, IntPtr dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiRShiftC_8u_C3R(src1, src1Step, values, dst1, dst1Step, roiSize));
        }
        /// <summary>
        /// The 16-bit range is mapped onto the 8-bit range, so 0 stays 0 and full-scale 65535
        /// becomes 255.
        /// </summary>
        public static void ippiScale_16u8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiScale_16u8u_C1R(src, srcStep, dst, dstStep, roiSize));
        }        
        /// <summary>
        /// vMin and vMax give the float range mapped onto 0 to 255. With vMin 0 and vMax 1, a pixel
        /// of 0.5 lands near 128, and values outside the range saturate at the ends.
        /// </summary>
        public static void ippiScale_32f8u_C1R(IntPtr src, int  srcStep, IntPtr dst, int dstStep, Size roiSize, float vMin, float vMax)
        {
            CheckRC(_ippiScale_32f8u_C1R(src, srcStep, dst, dstStep, roiSize, vMin, vMax));
        }
        /// <summary>
        /// Reverse direction: 0 to 255 is spread over vMin to vMax, so with 0 and 1 a byte of 255
        /// becomes 1.0.
        /// </summary>
        public static void ippiScale_8u32f_C1R(IntPtr src, int  srcStep, IntPtr dst, int dstStep, Size roiSize, float vMin, float vMax)
        {
            CheckRC(_ippiScale_8u32f_C1R(src, srcStep, dst, dstStep, roiSize, vMin, vMax));
        }
        /// <summary>
        /// Every pixel in the region gets value; rows are advanced by dstStep, so padding bytes
        /// between rows are left untouched.
        /// </summary>
        public static void ippiSet_8u_C1R(byte value, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiSet_8u_C1R(value, dst, dstStep, roiSize));
        }
        /// <summary>
        /// Writes value into a single channel of a three-channel image. Which channel depends on
        /// where dst points inside the pixel; dst advanced by 2 bytes addresses the third byte of
        /// each pixel.
        /// </summary>
        public static void ippiSet_8u_C3CR(byte value, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiSet_8u_C3CR(value, dst, dstStep, roiSize));
        }
        public static void ippiSet_8u_C3R(byte[] values, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiSet_8u_C3R(values, dst, dstStep, roiSize));
        }
        public static void ippiSet_32f_C1R(float fvalue, IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiSet_32f_C1R(fvalue, dst, dstStep, roiSize));
        }
        /// <summary>
        /// scaleFactor divides the squared result by 2 to the power scaleFactor before saturating
        /// to 8 bits. For example, 200 squared is 40000, which with scaleFactor 8 becomes 40000 /
        /// 256 ≈ 156, while scaleFactor 0 saturates it to 255.
        /// </summary>
        public static void ippiSqr_8u_C1IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqr_8u_C1IRSfs(src1, src1Step, roiSize, scaleFactor));
        }
        public static void ippiSqr_8u_C3IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqr_8u_C3IRSfs(src1, src1Step, roiSize, scaleFactor));
        }
        public static void ippiSqr_8u_C1RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqr_8u_C1RSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        public static void ippiSqr_8u_C3RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqr_8u_C3RSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        public static void ippiSqr_16u_C1IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqr_16u_C1IRSfs(src1, src1Step, roiSize, scaleFactor));
        }
        public static void ippiSqr_16u_C3IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqr_16u_C3IRSfs(src1, src1Step, roiSize, scaleFactor));
        }
        public static void ippiSqr_16u_C1RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqr_16u_C1RSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        public static void ippiSqr_16u_C3RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqr_16u_C3RSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        /// <summary>
        /// The float variant takes no scale factor, since results are not saturated to an integer
        /// range.
        /// </summary>
        public static void ippiSqr_32f_C1R(IntPtr src1, int src1Step, IntPtr dest, int destStep, Size roiSize)
        {
            CheckRC(_ippiSqr_32f_C1R(src1, src1Step, dest, destStep, roiSize));
        }
        /// <summary>
        /// dst receives a distance map whose size depends on the mode and is not passed in, so the
        /// caller must size dst. For a 100-wide image and a 10-wide template, Full needs 109
        /// columns (100 + 10 - 1), Same needs 100 and Valid needs 91 (100 - 10 + 1); heights follow
        /// the same rule.
        /// </summary>
        public static void ippiSqrDistanceFull_Norm_8u_C1RSfs(IntPtr src1, int src1Step, Size src1roiSize, IntPtr src2, int src2Step, Size src2roiSize, IntPtr dst, int dstStep, int scaleFactor)
        {
            CheckRC(_ippiSqrDistanceFull_Norm_8u_C1RSfs(src1, src1Step, src1roiSize, src2, src2Step, src2roiSize, dst, dstStep, scaleFactor));
        }
        /// <summary>
        /// Output has the same size as the src1 region, per the sizing rule given for the Full
        /// variant.
        /// </summary>
        public static void ippiSqrDistanceSame_Norm_8u_C1RSfs(IntPtr src1, int src1Step, Size src1roiSize, IntPtr src2, int src2Step, Size src2roiSize, IntPtr dst, int dstStep, int scaleFactor)
        {
            CheckRC(_ippiSqrDistanceSame_Norm_8u_C1RSfs(src1, src1Step, src1roiSize, src2, src2Step, src2roiSize, dst, dstStep, scaleFactor));
        }
        /// <summary>
        /// Output is smallest here, covering only positions where the template lies fully inside
        /// src1.
        /// </summary>
        public static void ippiSqrDistanceValid_Norm_8u_C1RSfs(IntPtr src1, int src1Step, Size src1roiSize, IntPtr src2, int src2Step, Size src2roiSize, IntPtr dst, int dstStep, int scaleFactor)
        {
            CheckRC(_ippiSqrDistanceValid_Norm_8u_C1RSfs(src1, src1Step, src1roiSize, src2, src2Step, src2roiSize, dst, dstStep, scaleFactor));
        }
        /// <summary>
        /// With scaleFactor 0, the 8-bit root of 200 is about 14. A negative scaleFactor such as -2
        /// multiplies by 4, giving about 57 and keeping more precision in the output.
        /// </summary>
        public static void ippiSqrt_8u_C1IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqrt_8u_C1IRSfs(src1, src1Step, roiSize, scaleFactor));
        }
        public static void ippiSqrt_8u_C3IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqrt_8u_C3IRSfs(src1, src1Step, roiSize, scaleFactor));
        }
        public static void ippiSqrt_8u_C1RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqrt_8u_C1RSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        public static void ippiSqrt_8u_C3RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqrt_8u_C3RSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        public static void ippiSqrt_16u_C1IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqrt_16u_C1IRSfs(src1, src1Step, roiSize, scaleFactor));
        }
        public static void ippiSqrt_16u_C3IRSfs(IntPtr src1, int src1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqrt_16u_C3IRSfs(src1, src1Step, roiSize, scaleFactor));
        }
        public static void ippiSqrt_16u_C1RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqrt_16u_C1RSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        public static void ippiSqrt_16u_C3RSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSqrt_16u_C3RSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        public static void ippiSqrt_32f_C1IR(IntPtr src1, int src1Step, Size roiSize)
        {
            CheckRC(_ippiSqrt_32f_C1IR(src1, src1Step, roiSize));
        }
        /// <summary>
        /// Subtracts src1 from dst1 in place with saturation at 0: dst 100 and src 30 give 70,
        /// while src 130 gives 0.
        /// </summary>
        public static void ippiSub_8u_C1IRSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSub_8u_C1IRSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        public static void ippiSub_8u_C3IRSfs(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSub_8u_C3IRSfs(src1, src1Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        /// <summary>
        /// The last parameter is forwarded in the same position the other Sub overloads use for
        /// their scale factor.
        /// </summary>
        public static void ippiSub_8u_C1RSfs(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactorgnature)
        {
            CheckRC(_ippiSub_8u_C1RSfs(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize, scaleFactorgnature));
        }
        public static void ippiSub_8u_C3RSfs(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSub_8u_C3RSfs(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize, scaleFactor));
        }
        /// <summary>
        /// value is subtracted from each pixel with saturation at 0, so 20 minus 50 gives 0.
        /// </summary>
        public static void ippiSubC_8u_C1IRSfs(byte value, IntPtr src1, int src1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSubC_8u_C1IRSfs(value, src1, src1Step, roiSize, scaleFactor));
        }
        public static void ippiSubC_8u_C3IRSfs(byte[] values, IntPtr src1, int src1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSubC_8u_C3IRSfs(values, src1, src1Step, roiSize, scaleFactor));
        }
        public static void ippiSubC_8u_C1RSfs(IntPtr src1, int src1Step, byte value, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSubC_8u_C1RSfs(src1, src1Step, value, dst1, dst1Step, roiSize, scaleFactor));
        }
        public static void ippiSubC_8u_C3RSfs(IntPtr src1, int src1Step, byte[] values, IntPtr dst1, int dst1Step, Size roiSize, int scaleFactor)
        {
            CheckRC(_ippiSubC_8u_C3RSfs(src1, src1Step, values, dst1, dst1Step, roiSize, scaleFactor));
        }
        /// <summary>
        /// The total is written back through sum; being ref, it must hold a value at the call site,
        /// and that value is passed along too.
        /// </summary>
        public static void ippiSum_8u_C1R(IntPtr src, int srcStep, Size roiSize, ref double sum)
        {
            CheckRC(_ippiSum_8u_C1R(src, srcStep, roiSize, ref sum));
        }
        /// <summary>
        /// dstOrder lists, for each destination channel, the source channel it takes. {2, 1, 0}
        /// swaps the first and third channels in place, turning BGR into RGB.
        /// </summary>
        public static void ippiSwapChannels_8u_C3IR(IntPtr srcdst, int srcDstStep, Size roiSize, int[] dstOrder)
        {
            CheckRC(_ippiSwapChannels_8u_C3IR(srcdst, srcDstStep, roiSize, dstOrder));
        }
        /// <summary>
        /// The threshold that best splits the region's histogram into two classes is returned
        /// through threshold.
        /// </summary>
        public static void ippiComputeThreshold_Otsu_8u_C1R(IntPtr srcDst, int srcDstStep, Size roiSize, out byte threshold)
        {
            CheckRC(_ippiComputeThreshold_Otsu_8u_C1R(srcDst, srcDstStep, roiSize, out threshold));
        }
        /// <summary>
        /// The comparison is taken as a raw byte rather than IppCmpOp, unlike the _Val overloads,
        /// so a caller holding an IppCmpOp must cast it; its numeric value selects the comparison.
        /// </summary>
        public static void ippiThreshold_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, byte thresh, byte ippCmpOp)
        {
            CheckRC(_ippiThreshold_8u_C1R(src, srcStep, dst, dstStep, roiSize, thresh, ippCmpOp));
        }
        /// <summary>
        /// Two-sided clamp: pixels below thresholdLT become valueLT, pixels above thresholdGT
        /// become valueGT, and the rest are copied. With 50/0 and 200/255, an input of 30 gives 0,
        /// 120 stays 120 and 230 gives 255.
        /// </summary>
        public static void ippiThreshold_LTValGTVal_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, byte thresholdLT, byte valueLT, byte thresholdGT, byte valueGT)
        {
            CheckRC(_ippiThreshold_LTValGTVal_8u_C1R(src, srcStep, dst, dstStep, roiSize, thresholdLT, valueLT, thresholdGT, valueGT));
        }
        /// <summary>
        /// Each of the four arrays holds one entry per channel, and none is length-checked here.
        /// </summary>
        public static void ippiThreshold_LTValGTVal_8u_C3R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, byte[] thresholdLT, byte[] valueLT, byte[] thresholdGT, byte[] valueGT)
        {
            CheckRC(_ippiThreshold_LTValGTVal_8u_C3R(src, srcStep, dst, dstStep, roiSize, thresholdLT, valueLT, thresholdGT, valueGT));
        }

        /// <summary>
        /// Pixels that satisfy the comparison against threshold are replaced by value in place;
        /// unlike the raw-byte overload, the comparison is typed as IppCmpOp.
        /// </summary>
        public static void ippiThreshold_Val_8u_C1IR(IntPtr srcDst, int srcDstStep, Size roiSize, byte threshold, byte value, IppCmpOp ippCmpOp)
        {
            CheckRC(_ippiThreshold_Val_8u_C1IR(srcDst, srcDstStep, roiSize, threshold, value, ippCmpOp));
        }
        public static void ippiThreshold_Val_8u_C1R(IntPtr src, int srcStep, IntPtr dst, int dstStep, Size roiSize, byte threshold, byte value, IppCmpOp ippCmpOp)
        {
            CheckRC(_ippiThreshold_Val_8u_C1R(src, srcStep, dst, dstStep, roiSize, threshold, value, ippCmpOp));
        }
        /// <summary>
        /// Only the lower side is clamped: with thresholdLT 10 and valueLT 0, a pixel of 7 becomes
        /// 0 and 10 stays 10, since only strictly smaller values are replaced.
        /// </summary>
        public static void ippiThreshold_LTVal_8u_C1IR(IntPtr src, int srcStep, Size roiSize, byte thresholdLT, byte valueLT)
        {
            CheckRC(_ippiThreshold_LTVal_8u_C1IR(src, srcStep, roiSize, thresholdLT, valueLT));
        }
        public static void ippiThreshold_LTVal_8u_C3IR(IntPtr src, int srcStep, Size roiSize, byte[] thresholdLT, byte[] valueLT)
        {
            CheckRC(_ippiThreshold_LTVal_8u_C3IR(src, srcStep, roiSize, thresholdLT, valueLT));
        }
        /// <summary>
        /// Mirror of the LTVal form: with thresholdGT 200 and valueGT 255, a pixel of 201 becomes
        /// 255 and 200 is kept.
        /// </summary>
        public static void ippiThreshold_GTVal_8u_C1IR(IntPtr src, int srcStep, Size roiSize, byte thresholdGT, byte valueGT)
        {
            CheckRC(_ippiThreshold_GTVal_8u_C1IR(src, srcStep, roiSize, thresholdGT, valueGT));
        }
        public static void ippiThreshold_GTVal_8u_C3IR(IntPtr src, int srcStep, Size roiSize, byte[] thresholdGT, byte[] valueGT)
        {
            CheckRC(_ippiThreshold_GTVal_8u_C3IR(src, srcStep, roiSize, thresholdGT, valueGT));
        }
        public static void ippiThreshold_LTValGTVal_8u_C1IR(IntPtr src, int srcStep, Size roiSize, byte thresholdLT, byte valueLT, byte thresholdGT, byte valueGT)
        {
            CheckRC(_ippiThreshold_LTValGTVal_8u_C1IR(src, srcStep, roiSize, thresholdLT, valueLT, thresholdGT, valueGT));
        }        
        public static void ippiThreshold_LTValGTVal_8u_C3IR(IntPtr src, int srcStep, Size roiSize, byte[] thresholdLT, byte[] valueLT, byte[] thresholdGT, byte[] valueGT)
        {
            CheckRC(_ippiThreshold_LTValGTVal_8u_C3IR(src, srcStep, roiSize, thresholdLT, valueLT, thresholdGT, valueGT));
        }
        /// <summary>
        /// srcQuad and dstQuad are marshalled as they are, each holding four corner points as x, y
        /// pairs. The transform maps the source quadrilateral onto the destination one, writing
        /// only inside dstRoi.
        /// </summary>
        public static void ippiWarpPerspectiveQuad_8u_C3R(IntPtr pSrc, Size srcSize, int srcStep, Rectangle srcRoi, double[,] srcQuad, IntPtr pDst, int dstStep, Rectangle dstRoi, double[,] dstQuad, InterpolationType interpolation)
        {
            CheckRC(_ippiWarpPerspectiveQuad_8u_C3R(pSrc, srcSize, srcStep, srcRoi, srcQuad, pDst, dstStep, dstRoi, dstQuad, interpolation));
        }
        /// <summary>
        /// As with the in-place Or, dst1 is both second operand and destination.
        /// </summary>
        public static void ippiXor_8u_C1IR(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiXor_8u_C1IR(src1, src1Step, dst1, dst1Step, roiSize));
        }        
        public static void ippiXor_8u_C3IR(IntPtr src1, int src1Step, IntPtr dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiXor_8u_C3IR(src1, src1Step, dst1, dst1Step, roiSize));
        }
        /// <summary>
        /// Passing the same buffer as src1 and src2 yields all zeros, since every bit XORs with
        /// itself.
        /// </summary>
        public static void ippiXor_8u_C1R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiXor_8u_C1R(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize));
        }
        public static void ippiXor_8u_C3R(IntPtr src1, int src1Step, IntPtr src2, int src2Step, IntPtr dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiXor_8u_C3R(src1, src1Step, src2, src2Step, dst1, dst1Step, roiSize));
        }
        /// <summary>
        /// XOR with 255 inverts each 8-bit pixel, so 100 becomes 155.
        /// </summary>
        public static void ippiXorC_8u_C1IR(byte value, IntPtr src1, int src1Step, Size roiSize)
        {
            CheckRC(_ippiXorC_8u_C1IR(value, src1, src1Step, roiSize));
        }
        public static void ippiXorC_8u_C3IR(byte[] values, IntPtr src1, int src1Step, Size roiSize)
        {
            CheckRC(_ippiXorC_8u_C3IR(values, src1, src1Step, roiSize));
        }
        public static void ippiXorC_8u_C1R(IntPtr src1, int src1Step, byte value, IntPtr dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiXorC_8u_C1R(src1, src1Step, value, dst1, dst1Step, roiSize));
        }
        public static void ippiXorC_8u_C3R(IntPtr src1, int src1Step, byte[] values, IntPtr dst1, int dst1Step, Size roiSize)
        {
            CheckRC(_ippiXorC_8u_C3R(src1, src1Step, values, dst1, dst1Step, roiSize));
        }
        /// <summary>
        /// 16-bit version taking a ushort, so XOR with 65535 inverts each pixel and 1000 becomes
        /// 64535.
        /// </summary>
        public static void ippiXorC_16u_C1IR(ushort value, IntPtr srcDst, int srcDstStep, Size roiSize)
        {
            CheckRC(_ippiXorC_16u_C1IR(value, srcDst, srcDstStep, roiSize));
        }
        /// <summary>
        /// Rotation is by angle about the point xCenter, yCenter, whereas ippiRotate turns about
        /// the origin and then applies xShift and yShift.
        /// </summary>
        public static void ippiRotateCenter_8u_C1R(IntPtr src, Size roiSize,
                                                       int srcStep, Rectangle srcRoi,
                                                       IntPtr dst, int dstStep, Rectangle dstRoi,
                                                       double angle,
                                                       double xCenter, double yCenter,
                                                       InterpolationType interpolation)
        {
            CheckRC(_ippiRotateCenter_8u_C1R(src, roiSize, srcStep, srcRoi, dst, dstStep, dstRoi, angle, xCenter, yCenter, interpolation));
        }
        public static void ippiRotateCenter_8u_C3R(IntPtr src, Size roiSize,
                                                       int srcStep, Rectangle srcRoi,
                                                       IntPtr dst, int dstStep, Rectangle dstRoi,
                                                       double angle,
                                                       double xCenter, double yCenter,
                                                       InterpolationType interpolation)
        {
            CheckRC(_ippiRotateCenter_8u_C3R(src, roiSize, srcStep, srcRoi, dst, dstStep, dstRoi, angle, xCenter, yCenter, interpolation));
        }


        /// <summary>
        /// The image is rotated about the origin and then moved by xShift and yShift; a shift pair
        /// such as ippiGetRotateShift writes back can be passed here.
        /// </summary>
        public static void ippiRotate_8u_C1R(IntPtr src,
                   Size roiSize, int srcStep, Rectangle srcRoi, 
                   IntPtr dst, int dstStep, Rectangle dstRoi, 
                   double angle,
                   double xShift, double yShift, 
                   InterpolationType interpolation)
        {
            CheckRC(_ippiRotate_8u_C1R(src, roiSize, srcStep, srcRoi, dst, dstStep, dstRoi, angle, xShift, yShift, interpolation));
        }


        public static void ippiRotate_8u_C3R(IntPtr src,
                   Size roiSize, int srcStep, Rectangle srcRoi, 
                   IntPtr dst, int dstStep, Rectangle dstRoi, 
                   double angle,
                   double xShift, double yShift, 
                   InterpolationType interpolation)
        {
            CheckRC(_ippiRotate_8u_C3R(src, roiSize, srcStep, srcRoi, dst, dstStep, dstRoi, angle, xShift, yShift, interpolation));
        }


        /// <summary>
        /// Fills the destination region with the library's synthetic Jaehne test pattern, giving
        /// repeatable input.
        /// </summary>
        public static void ippiImageJaehne_8u_C1R(IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiImageJaehne_8u_C1R(dst, dstStep, roiSize));
        }
        public static void ippiImageJaehne_8u_C3R(IntPtr dst, int dstStep, Size roiSize)
        {
            CheckRC(_ippiImageJaehne_8u_C3R(dst, dstStep, roiSize));
        }
        /// <summary>
        /// The rectangle the resize would cover is returned through the out argument. The initial
        /// new Rectangle() is overwritten, and on failure CheckRC throws, so no partial value
        /// escapes.
        /// </summary>
        public static Rectangle ippiGetResizeRect(Rectangle srcRoi,
                                                    double xFactor, double yFactor,
                                                    double xShift, double yShift,
                                                    InterpolationType interpolation)
        {
            Rectangle dstRoi = new Rectangle();
            CheckRC(_ippiGetResizeRect(srcRoi, out dstRoi, xFactor, yFactor, xShift, yShift, interpolation));
            return dstRoi;
        }
        /// <summary>
        /// xShift and yShift are both input and output: their current values go to the native call
        /// and are replaced by what it writes back.
        /// </summary>
        public static void ippiGetRotateShift(double rectwidth, double rectheight,
                                                          double dbAngle,
                                                          ref double xShift, ref double yShift)
        {
            CheckRC(_ippiGetRotateShift(rectwidth, rectheight, dbAngle, ref xShift, ref yShift));
        }

        /// <summary>
        /// bound is filled by the native call, so the caller must allocate the array first; val1
        /// and val2 are forwarded unchanged.
        /// </summary>
        public static void ippiGetRotateBound(Rectangle rect, double[,] bound, double dbAngle, double val1, double val2)
        {
            CheckRC(_ippiGetRotateBound(rect, bound, dbAngle, val1, val2));
        }
        /// <summary>
        /// pvtkernel is a ref to a single float, so the native side receives its address. To pass a
        /// whole kernel, pass ref kernel[0] of an array with maskSize.Width × maskSize.Height
        /// values (9 for a 3×3 mask); anchor marks the kernel cell aligned with each output pixel.
        /// </summary>
        public static void ippiFilter32f_8u_C1R(IntPtr src, int srcStep,
                                                          IntPtr dst, int dstStep,
                                                          Size roiSize,
                                                          ref float pvtkernel,
                                                          Size maskSize, Point anchor)
        {
            CheckRC(_ippiFilter32f_8u_C1R(src, srcStep, dst, dstStep, roiSize, ref pvtkernel, maskSize, anchor));
        }        
        /// <summary>
        /// Allocates a width × height single-channel byte image and writes its row stride in bytes
        /// to stride, which may exceed the width because rows are padded. A zero pointer becomes an
        /// IppException via ippStsNullPtrErr, so the caller never receives null and owns the
        /// returned block.
        /// </summary>
        public static IntPtr ippiMalloc_8u_C1(int size_width, int size_height, ref int stride)
        {
            IntPtr ptr = _ippiMalloc_8u_C1(size_width, size_height, ref stride);
            if (ptr == IntPtr.Zero)
            {
                CheckRC(IppStatus.ippStsNullPtrErr);
            }
            return ptr;
        }
        /// <summary>
        /// Three bytes per pixel, so stride is at least 3 × width, which means at least 1920 for a
        /// width of 640.
        /// </summary>
        public static IntPtr ippiMalloc_8u_C3(int size_width, int size_height, ref int stride)
        {
            IntPtr ptr = _ippiMalloc_8u_C3(size_width, size_height, ref stride);
            if (ptr == IntPtr.Zero)
            {
                CheckRC(IppStatus.ippStsNullPtrErr);
            }
            return ptr;
        }

        /// <summary>
        /// Four bytes per pixel, so stride is at least 4 × width.
        /// </summary>
        public static IntPtr ippiMalloc_8u_C4(int size_width, int size_height, ref int stride)
        {
            IntPtr ptr = _ippiMalloc_8u_C4(size_width, size_height, ref stride);
            if (ptr == IntPtr.Zero)
            {
                CheckRC(IppStatus.ippStsNullPtrErr);
            }
            return ptr;
        }

        /// <summary>
        /// Two-byte samples: stride is at least 2 × width for one channel, 6 × width for three and
        /// 8 × width for four.
        /// </summary>
        public static IntPtr ippiMalloc_16s_C1(int size_width, int size_height, ref int stride)
        {
            IntPtr ptr = _ippiMalloc_16s_C1(size_width, size_height, ref stride);
            if (ptr == IntPtr.Zero)
            {
                CheckRC(IppStatus.ippStsNullPtrErr);
            }
            return ptr;
        }
        public static IntPtr ippiMalloc_16s_C3(int size_width, int size_height, ref int stride)
        {
            IntPtr ptr = _ippiMalloc_16s_C3(size_width, size_height, ref stride);
            if (ptr == IntPtr.Zero)
            {
                CheckRC(IppStatus.ippStsNullPtrErr);
            }
            return ptr;
        }
        public static IntPtr ippiMalloc_16s_C4(int size_width, int size_height, ref int stride)
        {
            IntPtr ptr = _ippiMalloc_16s_C4(size_width, size_height, ref stride);
            if (ptr == IntPtr.Zero)
            {
                CheckRC(IppStatus.ippStsNullPtrErr);
            }
            return ptr;
        }

        /// <summary>
        /// Status is checked before the version is read, so a failed initialization throws and
        /// nothing is logged. Calling this before other library functions lets the library pick its
        /// code path for the running processor.
        /// </summary>
        public static void ippInit()
        {
            CheckRC(_ippInit());
            var ver = ippiGetLibVersion();
            CaldaVel.Common.Log.Info("Intel {0} {1}", ver.Name, ver.Version);
        }

        /// <summary>
        /// Unlike the image allocators, a zero pointer is reported as ippStsNoMemErr. length is in
        /// bytes, and the block is released with ippFree, as the resize methods do.
        /// </summary>
        public static IntPtr ippMalloc(int length)
        {
            IntPtr memory = _ippMalloc(length);
            if (memory == IntPtr.Zero)
            {
                CheckRC(IppStatus.ippStsNoMemErr);
            }

            return memory;
        }

        /// <summary>
        /// Smallest positive normal single-precision value; the next field equals float.MaxValue.
        /// </summary>
        internal static readonly float IPP_MINABS_32F = 1.1754944E-38f;
        internal static readonly float IPP_MAXABS_32F = 3.4028235E+38f;
        #endregion
    }
}
