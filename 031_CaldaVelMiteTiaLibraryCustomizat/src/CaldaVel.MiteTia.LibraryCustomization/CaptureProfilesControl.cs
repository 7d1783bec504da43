/*
 * Shows capture profile types in a two-column list view, with a state image on each row that the
 * user switches to set that profile's Active flag. Initialize starts loading the profiles on a
 * thread-pool thread, keeping only those the license edition allows and sorting them by spectrum
 * and then by axis. The Load handler takes that result through EndInvoke and adds one item per
 * profile, storing the profile in the item's Tag. Clicking a state image, pressing space and
 * clicking the enable-all box all write Active on those profiles. UpdateEnableAllState then sets
 * the box to checked, unchecked or indeterminate to match the rows, and any attached FindForm is
 * handed the list view.
 */
namespace CaldaVel.MiteTia.LibraryCustomization {
    using static CaldaVel.MiteTia.Common.DocumentLighting;
    using CaldaVel.MiteTia.DocumentLibrary;
    using CaldaVel.Common;
    using CaldaVel.Common.Threading;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    
    
    internal class CaptureProfilesControl : UserControl {

        #region Fields region

        /// <summary>
        /// Set once by Initialize; while it is null the Load handler adds no items.
        /// </summary>
        private AsyncResult<IEnumerable<CaptureProfileType>> _loadResult;
        private FindForm _formFind;
        private IContainer components;
        private ListView _listView;
        private CheckBox _enableAllCheckBox;

        #endregion

        #region Properties region

        public ListView List {
            get {
                return _listView;
            }
        }

        #endregion

        #region Constructors region

        public CaptureProfilesControl() {
            InitializeComponent();
        }

        #endregion

        #region Methods region

        /// <summary>
        /// A second call does nothing because _loadResult is already set. Only
        /// GetCaptureProfileTypes runs on the worker thread: Where, OrderBy and ThenBy are
        /// deferred, so filtering and sorting happen when the Load handler enumerates the result.
        /// An exception from the fetch is stored in the result instead of being thrown here.
        /// </summary>
        public void Initialize() {
            if (_loadResult == null) {
                _loadResult = new AsyncResult<IEnumerable<CaptureProfileType>>(null, null);
                ThreadPool.QueueUserWorkItem((e) => {
                    try {
                        _loadResult.SetAsCompleted(DocumentLibraryManager.GetCaptureProfileTypes()
                            .Where(it =>
                                IsCaptureProfileAllowed(it))
                            .OrderBy(it => it.LightSpectrum)
                            .ThenBy(it => it.LightAxis), false);
                    } catch (Exception ex) {
                        _loadResult.SetAsCompleted(ex, false);
                    }
                });
            }
        }

        /// <summary>
        /// Copies each profile's Active flag into its row's state image, 1 for active and 0
        /// otherwise, so changes made to the profiles show in the list. A null formFind keeps the
        /// current form.
        /// </summary>
        public void UpdateData(FindForm formFind) {
            if (formFind != null) { _formFind = formFind; _formFind.SetListView(_listView); }
            foreach (var item in _listView.Items) {
                var profile = (CaptureProfileType)((ListViewItem)item).Tag;
                ((ListViewItem)item).StateImageIndex = profile.Active ? 0x1 : 0x0;
            }
            UpdateEnableAllState();
        }

        #endregion

        #region Events handling region
        public void FindForm_Opened(FindForm formFind) {
            _formFind = formFind;
            _formFind.SetListView(_listView);
        }

        public void FindForm_Closed() {
            _formFind = null;
        }

        /// <summary>
        /// The finally block ends the update and restores the cursor even if enumerating the result
        /// throws. The second column then fills the rest of the client width, so a 300-wide list
        /// with a 120-wide first column gives 180.
        /// </summary>
        private void CaptureProfilesControl_Load(object sender, EventArgs e) {
            if (_loadResult != null) {
                try {
                    this.ParentForm.Cursor = Cursors.WaitCursor;
                    _listView.BeginUpdate();
                    foreach (var profile in _loadResult.EndInvoke()) {
                        var item = new ListViewItem(profile.LightSpectrum.ToString());
                        item.SubItems.Add(profile.LightAxis.ToString());
                        item.Tag = profile;
                        _listView.Items.Add(item);
                    }
                } finally {
                    _listView.EndUpdate();
                    this.UpdateData(null);
                    this.ParentForm.Cursor = Cursors.Default;
                }
                _listView.Columns[1].Width = _listView.ClientRectangle.Width - _listView.Columns[0].Width;
            }
        }

        /// <summary>
        /// Every CheckState other than Checked sets all profiles inactive. UpdateData then redraws
        /// the rows and resets the box from them.
        /// </summary>
        private void EnableAllCheckBox_Click(object sender, EventArgs e) {
            foreach (ListViewItem item in _listView.Items) {
                ((CaptureProfileType)item.Tag).Active = _enableAllCheckBox.CheckState == CheckState.Checked;
            }
            this.UpdateData(null);
        }

        /// <summary>
        /// Space toggles the first selected item only; MultiSelect is off, so at most one row is
        /// selected.
        /// </summary>
        private void ListView_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Space && _listView.SelectedItems.Count > 0) {
                var item = _listView.SelectedItems[0];
                if (item.Tag != null) {
                    ToggleItemState(item);
                }
            }
        }

        /// <summary>
        /// Only a left click on the state image toggles a row; a click on the text only selects it.
        /// </summary>
        private void ListView_MouseClick(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                var hitInfo = _listView.HitTest(e.Location);
                if (hitInfo.Location == ListViewHitTestLocations.StateImage && hitInfo.Item.Tag != null) {
                    ToggleItemState(hitInfo.Item);
                }
            }
        }

        #endregion

        #region Private methods region

        /// <summary>
        /// Index 0 shows the Disabled image and 1 shows Enabled. Any index other than 0 becomes 0.
        /// </summary>
        private void ToggleItemState(ListViewItem item) {
            item.StateImageIndex = item.StateImageIndex == 0 ? 1 : 0;
            ((CaptureProfileType)item.Tag).Active = item.StateImageIndex == 1;
            UpdateEnableAllState();
        }

        /// <summary>
        /// Counts rows showing image 1: 2 of 5 gives Indeterminate. With no items, 0 equals
        /// Items.Count, so the box shows Checked.
        /// </summary>
        private void UpdateEnableAllState() {
            var countEnabled = 0;
            foreach (ListViewItem item in _listView.Items) {
                if (item.StateImageIndex == 1) {
                    countEnabled++;
                }
            }
            if (countEnabled == _listView.Items.Count) {
                _enableAllCheckBox.CheckState = CheckState.Checked;
            } else if (countEnabled == 0) {
                _enableAllCheckBox.CheckState = CheckState.Unchecked;
            } else {
                _enableAllCheckBox.CheckState = CheckState.Indeterminate;
            }
        }

        /// <summary>
        /// In any edition other than X every profile passes. In X only profiles on the Normal axis
        /// with a White or UVA spectrum pass.
        /// </summary>
        private bool IsCaptureProfileAllowed(CaptureProfileType profile) {
            var value = SoftwareLicense.ProductEdition != LicenseProductEdition.X || (profile.LightAxis == LightAxis.Normal && (profile.LightSpectrum == LightSpectrum.White || profile.LightSpectrum == LightSpectrum.UVA));
            return value;
        }

        #endregion

        #region Component designer region

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The state image list names six images, but the code only sets indexes 0 and 1.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            ImageList imageList;
            var resources = new ComponentResourceManager(typeof(CaptureProfilesControl));
            _listView = new ListView();
            _enableAllCheckBox = new CheckBox();
            imageList = new ImageList(components);
            var lightSpectrumHeader = new ColumnHeader();
            var lightAxisHeader = new ColumnHeader();
            this.SuspendLayout();
            imageList.ImageStream = (ImageListStreamer)resources.GetObject("_imageList.ImageStream");
            imageList.TransparentColor = Color.Magenta;
            imageList.Images.SetKeyName(0, "Disabled");
            imageList.Images.SetKeyName(1, "Enabled");
            imageList.Images.SetKeyName(2, "Indeterminate");
            imageList.Images.SetKeyName(3, "Disabled_ReadOnly");
            imageList.Images.SetKeyName(4, "Enabled_ReadOnly");
            imageList.Images.SetKeyName(5, "Indeterminate_ReadOnly");
            resources.ApplyResources(lightSpectrumHeader, "_lightSpectrumHeader");
            resources.ApplyResources(lightAxisHeader, "_lightAxisHeader");
            resources.ApplyResources(_listView, "_listView");
            _listView.Columns.AddRange(new ColumnHeader[] { lightSpectrumHeader, lightAxisHeader });
            _listView.FullRowSelect = true;
            _listView.HideSelection = false;
            _listView.MultiSelect = false;
            _listView.Name = "_listView";
            _listView.ShowItemToolTips = true;
            _listView.StateImageList = imageList;
            _listView.UseCompatibleStateImageBehavior = false;
            _listView.View = View.Details;
            _listView.KeyDown += new KeyEventHandler(ListView_KeyDown);
            _listView.MouseClick += new MouseEventHandler(ListView_MouseClick);
            resources.ApplyResources(_enableAllCheckBox, "_enableAllCheckBox");
            _enableAllCheckBox.Name = "_enableAllCheckBox";
            _enableAllCheckBox.UseVisualStyleBackColor = true;
            _enableAllCheckBox.Click += new EventHandler(EnableAllCheckBox_Click);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(_enableAllCheckBox);
            this.Controls.Add(_listView);
            this.Name = "CaptureProfilesControl";
            this.Load += new EventHandler(CaptureProfilesControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
