namespace CaldaVel.MiteTia.LibraryCustomization
{
	partial class FieldsControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView _listView;
		private System.Windows.Forms.CheckBox _enableAllCheckBox;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.ImageList _imageList;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldsControl));
			this._listView = new System.Windows.Forms.ListView();
			this._enableAllCheckBox = new System.Windows.Forms.CheckBox();
			_imageList = new System.Windows.Forms.ImageList(this.components);
			System.Windows.Forms.ColumnHeader _nameHeader = new System.Windows.Forms.ColumnHeader();
			System.Windows.Forms.ColumnHeader _descriptionHeader = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// _imageList
			// 
			_imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
			_imageList.TransparentColor = System.Drawing.Color.Magenta;
			_imageList.Images.SetKeyName(0, "Disabled");
			_imageList.Images.SetKeyName(1, "Enabled");
			_imageList.Images.SetKeyName(2, "Indeterminate");
			// 
			// _nameHeader
			// 
			resources.ApplyResources(_nameHeader, "_nameHeader");
			// 
			// _descriptionHeader
			// 
			resources.ApplyResources(_descriptionHeader, "_descriptionHeader");
			// 
			// _listView
			// 
			resources.ApplyResources(this._listView, "_listView");
			this._listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				_nameHeader,
				_descriptionHeader});
			this._listView.FullRowSelect = true;
			this._listView.HideSelection = false;
			this._listView.MultiSelect = false;
			this._listView.Name = "_listView";
			this._listView.ShowItemToolTips = true;
			this._listView.StateImageList = _imageList;
			this._listView.UseCompatibleStateImageBehavior = false;
			this._listView.View = System.Windows.Forms.View.Details;
			this._listView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListView_KeyDown);
			this._listView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ListView_MouseClick);
			// 
			// _enableAllCheckBox
			// 
			resources.ApplyResources(this._enableAllCheckBox, "_enableAllCheckBox");
			this._enableAllCheckBox.Name = "_enableAllCheckBox";
			this._enableAllCheckBox.UseVisualStyleBackColor = true;
			this._enableAllCheckBox.Click += new System.EventHandler(this.EnableAllCheckBox_Click);
			// 
			// FieldsControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._enableAllCheckBox);
			this.Controls.Add(this._listView);
			this.Name = "FieldsControl";
			this.Load += new System.EventHandler(this.FieldsControl_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
