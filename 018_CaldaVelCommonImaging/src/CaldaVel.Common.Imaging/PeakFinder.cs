using System;
using System.Collections;

namespace CaldaVel.Common.Imaging
{


public class PeakFinder
{

#region Methods (4) 

// Public methods (2) 

	public static Peak[] FindPeaks(int[] a, int beg, int end, int nmax, int mode, int thresh, int wobble)
	{
		// RS_peaks returns peaks and valleys in scan order, already filtered. Only the peaks (Type
		// 1) are kept below.
		ArrayList peakList = RS_peaks(a, beg, end, thresh, wobble);

		// The peaks are counted first so the result array has exactly the right size. Valleys are
		// dropped.
		int numPeaks = 0;
		foreach (Peak tmpPeak in peakList)
		{
			if (tmpPeak.Type == 1)
			{
				numPeaks += 1;
			}
		}

		Peak[] peaks = new Peak[numPeaks];
		int count = 0;
		foreach (Peak tmpPeak in peakList)
		{
			if (tmpPeak.Type == 1)
			{
				peaks[count++] = tmpPeak;
			}
		}

		// The order comes from Peak's own comparison, not from the index order of the scan.
		Array.Sort(peaks);
		return peaks;
	}

	/// <summary>
	/// Moving average over 2 * halfWindowWidth + 1 bins, using integer division. halfWindowWidth
	/// must be 0 or more so that each window holds bin i and count is never zero. Example: for
	/// {0,3,6,9} with half-width 1, bin 0 is (0+3)/2 = 1 without wrap and (9+0+3)/3 = 4 with wrap.
	/// </summary>
	public static int[] SmoothHistogram(int[] histogram, int halfWindowWidth, bool wrap)
	{
		int[] tmpHist = new int[histogram.Length];

		int sum = 0;
		int count = 0;
		for (int i = 0; i < histogram.Length; i++)
		{
			sum = 0;
			count = 0;
			for (int j = i - halfWindowWidth;
				j <= i + halfWindowWidth;
				j++)
			{
				int idx = j;
				if (wrap)
				{
					// Only one shift is applied, so halfWindowWidth must not exceed the histogram
					// length.
					if (idx < 0) { idx = histogram.Length + idx; }
					if (idx >= histogram.Length) { idx -= histogram.Length; }
				}
				else if (idx < 0 || idx >= histogram.Length)
					continue;
				
				sum += histogram[idx];
				count++;
			}
			tmpHist[i] = sum/count;
		}
		return tmpHist;
	}

	// Private methods (2) 

	private static ArrayList RS_peaks(int[] a, int beg, int end, int thresh, int wobble)
	{
		int i;
		ArrayList peakList = new ArrayList();
		int count = 0;

		if (beg > end)
		{
			int tmp = beg;
			beg = end;
			end = tmp;
		}

		////////////////////////////////////////////////////////
		// set initial climb direction
		////////////////////////////////////////////////////////
		int climb = 0;
		count = 0; // indexes peaks/valleys
		i = beg;
		// Starting at 0, the direction is taken from the last element, which treats the array as
		// circular. Elsewhere a[beg+1] must exist.
		if (i == 0)
		{
			if (a[0] < a[a.Length-1])
			{
				climb = -1; // a found valley
			}
			else if (a[0] > a[a.Length-1])
			{
				climb = 1; // a found peak
			}
			else
				climb = 0;
		}
		else if (a[i] < a[i+1])
		{
			climb = -1; // valley (start with a valley)
		}
		else if (a[i] > a[i+1])
		{
			// something increasing and must end in a valley
			climb = 1; // continue
		}
		else
			climb = 0;
		
		i = beg;

		// Each step reads a[i + 1], so end must be at most a.Length - 1. Equal neighbours change
		// nothing, so a flat top is recorded at its last sample.
		while (i < end)
		{
			if (climb > 0)
			{ // search for peaks now
				// A peak is recorded where the next sample drops, so i is the top of the rise.
				if (a[i] > a[i + 1])
				{
					// aha...found a peak
					Peak peak = new Peak();
					peak.Value = a[i];
					peak.Index = i;
					peak.Type = 1;
					peakList.Add(peak);
					count++;
					climb = -1;
				}
			}
			else if (climb < 0)
			{ // search for valleys now
				if (a[i] < a[i + 1])
				{
					// aha...found a valley
					Peak valley = new Peak();
					valley.Value = a[i];
					valley.Index = i;
					valley.Type = -1;
					peakList.Add(valley);
					count++;
					climb = 1;
				}
			}
			else // climb = 0 don't know what is going on yet...
			{
				// With no direction yet, the first change decides: a drop records a peak and a
				// rise records a valley. After that the list alternates.
				if (a[i] > a[i + 1])
				{ // must be something increasing...so now search for peaks
					Peak peak = new Peak();
					peak.Value = a[i];
					peak.Index = i;
					peak.Type = 1;
					peakList.Add(peak);
					count++;
					climb = -1;
				}
				else if (a[i] < a[i + 1])
				{ // something decreasing...must be valley...look for valleys now
					Peak valley = new Peak();
					valley.Value = a[i];
					valley.Index = i;
					valley.Type = -1;
					peakList.Add(valley);
					count++;
					climb = 1;
				}
			}
			i++;
		}
		
		// apply simple filter to strip out bad peaks
		// keep if peak sufficiently higher than either left or right neighbor
		peakList = RS_filter_peaks(peakList, thresh, wobble);
		return peakList;
	}
	

	

	private static ArrayList RS_filter_peaks(ArrayList peakList, int thresh, int wobble)
	{
		int i;
		ArrayList badPeaks = new ArrayList();
		// The last entry is never marked or tested, so it always survives the filter.
		int lastIndex = peakList.Count - 1;

		for (i = 0; i < lastIndex; i++)
		{ // remove peaks & valleys that do not satisfy conditions
			((Peak)peakList[i]).Status = 1;
		}

		for (i = 0; i < lastIndex; i++)
		{
			Peak tmpPeak = (Peak)peakList[i];
			Peak nextPeak = (Peak)peakList[i + 1];
			
			if (tmpPeak.Status == 1)
			{
				if (tmpPeak.Type == 1)
				{
					if (tmpPeak.Value < thresh)
					{
						badPeaks.Add(tmpPeak);
					}
					else if ((tmpPeak.Value - nextPeak.Value) <= wobble)
					{
						if (i != 0)
						{
							badPeaks.Add(tmpPeak);
						}
						if (i+2 < lastIndex)
						{
							if (((Peak)peakList[i+2]).Value > tmpPeak.Value)
								badPeaks.Add(tmpPeak);
							else
								badPeaks.Add(tmpPeak);
						}
						
					}
				}
				else if (tmpPeak.Type == -1)
				{
					if ((nextPeak.Value - tmpPeak.Value) <= wobble)
					{
						if (i != 0)
						{
							badPeaks.Add(tmpPeak);
						}
						if (i+2 < lastIndex)
						{
							if (((Peak)peakList[i+2]).Value < tmpPeak.Value)
								badPeaks.Add(tmpPeak);
							else
								badPeaks.Add(tmpPeak);
						}
					}
				}
			}
		}
		// Removal waits until after the scan so that i and i + 1 stay valid during it. Removing an
		// entry that is already gone does nothing, so an entry listed twice is harmless.
		foreach(Peak badPeak in badPeaks)
		{
			peakList.Remove(badPeak);
		}
		return peakList;
	}

#endregion Methods 

#region Constructors (1) 

	public PeakFinder()
	{
	}

#endregion Constructors 
}
}
