/*
 * Finds a document's bounding box in a gray image and exposes it as a RectangleM in inches. The
 * constructor reduces the input to an 8bpp image. Execute picks a brightness cut from an iterated
 * histogram threshold and counts pixels at or above it in each row. It takes the rows' weighted
 * spread, trims to where the counts fall below a quarter of their central average, and repeats
 * this for the columns inside that row band. The box is then shrunk by 2 pixels per side and, when
 * it is close to 1230 by 840, its height is snapped to 840.
 */
#region Using directives
using System;
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common;
using CaldaVel.Common.Imaging.Intel;

#endregion


namespace CaldaVel.Common.Imaging.Processing
{
	/// <summary>
	/// Locates the bounding rectangle of a document within a bitmap.
	/// </summary>
	public class DocumentLocate
	{
		/// <summary>
		/// Only 24bpp RGB input, turned into an 8bpp gray copy at the same resolution, and 8bpp
		/// indexed input are kept; an empty bitmap or any other format leaves m_Bmp null, and
		/// Execute then yields RectangleM.Empty.
		/// </summary>
		public DocumentLocate(Bitmap bmp)
		{
			if (bmp.Size.IsEmpty == false)
			{
				if (bmp.PixelFormat == PixelFormat.Format24bppRgb)
				{
					Bitmap bmpT = new Bitmap (bmp.Width, bmp.Height, PixelFormat.Format8bppIndexed);
					bmpT.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);
					IppNET.RGBToGray(bmp, bmpT, Rectangle.Empty);
					m_Bmp = bmpT;
				}
				else if (bmp.PixelFormat == PixelFormat.Format8bppIndexed)
				{
					m_Bmp = bmp;
				}
			}
		}

		public void Execute()
		{
			if (m_Bmp == null || m_Bmp.Size.IsEmpty)
			{
				m_RectM = RectangleM.Empty;
			}
			else
			{
				// Starts from the full-image rectangle, which stays as the result if either early
				// return for zero weight below is taken.
				m_RectM = new RectangleM(new Rectangle(Point.Empty, m_Bmp.Size),
												m_Bmp.HorizontalResolution, Measure.ResolutionUnit.Inch);

				int[] hist = IppNET.Histogram(m_Bmp, Rectangle.Empty);


				int edgeThreshold = HistIterThreshold(hist);

				int bottomMean = HistMean(hist, 0, edgeThreshold);
				int topMean = HistMean(hist, edgeThreshold, 256);
				// The pixel cut is the midpoint of the dark-class mean and the histogram
				// threshold: bottomMean 40 and edgeThreshold 120 give (40 + 120 + 1) / 2 = 80.
				int leftEdgeThreshold  = (bottomMean + edgeThreshold + 1) / 2;

                Log.Internal("IdentifyDevice: DocumentPresent,  Locate Threshold,  bottom = {0},  Middle = {1},  Top = {2},  Use = {3}",
                        bottomMean, edgeThreshold, topMean, leftEdgeThreshold);

				int[] rowLengths = new int[m_Bmp.Height];
				int[] colLengths = new int[m_Bmp.Width];

				Rectangle rect = new Rectangle(0, 0, m_Bmp.Width, 1);

				#region Find rows (count, weight, and weight squared)
				double weightRowSum = 0;
				double weightRowCenterSum = 0;
				double weightRowSquaredSum = 0;
				while (rect.Y < m_Bmp.Height)
				{
					int[] lenArr = new int[1];
					IppNET.CountInRange(m_Bmp, rect, lenArr, (byte)leftEdgeThreshold, byte.MaxValue);

					weightRowSum += lenArr[0];
					weightRowCenterSum += lenArr[0] * rect.Y;
					weightRowSquaredSum += (double)lenArr[0] * rect.Y * rect.Y;

					rowLengths[rect.Y] = lenArr[0];
					rect.Y++;
				}
				#endregion

				#region Calculate center/radius of documeent
				if (weightRowSum == 0)
				{
					Log.Warning("DocumentLocate: Unable to calculate weight mean and standard deviation " +
									"of the rows (threshold={0})", leftEdgeThreshold);
					return;
				}

				double rowMean = weightRowCenterSum / weightRowSum;
				// Weighted mean and standard deviation of the row index, each row weighted by its
				// count from CountInRange.
				double rowStdDev = Math.Sqrt(weightRowSquaredSum / weightRowSum - rowMean * rowMean);

				int rowMeanMinus = (int)(rowMean - rowStdDev + .5);
				if (rowMeanMinus < 0) rowMeanMinus = 0;

				int rowMeanPlus = (int)(rowMean + rowStdDev + .5);
				if (rowMeanPlus > (m_Bmp.Height - 1)) rowMeanPlus = (m_Bmp.Height - 1);

				int rowThreshold = 0;
				int i;
				for (i = rowMeanMinus; i <= rowMeanPlus; i++)
				{
					rowThreshold += rowLengths[i];
				}
				// The edge level is a quarter of the average count over rows within one standard
				// deviation of the mean, in integer division: rows 300 to 700 totalling 401,000
				// give 401,000 / 401 / 4 = 250.
				rowThreshold = rowThreshold / (rowMeanPlus - rowMeanMinus + 1) / 4;


				// Walks up from the mean row to the first row under the level, which becomes the
				// top; if there is none, the top is row 0.
				for (i = (int)(rowMean - .5); i >= 0; i--)
				{
					if (rowLengths[i] < rowThreshold)
					{
						 rect.Y = i;
						 break;
					}
				}
				if (i < 0)
					rect.Y = 0;

				// Walks down to the first row under the level and includes that row in the height;
				// running off the end extends the height to the bitmap bottom.
				for (i = (int)(rowMean + .5); i < m_Bmp.Height; i++)
				{
					if (rowLengths[i] < rowThreshold)
					{
						rect.Height = i - rect.Y + 1;
						break;
					}
				}
				if (i == m_Bmp.Height)
				{
					rect.Height = m_Bmp.Height - rect.Y;
				}
				#endregion


				// Y and Height keep the band just found, so each one-pixel-wide column below is
				// counted only inside that band.
				rect.X = 0;
				rect.Width = 1;

				#region Find cols (count, weight, and weight squared)
				double weightColSum, weightColCenterSum, weightColSquaredSum;
				weightColSum = weightColCenterSum = weightColSquaredSum = 0;
				while (rect.X < m_Bmp.Width)
				{
					int[] lenArr = new int[1];
					IppNET.CountInRange(m_Bmp, rect, lenArr, (byte)leftEdgeThreshold, byte.MaxValue);

					weightColSum += lenArr[0];
					weightColCenterSum += lenArr[0] * rect.X;
					weightColSquaredSum += (double)lenArr[0] * rect.X * rect.X;

					colLengths[rect.X] = lenArr[0];
					rect.X++;
				}
				#endregion

				#region Calculate center/radius of document
				if (weightColSum == 0)
				{
					Log.Warning("DocumentLocate: Unable to calculate weight mean and standard deviation " +
									"of the columns (threshold={0})", leftEdgeThreshold);
					return;
				}

				double colMean = weightColCenterSum / weightColSum;
				double colStdDev = Math.Sqrt(weightColSquaredSum / weightColSum - colMean * colMean);

				int colMeanMinus = (int)(colMean - colStdDev + .5);
				if (colMeanMinus < 0) colMeanMinus = 0;

				int colMeanPlus = (int)(colMean + colStdDev + .5);
				if (colMeanPlus > (m_Bmp.Width - 1)) colMeanPlus = (m_Bmp.Width - 1);

				rowThreshold = 0;
				for (int x = colMeanMinus; x <= colMeanPlus; x++)
				{
					rowThreshold += colLengths[x];
				}
				rowThreshold = rowThreshold / (colMeanPlus - colMeanMinus + 1) / 4;

				for (i = (int)(colMean - .5); i >= 0; i--)
				{
					if (colLengths[i] < rowThreshold)
					{
						 rect.X = i;
						 break;
					}
				}
				if (i < 0)
					rect.X = 0;

				for (i = (int)(colMean + .5); i < m_Bmp.Width; i++)
				{
					if (colLengths[i] < rowThreshold)
					{
						rect.Width = i - rect.X + 1;
						break;
					}
				}
				if (i == m_Bmp.Width)
				{
					rect.Width = m_Bmp.Width - rect.X;
				}
				#endregion

				// Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero; the
				// whole bitmap is used then.
				if (rect.IsEmpty)
				{
					rect.Size = m_Bmp.Size;
				}
				
				#region Adjust
				else
				{
					rect.X = rect.X + 2;
					rect.Y = rect.Y + 2;
					rect.Width = rect.Width - 4;
					rect.Height = rect.Height - 4;

					const float DELTA = 123;
					const float HeightDelta = 84;
					const float NormalizedWidthPixels = 1230;
					const float NormalizedHeightPixels = 840;

					float diffWidth = Math.Abs(rect.Width - NormalizedWidthPixels);
					float diffHeight = Math.Abs(rect.Height - NormalizedHeightPixels);

					// A box within 123 pixels of 1230 wide and 84 of 840 high gets height 840 with
					// its bottom edge kept: 1200 by 850 at Y 100 becomes Y 110, height 840. A
					// negative Y is pinned to 0 and the height capped at the bitmap height.
					if ((diffWidth < DELTA) && (diffHeight < HeightDelta))
					{
						rect.Y = rect.Bottom - (int)(NormalizedHeightPixels + .5F);
						if (rect.Y < 0)
						{
							rect.Y = 0;
							rect.Height = Math.Min((int)(NormalizedHeightPixels + .5f), m_Bmp.Height);
						}
						else
							rect.Height = (int)(NormalizedHeightPixels + .5f);
					}
				}
				#endregion

				RectangleM rectM = new RectangleM(rect, m_Bmp.HorizontalResolution, Measure.ResolutionUnit.Inch);

				m_RectM = rectM;
			}
		}

		public RectangleM RectangleM
		{
			get { return m_RectM; }
		}

		#region Private methods
		/// <summary>
		/// Weighted mean of bins beg through end - 1, rounded half up; returns beg when those bins
		/// are all zero.
		/// </summary>
		private static int HistMean(int[] hist, int beg, int end)
		{
			double dSum1 = 0.0, dSum2 = 0.0;
			for (int i = beg; i < end; i++)
			{
				dSum1 += hist[i];
				dSum2 += (double)hist[i] * i;
			}

			if (dSum1 == 0)
				return beg;

			return (int)((dSum2 / dSum1) + .5);
		}

		private static int HistMeanIter(int[] hist, int threshold)
		{
			int beg = HistMean(hist, 0, threshold);
			int end = HistMean(hist, threshold, 256);
			return (beg + end + 1) / 2;
		}

		/// <summary>
		/// Starts at the global mean and keeps replacing the threshold with the midpoint of the
		/// means below and above it until it stops changing; a global mean of 0 returns 0 at once.
		/// </summary>
		private static int HistIterThreshold(int[] hist)
		{
			int oldT = 0;
			int newT = HistMean(hist, 0, 256);


			while (oldT != newT)
			{
				oldT = newT;
				newT = HistMeanIter(hist, oldT);
			}

			return newT;
		}

		#endregion

		#region Private members
		/// <summary>
		/// The original bitmap which has been converted to Format8bppIndexed if it was originally in Format24bppRgb format.
		/// </summary>
		private Bitmap m_Bmp;

		private RectangleM m_RectM;



		#endregion    
	}
}
