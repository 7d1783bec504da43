namespace UVTMain.Panels
{
    /// <summary>
    /// Data management settings: how much of each transaction the history keeps, and for how long.
    /// </summary>
    public class _settingsDataManagement : baseSettingPanel
    {
        public _settingsDataManagement()
        {
            AddChoice("History keeps", "transactionHistorySaveLevel");
            AddCheck("Purge old history", "doHistoryPurge");
            // The limit is 1000, counted in the unit chosen on the next row.
            AddNumber("Keep history for", "transactionHistoryRange", 1000);
            AddChoice("History range unit", "transactionHistoryRangeType");
            AddSaveButton();
        }
    }
}
