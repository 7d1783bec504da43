/*
 * Estimates a content box from the per-column and per-row counts that CountHV produces on an 8-bit
 * image. FindPeaks turns each count profile into up to eight runs ranked by area. ExecuteImpl
 * spans the box from the earliest run start to the farthest run end on each axis. It falls back to
 * the full width or height when the runs are too few or span too little.
 */
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public class FindHorzVertPeaks : ImageOperationBase
	{
		float m_Resolution;
		Rectangle m_EndRect;

		public FindHorzVertPeaks()
		{
		}

		public FindHorzVertPeaks(float resolution)
		{
			m_Resolution = resolution;
		}

		public float Resolution
		{
			get {return m_Resolution;}
			set {m_Resolution = value;}
		}

		public Rectangle EndRect
		{
			get {return m_EndRect;}
			set {m_EndRect = value;}
		}

		#region IImageOperation Members
		
		public override ImageOpOperandsType OperandsType
		{
			get {return ImageOpOperandsType.Unary;}
		}

		public override ImageOpResultType ResultType
		{
			get {return ImageOpResultType.Other;}
		}

		public override ImageOpOperationType OperationType
		{
			get {return ImageOpOperationType.None;}
		}

		public override void ExecuteImpl(
			BitmapData source1	, BitmapData source2	, Size sourceSize			,
			System.Drawing.Point source1Offset  , System.Drawing.Point source2Offset  ,
			BitmapData result, System.Drawing.Point resultOffset)
		{
			ExecuteImpl(
				source1, source2, sourceSize, source1Offset, source2Offset, 
				result, resultOffset,
				m_Resolution,
				out m_EndRect);
		}

		public static void ExecuteImpl(
			BitmapData source1					,
			BitmapData source2					,
			Size sourceSize						,
			System.Drawing.Point source1Offset			,
			System.Drawing.Point source2Offset			,
			BitmapData result					,
			System.Drawing.Point resultOffset			,
			float			resolution				,
			out Rectangle	endRect					)
		{
			PixelFormat pixelFormat = source1.PixelFormat;
			// Rows this close to the top and bottom are left out of the row search: a resolution
			// of 300 gives 15.
			int range = (int)((resolution + 1d) / 20d);
			if (pixelFormat == PixelFormat.Format8bppIndexed)
			{
				endRect = Rectangle.Empty;
				CountHV countHV = new CountHV();
				countHV.Execute(
					source1, source2, sourceSize, source1Offset, source2Offset, 
					result, resultOffset);				
				int[] vCounts = countHV.CountV;
				int[] hCounts = countHV.CountH;
				int nPeakEdges = 4;
				int nHeaderEnv = 8;
				int nVertHeaders = 8;
				int nHorzHeaders = 8;
				Peak [] vPeaks = FindPeaks(vCounts, 0, source1.Width, nVertHeaders, nPeakEdges, nHeaderEnv);
				Peak [] hPeaks = FindPeaks(hCounts, range, source1.Height - range, nHorzHeaders, nPeakEdges, nHeaderEnv);
 
				// A zero-area slot is unused, and since the array is sorted by falling area every
				// later slot is too, so each loop stops at the first one.
				endRect.X = int.MaxValue;
				foreach (Peak vPeak in vPeaks)
				{
					if (vPeak.Area == 0) {break;}
					if (vPeak.Beg < endRect.X)
					{
						endRect.X = vPeak.Beg;
					}
				}
 
				endRect.Y = int.MaxValue;
				foreach (Peak hPeak in hPeaks)
				{
					if (hPeak.Area == 0) {break;}
					if (hPeak.Beg < endRect.Y)
					{
						endRect.Y = hPeak.Beg;
					}
				}
 
				// Width is End minus X with End exclusive: runs at 120..180 and 1900..1960 give X
				// 120 and width 1840.
				endRect.Width = int.MinValue;
				foreach (Peak vPeak in vPeaks)
				{
					if (vPeak.Area == 0) {break;}
					int span = vPeak.End - endRect.X;
					if (span > endRect.Width)
					{
						endRect.Width = span;
					}
				}
 
				endRect.Height = int.MinValue;
				foreach (Peak hPeak in hPeaks)
				{
					if (hPeak.Area == 0) {break;}
					int span = hPeak.End - endRect.Y;
					if (span > endRect.Height)
					{
						endRect.Height = span;
					}
				}
				// With no run at all, X stays int.MaxValue and Width int.MinValue. This test then
				// resets the axis to the whole image, as it also does for a single run or a span
				// shorter than resolution.
				if (vPeaks.Length < 2 || vPeaks[1].Area == 0 || endRect.Width < resolution)
				{
					endRect.X = 0;
					endRect.Width = source1.Width;
				}
				if (hPeaks.Length < 2 || hPeaks[1].Area == 0 || endRect.Height < resolution)
				{
					endRect.Y = 0;
					endRect.Height = source1.Height;
				}
			}
			else
			{
				throw new CaldaVelException(
					"Unsupported pixel type {0} in MeanStdDev image operation", 
					source1.PixelFormat);
			}
		}
 
		/// <summary>
		/// Gathers runs of consecutive entries of at least nPeakMin and sums them into Area. At the
		/// first entry below nPeakMin it keeps the run if its area reaches nAreaMin, inserting it
		/// in descending area order and dropping the smallest. A new run must strictly beat an area
		/// to go ahead of it, so ties keep scan order. A run still open at end is not stored.
		/// </summary>
		private static Peak[] FindPeaks(int[] counts, int beg, int end, int nPeaks, int nPeakMin, int nAreaMin)
		{
			Peak peak;
			Peak[] peaks = new Peak[nPeaks];
			peak.Beg = int.MinValue;
			peak.End = int.MaxValue;
			peak.Area = 0;
			for (int i = beg; i < end; i++)
			{
				if (counts[i] >= nPeakMin)
				{
					if (peak.Beg == int.MinValue)
					{
						peak.Beg = i;
					}
					peak.Area += counts[i];
				}
				else if (peak.Beg != int.MinValue)
				{
					if (peak.Area >= nAreaMin)
					{
						peak.End = i;
						for (int j = 0; j < nPeaks; j++)
						{
							if (peak.Area > peaks[j].Area)
							{
								for (int k = nPeaks - 1; k > j ; k--)
								{
									peaks[k] = peaks[k - 1];
								}
								peaks[j] = peak;
								break;
							}
						}
					}
					peak.Beg = int.MinValue;
					peak.End = int.MaxValue;
					peak.Area = 0;
				}
			}
			return peaks;
		}
		#endregion
 
		/// <summary>
		/// Beg is a run's first index, End the index just past it, and Area the sum of its counts.
		/// </summary>
		private struct Peak
		{
			public int Beg;
			public int End;
			public int Area;
		}
	}
}
