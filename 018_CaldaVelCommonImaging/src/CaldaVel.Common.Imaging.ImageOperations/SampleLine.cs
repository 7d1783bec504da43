/*
 * Reads the pixels of an 8-bit image along a straight segment into a reusable one-row FastBitmap,
 * then offers analyses of that row. The instance ExecuteImpl passes its endpoints, and its buffer
 * fields by ref, to the static ExecuteImpl, which sizes the buffer and calls the IPP line-sampling
 * routine. Line, LinePtr, WeightedIndex, CountInRange, MeanInRange and MeanStdDev all read that
 * buffer, so ExecuteImpl must run first. Dispose, or the finalizer, releases the buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOperations
{
    public class SampleLine : ImageOperationBase, IDisposable
    {
        /// <summary>
        /// Endpoints are in pixels relative to the start of the sampled region.
        /// </summary>
        private Point m_Point1;
        private Point m_Point2;

        /// <summary>
        /// A single row kept across runs. m_LineLen is the number of valid samples from the latest
        /// run.
        /// </summary>
        private FastBitmap m_LineBmp;
        private int m_LineLen;

        public SampleLine()
        { }

        public SampleLine(Point pt1, Point pt2)
        {
            m_Point1 = pt1;
            m_Point2 = pt2;
        }

        // This destructor will run only if the Dispose method
        // does not get called.
        ~SampleLine()      
        {
            Dispose();
        }   

        /// <summary>
        /// Releases the sample buffer.
        /// </summary>
        public void Dispose()
        {
            if (m_LineBmp != null)
                m_LineBmp.Dispose();

            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        public Point Point1
        {
            get { return m_Point1; }
            set { m_Point1 = value; }
        }

        public Point Point2
        {
            get { return m_Point2; }
            set { m_Point2 = value; }
        }

        /// <summary>
        /// The getter copies the valid samples into a new array. The setter writes value.Length
        /// bytes from the buffer's start, so value must fit within the buffer's width.
        /// </summary>
        public byte[] Line
        {
            get
            {
                byte[] line = new byte[m_LineLen];
                System.Runtime.InteropServices.Marshal.Copy(m_LineBmp.Bits.Scan0, line, 0, line.Length);
                return line;
            }
            set
            {
                System.Runtime.InteropServices.Marshal.Copy(value, 0, m_LineBmp.Bits.Scan0, value.Length);
            }
        }

        public IntPtr LinePtr
        {
            get { return m_LineBmp.Bits.Scan0; }
        }

        /// <summary>
        /// The mean position of samples equal to 255, rounded by adding half the count. For
        /// example, 255s at 3, 4 and 8 give (15 + 1) / 3 = 5. Returns -1 when there are none.
        /// </summary>
        public int WeightedIndex
        {
            get
            {
                byte[] bLine = Line;
                int total = 0;
                int count = 0;

                for(int x=0;x<m_LineLen;x++)
                {
                    if(bLine[x] == 0xFF)
                    {
                        total += x;
                        count++;
                    }
                }
                int avgIndex = -1;
                if (count != 0)
                    avgIndex = ((total + (count / 2)) / count);
                return avgIndex;
            }
        }

        /// <summary>
        /// Counts samples v with lowerBound &lt;= v &lt;= upperBound over the valid length, using
        /// bounds cast to byte. The count comes back in a one-element array.
        /// </summary>
        public int[] CountInRange(int lowerBound, int upperBound)
        {
            int[] count;
            switch (m_LineBmp.PixelFormat)
            {
                case PixelFormat.Format8bppIndexed:
                    count = new int[1];
                    Ipp.ippiCountInRange_8u_C1R(m_LineBmp.Bits.Scan0, m_LineBmp.Bits.Stride, new System.Drawing.Size(m_LineLen, 1),
                        count, (byte)lowerBound, (byte)upperBound);
                    break;
                default:
                    throw new CaldaVelException("Unsupported pixel type {0} in SampleLine CountInRange method", m_LineBmp.PixelFormat);
            }
            return count;
        }

        /// <summary>
        /// The mean of the samples inside the inclusive range, or 0 when none fall inside (start
        /// stays -1). For example, samples 10, 200 and 250 with range 128..255 give 225.
        /// </summary>
        public double MeanInRange(int lowerBound, int upperBound)
        {
            int total = 0;
            int start = -1;
            int end = 0;
            int count = 0;

            byte[] bLine = Line;

            switch (m_LineBmp.PixelFormat)
            {
                case PixelFormat.Format8bppIndexed:
                    for (int x = 0; x < bLine.Length; x++)
                    {
                        if (bLine[x] >= lowerBound && bLine[x] <= upperBound)
                        {
                            total += bLine[x];
                            count++;
                            if (start == -1)
                                start = x;
                            end = x;
                        }
                    }
                    break;
                default:
                    throw new CaldaVelException("Unsupported pixel type {0} in SampleLine CountInRange method", m_LineBmp.PixelFormat);
            }

            double avg;
            if (start != -1)
                avg = ((double)total / count);
            else
                avg = 0;
            return avg;
        }

        /// <summary>
        /// Treats the valid samples as a lineLen x 1 image and fills the caller's arrays.
        /// </summary>
        public void MeanStdDev(ref double[] mean, ref double[] stdDev)
        {
            CaldaVel.Common.Imaging.ImageOperations.MeanStdDev.ExecuteImpl(m_LineBmp.Bits, null, new System.Drawing.Size(m_LineLen, 1), System.Drawing.Point.Empty, System.Drawing.Point.Empty, null, System.Drawing.Point.Empty, ref mean, ref stdDev);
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
            SampleLine.ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, ref m_LineBmp, ref m_LineLen, m_Point1, m_Point2);
        }

        #endregion

        /// <summary>
        /// lineLen is the longer axis span plus one, so (0,0) to (10,3) gives max(11, 4) = 11.
        /// </summary>
        public static void ExecuteImpl(
            BitmapData source1,
            BitmapData source2,
            System.Drawing.Size sourceSize,
            Point source1Offset,
            Point source2Offset,
            BitmapData result,
            Point resultOffset,
            ref FastBitmap lineBmp,
            ref int lineLen,
            Point pt1,
            Point pt2)
        {
            int w = System.Math.Abs(pt1.X - pt2.X) + 1;
            int h = System.Math.Abs(pt1.Y - pt2.Y) + 1;

            lineLen = System.Math.Max(w, h);

            // An existing buffer is kept if it is wide enough for the new line. Otherwise a new
            // one is made at twice the length, which leaves room for later lines up to that width.
            // A reused buffer keeps the pixel format it was created with.
            if (lineBmp != null && lineLen > lineBmp.Width)
            {
                 lineBmp.Dispose();
                 lineBmp = null;
            }

            // Create a byte array to obtain a single scan line from the image
            if (lineBmp == null)
                lineBmp = new FastBitmap(lineLen * 2, 1, source1.PixelFormat);

            // Get pointer to portion of input image to process
            IntPtr pSource = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);

            switch (source1.PixelFormat)
            {
                case PixelFormat.Format8bppIndexed:
                    // The source pointer already includes source1Offset, sourceSize bounds the
                    // region, and the samples fill the buffer's first row.
                    Ipp.ippiSampleLine_8u_C1R(pSource, source1.Stride, sourceSize, lineBmp.Bits.Scan0, pt1, pt2);
                    break;
                default:
                    throw new CaldaVelException("Unsupported pixel type {0} in SampleLine image operation", source1.PixelFormat);

            }
        }
    }
}
