/*
 * Builds a one-dimensional gray-level profile of an image: the mean intensity of each column or of
 * each row, optionally box-smoothed, plus its discrete slope. ExecuteImpl passes the instance
 * settings to the static ExecuteImplStatic, which writes the arrays back by ref into the Data and
 * Slope properties. 24-bit color input is first converted into a temporary 8-bit bitmap with
 * ColorToGray, while 8-bit input is averaged in place. After averaging, SmoothHistogram runs when
 * the radius is positive, then SlopeHistogram always runs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using CaldaVel.Common.Imaging.Intel;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	/// <summary>
	/// Image operation whose output is the Data and Slope arrays rather than pixels in the result
	/// bitmap.
	/// </summary>
	public class HistHV : ImageOperationBase
	{
		#region default Procedures

		/// <summary>
		/// Reports a single-input operation: only source1 is read.
		/// </summary>
		public override ImageOpOperandsType OperandsType
		{
			get	{ return ImageOpOperandsType.Unary; }
		}

		/// <summary>
		/// Reports that the result is not an image; callers read Data and Slope.
		/// </summary>
		public override ImageOpResultType ResultType
		{
			get	{ return ImageOpResultType.Other; }
		}

		public override ImageOpOperationType OperationType
		{
			get { return ImageOpOperationType.None; }
		}

		#endregion

		public HistHV()
		{			
		}
        /// <summary>
        /// Selects the axis: ByCols gives one value per column, ByRows gives one per row. Any other
        /// mode leaves Data and Slope untouched.
        /// </summary>
        private Ipp.HistMode m_HistMode = Ipp.HistMode.ByCols;
		public Ipp.HistMode HistMode
		{
			get	{	return m_HistMode; }
			set { m_HistMode = value; }
		}
        /// <summary>
        /// Half width of the smoothing window. The window spans 2*radius+1 entries, and zero or a
        /// negative value skips smoothing.
        /// </summary>
        private int m_SmoothRadius;
        public int SmoothRadius
        {
            get { return m_SmoothRadius; }
            set { m_SmoothRadius = value; }
        }
        /// <summary>
        /// When true, smoothing treats the profile as circular, so windows at either end borrow
        /// entries from the opposite end.
        /// </summary>
        private bool m_Wrap = true;
        public bool Wrap
        {
            get { return m_Wrap; }
            set { m_Wrap = value; }
        }
        /// <summary>
        /// Profile of truncated mean gray levels, one per column or row. It is reused across calls
        /// when its length already matches the image dimension.
        /// </summary>
        private int[] m_Data;
        public int[] Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }
        /// <summary>
        /// Per-entry slope of Data, replaced on every execution.
        /// </summary>
        private int[] m_Slope;
        public int[] Slope
        {
            get { return m_Slope; }
            set { m_Slope = value; }
        }

		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
		{
            // The fields are passed by ref so the arrays allocated or replaced by the static
            // method are stored back on this instance.
            ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, m_HistMode, m_SmoothRadius, m_Wrap, ref m_Data, ref m_Slope);
		}

        /// <summary>
        /// Static core so the profile can be computed without an instance. The data and slope
        /// parameters are both input buffers and outputs.
        /// </summary>
        public static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, Ipp.HistMode histmode, int smoothradius, bool wrap, ref int[] data, ref int[] slope)
        {
            double mean;
            if (histmode == Ipp.HistMode.ByCols)
            {
                // create or resize Data array
                if (data == null)
                {
                    // One entry per column of the full source bitmap.
                    data = new int[source1.Width];
                }
                else if (data.Length != source1.Width)
                {
                    data = null;
                    data = new int[source1.Width];
                }
                // create or resize Slope array
                if (slope == null)
                {
                    slope = new int[source1.Width];
                }
                else if (slope.Length < source1.Width)
                {
                    slope = null;
                    slope = new int[source1.Width];
                }
                // Only 24-bit RGB and 8-bit indexed sources are handled. Any other format throws.
                switch (source1.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        {
                            // The 8-bit temporary has the same size as the source, so ColorToGray
                            // can write the gray image at the same offset.
                            FastBitmap temp = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
                            BitmapData tempdata = temp.Bits;
                            Point temporigin = source1Offset;
                            IntPtr tempPointer = FastBitmap.GetPointer(tempdata, source1Offset.X, source1Offset.Y);
                            ColorToGray colortogray = new ColorToGray();
                            colortogray.ExecuteImpl(source1, null, sourceSize, source1Offset, Point.Empty, tempdata, temporigin);
                            for (int c = 0; c < temp.Width; c++)
                            {
                                IntPtr p = FastBitmap.GetPointer(temp.Bits, c, temporigin.Y);
                                System.Drawing.Size roisize = new System.Drawing.Size(1, sourceSize.Height);
                                // The ROI is one pixel wide and sourceSize.Height rows tall.
                                // Passing the stride lets IPP step down the column, so mean is
                                // that column's average.
                                Ipp.ippiMean_8u_C1R(p, tempdata.Stride, roisize, out mean);
                                // The cast truncates: a mean of 127.9 is stored as 127.
                                data[c] = (int)mean;
                            }
                            if (smoothradius > 0)
                            {
                                data = SmoothHistogram(data, smoothradius, wrap);
                            }
                            slope = SlopeHistogram(data);
                            // The temporary bitmap is released once the profile is built. It is
                            // not disposed if an exception occurs before this line.
                            temp.Dispose();
                        } break;
                    case PixelFormat.Format8bppIndexed:
                        {
                            for (int c = 0; c < source1.Width; c++)
                            {
                                IntPtr p = FastBitmap.GetPointer(source1, c, source1Offset.Y);
                                System.Drawing.Size roisize = new System.Drawing.Size(1, sourceSize.Height);
                                // The column ROI is read directly from the source at
                                // source1Offset.Y, with no intermediate copy.
                                Ipp.ippiMean_8u_C1R(p, source1.Stride, roisize, out mean);
                                data[c] = (int)mean;
                            }
                            if (smoothradius > 0)
                            {
                                data = SmoothHistogram(data, smoothradius, wrap);
                            }
                            slope = SlopeHistogram(data);
                        } break;
                    default:
                        // The pixel format is inserted into the message through its format
                        // argument.
                        throw new CaldaVelException("Unsupported pixel type {0} in HistHV image operation", new object[] { source1.PixelFormat });
                }
            }
            else if (histmode == Ipp.HistMode.ByRows)
            {
                // create or resize Data array
                if (data == null)
                {
                    // One entry per row of the full source bitmap.
                    data = new int[source1.Height];
                }
                else if (data.Length != source1.Height)
                {
                    data = null;
                    data = new int[source1.Height];
                }
                // create or resize Slope array
                if (slope == null)
                {
                    slope = new int[source1.Height];
                }
                else if (slope.Length < source1.Height)
                {
                    slope = null;
                    slope = new int[source1.Height];
                }
                switch (source1.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        {
                            FastBitmap temp = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
                            BitmapData tempdata = temp.Bits;
                            Point temporigin = source1Offset;
                            IntPtr tempPointer = FastBitmap.GetPointer(tempdata, source1Offset.X, source1Offset.Y);
                            ColorToGray colortogray = new ColorToGray();
                            // The whole source is converted with zero offsets, so the gray image
                            // lines up pixel for pixel with source1.
                            colortogray.ExecuteImpl(source1, null, new Size(source1.Width, source1.Height), Point.Empty, Point.Empty, tempdata, Point.Empty);
                            for (int r = 0; r < temp.Height; r++)
                            {
                                IntPtr p = FastBitmap.GetPointer(temp.Bits, source1Offset.X, r);
                                // The ROI is one row of sourceSize.Width pixels starting at
                                // source1Offset.X, giving that row's average.
                                System.Drawing.Size roisize = new System.Drawing.Size(sourceSize.Width, 1);
                                Ipp.ippiMean_8u_C1R(p, tempdata.Stride, roisize, out mean);
                                data[r] = (int)mean;
                            }
                            if (smoothradius > 0)
                            {
                                data = SmoothHistogram(data, smoothradius, wrap);
                            }
                            slope = SlopeHistogram(data);
                            temp.Dispose();
                        } break;
                    case PixelFormat.Format8bppIndexed:
                        {
                            for (int r = 0; r < source1.Height; r++)
                            {
                                IntPtr p = FastBitmap.GetPointer(source1, source1Offset.X, r);
                                System.Drawing.Size roisize = new System.Drawing.Size(sourceSize.Width, 1);
                                Ipp.ippiMean_8u_C1R(p, source1.Stride, roisize, out mean);
                                data[r] = (int)mean;
                            }
                            if (smoothradius > 0)
                            {
                                data = SmoothHistogram(data, smoothradius, wrap);
                            }
                            slope = SlopeHistogram(data);
                        } break;
                    default:
                        throw new CaldaVelException("Unsupported pixel type {0} in HistHV image operation", new object[] { source1.PixelFormat });
                }
            } 
        }

        /// <summary>
        /// Box filter that returns a new array of integer window averages. For example, with
        /// [10,20,30,40] and radius 1, entry 0 averages 40, 10 and 20 to give 23 when wrapping, but
        /// averages only 10 and 20 to give 15 without wrapping.
        /// </summary>
        public static int[] SmoothHistogram(int[] histogram, int halfWindowWidth, bool wrap)
        {
            int[] smoothedhist = new int[histogram.Length];

            int sum = 0;
            int count = 0;
            for (int i = 0; i < histogram.Length; i++)
            {
                sum = 0;
                count = 0;
                // The window covers 2*halfWindowWidth+1 positions centred on i.
                for (int j = i - halfWindowWidth; j <= i + halfWindowWidth; j++)
                {
                    int k = j;
                    if (wrap)
                    {
                        // A single shift of one length brings an index just past either end back
                        // into range. This covers windows no wider than the array.
                        if (k < 0)
                        {
                            k = histogram.Length + k;
                        }
                        if (k >= histogram.Length)
                        {
                            k = k - histogram.Length;
                        }
                    }
                    else
                    {
                        if ((k < 0) || (k >= histogram.Length))
                        {
                            // Positions outside the array are skipped without being counted, so
                            // edge windows average fewer entries.
                            continue;
                        }
                    }
                    sum += histogram[k];
                    count++;
                }
                // Integer division truncates the average. Position i itself is always in range, so
                // count is at least 1.
                smoothedhist[i] = (sum / count);
            }
            return smoothedhist;
        }

        /// <summary>
        /// Discrete derivative of a profile that needs at least two entries. The ends use one-sided
        /// differences and interior points use a central difference halved. For [10,20,40], the
        /// result is [10,15,20].
        /// </summary>
        public static int[] SlopeHistogram(int[] histogram)
        {
            int[] slopehist = new int[histogram.Length];
            slopehist[0] = histogram[1] - histogram[0];
            slopehist[histogram.Length - 1] = histogram[histogram.Length - 1] - histogram[histogram.Length - 2];
            for (int i = 1; i < histogram.Length - 1; i++)
            {
                // Halving the two-step difference keeps interior slopes on the same per-entry
                // scale as the end differences. Integer division truncates toward zero.
                slopehist[i] = (histogram[i + 1] - histogram[i - 1]) / 2;
            }
            return slopehist;
        }

    }
}
