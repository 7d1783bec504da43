using System.Linq;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Telerik.WinControls.UI;

namespace UVTMain.Panels
{
    /// <summary>
    /// The chip data page: the fields read from the contactless chip, with the data group they come from.
    /// </summary>
    public class _resultsChipData : UVPanel
    {
        private readonly RadGridView gridChip;

        public _resultsChipData()
        {
            gridChip = new RadGridView { Name = "gridChip", Dock = DockStyle.Fill, ReadOnly = true, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            gridChip.MasterTemplate.AllowAddNewRow = false;
            gridChip.MasterTemplate.ShowRowHeaderColumn = false;
            gridChip.MasterTemplate.Columns.AddRange(
                new GridViewTextBoxColumn { Name = "Section", HeaderText = "Data Group" },
                new GridViewTextBoxColumn { Name = "Field", HeaderText = "Field" },
                new GridViewTextBoxColumn { Name = "Value", HeaderText = "Value" });
            Controls.Add(gridChip);
        }

        public override void SetResults(Document D, RuleOverrideResult OV_RESULTS)
        {
            gridChip.Rows.Clear();
            // Only fields whose source is the contactless chip are listed.
            foreach (DocumentField f in D.Fields.OfType<DocumentField>().Where(f => f.DataSource == DocumentDataSource.ContactlessChip))
            {
                // The section is the first key the field name starts with, ignoring case and the
                // key's surrounding spaces. When several keys match, key order decides. With no
                // match the Data Group cell is empty.
                string section = UVGlobals.ChipDataSections.Keys.Cast<string>()
                    .FirstOrDefault(k => f.Name.ToUpper().StartsWith(k.Trim().ToUpper()));
                string title = section == null ? string.Empty : (section.Trim().ToUpper() + " " + UVGlobals.ChipDataSections[section]).Trim();
                // Images cannot go in a text column, so they show as a placeholder.
                gridChip.Rows.Add(title, f.DisplayName ?? f.Name, f.Value is System.Drawing.Bitmap ? "(Image data)" : (f.Value ?? string.Empty).ToString());
            }
        }
    }
}
