namespace UVTMain.Panels
{
    /// <summary>
    /// Display settings: the fields shown on the results page.
    /// </summary>
    public class _settingsDisplay : baseSettingPanel
    {
        public _settingsDisplay()
        {
            // There is one check box per non-zero flag. The results page reads these flags for its
            // fields and portrait.
            AddFlags("Fields shown in the results", "selectedDisplayFields");
            AddSaveButton();
        }
    }
}
