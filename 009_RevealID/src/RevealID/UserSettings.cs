namespace RevealID
{
	/// <summary>
	/// The per-user settings that the UserSetting binding extension binds to.
	/// </summary>
	public sealed class UserSettings : global::System.Configuration.ApplicationSettingsBase
	{
		private static UserSettings defaultInstance = ((UserSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new UserSettings())));

		public static UserSettings Default
		{
			get { return defaultInstance; }
		}
	}
}
