using System;
using CaldaVel.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using Region = CaldaVel.MiteTia.DocumentLibrary.Region;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// Settings of a pattern match processor (<see cref="PatternMatchLocator"/>, <see cref="PatternMatchValidator"/>,
	/// <see cref="PatternMatchAuthenticator"/>, <see cref="LocationComparer"/>), read from the library processor settings.
	/// </summary>
	internal sealed class PatternMatcherInfo
	{
		/// <summary>
		/// Values missing from settings take the defaults shown. Region and pattern have no
		/// default, and PatternMatcher.Execute checks them for null.
		/// </summary>
		public PatternMatcherInfo(ISettingCollection settings)
		{
			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}
			Region = settings.Get<Region>("region");
			Pattern = settings.Get<PatternImage>("pattern");
			Resolution = settings.Get<float>("resolution", -1);
			Angle = settings.Get<double>("angle", 0.0);
			// PatternMatcher raises values below 1 to 1.
			MaxCount = settings.Get<int>("maxCount", 1);
			// Score divides by this value. A threshold of 0 or less makes Score depend only on
			// whether the best score is positive.
			MatchThreshold = settings.Get<double>("matchThreshold", 0.7);
			BlackPercent = settings.Get<float>("blackPercent", 0);
			WhitePercent = settings.Get<float>("whitePercent", 0);
			CombineScores = settings.Get<bool>("combineScores", true);
			MinResolution = settings.Get<int>("minResolution", 0);
			MaxResolution = settings.Get<int>("maxResolution", 0);
			// The scorer reads its own parameters from the same settings collection.
			Scorer = new ChiSquaredScoringModelCalculator(settings);
		}

		/// <summary>The region searched for the pattern.</summary>
		public Region Region { get; private set; }

		/// <summary>The pattern image looked for.</summary>
		public PatternImage Pattern { get; private set; }

		/// <summary>Resolution (dpi) at which the match runs; -1 matches at the lower resolution of the two images.</summary>
		public float Resolution { get; private set; }

		/// <summary>Rotation (degrees) applied to the pattern before the search.</summary>
		public double Angle { get; private set; }

		/// <summary>Number of matches kept.</summary>
		public int MaxCount { get; private set; }

		/// <summary>Lowest match score (0 to 1) that counts as a match.</summary>
		public double MatchThreshold { get; private set; }

		/// <summary>
		/// This is passed unchanged to the pattern match operation as BlackPct. The default is 0.
		/// </summary>
		public float BlackPercent { get; private set; }

		/// <summary>
		/// This is passed unchanged to the pattern match operation as WhitePct. The default is 0.
		/// </summary>
		public float WhitePercent { get; private set; }

		/// <summary>Whether the match score and the difference score are combined.</summary>
		public bool CombineScores { get; private set; }

		/// <summary>Lowest image resolution (dpi) at which a conditional pattern match runs; 0 for none.</summary>
		public int MinResolution { get; private set; }

		/// <summary>Highest image resolution (dpi) at which a conditional pattern match runs; 0 for none.</summary>
		public int MaxResolution { get; private set; }

		/// <summary>Turns the raw score into z-scores.</summary>
		public ChiSquaredScoringModelCalculator Scorer { get; private set; }
	}
}
