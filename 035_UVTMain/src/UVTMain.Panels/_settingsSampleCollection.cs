namespace UVTMain.Panels
{
    /// <summary>
    /// Sample collection settings: which documents are saved as samples, and where.
    /// </summary>
    public class _settingsSampleCollection : baseSettingPanel
    {
        public _settingsSampleCollection()
        {
            AddCheck("Enable sample collection", "enableSampleCollection");
            AddCheck("Save samples automatically", "sampleAutoCollect");
            // There is one check box per non-zero flag. The setting is saved as the sum of the
            // checked values.
            AddFlags("Save samples of documents that are", "sampleFilters");
            AddFolder("Save samples to", "sampleSaveToPath");
            AddSaveButton();
        }
    }
}
