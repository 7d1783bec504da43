using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Telerik.WinControls.UI;

namespace UVTMain.Panels
{
    /// <summary>
    /// The main results page: the overall result, the document type, the portrait, the fields chosen in the
    /// display settings and the alerts that the result rules left.
    /// </summary>
    public class _resultsGeneral : UVPanel
    {
        /// <summary>The document fields shown for each display setting.</summary>
        public static readonly Dictionary<enumUVFields, string[]> DisplayFields = new Dictionary<enumUVFields, string[]>
        {
            { enumUVFields.DocumentClassCode, new[] { UVFields.DocumentClassCode } },
            { enumUVFields.DocumentClassName, new[] { UVFields.DocumentClassName } },
            { enumUVFields.DocumentNumber, new[] { UVFields.DocumentNumber } },
            { enumUVFields.IssuingStateName, new[] { UVFields.IssuingStateName } },
            { enumUVFields.IssuingStateCode, new[] { UVFields.IssuingStateCode } },
            { enumUVFields.LastName, new[] { UVFields.Surname } },
            { enumUVFields.FirstName, new[] { UVFields.GivenName } },
            { enumUVFields.TransactionDate, new[] { UVFields.TransactionDate } },
            { enumUVFields.IssueDate, new[] { UVFields.IssueDate } },
            { enumUVFields.ExpirationDate, new[] { UVFields.ExpirationDate } },
            { enumUVFields.DateOfBirth, new[] { UVFields.DateOfBirth } },
            { enumUVFields.Fullname, new[] { "Full Name" } },
            { enumUVFields.Sex, new[] { UVFields.Sex } },
            { enumUVFields.Address, new[] { "Address" } },
            { enumUVFields.HeightAndWeight, new[] { UVFields.Height, UVFields.Weight } },
            { enumUVFields.HairAndEye, new[] { UVFields.HairColor, UVFields.EyeColor } },
            { enumUVFields.NationalityAndBirthPlace, new[] { "Nationality", "Birth Place" } },
        };

        private readonly RadLabel lblResult;
        private readonly RadLabel lblDocumentType;
        private readonly PictureBox picPortrait;
        private readonly RadGridView gridFields;
        private readonly RadGridView gridAlerts;

        public _resultsGeneral()
        {
            lblResult = new RadLabel { Name = "lblResult", AutoSize = false, Dock = DockStyle.Top, Height = 48, Font = new Font("Segoe UI", 20F, FontStyle.Bold), TextAlignment = ContentAlignment.MiddleCenter, ForeColor = Color.White };
            lblDocumentType = new RadLabel { Name = "lblDocumentType", AutoSize = false, Dock = DockStyle.Top, Height = 30, Font = new Font("Segoe UI", 14F), TextAlignment = ContentAlignment.MiddleCenter };
            picPortrait = new PictureBox { Name = "picPortrait", Dock = DockStyle.Left, Width = 200, SizeMode = PictureBoxSizeMode.Zoom };
            gridFields = grid("gridFields", "Field", "Value");
            gridFields.Dock = DockStyle.Fill;
            gridAlerts = grid("gridAlerts", "Result", "Alert", "Disposition");
            gridAlerts.Dock = DockStyle.Bottom;
            gridAlerts.Height = 180;
            // The order of adding matters for docking. The control added last is docked first, so
            // lblResult takes the top edge and lblDocumentType goes under it. Next come the alerts
            // at the bottom and the portrait at the left. gridFields is added first so its Fill
            // gets whatever space is left.
            Controls.Add(gridFields);
            Controls.Add(picPortrait);
            Controls.Add(gridAlerts);
            Controls.Add(lblDocumentType);
            Controls.Add(lblResult);
        }

        private static RadGridView grid(string name, params string[] columns)
        {
            var g = new RadGridView { Name = name, ReadOnly = true, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            g.MasterTemplate.AllowAddNewRow = false;
            g.MasterTemplate.ShowRowHeaderColumn = false;
            // Each column's Name is its header with the spaces removed, for example "Disposition".
            g.MasterTemplate.Columns.AddRange(columns.Select(c => (GridViewDataColumn)new GridViewTextBoxColumn { Name = c.Replace(" ", string.Empty), HeaderText = c }).ToArray());
            return g;
        }

        public override void SetResults(Document D, RuleOverrideResult OV_RESULTS)
        {
            // The text and colour come from the result after the override rules, not from the
            // document's own result.
            lblResult.Text = OV_RESULTS.OverrideResult.ToString();
            lblResult.BackColor = ResultsPanelFactory._mapStatusColor(OV_RESULTS.OverrideResult);
            // A document with no recognised type shows "Unknown document".
            lblDocumentType.Text = D.DocumentInfo.DocumentType != null ? D.DocumentInfo.DocumentType.Name : "Unknown document";

            enumUVFields display = Program.SETTINGS.selectedDisplayFields;
            // The portrait is fetched only when its display flag is set.
            picPortrait.Visible = display.HasFlag(enumUVFields.PortraitImage);
            if (picPortrait.Visible)
                picPortrait.Image = D.PortraitImage(true).Bmp;

            gridFields.Rows.Clear();
            // Fields come in DisplayFields order for each flag that is set. Empty values are
            // skipped, so a HeightAndWeight with only a height gives one row.
            foreach (var f in DisplayFields.Where(f => display.HasFlag(f.Key)).SelectMany(f => f.Value))
            {
                string value = D.GetFieldValue(f, "d");
                if (!string.IsNullOrEmpty(value))
                    gridFields.Rows.Add(f, value);
            }

            gridAlerts.Rows.Clear();
            // Only the attentions the result rules left are listed. The grid is cleared first, so
            // earlier rows never mix in.
            foreach (var a in OV_RESULTS.OVERRIDE_ATTENTIONS)
                gridAlerts.Rows.Add(a.Result.ToString(), a.Name, a.Disposition);
        }
    }
}
