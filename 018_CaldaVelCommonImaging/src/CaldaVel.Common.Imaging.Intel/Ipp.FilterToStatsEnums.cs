/*
 * Declares the enumerations and one marshalling struct nested in the Ipp partial class, so callers
 * name them as Ipp.FilterSize, Ipp.Segment and so on. They cover filter kernels and sizes,
 * interpolation, comparison, FFT normalization, norms, logic operations, template matching,
 * segmentation and statistics. Enums without explicit initializers number their members from 0 in
 * declaration order, so reordering members changes their values.
 */
namespace CaldaVel.Common.Imaging.Intel
{
    using System;
    using System.Runtime.InteropServices;

    public partial class Ipp
    {
        /// <summary>
        /// Each member has an explicit value from 0 to 12, so its number comes from its initializer
        /// and not from its position.
        /// </summary>
        public enum FilterFixedType
        {
            Gauss = 0,
            Hipass = 1,
            Laplace = 2,
            Lowpass = 3,
            PrewittHoriz = 4,
            PrewittVert = 5,
            RobertsDown = 6,
            RobertsUp = 7,
            Sharpen = 8,
            ScharrHoriz = 9,
            ScharrVert = 10,
            SobelHoriz = 11,
            SobelVert = 12
        }

        public enum FilterMaskType
        {
            Box = 0,
            Max = 1,
            Median = 2,
            Min = 3
        }

        /// <summary>
        /// The values are sparse and not in steps of one, so sizes cannot be enumerated by looping
        /// over a numeric range; Enum.GetValues returns the six members.
        /// </summary>
        public enum FilterSize
        {
            Size1x3 = 13,
            Size1x5 = 15,
            Size3x1 = 0x1f,
            Size3x3 = 0x21,
            Size5x1 = 0x33,
            Size5x5 = 0x37
        }

        /// <summary>
        /// Implicitly numbered: ByRows is 0 and ByCols is 1.
        /// </summary>
        public enum HistMode
        {
            ByRows,
            ByCols
        }

        /// <summary>
        /// Every member except Smooth is a distinct power of two, and Smooth is int.MinValue, the
        /// sign bit on its own. SuperSampling has the same value as Super (8), so ToString on that
        /// value may return either name.
        /// </summary>
        public enum InterpolationType
        {
            NearestNeighbor = 1,
            Linear = 2,
            Cubic = 4,
            Super = 8,
            SuperSampling = Super,
            Lanczos = 0x10,
            Smooth = -2147483648
        }

        /// <summary>
        /// Implicitly numbered from 0 (Less) to 4 (Greater), in the order listed.
        /// </summary>
        public enum IppCmpOp
        {
            /// <summary>
            /// src1 &lt; src2. 
            /// </summary>
            ippCmpLess,
            /// <summary>
            /// src1 &lt;= src2. 
            /// </summary>
            ippCmpLessEq,
            /// <summary>
            /// src1 = src2. 
            /// </summary>
            ippCmpEq,
            /// <summary>
            /// src1 &gt;= src2. 
            /// </summary>
            ippCmpGreaterEq,
            /// <summary>
            /// src1 &gt; src2. 
            /// </summary>
            ippCmpGreater,
        }

        /// <summary>
        /// A C# struct without a StructLayout attribute gets sequential layout, so when it is
        /// marshalled the fields are laid out in the order declared here.
        /// </summary>
        public struct IppLibraryVersion
        {
            public int major;
            public int minor;
            public int majorBuild;
            public int build;
            /// <summary>
            /// SizeConst = 4 makes the marshalled field an inline block of exactly four single-byte
            /// elements instead of a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.U1)]
            public byte[] targetCpu;
            public string Name;
            public string Version;
            public string BuildDate;
        }

        /// <summary>
        /// Implicitly numbered 0 to 2, with None as the zero value.
        /// </summary>
        public enum IppHintAlgorithm
        {
            ippAlgHintNone,
            ippAlgHintFast,
            ippAlgHintAccurate,
        }

        /// <summary>
        /// Each value is a single bit (1, 2, 4, 8).
        /// </summary>
        public enum IppFFTNormalization
        {
            /// <summary>
            /// Forward transform is divided by N. 
            /// </summary>
            IPP_FFT_DIV_FWD_BY_N = 1,
            /// <summary>
            /// Inverse transform is divided by N. 
            /// </summary>
            IPP_FFT_DIV_INV_BY_N = 2,
            /// <summary>
            /// Direct and inverse transforms are not divided by N, but the transform is normalized by SQRT(N) for each direction. 
            /// </summary>
            IPP_FFT_DIV_BY_SQRTN = 4,
            /// <summary>
            /// Direct and inverse transforms are not divided by N. 
            /// </summary>
            IPP_FFT_NODIV_BY_ANY = 8,
        }

        /// <summary>
        /// Explicit values 0 to 3, with Inf as 0.
        /// </summary>
        public enum IppiNorm
        {
            ippiNormInf = 0,
            ippiNormL1 = 1,
            ippiNormL2 = 2,
            ippiNormFM = 3
        }

        /// <summary>
        /// Implicitly numbered 0 to 5; the five constant-operand members come before Not.
        /// </summary>
        public enum Logic1Oper
        {
            AndC,
            OrC,
            XorC,
            LShiftC,
            RShiftC,
            Not
        }

        public enum Logic2Oper
        {
            And,
            Or,
            Xor
        }

        /// <summary>
        /// Implicitly numbered 0 to 5, with each Norm variant directly after its plain form.
        /// </summary>
        public enum MatchMethod
        {
            SqDiff,
            SqDiffNorm,
            Corr,
            CorrNorm,
            Coeff,
            CoeffNorm
        }
        /// <summary>
        /// TopLeft is 0 and BottomLeft is 1.
        /// </summary>
        public enum Origin
        {
            TopLeft,
            BottomLeft
        }

        /// <summary>
        /// Nine members numbered 0 to 8, in three groups of Full, Same and Valid.
        /// </summary>
        public enum ProximityMode
        {
            SqrDistanceFull,
            SqrDistanceSame,
            SqrDistanceValid,
            CrossCorrFull,
            CrossCorrSame,
            CrossCorrValid,
            CrossCorrFullLevel,
            CrossCorrSameLevel,
            CrossCorrValidLevel
        }

        /// <summary>
        /// RndZero is 0 and RndNear is 1.
        /// </summary>
        public enum RoundMode
        {
            RndZero,
            RndNear
        }

        /// <summary>
        /// Queue and Distance use the low bits and Border4 and Border8 use 0x40 and 0x80, so a
        /// method flag and a border flag can be OR-ed: Queue | Border8 is 0x81, and ToString gives
        /// "Queue, Border8".
        /// </summary>
        [Flags]
        public enum Segment
        {
            Queue = 1,
            Distance = 2,
            Border4 = 0x40,
            Border8 = 0x80
        }

        /// <summary>
        /// Whole is 0 and the other members are single bits, so HasFlag(Stage.Whole) returns true
        /// for every value.
        /// </summary>
        public enum Stage
        {
            Whole = 0,
            Start = 1,
            End = 2,
            Middle = 4
        }

        /// <summary>
        /// Implicitly numbered 0 to 5, from Min to Sum.
        /// </summary>
        public enum StatsOper
        {
            Min,
            Max,
            MinMax,
            Mean,
            MeanStdDev,
            Sum
        }
    }
}
