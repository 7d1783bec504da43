using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// The Erosion filter algorithm removes the outside blurriness or rough edges of an image
	/// </summary>
	internal sealed class ErosionFilterInfo
	{
		// locals
		int m_ErosionFactor = 3;

		/// <summary>
		/// Create an instance and populate from the settings
		/// </summary>
		public ErosionFilterInfo(ISettingCollection settings)
		{
			// With no settings the factor stays 3, meaning erosion with a 3x3 mask. The current
			// value is also passed to Get as its fallback.
			if (settings != null)
			{
				m_ErosionFactor = settings.Get<int>("erosionFactor", m_ErosionFactor);
			}
		}

		#region Properties

		/// <summary>
		/// Erosion factor
		/// </summary>
		public int ErosionFactor
		{
			get { return m_ErosionFactor; }
		}

		#endregion
	}
}
