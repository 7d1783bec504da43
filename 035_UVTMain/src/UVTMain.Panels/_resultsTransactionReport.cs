using System;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Telerik.WinControls.UI;

namespace UVTMain.Panels
{
    /// <summary>
    /// The transaction report page: shows the PDF report of the document, saves it where the operator chooses
    /// and prints it through the print preview.
    /// </summary>
    public class _resultsTransactionReport : UVPanel
    {
        private readonly RadPdfViewer pdfViewer;
        private readonly RadButton btnSave;
        private readonly RadButton btnPrint;
        /// <summary>
        /// Kept so Save writes the report of the document on screen. It is null until SetResults
        /// runs.
        /// </summary>
        private Document DOC;

        public _resultsTransactionReport()
        {
            pdfViewer = new RadPdfViewer { Name = "pdfViewer", Dock = DockStyle.Fill };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };
            btnSave = new RadButton { Name = "btnSave", Text = "Save Report...", AutoSize = true };
            btnPrint = new RadButton { Name = "btnPrint", Text = "Print...", AutoSize = true };
            btnSave.Click += btnSave_Click;
            btnPrint.Click += btnPrint_Click;
            buttons.Controls.Add(btnSave);
            buttons.Controls.Add(btnPrint);
            Controls.Add(pdfViewer);
            Controls.Add(buttons);
        }

        public override void SetResults(Document D, RuleOverrideResult OV_RESULTS)
        {
            DOC = D;
            // The PDF is built again each time a document is shown.
            pdfViewer.Document = new TransactionReport(D).GeneratePDF();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The suggested file name comes from the report. The presenter does the saving, and
            // the text it returns is shown to the operator.
            using (var dialog = new SaveFileDialog { Filter = "PDF files (*.pdf)|*.pdf", FileName = new TransactionReport(DOC).CalculatedFileNameShort })
            {
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                    MessageBox.Show(new Presenters.MainPresenter().SaveXactReport(DOC, dialog.FileName), "Transaction Report", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Opens the print preview of the report.
        /// </summary>
        public uvtPrintViewDialog CreatePrintPreview()
        {
            // The print document is bound to the viewer, so it prints the PDF the viewer holds.
            return new uvtPrintViewDialog(new RadPrintDocument { AssociatedObject = pdfViewer, DocumentName = "Transaction Report" });
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            // The preview is disposed as soon as it closes.
            using (var dialog = CreatePrintPreview())
            {
                dialog.ShowDialog(FindForm());
            }
        }
    }
}
