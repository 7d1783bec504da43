namespace CaldaVel.MiteTia.DemoApplication
{
	/// <summary>
	/// Application options that are not user settings.
	/// </summary>
	public class AppSettings
	{
		/// <summary>
		/// Whether a document's "Check 3M Confirm Material" alert is shown in a message box when it completes.
		/// </summary>
		public bool ConfirmWarningEnabled { get; set; }
	}
}
