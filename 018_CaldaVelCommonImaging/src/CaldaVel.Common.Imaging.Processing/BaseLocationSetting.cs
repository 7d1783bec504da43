/*
 * Holds a ratio and a byte threshold for each of the four document edges and moves them to and
 * from a ConfigurationNode. Ratios are stored as they are, while thresholds are kept as bytes in
 * memory but written to configuration as fractions of 255. A half step is added to each fraction
 * so that loading truncates back to the same byte. Values only change through the int constructor
 * or LoadConfigData, because every property is read-only.
 */
using CaldaVel.Common;

namespace CaldaVel.Common.Imaging.Processing
{
	/// <summary>
	/// Holds the edge ratio and threshold settings used to locate a document.
	/// </summary>
	public class BaseLocationSetting : IConfigurable
	{
		#region Constants
		private const double DefaultLeftEdgeRatio = .5;
		private const byte DefaultLeftEdgeThreshold = 168;	//  .66 * 255
		private const double DefaultRightEdgeRatio = .5;
		private const byte DefaultRightEdgeThreshold = 84;	//  .33 * 255
		private const double DefaultTopEdgeRatio = .5;
		private const byte DefaultTopEdgeThreshold = 168;	//  .66 * 255
		private const double DefaultBottomEdgeRatio = .5;
		private const byte DefaultBottomEdgeThreshold = 84;	//  .33 * 255
		#endregion


		#region Constructor
		/// <summary>
		/// Leaves every ratio and threshold at zero until LoadConfigData runs; the int overload is
		/// the one that applies the defaults.
		/// </summary>
		public BaseLocationSetting()
		{
		}
        /// <summary>
        /// The argument is never read; it only selects this overload, which fills all eight fields
        /// from the default constants.
        /// </summary>
        public BaseLocationSetting(int i)
        {
            m_LeftEdgeRatio = DefaultLeftEdgeRatio;
            m_LeftEdgeThreshold = DefaultLeftEdgeThreshold;

            m_RightEdgeRatio = DefaultRightEdgeRatio;
            m_RightEdgeThreshold = DefaultRightEdgeThreshold;

            m_TopEdgeRatio = DefaultTopEdgeRatio;
            m_TopEdgeThreshold = DefaultTopEdgeThreshold;

            m_BottomEdgeRatio = DefaultBottomEdgeRatio;
            m_BottomEdgeThreshold = DefaultBottomEdgeThreshold;
        } 
		#endregion


		#region Public properties
		/// <summary>
		/// Read-only accessors; callers cannot change a setting except by reloading configuration.
		/// </summary>
		public double LeftEdgeRatio
		{ get { return m_LeftEdgeRatio; } }

		public byte LeftEdgeThreshold
		{ get { return m_LeftEdgeThreshold; } }

		public double RightEdgeRatio
		{ get { return m_RightEdgeRatio; } }

		public byte RightEdgeThreshold
		{ get { return m_RightEdgeThreshold; } }

	

		public double TopEdgeRatio
		{ get { return m_TopEdgeRatio; } }

		public byte TopEdgeThreshold
		{ get { return m_TopEdgeThreshold; } }


		public double BottomEdgeRatio
		{ get { return m_BottomEdgeRatio; } }

		public byte BottomEdgeThreshold
		{ get { return m_BottomEdgeThreshold; } }

	
		#endregion


		#region IConfigurable Members
		public void LoadConfigData(ConfigurationNode node)
		{
			const string leftEdgeRatioTag = "leftEdgeRatio";
			const string leftEdgeThresholdTag = "leftEdgeThreshold";

			const string rightEdgeRatioTag = "rightEdgeRatio";
			const string rightEdgeThresholdTag = "rightEdgeThreshold";

			const string topEdgeRatioTag = "topEdgeRatio";
			const string topEdgeThresholdTag = "topEdgeThreshold";

			const string bottomEdgeRatioTag = "bottomEdgeRatio";
			const string bottomEdgeThresholdTag = "bottomEdgeThreshold";


			m_LeftEdgeRatio = node.GetDouble(leftEdgeRatioTag, DefaultLeftEdgeRatio);
			// The configured value is a fraction of 255 and is scaled back here, then truncated to
			// a byte. The default is passed as (168 + 0.5) / 255, so 255 times it gives 168.5,
			// which truncates to 168; without the half step, rounding error could give 167.999 and
			// drop to 167.
			m_LeftEdgeThreshold = (byte) (byte.MaxValue * node.GetDouble(leftEdgeThresholdTag, (DefaultLeftEdgeThreshold + 0.5) / byte.MaxValue));

			m_RightEdgeRatio = node.GetDouble(rightEdgeRatioTag, DefaultRightEdgeRatio);
			m_RightEdgeThreshold = (byte) (byte.MaxValue * node.GetDouble(rightEdgeThresholdTag, (DefaultRightEdgeThreshold + 0.5) / byte.MaxValue));

			m_TopEdgeRatio = node.GetDouble(topEdgeRatioTag, DefaultTopEdgeRatio);
			m_TopEdgeThreshold = (byte) (byte.MaxValue * node.GetDouble(topEdgeThresholdTag, (DefaultTopEdgeThreshold + 0.5) / byte.MaxValue));

			m_BottomEdgeRatio = node.GetDouble(bottomEdgeRatioTag, DefaultBottomEdgeRatio);
            m_BottomEdgeThreshold = (byte)(byte.MaxValue * node.GetDouble(bottomEdgeThresholdTag, (DefaultBottomEdgeThreshold + 0.5) / byte.MaxValue));

			Log.Info("Base location setting:");
		} 

		public void SaveConfigData(ConfigurationNode node)
		{
			node.AddValue("leftEdgeRatio", m_LeftEdgeRatio);
			// Writes the same half-step fraction that LoadConfigData expects, so a threshold of 84
			// is stored as 84.5 / 255 and loads back as 84.
			node.AddValue("leftEdgeThreshold", (m_LeftEdgeThreshold + 0.5) / byte.MaxValue);

			node.AddValue("rightEdgeRatio", m_RightEdgeRatio);
			node.AddValue("rightEdgeThreshold", (m_RightEdgeThreshold + 0.5) / byte.MaxValue);

			node.AddValue("topEdgeRatio", m_TopEdgeRatio);
			node.AddValue("topEdgeThreshold", (m_TopEdgeThreshold + 0.5) / byte.MaxValue);

			node.AddValue("bottomEdgeRatio", m_BottomEdgeRatio);
			node.AddValue("bottomEdgeThreshold", (m_BottomEdgeThreshold + 0.5) / byte.MaxValue);
		}

		#endregion


		#region Private fields
		private double m_LeftEdgeRatio;
		private byte m_LeftEdgeThreshold;
		private double m_RightEdgeRatio;
		private byte m_RightEdgeThreshold;
		private double m_TopEdgeRatio;
		private byte m_TopEdgeThreshold;
		private double m_BottomEdgeRatio;
		private byte m_BottomEdgeThreshold;
		#endregion
	}
}
