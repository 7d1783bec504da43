namespace CaldaVel.MiteTia.LibraryCustomization
{
	partial class DocumentsControl
	{
		private System.ComponentModel.IContainer components = null;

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
			System.Windows.Forms.ImageList imageList;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentsControl));
			this._collapseAllButton = new System.Windows.Forms.Button();
			this._expandAllButton = new System.Windows.Forms.Button();
			this._displayByComboBox = new System.Windows.Forms.ComboBox();
			this._treeView = new System.Windows.Forms.TreeView();
			this._contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._enableAllCheckBox = new System.Windows.Forms.CheckBox();
			this._enableAllDocsCheckBox = new System.Windows.Forms.CheckBox();
			imageList = new System.Windows.Forms.ImageList(this.components);
			System.Windows.Forms.Label displayByLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.GroupBox optionsGroupBox = new System.Windows.Forms.GroupBox();
			System.Windows.Forms.ToolStripMenuItem authenticationsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			optionsGroupBox.SuspendLayout();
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
			// _displayByLabel
			// 
			resources.ApplyResources(displayByLabel, "_displayByLabel");
			displayByLabel.Name = "_displayByLabel";
			// 
			// _optionsGroupBox
			// 
			resources.ApplyResources(optionsGroupBox, "_optionsGroupBox");
			optionsGroupBox.Controls.Add(this._collapseAllButton);
			optionsGroupBox.Controls.Add(this._expandAllButton);
			optionsGroupBox.Controls.Add(displayByLabel);
			optionsGroupBox.Controls.Add(this._displayByComboBox);
			optionsGroupBox.Name = "_optionsGroupBox";
			optionsGroupBox.TabStop = false;
			// 
			// _collapseAllButton
			// 
			resources.ApplyResources(this._collapseAllButton, "_collapseAllButton");
			this._collapseAllButton.Name = "_collapseAllButton";
			this._collapseAllButton.UseVisualStyleBackColor = true;
			this._collapseAllButton.Click += new System.EventHandler(this.CollapseAllButton_Click);
			// 
			// _expandAllButton
			// 
			resources.ApplyResources(this._expandAllButton, "_expandAllButton");
			this._expandAllButton.Name = "_expandAllButton";
			this._expandAllButton.UseVisualStyleBackColor = true;
			this._expandAllButton.Click += new System.EventHandler(this.ExpandAllButton_Click);
			// 
			// _displayByComboBox
			// 
			this._displayByComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._displayByComboBox.FormattingEnabled = true;
			this._displayByComboBox.Items.AddRange(new object[] {
				resources.GetString("_displayByComboBox.Items"),
				resources.GetString("_displayByComboBox.Items1"),
				resources.GetString("_displayByComboBox.Items2"),
				resources.GetString("_displayByComboBox.Items3"),
				resources.GetString("_displayByComboBox.Items4")});
			resources.ApplyResources(this._displayByComboBox, "_displayByComboBox");
			this._displayByComboBox.Name = "_displayByComboBox";
			this._displayByComboBox.SelectedIndexChanged += new System.EventHandler(this.DisplayByComboBox_SelectedIndexChanged);
			// 
			// _authenticationsMenuItem
			// 
			authenticationsMenuItem.Name = "_authenticationsMenuItem";
			resources.ApplyResources(authenticationsMenuItem, "_authenticationsMenuItem");
			authenticationsMenuItem.Click += new System.EventHandler(this.AuthenticationsMenuItem_Click);
			// 
			// _treeView
			// 
			resources.ApplyResources(this._treeView, "_treeView");
			this._treeView.FullRowSelect = true;
			this._treeView.HideSelection = false;
			this._treeView.Name = "_treeView";
			this._treeView.ShowLines = false;
			this._treeView.StateImageList = imageList;
			this._treeView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterCollapse);
			this._treeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterExpand);
			this._treeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_NodeMouseClick);
			this._treeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_NodeMouseDoubleClick);
			this._treeView.Enter += new System.EventHandler(this.TreeView_Enter);
			this._treeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TreeView_KeyDown);
			this._treeView.Leave += new System.EventHandler(this.TreeView_Leave);
			// 
			// _contextMenuStrip
			// 
			this._contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				authenticationsMenuItem,
				this.copyToolStripMenuItem});
			this._contextMenuStrip.Name = "_contextMenuStrip";
			resources.ApplyResources(this._contextMenuStrip, "_contextMenuStrip");
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// _enableAllCheckBox
			// 
			resources.ApplyResources(this._enableAllCheckBox, "_enableAllCheckBox");
			this._enableAllCheckBox.Name = "_enableAllCheckBox";
			this._enableAllCheckBox.UseVisualStyleBackColor = true;
			this._enableAllCheckBox.Click += new System.EventHandler(this.EnableAllCheckBox_Click);
			// 
			// _enableAllDocsCheckBox
			// 
			resources.ApplyResources(this._enableAllDocsCheckBox, "_enableAllDocsCheckBox");
			this._enableAllDocsCheckBox.Name = "_enableAllDocsCheckBox";
			this._enableAllDocsCheckBox.UseVisualStyleBackColor = true;
			this._enableAllDocsCheckBox.Click += new System.EventHandler(this.EnableAllDocsCheckBox_Click);
			// 
			// DocumentsControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._enableAllDocsCheckBox);
			this.Controls.Add(optionsGroupBox);
			this.Controls.Add(this._treeView);
			this.Controls.Add(this._enableAllCheckBox);
			this.Name = "DocumentsControl";
			this.Load += new System.EventHandler(this.DocumentsControl_Load);
			optionsGroupBox.ResumeLayout(false);
			optionsGroupBox.PerformLayout();
			this._contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.ComboBox _displayByComboBox;
		private System.Windows.Forms.TreeView _treeView;
		private System.Windows.Forms.Button _collapseAllButton;
		private System.Windows.Forms.Button _expandAllButton;
		private System.Windows.Forms.ContextMenuStrip _contextMenuStrip;
		private System.Windows.Forms.CheckBox _enableAllCheckBox;
		private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
		private System.Windows.Forms.CheckBox _enableAllDocsCheckBox;
	}
}
