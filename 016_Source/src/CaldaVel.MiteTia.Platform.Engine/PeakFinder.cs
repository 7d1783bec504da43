/*
 * Finds local maxima and minima in an integer array such as a histogram. FindPeaks calls RS_peaks,
 * which walks the range and records each point where the direction of change flips, plus the right
 * end. RS_filter_peaks then removes points that fail the threshold and wobble tests. FindPeaks
 * returns the remaining points sorted by value from highest to lowest. SmoothHistogram is a
 * separate moving-average helper.
 */
using System;
using System.Collections;

namespace CaldaVel.MiteTia.Platform.Engine
{
	internal sealed class PeakFinder
	{
		#region Constructor(s)

		public PeakFinder()
		{
		}

		#endregion


		#region Public Methods

		public static Peak[] FindPeaks(int[] a, int beg, int end, int nmax, int mode, int thresh, int wobble)
		{
			ArrayList peakList;
			Peak[] peaks;

			peakList = RS_peaks(a, beg, end, thresh, wobble);
			peaks = new Peak[peakList.Count];
			int i = 0;
			foreach (Peak p in peakList)
			{
				peaks[i++] = p;
			}
			// Sorting ascending and then reversing puts the largest Value first, whether that
			// point is a peak or a valley.
			Array.Sort(peaks);
			Array.Reverse(peaks);
			return peaks;
		}

		#endregion


		#region Private Methods

		/// <summary>
		/// beg and end are swapped if given reversed. The code reads a[beg + 1] and a[end], so the
		/// range needs at least two valid elements.
		/// </summary>
		private static ArrayList RS_peaks(int[] a, int beg, int end, int thresh, int wobble)
		{
			int i;
			int count;
			int bias;

			ArrayList peakList = new ArrayList();

			if (beg > end)
			{
				int swap = beg;
				beg = end;
				end = swap;
			}

			bias = 0;
			count = 0;
			i = beg;
			// define left end candidate as peak or valley
			if (a[i] < a[i + 1])
				bias = -1;
			else if (a[i] > a[i + 1])
				bias = 1;
			else
				bias = 0;

			// Each flip in direction records the point just before the flip. For {1,3,2,4} the
			// loop records a valley at 0, a peak at 1 and a valley at 2. Equal neighbours record
			// nothing, so flat runs are skipped.
			for (i = beg; i < end; i++)
			{
				if (bias > 0)
				{
					if (a[i] > a[i + 1])
					{
						Peak peak = new Peak();
						peak.Value = a[i];
						peak.Index = i;
						peak.Type = 1;
						peakList.Add(peak);
						count++;
						bias = -1;
					}
				}
				else if (bias < 0)
				{
					if (a[i] < a[i + 1])
					{
						Peak peak = new Peak();
						peak.Value = a[i];
						peak.Index = i;
						peak.Type = -1;
						peakList.Add(peak);
						count++;
						bias = 1;
					}
				}
				else if (a[i] > a[i + 1])
				{
					Peak peak = new Peak();
					peak.Value = a[i];
					peak.Index = i;
					peak.Type = 1;
					peakList.Add(peak);
					count++;
					bias = -1;
				}
				else if (a[i] < a[i + 1])
				{
					Peak peak = new Peak();
					peak.Value = a[i];
					peak.Index = i;
					peak.Type = -1;
					peakList.Add(peak);
					count++;
					bias = 1;
				}
			}

			// define right end as peak or valley
			if (a[i - 1] < a[i])
			{
				Peak peak = new Peak();
				peak.Value = a[i];
				peak.Index = i;
				peak.Type = 1;
				peakList.Add(peak);
				count++;
				bias = -1;
			}
			else if (a[i - 1] > a[i])
			{
				Peak peak = new Peak();
				peak.Value = a[i];
				peak.Index = i;
				peak.Type = -1;
				peakList.Add(peak);
				count++;
				bias = 1;
			}
			else if (bias > 1)
			{
				Peak peak = new Peak();
				peak.Value = a[i];
				peak.Index = i;
				peak.Type = 1;
				peakList.Add(peak);
				count++;
				bias = -1;
			}
			else if (bias < 1)
			{
				Peak peak = new Peak();
				peak.Value = a[i];
				peak.Index = i;
				peak.Type = -1;
				peakList.Add(peak);
				count++;
				bias = 1;
			}
			else
			{
				bias = 0;
				Peak peak = new Peak();
				peak.Value = a[i];
				peak.Index = i;
				peak.Type = 0;
				peakList.Add(peak);
				count++;
			}

			peakList = RS_filter_peaks(peakList, thresh, wobble);

			return peakList;
		}

		private static ArrayList RS_filter_peaks(ArrayList peakList, int thresh, int wobble)
		{
			int i;

			ArrayList filteredPeakList = new ArrayList();

			// The last entry, which is the right end, is never marked, tested or removed.
			int nPeaks = peakList.Count - 1;

			// mark all as good peaks
			for (i = 0; i < nPeaks; i++)
			{
				((Peak)peakList[i]).Status = 1; /* eligible */
			}

			// Each point is judged against its original next neighbour, because removals happen
			// only after this loop. With thresh 2 and wobble 1 on the example, the peak 3 drops by
			// only 1 to the valley 2 and is removed. The result keeps the values 1, 2 and 4, which
			// FindPeaks returns as 4, 2, 1.
			for (i = 0; i < nPeaks; i++)
			{
				Peak p1 = (Peak)peakList[i];
				Peak p2 = (Peak)peakList[i + 1];
				if (p1.Status == 1)
				{
					if (p1.Type == 1)
					{
						// The threshold applies only to peaks: any peak below thresh is removed.
						if (p1.Value < thresh)
						{
							filteredPeakList.Add(p1);
						}
						else if ((p1.Value - p2.Value) <= wobble)
						{
							/* apply more stringent hysteresis test */
							if (i != 0)
							{
								filteredPeakList.Add(p1);
							}
							if ((i + 2) < nPeaks)
							{
								if (((Peak)peakList[i + 2]).Value > p1.Value)
								{
									filteredPeakList.Add(p1);
								}
								else
								{
									filteredPeakList.Add(p1);
								}
							}
						}
					}
					else if (p1.Type == -1)
					{
						// Valleys have no threshold test; they are removed only when the rise to
						// the next point is within wobble.
						if ((p2.Value - p1.Value) <= wobble)
						{
							/* apply more stringent hysteresis test */
							if (i != 0)
							{
								filteredPeakList.Add(p1);
							}
							if ((i + 2) < nPeaks)
							{
								if (((Peak)peakList[i + 2]).Value < p1.Value)
								{
									filteredPeakList.Add(p1);
								}
								else
								{
									filteredPeakList.Add(p1);
								}
							}
						}
					}
				}
			}

			foreach (Peak peak in filteredPeakList)
			{
				peakList.Remove(peak);
			}

			return peakList;
		}

		/// <summary>
		/// Replaces each bin with the integer average of the 2 * halfWindowWidth + 1 bins around
		/// it. For {0,3,6} with a half-width of 1, the result is {1,3,4} without wrap, because the
		/// edges average only two bins, and {3,3,3} with wrap. halfWindowWidth must be at least 0
		/// so that binCount is never zero. With wrap, only one correction is applied to each index,
		/// so the half-width must not exceed the array length.
		/// </summary>
		public static int[] SmoothHistogram(int[] histogram, int halfWindowWidth, bool wrap)
		{
			int[] resultHistogram = new int[histogram.Length];

			int accumulator = 0;
			int binCount = 0;
			for (int i = 0; i < histogram.Length; i++)
			{
				accumulator = 0;
				binCount = 0;
				for (int c = i - halfWindowWidth; c <= i + halfWindowWidth; c++)
				{
					int index = c;
					if (wrap == true)
					{
						if (index < 0)
						{
							index = histogram.Length + index;
						}
						if (index >= histogram.Length)
						{
							index = index - histogram.Length;
						}
					}
					else if (index < 0 || index >= histogram.Length)
					{
						continue;
					}
					accumulator += histogram[index];
					binCount++;
				}
				resultHistogram[i] = accumulator / binCount;
			}


			return resultHistogram;
		}

		#endregion
	}
}
