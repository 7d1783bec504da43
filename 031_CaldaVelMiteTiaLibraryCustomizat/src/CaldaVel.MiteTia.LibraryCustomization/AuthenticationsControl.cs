/*
 * Shows authentication entries grouped by name in a list, with a state image, an importance column
 * and a description for each group. Initialize fetches the entries from the document library on a
 * pool thread and stores the outcome in _loadResult. The Load handler reads that result through
 * EndInvoke, adds one row per group with the group in the row's Tag, and calls UpdateData to fill
 * in the importance text and the state images. Clicks, the space key and the enable-all box write
 * Active or Importance straight onto the grouped objects, and the rows only mirror them.
 */
namespace CaldaVel.MiteTia.LibraryCustomization
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using CaldaVel.MiteTia.DocumentLibrary;
    using CaldaVel.Common.Threading;

    internal class AuthenticationsControl : UserControl
    {
        /// <summary>
        /// Started once by Initialize and read by the Load handler; while it is null, Load adds no
        /// rows.
        /// </summary>
        private AsyncResult<IEnumerable<IGrouping<string, Authentication>>> _loadResult;

        /// <summary>
        /// Kept by UpdateData when it gets a non-null form and by FindForm_Opened, which also
        /// stores null; FindForm_Closed clears it.
        /// </summary>
        private FindForm _formFind;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView _listView;
        private System.Windows.Forms.ContextMenuStrip _contextMenuStrip;
        private System.Windows.Forms.CheckBox _enableAllCheckBox;

        public ListView List { get { return _listView; } }

        public AuthenticationsControl()
        {
            InitializeComponent();
        }

        public void Initialize()
        {
            // The null check means repeated calls start only one load.
            if (_loadResult == null)
            {
                _loadResult = new AsyncResult<IEnumerable<IGrouping<string, Authentication>>>(null, null);

                ThreadPool.QueueUserWorkItem(e =>
                {
                    try
                    {
                        // Only GetAuthentications runs on the pool thread here. Where, GroupBy and
                        // OrderBy are deferred, so the filtering to enabled, non-custom entries,
                        // the grouping and the sort all happen when the Load handler enumerates
                        // the result.
                        _loadResult.SetAsCompleted(DocumentLibraryManager.GetAuthentications()
                            .Where(it => it.Enabled && (!it.Custom))
                            .GroupBy(it => it.Name)
                            .OrderBy(it => it.Key), false);
                    }
                    catch (Exception ex)
                    {
                        // The failure is stored in the result rather than left to escape the pool
                        // thread, where an unhandled exception would end the process.
                        _loadResult.SetAsCompleted(ex, false);
                    }
                });
            }
        }

        /// <summary>
        /// Redraws every row from its group, then the enable-all box. A non-null form is also kept
        /// and given the list view; passing null only refreshes.
        /// </summary>
        public void UpdateData(FindForm formFind)
        {
            if (formFind != null)
            {
                _formFind = formFind;
                _formFind.SetListView(_listView);
            }

            foreach (ListViewItem item in _listView.Items)
            {
                var group = (IGrouping<string, Authentication>)item.Tag;

                // Importance is shown times ten with one decimal. A group whose values are 1 and 2
                // shows "10.0 - 20.0", and equal values show a single number.
                var minImportance = group.Min(it => it.Importance) * 10;
                var maxImportance = group.Max(it => it.Importance) * 10;
                if (minImportance != maxImportance)
                {
                    item.SubItems[1].Text = string.Format(CultureInfo.CurrentCulture, "{0:F1} - {1:F1}", minImportance, maxImportance);
                }
                else
                {
                    item.SubItems[1].Text = string.Format(CultureInfo.CurrentCulture, "{0:F1}", maxImportance);
                }

                // State image 1 means all members are active, 2 means some are and 0 means none. A
                // group from GroupBy is never empty, so it always maps to one of these.
                var activeCount = group.Count(it => it.Active);
                if (activeCount == group.Count())
                {
                    item.StateImageIndex = 1;
                }
                else
                {
                    item.StateImageIndex = activeCount > 0 ? 2 : 0;
                }
            }

            UpdateEnableAllState();
        }

        public void FindForm_Opened(FindForm formFind)
        {
            _formFind = formFind;

            if (_formFind != null) 
            {
                _formFind.SetListView(_listView);
            }
        }

        public void FindForm_Closed()
        {
            _formFind = null;
        }

        private void AuthenticationsControl_Load(object sender, EventArgs e)
        {
            if (_loadResult != null)
            {
                try
                {
                    ParentForm.Cursor = Cursors.WaitCursor;
                    _listView.BeginUpdate();

                    // Each row shows the first member's name and description. Column 1 is left
                    // empty for UpdateData, and the whole group goes into Tag for later edits.
                    foreach (var group in _loadResult.EndInvoke())
                    {
                        var first = group.First();
                        var item = new ListViewItem(first.DisplayName);
                        item.SubItems.Add(string.Empty);
                        item.SubItems.Add(first.DisplayDescription);
                        item.Tag = group;
                        _listView.Items.Add(item);
                    }
                }
                finally
                {
                    // This runs even if enumeration throws, so the list leaves update mode and the
                    // cursor is reset. The description column then fills whatever width the first
                    // two columns leave.
                    _listView.EndUpdate();
                    UpdateData(null);
                    _listView.Columns[2].Width = _listView.ClientRectangle.Width - (_listView.Columns[0].Width + _listView.Columns[1].Width);
                    ParentForm.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// The dialog opens with the group's highest importance on the ten-times scale. On OK,
        /// every member gets the entered value divided by ten, so a mixed range becomes one value.
        /// State images are left as they are.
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
            ChangeImportance(_listView.SelectedItems[0]);
        }

        /// <summary>
        /// Members become active only if the box now reads Checked; Unchecked or Indeterminate
        /// clears them all.
        /// </summary>
        private void EnableAllCheckBox_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in _listView.Items)
            {
                var group = (IGrouping<string, Authentication>)item.Tag;
                foreach (var authentication in group)
                {
                    authentication.Active = (_enableAllCheckBox.CheckState == CheckState.Checked);
                }
            }
            UpdateData(null);
        }

        private void ListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space)
            {
                foreach (ListViewItem item in _listView.SelectedItems)
                {
                    ToggleItemState(item);
                }
            }
        }

        /// <summary>
        /// A left click on the state image toggles the row, and a right click elsewhere on a row
        /// opens the menu at the pointer. Clicks that miss every row do nothing.
        /// </summary>
        private void ListView_MouseClick(object sender, MouseEventArgs e)
        {
            var hitInfo = _listView.HitTest(e.Location);
            if (hitInfo.Item != null)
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

        /// <summary>
        /// Double clicks on the state image are excluded so they do not clash with toggling.
        /// </summary>
        private void ListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                var hitInfo = _listView.HitTest(e.Location);
                if ((hitInfo.Item != null) && 
                    (hitInfo.Location != ListViewHitTestLocations.StateImage))
                {
                    ChangeImportance(hitInfo.Item);
                }
            }
        }

        /// <summary>
        /// Any non-zero image, including the partial state 2, goes to 0, and 0 goes to 1. Toggling
        /// a partly active group therefore makes all of its members inactive.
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
        /// With every row at image 1 the box is Checked, with none it is Unchecked, and otherwise
        /// Indeterminate. An empty list passes the first test, so the box reads Checked.
        /// </summary>
        private void UpdateEnableAllState()
        {
            int enableCount = 0;
            foreach (ListViewItem item in _listView.Items)
            {
                if (item.StateImageIndex == 1)
                {
                    enableCount++;
                }
            }

            if (enableCount == _listView.Items.Count)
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
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthenticationsControl));
            this._listView = new System.Windows.Forms.ListView();
            this._contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._enableAllCheckBox = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.ImageList imageList;
            imageList = new System.Windows.Forms.ImageList(this.components);
            System.Windows.Forms.ToolStripMenuItem toolStripMenuItem;
            toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            System.Windows.Forms.ColumnHeader columnHeader1;
            columnHeader1 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader2;
            columnHeader2 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader3;
            columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this._contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _imageList
            // 
            imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
            imageList.TransparentColor = System.Drawing.Color.Magenta;
            imageList.Images.SetKeyName(0, "Disabled");
            imageList.Images.SetKeyName(1, "Enabled");
            imageList.Images.SetKeyName(2, "Indeterminate");
            // 
            // _changeImportanceMenuItem
            // 
            resources.ApplyResources(toolStripMenuItem, "_changeImportanceMenuItem");
            toolStripMenuItem.Name = "_changeImportanceMenuItem";
            toolStripMenuItem.Click += new System.EventHandler(this.ChangeImportanceMenuItem_Click);
            // 
            // _nameHeader
            // 
            resources.ApplyResources(columnHeader1, "_nameHeader");
            // 
            // _importanceHeader
            // 
            resources.ApplyResources(columnHeader2, "_importanceHeader");
            // 
            // _descriptionHeader
            // 
            resources.ApplyResources(columnHeader3, "_descriptionHeader");
            // 
            // _listView
            // 
            resources.ApplyResources(this._listView, "_listView");
            this._listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader1,
            columnHeader2,
            columnHeader3});
            this._listView.FullRowSelect = true;
            this._listView.HideSelection = false;
            this._listView.MultiSelect = false;
            this._listView.Name = "_listView";
            this._listView.ShowItemToolTips = true;
            this._listView.StateImageList = imageList;
            this._listView.UseCompatibleStateImageBehavior = false;
            this._listView.View = System.Windows.Forms.View.Details;
            this._listView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListView_KeyDown);
            this._listView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ListView_MouseClick);
            this._listView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ListView_MouseDoubleClick);
            // 
            // _contextMenuStrip
            // 
            resources.ApplyResources(this._contextMenuStrip, "_contextMenuStrip");
            this._contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            toolStripMenuItem});
            this._contextMenuStrip.Name = "_contextMenu";
            // 
            // _enableAllCheckBox
            // 
            resources.ApplyResources(this._enableAllCheckBox, "_enableAllCheckBox");
            this._enableAllCheckBox.Name = "_enableAllCheckBox";
            this._enableAllCheckBox.UseVisualStyleBackColor = true;
            this._enableAllCheckBox.Click += new System.EventHandler(this.EnableAllCheckBox_Click);
            // 
            // AuthenticationsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._enableAllCheckBox);
            this.Controls.Add(this._listView);
            this.Name = "AuthenticationsControl";
            this.Load += new System.EventHandler(this.AuthenticationsControl_Load);
            this._contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
