/*
 * Holds pixel statistics for one image sample together with the limits they are judged against,
 * and reports whether each statistic passes. Callers assign Mean, Min, Max and StdDev, and
 * LoadConfigData fills the limits from configuration tags with fallback defaults. The validity
 * checks compare the two, and LogResults and SaveConfigData both emit the same three result lines,
 * marking the failing ones as warnings.
 */
using System;

using CaldaVel.Common;

namespace CaldaVel.MiteTia.Devices
{
	/// <summary>
	/// Quality measurements.
	/// </summary>
	public class QualityMetric : IConfigurable
	{
		#region Elements
		/// <summary>
		/// The statistics stay at zero until assigned, so with default limits a fresh instance
		/// fails: |0 - 240| is not below 4, and Min 0 is below 192.
		/// </summary>
		private double m_Mean;
		private int m_Min;
		private int m_Max;
		private double m_StdDev;

		private int m_MinLimit;
		private int m_MaxLimit;

		private int m_MeanTarget;
		private int m_MeanLimit;
		
		private double m_StdDevLimit;
		#endregion // Elements

		#region Tags
		private const string MeanTargetTag = "meanTarget";
		private const string MeanLimitTag = "meanLimit";
		
		private const string MinLimitTag = "minLimit";
		private const string MaxLimitTag = "maxLimit";
		
		private const string StdDevLimitTag = "stddevLimit";
		#endregion // Tags

		#region Default
		private const int DefaultMeanTarget = 240;
		private const int DefaultMeanLimit = 4;

		private const int DefaultMinLimit = 192;
		private const int DefaultMaxLimit = 255;

		private const int DefaultStdDevLimit = 32;
		#endregion // Default

		public QualityMetric()
		{}

		#region Image Statistics
		/// <summary>
		/// Mean of pixels values tested
		/// </summary>
		public double Mean
		{
			get{ return m_Mean; }
			set{ m_Mean = value; }
		}

		/// <summary>
		/// Min of pixels values tested
		/// </summary>
		public int Min
		{
			get{ return m_Min; }
			set{ m_Min = value; }
		}

		/// <summary>
		/// Max of pixels values tested
		/// </summary>
		public int Max
		{
			get{ return m_Max; }
			set{ m_Max = value; }
		}

		/// <summary>
		/// Std Deviation of pixels values tested
		/// </summary>
		public double StdDev
		{
			get{ return m_StdDev; }
			set{ m_StdDev = value; }
		}
		#endregion // Image Statistics
		
		#region Limits
		public int MeanTarget
		{ 
			get{ return m_MeanTarget; }
			set{ m_MeanTarget = value; }
		}

		public int MeanLimit
		{ 
			get{ return m_MeanLimit; }
			set{ m_MeanLimit = value; }
		}
		
		/// <summary>
		/// Minimum vaule of pixel allowed 
		/// </summary>
		public int MinLimit
		{
			get{ return m_MinLimit; }
			set{ m_MinLimit = value; }
		}

		/// <summary>
		/// Maximu vaule of pixel allowed 
		/// </summary>
		public int MaxLimit
		{
			get{ return m_MaxLimit; }
			set{ m_MaxLimit = value; }
		}

		/// <summary>
		/// Standard Deviation of the pixles allowed
		/// </summary>
		public double StdDevLimit
		{
			get{ return m_StdDevLimit; }
			set{ m_StdDevLimit = value; }
		}
		#endregion

		#region Validity Checks
		/// <summary>
		/// The comparison is strict: with target 240 and limit 4 the mean must lie strictly between
		/// 236 and 244, so a mean of exactly 244.0 fails.
		/// </summary>
		public bool MeanIsValid
		{
			get{ return Math.Abs(Mean - MeanTarget) < MeanLimit; }
		}

		/// <summary>
		/// Both bounds are inclusive, so the defaults accept a Min of exactly 192 and a Max of
		/// exactly 255.
		/// </summary>
		public bool MinIsValid
		{
			get{ return Min >= MinLimit; }
		}

		public bool MaxIsValid
		{
			get{ return Max <= MaxLimit; }
		}

		public bool StdDevIsValid
		{
			get{ return StdDev <= StdDevLimit; }
		}

		/// <summary>
		/// True only when all four checks pass; &amp;&amp; stops at the first check that fails.
		/// </summary>
		public bool IsValid
		{
			get{ return MeanIsValid
					&& MinIsValid
					&& MaxIsValid
					&& StdDevIsValid;
			}
		}

		/// <summary>
		/// Log the result of this quality measurement collection
		/// </summary>
		public void LogResults()
		{
			// SaveConfigData rebuilds these three strings with identical formats, so a format
			// change has to be made in both places.
			string meanString = string.Format("    Mean Target = {0}, Mean Limit = {1} : Mean = {2}", MeanTarget, MeanLimit, Mean);
			string minMaxString = string.Format("    Min Limit = {0} : Min = {1}, Max = {2}, Max Limit = {3}", MinLimit, Min, Max, MaxLimit);
			string stdDevString = string.Format("    StdDev Limit = {0} : StdDev = {1}", StdDevLimit, StdDev);

			if (MeanIsValid)
				Log.Info(meanString);
			else
				Log.Warning(meanString);

			// Min and Max share one log line, which becomes a warning if either bound fails.
			if (MinIsValid && MaxIsValid)
				Log.Info(minMaxString);
			else
				Log.Warning(minMaxString);

			if (StdDevIsValid)
				Log.Info(stdDevString);
			else
				Log.Warning(stdDevString);
		}
		#endregion // Validity Checks

		#region IConfigurable Members
		public void LoadConfigData(ConfigurationNode qualityMetricNode)
		{
			MeanTarget = qualityMetricNode.GetInt32(MeanTargetTag, DefaultMeanTarget);
			MeanLimit = qualityMetricNode.GetInt32(MeanLimitTag, DefaultMeanLimit);
			MinLimit = qualityMetricNode.GetInt32(MinLimitTag, DefaultMinLimit);
			MaxLimit = qualityMetricNode.GetInt32(MaxLimitTag, DefaultMaxLimit);
			// The limit is read as an integer, so the double StdDevLimit only ever receives a
			// whole number from configuration.
			StdDevLimit = qualityMetricNode.GetInt32(StdDevLimitTag, DefaultStdDevLimit);

			Log.Info("                    Mean  Target = {0}", MeanTarget);
			Log.Info("                    Mean   Limit = {0}", MeanLimit);
			Log.Info("                    Min    Limit = {0}", MinLimit);
			Log.Info("                    Max    Limit = {0}", MaxLimit);
			Log.Info("                    StdDev Limit = {0}", StdDevLimit);
		}

		/// <summary>
		/// Writes the formatted result lines under Mean, MinMax and StdDev rather than the limit
		/// tags that LoadConfigData reads. Each line gets a "Warning: " prefix when its check
		/// fails.
		/// </summary>
		public void SaveConfigData(ConfigurationNode node)
		{
			String warning = "Warning: ";
			string meanString = string.Format("    Mean Target = {0}, Mean Limit = {1} : Mean = {2}", MeanTarget, MeanLimit, Mean);
			string minMaxString = string.Format("    Min Limit = {0} : Min = {1}, Max = {2}, Max Limit = {3}", MinLimit, Min, Max, MaxLimit);
			string stdDevString = string.Format("    StdDev Limit = {0} : StdDev = {1}", StdDevLimit, StdDev);

			if (!MeanIsValid)
				meanString = warning + meanString;

			node.AddValue("Mean", meanString);
			
			if (!MinIsValid || !MaxIsValid)
				minMaxString = warning + minMaxString;

			node.AddValue("MinMax", minMaxString);

			if (!StdDevIsValid)
				stdDevString = warning +  stdDevString;

			node.AddValue("StdDev", stdDevString);
		}
		#endregion // IConfigurable
	}
}
