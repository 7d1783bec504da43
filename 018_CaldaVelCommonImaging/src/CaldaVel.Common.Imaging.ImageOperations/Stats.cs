/*
 * Finds the minimum, the maximum or both over a region of an 8-bit indexed or 24-bit RGB image
 * through IPP, and keeps the results on the instance. The instance ExecuteImpl hands its operation
 * and both value arrays by ref to ExecuteImplStatic. That method replaces null arrays with new
 * three-byte arrays, then calls the IPP routine matching the pixel format and operation.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    public class Stats : ImageOperationBase
    {
        /// <summary>
        /// Selects Min, Max or MinMax, defaulting to MinMax.
        /// </summary>
        private Ipp.StatsOper m_Oper = Ipp.StatsOper.MinMax;
        /// <summary>
        /// Value1 receives the minimum for Min and MinMax, and the maximum for Max. Value2 receives
        /// the maximum only for MinMax. A 24-bit source fills three bytes, one per channel in
        /// memory order, which for GDI+ 24bppRgb is blue, green, red.
        /// </summary>
        private byte[] m_Value1 = new byte[3];
        private byte[] m_Value2 = new byte[3];
        
        public Stats()
        { }

        public Stats(Ipp.StatsOper Oper)
        {
            m_Oper = Oper;
        }

        public Ipp.StatsOper Oper
        {
            get { return m_Oper; }
            set { m_Oper = value; }
        }

        public byte[] Value1
        {
            get { return m_Value1; }
            set { m_Value1 = value; }
        }

        public byte[] Value2
        {
            get { return m_Value2; }
            set { m_Value2 = value; }
        }

        #region ImageOperationBase Override

        public override ImageOpOperandsType OperandsType
        {
            get { return ImageOpOperandsType.Unary; }
        }

        public override ImageOpResultType ResultType
        {
            get { return ImageOpResultType.Other; }
        }

        public override ImageOpOperationType OperationType
        {
            get { return ImageOpOperationType.None; }
        }

        public override void ExecuteImpl(
            BitmapData source1,
            BitmapData source2,
            System.Drawing.Size sourceSize,
            Point source1Offset,
            Point source2Offset,
            BitmapData result,
            Point resultOffset)
        {
            // The fields are passed by ref so that a replaced null array stays on the instance.
            Stats.ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, this.Oper, ref m_Value1, ref m_Value2);
        }

        #endregion

        public static void ExecuteImplStatic(
            BitmapData source1,
            BitmapData source2,
            System.Drawing.Size sourceSize,
            Point source1Offset,
            Point source2Offset,
            BitmapData result,
            Point resultOffset,
            Ipp.StatsOper Oper,
            ref byte[] value1,
            ref byte[] value2)
        {
            // Get pointer to portion of input images to process
            IntPtr pSource = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);

            // Only null arrays are replaced, and existing arrays are written in place.
            if (value1 == null)
                value1 = new byte[3];
            if (value2 == null)
                value2 = new byte[3];

            switch (source1.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    // Any operation other than these three leaves the values untouched.
                    switch (Oper)
                    {
                        case Ipp.StatsOper.MinMax:
                            CaldaVel.Common.Imaging.Intel.Ipp.ippiMinMax_8u_C3R(pSource, source1.Stride, sourceSize, value1, value2);
                            break;
                        case Ipp.StatsOper.Min:
                            CaldaVel.Common.Imaging.Intel.Ipp.ippiMin_8u_C3R(pSource, source1.Stride, sourceSize, value1);
                            break;
                        case Ipp.StatsOper.Max:
                            CaldaVel.Common.Imaging.Intel.Ipp.ippiMax_8u_C3R(pSource, source1.Stride, sourceSize, value1);
                            break;
                    }
                    break;
                case PixelFormat.Format8bppIndexed:
                    switch (Oper)
                    {
                        case Ipp.StatsOper.MinMax:
                            // A one-channel source writes only the first element of each array.
                            CaldaVel.Common.Imaging.Intel.Ipp.ippiMinMax_8u_C1R(pSource, source1.Stride, sourceSize, out value1[0], out value2[0]);
                            break;
                        case Ipp.StatsOper.Min:
                            CaldaVel.Common.Imaging.Intel.Ipp.ippiMin_8u_C1R(pSource, source1.Stride, sourceSize, out value1[0]);
                            break;
                        case Ipp.StatsOper.Max:
                            CaldaVel.Common.Imaging.Intel.Ipp.ippiMax_8u_C1R(pSource, source1.Stride, sourceSize, out value1[0]);
                            break;
                    }
                    break;
                default:
                    throw new CaldaVelException("Unsupported pixel type {0} in Stats image operation", source1.PixelFormat);

            }
        }
    }
}
