namespace CaldaVel.MiteTia.LibraryCustomization
{
	partial class MainForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabControl _tabControl;
		private System.Windows.Forms.TabPage _documentsTabPage;
		private System.Windows.Forms.TabPage _fieldsTabPage;
		private System.Windows.Forms.TabPage _authenticationsTabPage;
		private System.Windows.Forms.TabPage _captureProfilesTabPage;
		private DocumentsControl _documentsControl;
		private FieldsControl _fieldsControl;
		private AuthenticationsControl _authenticationsControl;
		private CaptureProfilesControl _captureProfilesControl;
		private System.Windows.Forms.Panel _buttonsPanel;
		private System.Windows.Forms.Button _findButton;
		private System.Windows.Forms.Button _saveButton;
		private System.Windows.Forms.Button _closeButton;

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
			this._tabControl = new System.Windows.Forms.TabControl();
			this._documentsTabPage = new System.Windows.Forms.TabPage();
			this._fieldsTabPage = new System.Windows.Forms.TabPage();
			this._authenticationsTabPage = new System.Windows.Forms.TabPage();
			this._captureProfilesTabPage = new System.Windows.Forms.TabPage();
			this._documentsControl = new DocumentsControl();
			this._fieldsControl = new FieldsControl();
			this._authenticationsControl = new AuthenticationsControl();
			this._captureProfilesControl = new CaptureProfilesControl();
			this._buttonsPanel = new System.Windows.Forms.Panel();
			this._findButton = new System.Windows.Forms.Button();
			this._saveButton = new System.Windows.Forms.Button();
			this._closeButton = new System.Windows.Forms.Button();
			this._tabControl.SuspendLayout();
			this._documentsTabPage.SuspendLayout();
			this._fieldsTabPage.SuspendLayout();
			this._authenticationsTabPage.SuspendLayout();
			this._captureProfilesTabPage.SuspendLayout();
			this._buttonsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _tabControl
			// 
			this._tabControl.Controls.Add(this._documentsTabPage);
			this._tabControl.Controls.Add(this._fieldsTabPage);
			this._tabControl.Controls.Add(this._authenticationsTabPage);
			this._tabControl.Controls.Add(this._captureProfilesTabPage);
			this._tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._tabControl.Name = "_tabControl";
			this._tabControl.TabIndex = 0;
			this._tabControl.SelectedIndexChanged += new System.EventHandler(this.TabControl_SelectedIndexChanged);
			// 
			// _documentsTabPage
			// 
			this._documentsTabPage.Controls.Add(this._documentsControl);
			this._documentsTabPage.Name = "_documentsTabPage";
			this._documentsTabPage.Padding = new System.Windows.Forms.Padding(3);
			this._documentsTabPage.Text = "Documents";
			this._documentsTabPage.UseVisualStyleBackColor = true;
			// 
			// _fieldsTabPage
			// 
			this._fieldsTabPage.Controls.Add(this._fieldsControl);
			this._fieldsTabPage.Name = "_fieldsTabPage";
			this._fieldsTabPage.Padding = new System.Windows.Forms.Padding(3);
			this._fieldsTabPage.Text = "Fields";
			this._fieldsTabPage.UseVisualStyleBackColor = true;
			// 
			// _authenticationsTabPage
			// 
			this._authenticationsTabPage.Controls.Add(this._authenticationsControl);
			this._authenticationsTabPage.Name = "_authenticationsTabPage";
			this._authenticationsTabPage.Padding = new System.Windows.Forms.Padding(3);
			this._authenticationsTabPage.Text = "Authentications";
			this._authenticationsTabPage.UseVisualStyleBackColor = true;
			// 
			// _captureProfilesTabPage
			// 
			this._captureProfilesTabPage.Controls.Add(this._captureProfilesControl);
			this._captureProfilesTabPage.Name = "_captureProfilesTabPage";
			this._captureProfilesTabPage.Padding = new System.Windows.Forms.Padding(3);
			this._captureProfilesTabPage.Text = "Capture Profiles";
			this._captureProfilesTabPage.UseVisualStyleBackColor = true;
			// 
			// _documentsControl
			// 
			this._documentsControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._documentsControl.Name = "_documentsControl";
			// 
			// _fieldsControl
			// 
			this._fieldsControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._fieldsControl.Name = "_fieldsControl";
			// 
			// _authenticationsControl
			// 
			this._authenticationsControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._authenticationsControl.Name = "_authenticationsControl";
			// 
			// _captureProfilesControl
			// 
			this._captureProfilesControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._captureProfilesControl.Name = "_captureProfilesControl";
			// 
			// _buttonsPanel
			// 
			this._buttonsPanel.Controls.Add(this._findButton);
			this._buttonsPanel.Controls.Add(this._saveButton);
			this._buttonsPanel.Controls.Add(this._closeButton);
			this._buttonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._buttonsPanel.Name = "_buttonsPanel";
			this._buttonsPanel.Size = new System.Drawing.Size(640, 40);
			this._buttonsPanel.TabIndex = 1;
			// 
			// _findButton
			// 
			this._findButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._findButton.Location = new System.Drawing.Point(8, 8);
			this._findButton.Name = "_findButton";
			this._findButton.Size = new System.Drawing.Size(75, 23);
			this._findButton.TabIndex = 0;
			this._findButton.Text = "Find...";
			this._findButton.UseVisualStyleBackColor = true;
			this._findButton.Click += new System.EventHandler(this.FindButton_Click);
			// 
			// _saveButton
			// 
			this._saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._saveButton.Location = new System.Drawing.Point(476, 8);
			this._saveButton.Name = "_saveButton";
			this._saveButton.Size = new System.Drawing.Size(75, 23);
			this._saveButton.TabIndex = 1;
			this._saveButton.Text = "Save";
			this._saveButton.UseVisualStyleBackColor = true;
			this._saveButton.Click += new System.EventHandler(this.SaveButton_Click);
			// 
			// _closeButton
			// 
			this._closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._closeButton.Location = new System.Drawing.Point(557, 8);
			this._closeButton.Name = "_closeButton";
			this._closeButton.Size = new System.Drawing.Size(75, 23);
			this._closeButton.TabIndex = 2;
			this._closeButton.Text = "Close";
			this._closeButton.UseVisualStyleBackColor = true;
			this._closeButton.Click += new System.EventHandler(this.CloseButton_Click);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.Controls.Add(this._tabControl);
			this.Controls.Add(this._buttonsPanel);
			this.MinimumSize = new System.Drawing.Size(480, 360);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "MiteTia Library Customization";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this._tabControl.ResumeLayout(false);
			this._documentsTabPage.ResumeLayout(false);
			this._fieldsTabPage.ResumeLayout(false);
			this._authenticationsTabPage.ResumeLayout(false);
			this._captureProfilesTabPage.ResumeLayout(false);
			this._buttonsPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
