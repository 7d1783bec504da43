using System;

namespace CaldaVel.Common.Windows
{
	/// <summary>
	/// Argument class for highlight events.
	/// </summary>
	public class HighlightRegionEventArgs : EventArgs
	{
		/// <summary>
		/// Region which is highlight.
		/// </summary>
		private HighlightRegion m_HighlightRegion;
		/// <summary>
		/// Constructor for highlight events argument.
		/// </summary>
		public HighlightRegionEventArgs(HighlightRegion region)
		{
			// A null region is rejected here, so handlers can read HighlightRegion without a null
			// check.
			if (region == null)
			{
				throw new ArgumentException("Argument can not be null.");
			}
			m_HighlightRegion = region;
		}
		/// <summary>
		/// Property for the highlight region.
		/// </summary>
		public HighlightRegion HighlightRegion
		{
			// Read-only, so the region never changes after construction.
			get { return m_HighlightRegion; }
		}
	}
}
