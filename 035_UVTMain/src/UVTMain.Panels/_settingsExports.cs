using System;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace UVTMain.Panels
{
    /// <summary>
    /// Export templates: create, edit and delete the templates kept in the history database, and export the
    /// transaction history through one of them.
    /// </summary>
    public class _settingsExports : baseSettingPanel
    {
        /// <summary>The columns a template exports when none are chosen.</summary>
        public const string DefaultFields = "Transaction Date|Transaction Time|Result|Document Class Name|Document Number|Issuing State Name|Surname|First Name";

        /// <summary>
        /// These controls are unbound (no property name), so this class fills and saves them
        /// itself.
        /// </summary>
        private readonly RadDropDownList ddlTemplates;
        private readonly RadTextBox txtName;
        private readonly RadDropDownList ddlFormat;
        private readonly RadTextBox txtFields;
        private readonly FlowLayoutPanel flagsFilters;
        private readonly RadBrowseEditor browseSaveTo;
        private readonly RadCheckBox chkSinceLast;

        public _settingsExports()
        {
            // Each item's text is the template name and its value is the template id as a string.
            ddlTemplates = AddChoice("Export template", null);
            ddlTemplates.Name = "ddlTemplates";
            ddlTemplates.SelectedIndexChanged += delegate { showTemplate(); };
            txtName = AddText("Template name", null);
            txtName.Name = "txtName";
            ddlFormat = AddChoice("File format", null, "CSV", "XML", "JSON");
            ddlFormat.Name = "ddlFormat";
            txtFields = AddText("Columns (separated by |)", null);
            txtFields.Name = "txtFields";
            flagsFilters = AddFlags("Export documents that are", null, typeof(Enums.enumSettingsFilters));
            browseSaveTo = AddFolder("Save exports to", null);
            browseSaveTo.Name = "browseSaveTo";
            chkSinceLast = AddCheck("Export since the last export", null);
            chkSinceLast.Name = "chkSinceLast";
            // The index -1 clears the selection so Save creates a new template. The form is
            // refreshed explicitly because no change event fires when the index is already -1.
            AddButton("New template", delegate { ddlTemplates.SelectedIndex = -1; showTemplate(); });
            AddButton("Save template", delegate { saveTemplate(); });
            AddButton("Delete template", delegate { deleteTemplate(); });
            AddButton("Export...", delegate
            {
                using (var dialog = new frmExportDialog(ddlTemplates.SelectedValue as string ?? string.Empty))
                {
                    dialog.ShowDialog(FindForm());
                }
            });
        }

        /// <summary>
        /// Lists the templates of the history database.
        /// </summary>
        public override void OnLoad(UVSettings settings)
        {
            SETTINGS = settings;
            ddlTemplates.Items.Clear();
            ddlTemplates.Items.AddRange(UVDBMgr.GetExportTemplates().Select(t => new RadListDataItem(t.Name, t._id.ToString())));
            // The first template is selected, or none when the database has no templates.
            ddlTemplates.SelectedIndex = ddlTemplates.Items.Count > 0 ? 0 : -1;
            showTemplate();
        }

        private void showTemplate()
        {
            // With nothing selected the form shows defaults: CSV, DefaultFields, no filters, no
            // folder, and since-last on.
            var t = ddlTemplates.SelectedValue == null ? null : UVDBMgr.GetExportTemplateById((string)ddlTemplates.SelectedValue);
            txtName.Text = t?.Name ?? string.Empty;
            ddlFormat.SelectedIndex = ddlFormat.FindStringExact(t?.ExportFormat ?? "CSV");
            txtFields.Text = t?.Fields ?? DefaultFields;
            foreach (RadCheckBox c in flagsFilters.Controls)
                c.Checked = t != null && t.Filters.HasFlag((Enums.enumSettingsFilters)c.Tag);
            browseSaveTo.Value = t?.SaveToLocation ?? string.Empty;
            chkSinceLast.Checked = t?.runSinceLastExport ?? true;
        }

        private void saveTemplate()
        {
            // A name and a folder are required; without them nothing is saved.
            if (string.IsNullOrWhiteSpace(txtName.Text) || string.IsNullOrWhiteSpace(browseSaveTo.Value))
            {
                MessageBox.Show("A template needs a name and a folder to save to.", "Export Template", MessageBoxButtons.OK);
                return;
            }
            // Without a selection a new id and CreatedOn are made. Otherwise the stored template
            // is loaded and keeps its CreatedOn.
            var t = ddlTemplates.SelectedValue == null ? new ExportTemplate { _id = LiteDB.ObjectId.NewObjectId(), CreatedOn = DateTime.Now }
                : UVDBMgr.GetExportTemplateById((string)ddlTemplates.SelectedValue);
            t.Name = txtName.Text.Trim();
            t.ExportFormat = ddlFormat.Text;
            t.Fields = txtFields.Text.Trim();
            // The filter is stored as the sum of the checked values.
            t.Filters = (Enums.enumSettingsFilters)flagsFilters.Controls.Cast<RadCheckBox>().Where(c => c.Checked).Sum(c => (int)c.Tag);
            t.SaveToLocation = browseSaveTo.Value;
            t.runSinceLastExport = chkSinceLast.Checked;
            t.ModifiedOn = DateTime.Now;
            UVDBMgr.UpsertExportTemplate(t);
            // The list is reloaded so a new or renamed template appears. The saved one is then
            // reselected, because OnLoad selects the first.
            OnLoad(SETTINGS);
            ddlTemplates.SelectedValue = t._id.ToString();
        }

        private void deleteTemplate()
        {
            if (ddlTemplates.SelectedValue == null) return;
            // After deleting, the reload selects the first remaining template.
            UVDBMgr.DeleteExportTemplateById((string)ddlTemplates.SelectedValue);
            OnLoad(SETTINGS);
        }

        public override void SaveSettings()
        {
            // The page's Save button saves the template, not the settings.
            saveTemplate();
        }
    }
}
