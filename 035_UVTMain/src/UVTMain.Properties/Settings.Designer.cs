namespace UVTMain.Properties
{
    /// <summary>
    /// Application settings: the names of the settings file and of the transaction history database.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("UVSettings.json")]
        public string SettingsFileName
        {
            get { return ((string)(this["SettingsFileName"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("UVHistory.db")]
        public string HistoryDBFileName
        {
            get { return ((string)(this["HistoryDBFileName"])); }
        }
    }
}
