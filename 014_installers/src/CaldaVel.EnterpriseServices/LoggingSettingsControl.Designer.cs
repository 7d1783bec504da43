using System.Drawing;
using System.Windows.Forms;

namespace CaldaVel.EnterpriseServices
{
  partial class LoggingSettingsControl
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

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.Windows.Forms.GroupBox groupBox1;
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoggingSettingsControl));
      this._filterListBox = new System.Windows.Forms.CheckedListBox();
      this._limitSizeCheckBox = new System.Windows.Forms.CheckBox();
      this._maxSizeLabel = new System.Windows.Forms.Label();
      this._maxSizeUpDown = new System.Windows.Forms.NumericUpDown();
      this._retentionUpDown = new System.Windows.Forms.NumericUpDown();
      this._logsButton = new System.Windows.Forms.Button();
      this._eventLogCheckBox = new System.Windows.Forms.CheckBox();
      groupBox1 = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.GroupBox groupBox2 = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
      System.Windows.Forms.GroupBox groupBox3 = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
      groupBox1.SuspendLayout();
      groupBox2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._maxSizeUpDown)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._retentionUpDown)).BeginInit();
      groupBox3.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      resources.ApplyResources(groupBox1, "groupBox1");
      groupBox1.Controls.Add(this._filterListBox);
      groupBox1.Name = "groupBox1";
      groupBox1.TabStop = false;
      // 
      // _filterListBox
      // 
      this._filterListBox.BackColor = System.Drawing.SystemColors.Control;
      this._filterListBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this._filterListBox.CheckOnClick = true;
      resources.ApplyResources(this._filterListBox, "_filterListBox");
      this._filterListBox.Name = "_filterListBox";
      this._filterListBox.ThreeDCheckBoxes = true;
      this._filterListBox.SelectedValueChanged += new System.EventHandler(FilterListBox_SelectedValueChanged);
      this._filterListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(FilterListBox_ItemCheck);
      // 
      // groupBox2
      // 
      resources.ApplyResources(groupBox2, "groupBox2");
      groupBox2.Controls.Add(this._limitSizeCheckBox);
      groupBox2.Controls.Add(this._maxSizeLabel);
      groupBox2.Controls.Add(this._maxSizeUpDown);
      groupBox2.Controls.Add(label2);
      groupBox2.Controls.Add(label3);
      groupBox2.Controls.Add(this._retentionUpDown);
      groupBox2.Name = "groupBox2";
      groupBox2.TabStop = false;
      // 
      // _limitSizeCheckBox
      // 
      resources.ApplyResources(this._limitSizeCheckBox, "_limitSizeCheckBox");
      this._limitSizeCheckBox.Name = "_limitSizeCheckBox";
      this._limitSizeCheckBox.UseVisualStyleBackColor = true;
      this._limitSizeCheckBox.Click += new System.EventHandler(LimitSizeCheckBox_Click);
      // 
      // _maxSizeLabel
      // 
      resources.ApplyResources(this._maxSizeLabel, "_maxSizeLabel");
      this._maxSizeLabel.Name = "_maxSizeLabel";
      // 
      // _maxSizeUpDown
      // 
      this._maxSizeUpDown.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
      resources.ApplyResources(this._maxSizeUpDown, "_maxSizeUpDown");
      this._maxSizeUpDown.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
      this._maxSizeUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this._maxSizeUpDown.Name = "_maxSizeUpDown";
      this._maxSizeUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
      this._maxSizeUpDown.ValueChanged += new System.EventHandler(MaxSizeUpDown_ValueChanged);
      // 
      // label2
      // 
      resources.ApplyResources(label2, "label2");
      label2.Name = "label2";
      // 
      // label3
      // 
      resources.ApplyResources(label3, "label3");
      label3.Name = "label3";
      // 
      // _retentionUpDown
      // 
      resources.ApplyResources(this._retentionUpDown, "_retentionUpDown");
      this._retentionUpDown.Maximum = new decimal(new int[] {
            365,
            0,
            0,
            0});
      this._retentionUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this._retentionUpDown.Name = "_retentionUpDown";
      this._retentionUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
      this._retentionUpDown.ValueChanged += new System.EventHandler(RetentionUpDown_ValueChanged);
      // 
      // groupBox3
      // 
      resources.ApplyResources(groupBox3, "groupBox3");
      groupBox3.Controls.Add(this._logsButton);
      groupBox3.Controls.Add(this._eventLogCheckBox);
      groupBox3.Name = "groupBox3";
      groupBox3.TabStop = false;
      // 
      // _logsButton
      // 
      resources.ApplyResources(this._logsButton, "_logsButton");
      this._logsButton.Name = "_logsButton";
      this._logsButton.UseVisualStyleBackColor = true;
      this._logsButton.Click += new System.EventHandler(this.LogsButton_Click);
      // 
      // _eventLogCheckBox
      // 
      resources.ApplyResources(this._eventLogCheckBox, "_eventLogCheckBox");
      this._eventLogCheckBox.Name = "_eventLogCheckBox";
      this._eventLogCheckBox.UseVisualStyleBackColor = true;
      this._eventLogCheckBox.Click += new System.EventHandler(this.EventLogCheckBox_Click);
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      label1.UseMnemonic = false;
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(label1);
      this.Controls.Add(groupBox1);
      this.Controls.Add(groupBox3);
      this.Controls.Add(groupBox2);
      this.Name = "LoggingSettingsControl";
      this.Load += new System.EventHandler(this.LoggingSettingsControl_Load);
      groupBox1.ResumeLayout(false);
      groupBox2.ResumeLayout(false);
      groupBox2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this._maxSizeUpDown)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._retentionUpDown)).EndInit();
      groupBox3.ResumeLayout(false);
      groupBox3.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    private void FilterListBox_ItemCheck(object sender, ItemCheckEventArgs e)
    {
      // The check state is applied after this event, so read it once the change is done.
      if (this._filterListBox.Focused)
        this.BeginInvoke(new System.EventHandler(FilterListBox_SelectedValueChanged), sender, System.EventArgs.Empty);
    }

    private CheckedListBox _filterListBox;
    private NumericUpDown _retentionUpDown;
    private NumericUpDown _maxSizeUpDown;
    private CheckBox _limitSizeCheckBox;
    private CheckBox _eventLogCheckBox;
    private Label _maxSizeLabel;
    private Button _logsButton;
  }
}
