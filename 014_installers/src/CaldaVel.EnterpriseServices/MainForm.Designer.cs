using System.Drawing;
using System.Windows.Forms;

namespace CaldaVel.EnterpriseServices
{
  partial class MainForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this._tabControl = new System.Windows.Forms.TabControl();
      this._generalTabPage = new System.Windows.Forms.TabPage();
      this._loggingTabPage = new System.Windows.Forms.TabPage();
      this._generalSettingsControl = new CaldaVel.EnterpriseServices.GeneralSettingsControl();
      this._loggingSettingsControl = new CaldaVel.EnterpriseServices.LoggingSettingsControl();
      this._saveButton = new System.Windows.Forms.Button();
      this._closeButton = new System.Windows.Forms.Button();
      this._tabControl.SuspendLayout();
      this._generalTabPage.SuspendLayout();
      this._loggingTabPage.SuspendLayout();
      this.SuspendLayout();
      // 
      // _tabControl
      // 
      this._tabControl.Controls.Add(this._generalTabPage);
      this._tabControl.Controls.Add(this._loggingTabPage);
      this._tabControl.Location = new Point(8, 8);
      this._tabControl.Name = "_tabControl";
      this._tabControl.Size = new Size(436, 356);
      // 
      // _generalTabPage
      // 
      this._generalTabPage.Controls.Add(this._generalSettingsControl);
      this._generalTabPage.Name = "_generalTabPage";
      this._generalTabPage.Text = "General";
      // 
      // _loggingTabPage
      // 
      this._loggingTabPage.Controls.Add(this._loggingSettingsControl);
      this._loggingTabPage.Name = "_loggingTabPage";
      this._loggingTabPage.Text = "Logging";
      // 
      // _generalSettingsControl
      // 
      this._generalSettingsControl.Dock = DockStyle.Fill;
      this._generalSettingsControl.Name = "_generalSettingsControl";
      // 
      // _loggingSettingsControl
      // 
      this._loggingSettingsControl.Dock = DockStyle.Fill;
      this._loggingSettingsControl.Name = "_loggingSettingsControl";
      // 
      // _saveButton
      // 
      this._saveButton.Location = new Point(288, 372);
      this._saveButton.Name = "_saveButton";
      this._saveButton.Size = new Size(75, 24);
      this._saveButton.Text = "&Save";
      this._saveButton.Click += new System.EventHandler(this.SaveButton_Click);
      // 
      // _closeButton
      // 
      this._closeButton.DialogResult = DialogResult.Cancel;
      this._closeButton.Location = new Point(369, 372);
      this._closeButton.Name = "_closeButton";
      this._closeButton.Size = new Size(75, 24);
      this._closeButton.Text = "&Close";
      this._closeButton.Click += new System.EventHandler(this.CloseButton_Click);
      // 
      // MainForm
      // 
      this.AcceptButton = this._saveButton;
      this.CancelButton = this._closeButton;
      this.ClientSize = new Size(452, 404);
      this.Controls.Add(this._tabControl);
      this.Controls.Add(this._saveButton);
      this.Controls.Add(this._closeButton);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.Name = "MainForm";
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = Properties.Resources.ApplicationTitle;
      this.Load += new System.EventHandler(this.MainForm_Load);
      this._tabControl.ResumeLayout(false);
      this._generalTabPage.ResumeLayout(false);
      this._loggingTabPage.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private TabControl _tabControl;
    private TabPage _generalTabPage;
    private TabPage _loggingTabPage;
    private GeneralSettingsControl _generalSettingsControl;
    private LoggingSettingsControl _loggingSettingsControl;
    private Button _saveButton;
    private Button _closeButton;
  }
}
