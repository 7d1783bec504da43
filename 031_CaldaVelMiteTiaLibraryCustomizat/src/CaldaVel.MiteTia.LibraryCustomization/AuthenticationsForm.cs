/*
 * Lists the authentication entries of one document, grouped by name, and lets the user switch them
 * on or off and set their importance. The constructor queries the entries and fills the list right
 * away on the calling thread. Only groups whose first member belongs to this document keep the
 * group in Tag; the others are grayed and left untagged, and every handler skips untagged rows.
 * UpdateData and UpdateEnableAllState derive the state images and the enable-all box from the
 * Active flags of the tagged groups.
 */
namespace CaldaVel.MiteTia.LibraryCustomization
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using CaldaVel.MiteTia.DocumentLibrary;

    public class AuthenticationsForm : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView _listView;
        private System.Windows.Forms.ColumnHeader _nameHeader;
        private System.Windows.Forms.ColumnHeader _importanceHeader;
        private System.Windows.Forms.ColumnHeader _descriptionHeader;
        private System.Windows.Forms.ColumnHeader _documentHeader;
        private System.Windows.Forms.ContextMenuStrip _contextMenuStrip;
        private System.Windows.Forms.CheckBox _enableAllCheckBox;

        public AuthenticationsForm(Document document)
        {
            InitializeComponent();
            // The title text is a format string, and the document's full name fills its first
            // placeholder.
            Text = string.Format(Text, document.FullName);

            try
            {
                this.Cursor = Cursors.WaitCursor;
                _listView.BeginUpdate();

                // Entries are sorted by their document's Level, then document name, then entry
                // name before grouping. GroupBy keeps the order in which keys first appear, so
                // each group's first member comes from the lowest level. That member sets the
                // row's labels and decides whether the row can be edited.
                var groups = document.Authentications.Where(it => it.Enabled && (!it.Custom)).OrderBy(it => it.Document.Level).ThenBy(it => it.Document.FullName).ThenBy(it => it.Name).GroupBy(it => it.Name);
                foreach (var group in groups)
                {
                    var first = group.First();
                    // A group of three shows the display name followed by "(3)".
                    var item = new ListViewItem(group.Count() == 1 ? first.DisplayName : string.Format("{0} ({1})", first.DisplayName, group.Count()));

                    var minImportance = group.Min(it => it.Importance) * 10;
                    var maxImportance = group.Max(it => it.Importance) * 10;
                    if (minImportance != maxImportance)
                    {
                        item.SubItems.Add(string.Format(CultureInfo.CurrentCulture, "{0:F1} - {1:F1}", minImportance, maxImportance));
                    }
                    else
                    {
                        item.SubItems.Add(string.Format(CultureInfo.CurrentCulture, "{0:F1}", maxImportance));
                    }
                   
                    item.SubItems.Add(first.DisplayDescription);
                    item.SubItems.Add(first.Document.FullName);

                    // Rows led by another document stay untagged, which makes them read-only for
                    // every handler and for UpdateData.
                    if (first.Document != document)
                    {
                        item.ForeColor = SystemColors.GrayText;
                    }
                    else
                    {
                        item.Tag = group;
                    }

                    _listView.Items.Add(item);
                }
            }
            finally
            {
                // UpdateData has to follow the filling so that the state images and the enable-all
                // box reflect the Active flags.
                _listView.EndUpdate();
                UpdateData();
                this.Cursor = Cursors.Default;
            }
        }

        private void AuthenticationsForm_Load(object sender, EventArgs e)
        {
            // The document column takes the width left over by the first three columns.
            _listView.Columns[3].Width = _listView.ClientRectangle.Width - (_listView.Columns[0].Width + _listView.Columns[1].Width + _listView.Columns[2].Width);
        }

        /// <summary>
        /// The dialog opens with the group's highest importance times ten. On OK, each member gets
        /// the entered value divided by ten. Callers pass only tagged rows.
        /// </summary>
        private void ChangeImportance(ListViewItem item)
        {
            var tag = (IGrouping<string, Authentication>)item.Tag;
            using (var form = new ChangeImportanceForm(tag.First().DisplayName, tag.Max(it => it.Importance) * 10))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    item.SubItems[1].Text = string.Format(CultureInfo.CurrentCulture, "{0:F1}", form.Importance);
                    foreach (var authentication in tag)
                    {
                        authentication.Importance = form.Importance / 10;
                    }
                }
            }
        }

        private void ChangeImportanceMenuItem_Click(object sender, EventArgs e)
        {
            if (_listView.SelectedItems.Count > 0)
            {
                var item = _listView.SelectedItems[0];
                if (item.Tag != null)
                {
                    ChangeImportance(item);
                }
            }
        }

        /// <summary>
        /// Only tagged groups change, and read-only rows keep their flags. Members become active
        /// only when the box now reads Checked.
        /// </summary>
        private void EnableAllCheckBox_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in _listView.Items)
            {
                if (item.Tag != null)
                {
                    var group = (IGrouping<string, Authentication>)item.Tag;
                    foreach (var authentication in group)
                    {
                        authentication.Active = (_enableAllCheckBox.CheckState == CheckState.Checked);
                    }
                }
            }
            UpdateData();
        }

        /// <summary>
        /// Only the first selected row is toggled, and only if it is editable.
        /// </summary>
        private void ListView_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Space) && (_listView.SelectedItems.Count > 0))
            {
                var item = _listView.SelectedItems[0];
                if (item.Tag != null)
                {
                    ToggleItemState(item);
                }
            }
        }

        private void ListView_MouseClick(object sender, MouseEventArgs e)
        {
            var hitInfo = _listView.HitTest(e.Location);
            // Untagged rows ignore clicks, so read-only rows offer neither toggling nor the
            // context menu.
            if ((hitInfo.Item != null) && (hitInfo.Item.Tag != null))
            {
                switch (e.Button)
                {
                    case MouseButtons.Left:
                        if (hitInfo.Location == ListViewHitTestLocations.StateImage)
                        {
                            ToggleItemState(hitInfo.Item);
                        }
                        break;

                    case MouseButtons.Right:
                        if (hitInfo.Location != ListViewHitTestLocations.StateImage)
                        {
                            _contextMenuStrip.Show(_listView.PointToScreen(e.Location));
                        }
                        break;
                }
            }
        }

        private void ListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                var hitInfo = _listView.HitTest(e.Location);
                if ((hitInfo.Item != null) && (hitInfo.Item.Tag != null) &&
                    (hitInfo.Location != ListViewHitTestLocations.StateImage))
                {
                    ChangeImportance(hitInfo.Item);
                }
            }
        }

        /// <summary>
        /// Any non-zero image goes to 0 and 0 goes to 1, so a partly active group becomes fully
        /// inactive. The members then follow the new image.
        /// </summary>
        private void ToggleItemState(ListViewItem item)
        {
            item.StateImageIndex = (item.StateImageIndex != 0) ? 0 : 1;

            var tag = (IGrouping<string, Authentication>)item.Tag;
            foreach (var authentication in tag)
            {
                authentication.Active = (item.StateImageIndex == 1);
            }

            UpdateEnableAllState();
        }

        /// <summary>
        /// Tagged groups get image 1 when all members are active, 2 when some are and 0 when none
        /// are. Untagged rows get index 4, whose key in the image list is Enabled_ReadOnly.
        /// </summary>
        public void UpdateData()
        {
            foreach (ListViewItem item in _listView.Items)
            {
                var group = (IGrouping<string, Authentication>)item.Tag;

                int activeCount = 0;
                if (group != null)
                {
                    activeCount = group.Count(it => it.Active);
                }

                if (activeCount > 0)
                {
                    item.StateImageIndex = (activeCount == group.Count()) ? 1 : 2;
                }
                else
                {
                    item.StateImageIndex = (group != null) ? 0 : 4;
                }
            }

            UpdateEnableAllState();
        }

        /// <summary>
        /// Untagged rows are left out of the total. With five rows, two of them untagged, three
        /// rows at image 1 give Checked. If every row is untagged, both counts are zero and the box
        /// reads Checked.
        /// </summary>
        private void UpdateEnableAllState()
        {
            int enableCount = 0;
            int removedCount = 0;
            foreach (ListViewItem item in _listView.Items)
            {
                if (item.StateImageIndex == 1)
                {
                    enableCount++;
                }

                if (item.Tag == null)
                {
                    removedCount++;
                }
            }

            if (enableCount == _listView.Items.Count - removedCount)
            {
                _enableAllCheckBox.CheckState = CheckState.Checked;
            }
            else if (enableCount == 0)
            {
                _enableAllCheckBox.CheckState = CheckState.Unchecked;
            }
            else
            {
                _enableAllCheckBox.CheckState = CheckState.Indeterminate;
            }
        }

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthenticationsForm));
            this._listView = new System.Windows.Forms.ListView();
            this._nameHeader = new System.Windows.Forms.ColumnHeader();
            this._importanceHeader = new System.Windows.Forms.ColumnHeader();
            this._descriptionHeader = new System.Windows.Forms.ColumnHeader();
            this._documentHeader = new System.Windows.Forms.ColumnHeader();
            this._contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._enableAllCheckBox = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.ToolStripMenuItem _changeImportanceMenuItem;
            _changeImportanceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            System.Windows.Forms.Button _closeButton;
            _closeButton = new System.Windows.Forms.Button();
            System.Windows.Forms.ImageList _imageList;
            _imageList = new System.Windows.Forms.ImageList(this.components);
            this._contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _changeImportanceMenuItem
            // 
            _changeImportanceMenuItem.Name = "_changeImportanceMenuItem";
            resources.ApplyResources(_changeImportanceMenuItem, "_changeImportanceMenuItem");
            _changeImportanceMenuItem.Click += new System.EventHandler(this.ChangeImportanceMenuItem_Click);
            // 
            // _closeButton
            // 
            _closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(_closeButton, "_closeButton");
            _closeButton.Name = "_closeButton";
            _closeButton.UseVisualStyleBackColor = true;
            // 
            // _imageList
            // 
            _imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
            _imageList.TransparentColor = System.Drawing.Color.Magenta;
            _imageList.Images.SetKeyName(0, "Disabled");
            _imageList.Images.SetKeyName(1, "Enabled");
            _imageList.Images.SetKeyName(2, "Indeterminate");
            _imageList.Images.SetKeyName(3, "Disabled_ReadOnly");
            _imageList.Images.SetKeyName(4, "Enabled_ReadOnly");
            _imageList.Images.SetKeyName(5, "Indeterminate_ReadOnly");
            // 
            // _listView
            // 
            this._listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._nameHeader,
            this._importanceHeader,
            this._descriptionHeader,
            this._documentHeader});
            this._listView.FullRowSelect = true;
            this._listView.HideSelection = false;
            resources.ApplyResources(this._listView, "_listView");
            this._listView.MultiSelect = false;
            this._listView.Name = "_listView";
            this._listView.ShowItemToolTips = true;
            this._listView.StateImageList = _imageList;
            this._listView.UseCompatibleStateImageBehavior = false;
            this._listView.View = System.Windows.Forms.View.Details;
            this._listView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListView_KeyDown);
            this._listView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ListView_MouseClick);
            this._listView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ListView_MouseDoubleClick);
            // 
            // _nameHeader
            // 
            resources.ApplyResources(this._nameHeader, "_nameHeader");
            // 
            // _importanceHeader
            // 
            resources.ApplyResources(this._importanceHeader, "_importanceHeader");
            // 
            // _descriptionHeader
            // 
            resources.ApplyResources(this._descriptionHeader, "_descriptionHeader");
            // 
            // _documentHeader
            // 
            resources.ApplyResources(this._documentHeader, "_documentHeader");
            // 
            // _contextMenuStrip
            // 
            this._contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            _changeImportanceMenuItem});
            this._contextMenuStrip.Name = "_contextMenu";
            resources.ApplyResources(this._contextMenuStrip, "_contextMenuStrip");
            // 
            // _enableAllCheckBox
            // 
            resources.ApplyResources(this._enableAllCheckBox, "_enableAllCheckBox");
            this._enableAllCheckBox.Name = "_enableAllCheckBox";
            this._enableAllCheckBox.UseVisualStyleBackColor = true;
            this._enableAllCheckBox.Click += new System.EventHandler(this.EnableAllCheckBox_Click);
            // 
            // AuthenticationsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = _closeButton;
            this.Controls.Add(this._enableAllCheckBox);
            this.Controls.Add(this._listView);
            this.Controls.Add(_closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AuthenticationsForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.AuthenticationsForm_Load);
            this._contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
