namespace UVTMain.Panels
{
    /// <summary>
    /// General settings: who may edit settings, capture options, auto-clear, scanner usage and updates.
    /// </summary>
    public class _settingsGeneral : baseSettingPanel
    {
        public _settingsGeneral()
        {
            AddCheck("Allow any user to modify settings", "allowAnyUserToModify");
            AddCheck("Read contactless chips", "enableContactlessChipCapture");
            AddCheck("Capture both sides (duplex)", "enableDuplexCapture");
            AddCheck("Prompt to retry when a scan fails", "promptRetryOnScanFail");
            AddCheck("Launch at Windows startup", "launchAtWindowsStartup");
            AddCheck("Clear results automatically", "enableAutoClearTransactionResult");
            AddNumber("Clear results after (seconds)", "autoClearTransactionResult", 3600);
            // Up to one million scans.
            AddNumber("Scans before re-calibration", "scannerUsageThreshold", 1000000);
            AddCheck("Check for updates on startup", "CheckForUpdatesOnStartup");
            // If UpdateCheckFrequency is an enum, its names are listed instead of these three. A
            // stored value matching no item leaves nothing selected.
            AddChoice("Update mode", "UpdateCheckFrequency", "manual", "ask", "auto");
            AddFolder("Update location", "UpdateLocation");
            AddCheck("Close when an update is pending", "UpdateSecurityMode");
            AddSaveButton();
        }
    }
}
