/*
 * A dialog that lets the user pick an export template, preview the history records it would
 * select, and run the export on a background worker. Loading fills the template list and
 * preselects the id given to the constructor. Choosing a template loads its details and unlocks
 * the preview, export and date-range controls. Preview and export both get their date window from
 * _getDateBounds, which reads the radio buttons and pickers that populateTemplateDetails sets.
 * During the export a waiting bar covers the panel. On completion the dialog reloads the template
 * details and reports the outcome in a message box.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using NLog;
using System.Diagnostics;
using System.IO;

namespace UVTMain.Panels
{
    public partial class frmExportDialog : Telerik.WinControls.UI.ShapedForm
    {
        /// <summary>
        /// Template id to preselect on load; when it is empty, no item is selected.
        /// </summary>
        private string selectedTemplateId = string.Empty;

        public frmExportDialog(string templateId)
        {
            InitializeComponent();
            this.selectedTemplateId = templateId;
        }

        private void frmExportDialog_Load(object sender, EventArgs e)
        {
            Telerik.WinControls.ThemeResolutionService.ApplyThemeToControlTree(this, Program.themeName);
            // These controls stay disabled until ddlTemplate_SelectedIndexChanged enables them, so
            // nothing that needs a template can run before one is chosen.
            btnDoExport.Enabled = false;
            btnPreview.Enabled = false;
            radSaveToLocation.Enabled = false;
            radGroupBox3.Enabled = false;

            // Clearing DataSource first lets the items be added by hand instead of through
            // binding.
            ddlTemplate.DataSource = null;
            ddlTemplate.Items.Clear();
            ddlTemplate.Items.AddRange(populateTemplateList());

            //set the selected item
            var s = ddlTemplate.Items.SingleOrDefault(i => i.Value.ToString() == this.selectedTemplateId);
            // The lookup above gives null when no item matches and throws if two templates share
            // an id. Changing the selection here leads to ddlTemplate_SelectedIndexChanged, which
            // loads the details.
            if (!string.IsNullOrEmpty(this.selectedTemplateId))
            {
                ddlTemplate.SelectedItem = s;
            }
        }

        /// <summary>
        /// retrieve the collection of export templates from the database, return them as a list of control items
        /// </summary>
        /// <returns></returns>
        private List<Telerik.WinControls.UI.RadListDataItem> populateTemplateList()
        {
            // Each item shows the template Name and carries its _id as Value, which the handlers
            // read back through SelectedValue.
            return UVDBMgr.GetExportTemplates()
                .Select(t => new Telerik.WinControls.UI.RadListDataItem(t.Name, t._id)).ToList();
        }

        void ddlTemplate_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            // The template is reread from the database by the selected item's id before the
            // dependent controls are unlocked.
            populateTemplateDetails(ddlTemplate.SelectedValue.ToString());
            btnDoExport.Enabled = true;
            btnPreview.Enabled = true;
            radSaveToLocation.Enabled = true;
            radGroupBox3.Enabled = true;
        }

        private void updatePreviewGrid(string templateId)
        {
            //run the cmd to display the query results
            var t = UVDBMgr.GetExportTemplateById(templateId);
            var dates = _getDateBounds(t.LastExportedOn);

            var records = UVDBMgr.GetHistoryDocuments(t, dates.Item1, dates.Item2);
            // The count is shown even when zero. The grid is cleared so rows from an earlier
            // preview don't remain.
            lblPreviewTotal.Text = string.Format("{0} records found", records.Count);
            gridExportPreview.Rows.Clear();

            if (records.Any())
            {
                foreach (var r in records)
                {
                    // Values follow the designer's column order: Date, Result, Document, Issued
                    // By, Doc Number, Name. The name is written as "Surname,FirstName" with no
                    // space.
                    gridExportPreview.Rows.Add(r.TransactionDate.ToString("MM/dd/yy"),
                        r.Result, r.DocumentClassName, r.IssuingStateName, r.DocumentNumber, r.Surname + "," + r.FirstName);
                }
                // Runs only when rows exist, since Rows[0] is absent for an empty result.
                gridExportPreview.Rows[0].IsSelected = true;
                gridExportPreview.Rows[0].IsCurrent = true;
                gridExportPreview.Rows[0].EnsureVisible();
            }
        }

        private void populateTemplateDetails(string templateId)
        {
            var t = UVDBMgr.GetExportTemplateById(templateId);
            txtFormat.Text = t.ExportFormat;
            txtLastExport.Text = t.LastExportedOn.ToString();
            txtFilters.Text = t.Filters.ToString();
            radSaveToLocation.Value = t.SaveToLocation;
            // The two radio buttons are set opposite each other from runSinceLastExport, so
            // exactly one is on.
            radSinceLast.ToggleState = t.runSinceLastExport ? Telerik.WinControls.Enumerations.ToggleState.On : Telerik.WinControls.Enumerations.ToggleState.Off;
            radThroughDates.ToggleState = t.runSinceLastExport ? Telerik.WinControls.Enumerations.ToggleState.Off : Telerik.WinControls.Enumerations.ToggleState.On;
            // The pickers reset on every call: From becomes midnight of the last export day, and
            // Through becomes now.
            dtFrom.Value = t.LastExportedOn.Date;
            dtThrough.Value = DateTime.Now;
        }

        /// <summary>
        /// In since-last mode, the window runs from the exact last-export time to now. In
        /// date-range mode it covers whole days; for example, From 3/1 and Through 3/5 give 3/1
        /// 00:00:00 to 3/5 23:59:59.
        /// </summary>
        private Tuple<DateTime, DateTime> _getDateBounds(DateTime lastExportedDate)
        {
            var startDT = lastExportedDate;
            var endDT = DateTime.Now;
            if (radThroughDates.ToggleState == Telerik.WinControls.Enumerations.ToggleState.On)
            {
                startDT = dtFrom.Value.Date;
                endDT = dtThrough.Value.Date.AddDays(1).AddSeconds(-1);
            }

            return new Tuple<DateTime, DateTime>(startDT, endDT);
        }

        private void btnPreview_Click(object sender, EventArgs e)
        {
            this.updatePreviewGrid(ddlTemplate.SelectedValue.ToString());

        }

        private void btnDoExport_Click(object sender, EventArgs e)
        {
            try
            {
                var selectedTemplateId = ddlTemplate.SelectedValue.ToString();
                var t = UVDBMgr.GetExportTemplateById(selectedTemplateId);
                // The bounds are computed here on the UI thread because _getDateBounds reads
                // controls. The worker gets them through the dto instead.
                var dates = _getDateBounds(t.LastExportedOn);

                radWaitingBar1.AssociatedControl = panel1;
                radWaitingBar1.Size = new System.Drawing.Size(180, 180);
                radWaitingBar1.Visible = true;
                radWaitingBar1.StartWaiting();

                var dto = new exportDTO()
                {
                    tid = selectedTemplateId,
                    start = dates.Item1,
                    end = dates.Item2
                };
                backgroundWorker1.RunWorkerAsync(dto);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Export Failed : There was an error : " + ex.Message + ".", "Transaction Export", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// This runs off the UI thread and touches no controls. An exception thrown here is passed
        /// to RunWorkerCompleted through e.Error.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var dto = (exportDTO)e.Argument;
            var res = TransactionExport.ExportTransactionData(dto.tid, dto.start, dto.end);
            e.Result = res;
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            string res = string.Empty;
            if (e.Error != null)
            {
                res = "There was an error during export: " + e.Error.Message;
            }
            else if (e.Cancelled)
            {
                res = "Export canceled.";
            }
            else
            {
                // e.Result is read only in the success branch because reading it when Error is set
                // rethrows the error.
                TransactionExportResult r = (TransactionExportResult)e.Result;
                res = string.Format("Export Completed : {0} rows to {1}.", r.ExportedRecordCount, r.ExportedFile.FullName);
            }

            radWaitingBar1.AssociatedControl = null;
            radWaitingBar1.StopWaiting();
            radWaitingBar1.Visible = false;

            // The template is reloaded from the database so the details and date pickers match its
            // stored state after the run.
            this.populateTemplateDetails(ddlTemplate.SelectedValue.ToString());
            MessageBox.Show(res, "Transaction Export", MessageBoxButtons.OK);
        }

        private void btnShow_Click(object sender, EventArgs e)
        {
            var t = UVDBMgr.GetExportTemplateById(ddlTemplate.SelectedValue.ToString());
            // The save folder opens in Explorer only if it exists; otherwise the missing path is
            // reported.
            if (Directory.Exists(t.SaveToLocation))
            {
                var dirProcess = new ProcessStartInfo();
                dirProcess.Arguments = t.SaveToLocation;
                dirProcess.FileName = "explorer.exe";
                Process.Start(dirProcess);
            }
            else
                MessageBox.Show(string.Format("{0} Directory does not exist!", t.SaveToLocation));
        }
    }
}
