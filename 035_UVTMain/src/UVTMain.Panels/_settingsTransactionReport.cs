using System.Windows.Forms;

namespace UVTMain.Panels
{
    /// <summary>
    /// Transaction report settings: which reports are written, where, with which fields, the file naming
    /// pattern and the optional PDF password.
    /// </summary>
    public class _settingsTransactionReport : baseSettingPanel
    {
        public _settingsTransactionReport()
        {
            AddCheck("Enable transaction reports", "enableReportCollection");
            AddCheck("Write reports automatically", "reportAutoCollect");
            AddFlags("Write reports of documents that are", "reportFilters");
            AddFolder("Write reports to", "reportSaveToPath");
            AddFlags("Fields in the report", "selectedReportFields");
            AddCheck("Encrypt the PDF", "useEncryptedPDF");
            // The text is masked as it is typed, but it is bound like any other text setting.
            AddText("PDF password", "pdfPassword", true);
            // The naming pattern is edited in its own dialog and is not saved by this page's Save.
            AddButton("File naming pattern...", delegate
            {
                using (var dialog = new Forms.frmNamePattern())
                {
                    dialog.ShowDialog(FindForm());
                }
            });
            AddSaveButton();
        }
    }
}
