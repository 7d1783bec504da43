/*
 * Builds a two-column settings form of labelled Telerik editors and copies values between those
 * editors and a UVSettings object in both directions. Each editor can be bound by reflection to a
 * UVSettings property. Derived panels call the protected Add* helpers, which all go through add to
 * append a row and record the editor–property pair in bindings. OnLoad stores the settings object
 * and pushes each bound property into its editor, converting by control type. SaveSettings reads
 * the editors back, converts enum values, writes them into that same stored object and hands it to
 * UVSettingMgr.Save, so OnLoad has to run first. The Save button's handler calls SaveSettings and
 * turns any exception into a message box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Telerik.WinControls.UI;



namespace UVTMain.Panels
{
    public class baseSettingPanel : UserControl
    {

        #region "Panel functions"
        public baseSettingPanel()
        {
            // Column 0 is a fixed 300 px wide and holds the labels; column 1 takes the rest of the
            // width and holds the editors. AutoScroll lets long pages scroll instead of clipping
            // rows.
            layout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                ColumnCount = 2,
                Padding = new Padding(12)
            };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 300F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            Controls.Add(layout);
        }

        /// <summary>
        /// The settings the panel edits.
        /// </summary>
        protected UVSettings SETTINGS;

        private readonly TableLayoutPanel layout;
        /// <summary>
        /// Each bound editor is paired with the UVSettings property it shows, in the order the rows
        /// were added. OnLoad and SaveSettings walk this list and pick the conversion from the
        /// editor's control type.
        /// </summary>
        private readonly List<KeyValuePair<Control, PropertyInfo>> bindings = new List<KeyValuePair<Control, PropertyInfo>>();

        /// <summary>
        /// Shows the values of the settings in the panel's controls.
        /// </summary>
        public virtual void OnLoad(UVSettings settings)
        {
            // Kept so that SaveSettings later writes into this same object.
            SETTINGS = settings;
            foreach (var b in bindings)
            {
                // Spin editors take the value as a decimal, reading null as 0 and clamping
                // anything above Maximum (250 with Maximum 100 shows 100). Drop-downs select the
                // item whose text exactly matches the value's string form, such as an enum
                // member's name.
                object value = b.Value.GetValue(settings);
                if (b.Key is RadCheckBox) ((RadCheckBox)b.Key).Checked = (bool)value;
                else if (b.Key is RadSpinEditor) ((RadSpinEditor)b.Key).Value = Math.Min(((RadSpinEditor)b.Key).Maximum, Convert.ToDecimal(value ?? 0));
                else if (b.Key is RadDropDownList) ((RadDropDownList)b.Key).SelectedIndex = ((RadDropDownList)b.Key).FindStringExact(Convert.ToString(value));
                else if (b.Key is RadBrowseEditor) ((RadBrowseEditor)b.Key).Value = (string)value;
                else if (b.Key is RadTextBox) ((RadTextBox)b.Key).Text = (string)value;
                else if (b.Key is FlowLayoutPanel)
                {
                    // Each check box's Tag holds its enum member, and the box is checked when that
                    // member shares any bit with the stored value: 5 checks the boxes tagged 1 and
                    // 4 and leaves 2 unchecked.
                    long flags = Convert.ToInt64(value);
                    foreach (RadCheckBox c in b.Key.Controls)
                        c.Checked = (flags & Convert.ToInt64(c.Tag)) != 0;
                }
            }
        }

        /// <summary>
        /// Takes the values of the panel's controls into the settings and saves them.
        /// </summary>
        public virtual void SaveSettings()
        {
            foreach (var b in bindings)
            {
                // Unwraps a nullable property type so that a nullable enum property still gets the
                // enum conversion below.
                Type t = Nullable.GetUnderlyingType(b.Value.PropertyType) ?? b.Value.PropertyType;
                object value = null;
                // Reads each editor back in the shape OnLoad wrote it. The spin value is cast to
                // int, dropping any fraction, and a drop-down with no selection gives null.
                if (b.Key is RadCheckBox) value = ((RadCheckBox)b.Key).Checked;
                else if (b.Key is RadSpinEditor) value = (int)((RadSpinEditor)b.Key).Value;
                else if (b.Key is RadDropDownList) value = ((RadDropDownList)b.Key).SelectedItem?.Text;
                else if (b.Key is RadBrowseEditor) value = ((RadBrowseEditor)b.Key).Value;
                else if (b.Key is RadTextBox) value = ((RadTextBox)b.Key).Text;
                else if (b.Key is FlowLayoutPanel)
                    value = b.Key.Controls.Cast<RadCheckBox>().Where(c => c.Checked).Sum(c => Convert.ToInt64(c.Tag));

                // Drop-down text is an enum name and goes through Enum.Parse. Numbers, such as the
                // flag sum (boxes tagged 1 and 4 give 5), go through Enum.ToObject. Non-enum
                // properties get the raw value.
                if (t.IsEnum)
                    value = value is string ? Enum.Parse(t, (string)value) : Enum.ToObject(t, value);
                b.Value.SetValue(SETTINGS, value);
            }
            // Runs once, after every binding has been written. If a conversion throws partway
            // through the loop, the properties already set stay changed in SETTINGS but this save
            // does not run.
            UVSettingMgr.Save(SETTINGS);
        }

        /// <summary>
        /// Appends one row. RowCount grows first, so the new row index is RowCount - 1: the first
        /// call makes RowCount 1 and puts label "lbl1" and its editor in row 0. A null property
        /// leaves the row unbound, so OnLoad and SaveSettings skip it.
        /// </summary>
        private T add<T>(string text, string property, T editor) where T : Control
        {
            layout.RowCount++;
            layout.Controls.Add(new RadLabel { Name = "lbl" + layout.RowCount, Text = text, Anchor = AnchorStyles.Left }, 0, layout.RowCount - 1);
            editor.Anchor = AnchorStyles.Left;
            // Most helpers name editors only after their property, so an unbound row from one of
            // them gets a row-based name such as "edit3".
            if (string.IsNullOrEmpty(editor.Name))
                editor.Name = "edit" + layout.RowCount;
            layout.Controls.Add(editor, 1, layout.RowCount - 1);
            if (property != null)
                bindings.Add(new KeyValuePair<Control, PropertyInfo>(editor, typeof(UVSettings).GetProperty(property)));
            return editor;
        }

        protected RadCheckBox AddCheck(string text, string property)
        {
            return add(text, property, new RadCheckBox { Name = property });
        }

        protected RadSpinEditor AddNumber(string text, string property, int maximum)
        {
            // Maximum also caps the value OnLoad will show for this property.
            return add(text, property, new RadSpinEditor { Name = property, Maximum = maximum, Width = 100 });
        }

        /// <summary>A choice among the names of the property's enum, or among the given values.</summary>
        protected RadDropDownList AddChoice(string text, string property, params string[] choices)
        {
            // A null property makes this an unbound list of the given strings. For an enum
            // property the member names replace any given choices, and SaveSettings parses the
            // selected name back.
            Type t = property == null ? typeof(string) : typeof(UVSettings).GetProperty(property).PropertyType;
            var ddl = new RadDropDownList { Name = property, DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList, Width = 200 };
            ddl.Items.AddRange((t.IsEnum ? Enum.GetNames(t) : choices).Select(n => new RadListDataItem(n)));
            return add(text, property, ddl);
        }

        protected RadTextBox AddText(string text, string property, bool password = false)
        {
            return add(text, property, new RadTextBox { Name = property, Width = 300, UseSystemPasswordChar = password });
        }

        protected RadBrowseEditor AddFolder(string text, string property)
        {
            return add(text, property, new RadBrowseEditor { Name = property, Width = 400 });
        }

        /// <summary>One check box for each value of the property's flags enum (or of the given enum, unbound).</summary>
        protected FlowLayoutPanel AddFlags(string text, string property, Type flags = null)
        {
            // An explicit flags type wins over the property type. When property is null, the box
            // is named after the enum and stays unbound.
            Type t = flags ?? typeof(UVSettings).GetProperty(property).PropertyType;
            var box = new FlowLayoutPanel { Name = property ?? t.Name, AutoSize = true, MaximumSize = new Size(600, 0) };
            foreach (object v in Enum.GetValues(t))
            {
                // Zero members are skipped, because ANDing with 0 never sets a bit, so their box
                // could never be checked.
                if (Convert.ToInt64(v) != 0)
                    box.Controls.Add(new RadCheckBox { Name = v.ToString(), Text = v.ToString(), Tag = v, AutoSize = true });
            }
            return add(text, property, box);
        }

        protected RadButton AddButton(string text, EventHandler click)
        {
            // Spaces and dots are dropped from the name, so "Save As..." becomes btnSaveAs.
            var button = new RadButton { Name = "btn" + text.Replace(" ", string.Empty).Replace(".", string.Empty), Text = text, AutoSize = true };
            button.Click += click;
            // Buttons get an empty label cell and a null property, so button rows are never bound.
            return add(string.Empty, null, button);
        }

        /// <summary>The Save button that ends each settings page.</summary>
        protected RadButton AddSaveButton()
        {
            return AddButton("Save", delegate
            {
                try
                {
                    // Any exception from the read-back, the enum conversion or the save is shown
                    // to the user instead of leaving the click handler.
                    SaveSettings();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("The settings could not be saved: " + ex.Message, "Settings", MessageBoxButtons.OK);
                }
            });
        }

        #endregion



    }
}
