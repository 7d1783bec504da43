namespace CaldaVel.Common.Windows
{
	/// <summary>
	/// Handler of the highlight region events.
	/// </summary>
	public delegate void HighlightRegionEventHandler(object sender, HighlightRegionEventArgs e);
}
