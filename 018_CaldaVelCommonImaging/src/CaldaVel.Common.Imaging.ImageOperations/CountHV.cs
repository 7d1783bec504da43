/*
 * Builds horizontal and vertical profiles of an 8-bit image. For each row (CountH) and each column
 * (CountV), it counts pixels whose value lies in LowerBound..UpperBound, divides that count by
 * RunCount's measure of how many runs the line holds, and then smooths the profile with Filter.
 * ExecuteImpl passes the instance's bounds, and its arrays by ref, to the static method, which may
 * replace the arrays, so results are read from CountH and CountV afterwards. Slope is a separate
 * helper that gives first differences of a profile.
 */
namespace CaldaVel.Common.Imaging.ImageOperations {
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Text;

	using CaldaVel.Common;
	using CaldaVel.Common.Imaging;
	using CaldaVel.Common.Imaging.Intel;

	/// <summary>
	/// Horizontal and Vertical long runs counter. Implementation for 8-bit images.
	/// </summary>
	public class CountHV : ImageOperationBase {
		private int[]				m_CountH;				// The counts array in the Horizontal direction
		private int[]				m_CountV;				// The counts array in the Vertical direction
		/// <summary>
		/// No property sets this field, so ExecuteImpl computes both profiles on every run.
		/// </summary>
		private Intel.Ipp.Axis		m_Axis					= Intel.Ipp.Axis.Both;
		/// <summary>
		/// Inclusive bounds for the IPP in-range count. They are cast to byte, so a value outside
		/// 0..255 wraps, for example 256 becomes 0.
		/// </summary>
		private int					m_LowerBound			= 128;
		private int					m_UpperBound			= 255;

		public CountHV() { }

		public int LowerBound {
			get { return m_LowerBound; }
			set { m_LowerBound = value; }
		}
		public int UpperBound {
			get { return m_UpperBound; }
			set { m_UpperBound = value; }
		}
		public int[] CountH {
			get { return m_CountH; }
			set { m_CountH = value; }
		}
		public int[] CountV {
			get { return m_CountV; }
			set { m_CountV = value; }
		}

		#region properties
		public override ImageOpOperandsType		OperandsType { get { return ImageOpOperandsType.Unary; } }
		public override ImageOpResultType		ResultType { get { return ImageOpResultType.Other; } }
		public override ImageOpOperationType	OperationType { get { return ImageOpOperationType.None; } }
		#endregion

		/// <summary>
		/// Applies 1-2-1 weights divided by 4, with integer truncation, and forces both ends to 0.
		/// Example: [4,8,4,0] gives [0,6,4,0]. An empty array throws IndexOutOfRangeException at
		/// result[0].
		/// </summary>
		public static int[] Filter(int[] counts) {
			int				length;
			int[]			result;

			length							= counts.Length;
			result							= new int[length];
			result[0]	= 0;
			result[counts.Length-1] = 0;
			for (int i=1; i< counts.Length-1; i++) {
				result[i]		= (counts[i-1]+counts[i]+counts[i]+counts[i+1])/4;
			}
			return result;
		}
		/// <summary>
		/// Each element becomes its difference from the previous one, and the first is 0. Example:
		/// [3,5,4] gives [0,2,-1]. An empty array throws at result[0].
		/// </summary>
		public static int[] Slope(int[] counts) {
			int				length;
			int[]			result;

			length							= counts.Length;
			result							= new int[length];
			result[0]	= 0;
			for (int i=1; i< counts.Length; i++) {
				result[i]		= counts[i]-counts[i-1];
			}
			return result;
		}
		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
			ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, m_Axis, m_LowerBound, m_UpperBound, ref m_CountH, ref m_CountV);
		}

		public static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset, Intel.Ipp.Axis axis, int lowerBound, int upperBound, ref int[] countH, ref int[] countV) {
			Size				size;
			int					length;
			int					countLength;
			int[]				counts;
			int					runCount;

			// Profiles cover the full source1 width and height starting at source1Offset, not
			// sourceSize. counts has one slot per byte of a pixel, which is one for 8-bit, to
			// receive the IPP per-channel count.
			countLength				= source1.Height;
			length					= source1.Width;
			counts					= new int[FastBitmap.PixelsToBytes(1, source1.PixelFormat)];

			// 0 == horizontal axis which means the height is looped on
			if (axis == Intel.Ipp.Axis.Both || axis == Intel.Ipp.Axis.Horizontal) {
				// The array is reused when its length matches, but Filter below replaces it with a
				// new array in either case.
				if (countH == null || countH.Length != countLength) {
					countH					= new int[countLength];
				}

				size					= new Size(length, 1);
				for (int y=0; y<countLength; y++) {
					switch (source1.PixelFormat) {
						case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
						{
							IntPtr				sourcePtr			= FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y+y);

							Intel.Ipp.ippiCountInRange_8u_C1R(sourcePtr, source1.Stride, size, counts, (byte) lowerBound, (byte) upperBound);
							countH[y]				= counts[0];

							// RunCount is at least 1, so the division below cannot be by zero, and
							// adding runCount/2 rounds to nearest. Example: count 10 with runCount
							// 4 gives (10+2)/4 = 3.
							runCount				= RunCount(sourcePtr, length);

							// Average out the long runs
							countH[y]				= (countH[y]+runCount/2) / runCount;
						} break;

						default:
							throw new CaldaVelException("Unsupported pixel type {0} in CountHV Horizontal image operation", source1.PixelFormat);
					}
				}
				// Filter the counts
				countH									= Filter(countH);
			}

			if (axis == Intel.Ipp.Axis.Both || axis == Intel.Ipp.Axis.Vertical) {
				if (countV == null || countV.Length != length) {
					countV									= new int[source1.Width];
				}
				// A region 1 pixel wide and height rows tall, read with the image stride, makes
				// the IPP count walk down column x.
				size									= new Size(1, countLength);
				// Column pixels are a stride apart, so RunCount is not given the image pointer. It
				// reads countLength consecutive bytes from LinePtr after the SampleLine from (x,0)
				// to (x,height-1) is executed.
				SampleLine			line				= new SampleLine();
				for (int x=0; x<length; x++) {
					switch (source1.PixelFormat) {
						case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
							Intel.Ipp.ippiCountInRange_8u_C1R(FastBitmap.GetPointer(source1, source1Offset.X+x, source1Offset.Y), source1.Stride, size, counts, (byte) lowerBound, (byte) upperBound);
							countV[x]				= counts[0];

							line.Point1				= new Point(x, 0);
							line.Point2				= new Point(x, countLength-1);
							line.Execute(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);
							runCount				= RunCount(line.LinePtr, countLength);

							// Average out the long runs
							countV[x]				= (countV[x]+runCount/2) / runCount;
							break;

						default:
							throw new CaldaVelException("Unsupported pixel type {0} in CountHV Vertical image operation", source1.PixelFormat);
					}
				}
				// Filter the counts
				countV									= Filter(countV);
			}
		}

		/// <summary>
		/// Counts the number of large runs in an image line. A simple counting scheme
		/// where the number of runs is halved, rounded up.
		/// </summary>
		private unsafe static int RunCount(IntPtr sourcePtr, int width) {
			int				runCount;

			// Runs of equal consecutive bytes are counted starting from 1, then halved rounding
			// up. Example: 0,0,255,255,0 has 3 runs and gives (3+1)/2 = 2. A uniform line gives 1,
			// so the result never drops below 1 when width is at least 1.
			runCount				= 1;
			byte*			scanPixel		= (byte*) sourcePtr;

			byte			oldPixel		= *scanPixel;
			for (int x=1; x<width; x++) {
				if (scanPixel[x] != oldPixel) {
					runCount++;
					oldPixel				= scanPixel[x];
				}
			}
			runCount				= (runCount+1)/2;

			return runCount;
		}
	}
}
