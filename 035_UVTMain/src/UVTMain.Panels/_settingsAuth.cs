namespace UVTMain.Panels
{
    /// <summary>
    /// Authentication settings: sensitivity, how Attention results are reported, whether passed tests are listed.
    /// </summary>
    public class _settingsAuth : baseSettingPanel
    {
        public _settingsAuth()
        {
            // Sensitivity goes up to 2. Choices list the names of the property's enum.
            AddNumber("Authentication sensitivity", "authenticationSensitivity", 2);
            AddChoice("Report Attention results as", "reportAttentionResultsAsPassOrFail");
            AddCheck("Show passed tests in the details", "showPassAuthInDetails");
            AddSaveButton();
        }
    }
}
