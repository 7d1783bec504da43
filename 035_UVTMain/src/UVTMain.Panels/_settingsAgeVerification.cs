namespace UVTMain.Panels
{
    /// <summary>
    /// Age verification settings: the age limit and the result given to bearers under it.
    /// </summary>
    public class _settingsAgeVerification : baseSettingPanel
    {
        public _settingsAgeVerification()
        {
            AddCheck("Report bearers under the age limit", "reportOnAgeLimit");
            // The third argument is the spin editor's maximum. A stored value above 150 shows as
            // 150.
            AddNumber("Age limit", "reportAgeLimitValue", 150);
            AddChoice("Report under-age bearers as", "reportAgeAsStatus");
            AddSaveButton();
        }
    }
}
