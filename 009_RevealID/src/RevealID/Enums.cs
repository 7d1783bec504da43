namespace RevealID
{
	/// <summary>
	/// The document event on which the popup window shows while the main window is minimized.
	/// </summary>
	public enum PopupDocumentEvent
	{
		DocumentClassified,
		DocumentCompleted,
		DocumentInserted,
		/// <summary>Show the popup at once, whatever the setting.</summary>
		Now
	}

	/// <summary>
	/// The unit of a grace period (expired and expiring documents).
	/// </summary>
	public enum TimePeriodUnits
	{
		Days,
		Weeks,
		Months,
		Years
	}
}
