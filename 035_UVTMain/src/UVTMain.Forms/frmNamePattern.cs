using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Themes;
using Telerik.WinControls.UI;

namespace UVTMain.Forms
{
    public partial class frmNamePattern : ShapedForm
    {
        public frmNamePattern()
        {
            InitializeComponent();

            // The theme is applied after InitializeComponent so that every control already exists
            // in the tree it walks.
            ThemeResolutionService.ApplyThemeToControlTree(this, Program.themeName);
        }

        private void frmNamePattern_Load(object sender, EventArgs e)
        {
            // The lists must be filled first, because _populatefromSetting searches their Items
            // with FindStringExact.
            _setupSelectLists();

            List<string> reportNameSettings = Program.SETTINGS.reportNamingElements;
            if (reportNameSettings != null)
            {
                // The setting may hold fewer than three entries; dropdowns beyond its count stay
                // unselected.
                int numSegments = reportNameSettings.Count();
                if (numSegments > 0)
                {
                    _populatefromSetting(ddlName1, reportNameSettings[0], txtLiteral1);
                }

                if (numSegments > 1)
                {
                    _populatefromSetting(ddlName2, reportNameSettings[1], txtLiteral2);
                }

                if (numSegments > 2)
                {
                    _populatefromSetting(ddlName3, reportNameSettings[2], txtLiteral3);
                }
            }

            // Setting SelectedIndex already refreshes the preview, but literal text is assigned
            // after that, so one final refresh picks it up.
            _updateSample();
        }

        private void ddlName1_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            // This compares the displayed text, so it must match the "Custom Text" list item
            // exactly.
            if (ddlName1.Text == "Custom Text")
            {
                txtLiteral1.Visible = true;
            }
            else
            {
                txtLiteral1.Visible = false;
            }

            _updateSample();
        }

        private void ddlName2_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            if (ddlName2.Text == "Custom Text")
            {
                txtLiteral2.Visible = true;
            }
            else
            {
                txtLiteral2.Visible = false;
            }

            _updateSample();
        }

        private void ddlName3_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            if (ddlName3.Text == "Custom Text")
            {
                txtLiteral3.Visible = true;
            }
            else
            {
                txtLiteral3.Visible = false;
            }

            _updateSample();
        }

        private void txtLiteral_keyup(object sender, KeyEventArgs e)
        {
            // The three literal boxes share this handler, so the box is taken from sender.
            if (!isLiteralValid(((RadMaskedEditBox)sender).Text))
            {
                MessageBox.Show("Invalid characters in file name. Name cannot include spaces, or any of these symbols: " + badchars, "Invalid File Name Literal", MessageBoxButtons.OK);
            }
            // The preview is refreshed even when the literal is invalid.
            _updateSample();
        }

        #region populate & setup

        private void _populatefromSetting(RadDropDownList ddl, string segmentName, RadMaskedEditBox literalControl)
        {
            // FindStringExact returns -1 when no item matches.
            int index = ddl.FindStringExact(segmentName);
            if (index >= 0)
            {
                ddl.SelectedIndex = index;
            }
            else
            {
                // Any stored value that is not a list item is treated as a literal; for example
                // "ACME" selects Custom Text, which shows the box, and then fills it with ACME.
                ddl.SelectedIndex = ddl.FindStringExact("Custom Text");

                // the value set to the drop down was a literal string, so let's populate the text box
                literalControl.Text = segmentName;
            }

        }

        private void _setupSelectLists()
        {
            _setupList(ddlName1);
            _setupList(ddlName2);
            _setupList(ddlName3);
        }

        private void _setupList(RadDropDownList ddl)
        {
            // Unbinding first lets Items be cleared and refilled directly.
            ddl.DataSource = null;
            ddl.Items.Clear();
            ddl.Items.AddRange(_populateFieldSelectList());
        }
        /// <summary>
        /// A new list is built on each call, so each dropdown gets its own item objects.
        /// </summary>
        private List<RadListDataItem> _populateFieldSelectList()
        {
            List<RadListDataItem> result = new List<RadListDataItem>()
            {
                new RadListDataItem("Document Class Code"),
                new RadListDataItem("Document Class Name"),
                new RadListDataItem("Document Number"),
                new RadListDataItem("Issuing State Name"),
                new RadListDataItem("Issuing State Code"),
                new RadListDataItem("Surname"),
                new RadListDataItem("First Name"),
                new RadListDataItem("Transaction Date"),
                new RadListDataItem("Result"),
                new RadListDataItem("Custom Text"),
                new RadListDataItem("<none>")
            };
            return result;
        }
        #endregion

        #region update sample

        private void _updateSample()
        {

            string name1fieldName = ddlName1.Text;
            string name1sampleValue = _getSampleValue(name1fieldName, txtLiteral1);

            string name2fieldName = ddlName2.Text;
            string name2sampleValue = _getSampleValue(name2fieldName, txtLiteral2); ;


            string name3fieldName = ddlName3.Text;
            string name3sampleValue = _getSampleValue(name3fieldName, txtLiteral3); ;

            // Empty segments still keep their underscores; for example "DL", "" and "NV" give
            // "DL__NV.pdf".
            lblSample.Text = name1sampleValue + "_" + name2sampleValue + "_" + name3sampleValue + ".pdf";
        }
        private string _getSampleValue(string fname, RadMaskedEditBox literalControl)
        {
            switch (fname)
            {
                case "Document Class Code": return "DL";
                case "Document Class Name": return "DRIVERS-LICENSE";
                case "Document Number": return "G128023D76";
                case "Issuing State Name": return "NETHERLANDS";
                case "Issuing State Code": return "NV";
                case "Surname": return "JEFFERSON";
                case "First Name": return "LISA";
                // "hh" is the 12-hour clock, so 23:19 shows as 1119.
                case "Transaction Date": return DateTime.Now.ToString("yyyyMMddhhmm");
                // Custom text is uppercased only in the preview; _processSave stores it as typed.
                case "Custom Text": return literalControl.Text.ToUpper();
                case "Result": return "Attention";
                case "<none>": return string.Empty;

                default: return string.Empty;
            }
        }
        #endregion


        #region process save
        /// <summary>
        /// The button's DialogResult is OK, so the form closes after this handler unless the
        /// handler resets DialogResult.
        /// </summary>
        private void btnSaveNaming_Click(object sender, EventArgs e)
        {
            try
            {
                // The order of the calls sets the order of the saved segments.
                List<string> setElements = new List<string>();
                _processSave(setElements, ddlName1, txtLiteral1);
                _processSave(setElements, ddlName2, txtLiteral2);
                _processSave(setElements, ddlName3, txtLiteral3);

                // save setElements
                Program.SETTINGS.reportNamingElements = setElements;
                UVSettingMgr.Save(Program.SETTINGS);
            }
            catch (ApplicationException)
            {
                MessageBox.Show("Invalid characters in file name. Name cannot include spaces, or any of these symbols: " + badchars, "Invalid File Name Literal", MessageBoxButtons.OK);
                // Resetting to None keeps the form open so the literal can be corrected, and the
                // settings stay unchanged.
                this.DialogResult = DialogResult.None;
            }
        }
        private void _processSave(List<string> fields, RadDropDownList ddl, RadMaskedEditBox literalControl)
        {
            string value = ddl.Text;
            // An empty dropdown adds nothing, so the saved list can hold fewer than three entries.
            if (!String.IsNullOrEmpty(value))
            {
                // Any value that UVFields.isField rejects is saved as the contents of the literal
                // box.
                if (UVFields.isField(value))
                {
                    fields.Add(value);
                    return;
                }

                // check for valid literal
                if (!isLiteralValid(literalControl.Text)) { throw new ApplicationException(); }

                fields.Add(literalControl.Text);
            }
        }

        private void txtLiteral_ValueChanged(object sender, EventArgs e)
        {
            if (!isLiteralValid(((RadMaskedEditBox)sender).Text))
            {
                MessageBox.Show("Invalid characters in file name. Name cannot include spaces, or any of these symbols: " + badchars, "Invalid File Name Literal", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// A value fails if it contains any character from badchars; an empty string passes.
        /// </summary>
        private bool isLiteralValid(string val)
        {
            if (badchars.Any(b => val.Contains(b))) { return false; };
            return true;
        }
        #endregion

        /// <summary>
        /// The error messages show this string exactly as it is written here.
        /// </summary>
        string badchars = "></\\ #,':\"|?*@^&`";
    }

}
