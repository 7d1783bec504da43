using System;
using System.Collections;
using System.Drawing;
using CaldaVel.Common;
using CaldaVel.Common.Imaging.ImageOperations;
using CaldaVel.MiteTia.DocumentLibrary;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// Looks for the pattern image of a <see cref="PatternMatcherInfo"/> in a region of the document with the
	/// imaging pattern match operation, and keeps the best match and the values the audit records.
	/// </summary>
	internal sealed class PatternMatcher
	{
		/// <summary>
		/// Score of the match against the threshold: 1 when the best match reaches the threshold, else the
		/// best match score divided by the threshold.
		/// </summary>
		public float Score { get; private set; }

		/// <summary>Location and size of the best match within the region.</summary>
		public Rectangle Roi { get; private set; }

		/// <summary>
		/// This is the z-score of the best match score at the region's resolution and device.
		/// NormalizedZScore is the same call with the normalization flag set.
		/// </summary>
		public double? ZScore { get; private set; }

		public double? NormalizedZScore { get; private set; }

		/// <summary>
		/// Audit values are held as object so each can be recorded with its own type. Execute
		/// always sets AuditGradientResult to null.
		/// </summary>
		public object AuditOrientation { get; private set; }
		public object AuditMatchThreshold { get; private set; }
		public object AuditMatchCount { get; private set; }
		public object AuditMedian { get; private set; }
		public object AuditScore { get; private set; }
		public object AuditRawScore { get; private set; }
		public object AuditDiffScore { get; private set; }
		public object AuditNormalResult { get; private set; }
		public object AuditGradientResult { get; private set; }

		/// <summary>
		/// Runs the match.
		/// </summary>
		/// <param name="info">The settings of the processor.</param>
		/// <param name="document">The document holding the region.</param>
		/// <param name="libraryDocument">The library document the processor belongs to.</param>
		/// <returns><b>false</b> when the region or the pattern is not available, so nothing was matched.</returns>
		public bool Execute(PatternMatcherInfo info, IDocument document, DocumentLibrary.Document libraryDocument)
		{
			// Both settings are required. A false result leaves every result at its default: empty
			// Roi, Score 0, and null z-scores and audit values.
			if (info.Region == null || info.Pattern == null)
			{
				Log.Warning("PatternMatcher: processor has no region or pattern");
				return false;
			}
			DocumentRegion region = document.GetRegion(info.Region);
			if (region == null || region.Bitmap == null)
			{
				Log.Debug("PatternMatcher: region {0} not available", info.Region.Name);
				return false;
			}

			// The pattern bitmap is disposed at the end of this block, after the match has run on
			// it.
			using (Bitmap pattern = info.Pattern.GetBitmap())
			{
				PatternMatch match = new PatternMatch();
				match.MatchList = new ArrayList();
				match.Angle = info.Angle;
				// A MaxCount below 1 is raised to 1, so at least one match is always requested.
				match.MaxCount = Math.Max(1, info.MaxCount);
				match.Thresh = info.MatchThreshold;
				match.BlackPct = info.BlackPercent;
				match.WhitePct = info.WhitePercent;
				match.CombineScores = info.CombineScores;
				match.Dpi0 = info.Resolution;
				// The region's bitmap is read and matched under the region's lock, so its
				// resolution and the searched pixels come from the same bitmap.
				lock (region)
				{
					match.Dpi1 = region.Bitmap.HorizontalResolution;
					match.Dpi2 = pattern.HorizontalResolution;
					Bitmap result = null;
					match.Execute(region.Bitmap, pattern, ref result);
					// The operation's output image is not used, so it is disposed at once.
					if (result != null) result.Dispose();
				}

				PatternMatchResult best = match.BestMatch;
				Roi = best.Rect;
				// Example with threshold 0.7: a best score of 0.56 gives 0.8, and 0.9 is capped at
				// 1. With a threshold of 0 or less, any positive score gives 1, else 0.
				Score = (float)(info.MatchThreshold > 0 ? Math.Min(1.0, best.Score / info.MatchThreshold) : (best.Score > 0 ? 1.0 : 0.0));
				// The z-scores use the region bitmap's resolution, not the match resolution Dpi0.
				ZScore = info.Scorer.CalculateZScore(best.Score, region.Bitmap.HorizontalResolution, document.DeviceInfo, false);
				NormalizedZScore = info.Scorer.CalculateZScore(best.Score, region.Bitmap.HorizontalResolution, document.DeviceInfo, true);

				AuditOrientation = info.Angle;
				AuditMatchThreshold = info.MatchThreshold;
				AuditMatchCount = match.MatchList.Count;
				AuditMedian = match.MedianMatch;
				AuditScore = best.Score;
				AuditRawScore = best.RawScore;
				AuditDiffScore = best.DiffScore;
				AuditNormalResult = Score;
				AuditGradientResult = null;
				Log.Debug("PatternMatcher: region {0} best score {1} at {2}", info.Region.Name, best.Score, best.Rect);
			}
			return true;
		}
	}
}
