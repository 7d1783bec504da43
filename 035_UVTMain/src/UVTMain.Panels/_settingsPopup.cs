namespace UVTMain.Panels
{
    /// <summary>
    /// Popup settings: bring the window up on a scan event and hide it again after a while.
    /// </summary>
    public class _settingsPopup : baseSettingPanel
    {
        public _settingsPopup()
        {
            AddCheck("Pop the window up", "enablePopup");
            AddChoice("Pop up when the document is", "popupEventTrigger");
            // The limit is 3600 seconds, one hour.
            AddNumber("Hide again after (seconds)", "popupAutoHideDuration", 3600);
            AddSaveButton();
        }
    }
}
