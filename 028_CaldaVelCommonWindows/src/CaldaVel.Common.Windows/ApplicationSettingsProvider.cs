namespace CaldaVel.Common.Windows
{
	/// <summary>
	/// Settings provider of the desktop programs (the system tray): the application's user settings,
	/// kept in the same per-application file store as <see cref="LocalFileSystemSettingsProvider"/>.
	/// </summary>
	public class ApplicationSettingsProvider : LocalFileSystemSettingsProvider
	{
	}
}
