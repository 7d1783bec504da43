namespace UVTMain.Panels
{
    /// <summary>
    /// Expired ID settings: accepting recently expired IDs, reporting IDs that expire soon.
    /// </summary>
    public class _settingsExpired : baseSettingPanel
    {
        public _settingsExpired()
        {
            AddCheck("Accept expired IDs", "acceptExpiredId");
            // Both ranges go up to 1000, each counted in the unit chosen on the row after it.
            AddNumber("Expired no longer than", "expiredIdAcceptRange", 1000);
            AddChoice("Expired range unit", "expiredIdAcceptRangeType");
            AddCheck("Report IDs that expire soon", "reportExpiringId");
            AddNumber("Expiring within", "expiringIdReportRange", 1000);
            AddChoice("Expiring range unit", "expiringIdReportRangeType");
            AddChoice("Report expiring IDs as", "expiringIdReportStatusValue");
            AddSaveButton();
        }
    }
}
