using System.Drawing;
using System.Windows.Forms;

namespace CaldaVel.EnterpriseServices
{
  partial class GeneralSettingsControl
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
      System.Windows.Forms.GroupBox groupBox7;
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralSettingsControl));
      this._proxyCredentialsButton = new System.Windows.Forms.Button();
      this._proxyAddressTextBox = new System.Windows.Forms.TextBox();
      this._proxyAddressLabel = new System.Windows.Forms.Label();
      this._intermediaryAddressTextBox = new System.Windows.Forms.TextBox();
      this._intermediaryAddressLabel = new System.Windows.Forms.Label();
      this._intermediaryTestButton = new System.Windows.Forms.Button();
      this._retentionUpDown = new System.Windows.Forms.NumericUpDown();
      this._useProxyServerCheckBox = new System.Windows.Forms.CheckBox();
      this._useIntermediaryServerCheckBox = new System.Windows.Forms.CheckBox();
      groupBox7 = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.GroupBox groupBox1 = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
      System.Windows.Forms.GroupBox groupBox4 = new System.Windows.Forms.GroupBox();
      System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
      System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
      groupBox7.SuspendLayout();
      groupBox1.SuspendLayout();
      groupBox4.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._retentionUpDown)).BeginInit();
      this.SuspendLayout();
      // 
      // groupBox7
      // 
      resources.ApplyResources(groupBox7, "_proxyServerGroupBox");
      groupBox7.Controls.Add(this._proxyCredentialsButton);
      groupBox7.Controls.Add(this._proxyAddressTextBox);
      groupBox7.Controls.Add(this._proxyAddressLabel);
      groupBox7.Name = "_proxyServerGroupBox";
      groupBox7.TabStop = false;
      // 
      // _proxyCredentialsButton
      // 
      resources.ApplyResources(this._proxyCredentialsButton, "_proxyCredentialsButton");
      this._proxyCredentialsButton.Name = "_proxyCredentialsButton";
      this._proxyCredentialsButton.Click += new System.EventHandler(ProxyCredentialsButton_Click);
      // 
      // _proxyAddressTextBox
      // 
      resources.ApplyResources(this._proxyAddressTextBox, "_proxyAddressTextBox");
      this._proxyAddressTextBox.Name = "_proxyAddressTextBox";
      this._proxyAddressTextBox.ModifiedChanged += new System.EventHandler(ProxyAddressTextBox_ModifiedChanged);
      // 
      // _proxyAddressLabel
      // 
      resources.ApplyResources(this._proxyAddressLabel, "_proxyAddressLabel");
      this._proxyAddressLabel.Name = "_proxyAddressLabel";
      // 
      // groupBox1
      // 
      resources.ApplyResources(groupBox1, "_intermediaryServerGroupBox");
      groupBox1.Controls.Add(this._intermediaryAddressTextBox);
      groupBox1.Controls.Add(this._intermediaryAddressLabel);
      groupBox1.Controls.Add(this._intermediaryTestButton);
      groupBox1.Name = "_intermediaryServerGroupBox";
      groupBox1.TabStop = false;
      // 
      // _intermediaryAddressTextBox
      // 
      resources.ApplyResources(this._intermediaryAddressTextBox, "_intermediaryAddressTextBox");
      this._intermediaryAddressTextBox.Name = "_intermediaryAddressTextBox";
      this._intermediaryAddressTextBox.ModifiedChanged += new System.EventHandler(IntermediaryAddressTextBox_ModifiedChanged);
      // 
      // _intermediaryAddressLabel
      // 
      resources.ApplyResources(this._intermediaryAddressLabel, "_intermediaryAddressLabel");
      this._intermediaryAddressLabel.Name = "_intermediaryAddressLabel";
      // 
      // _intermediaryTestButton
      // 
      resources.ApplyResources(this._intermediaryTestButton, "_intermediaryTestButton");
      this._intermediaryTestButton.Name = "_intermediaryTestButton";
      this._intermediaryTestButton.Click += new System.EventHandler(IntermediaryTestButton_Click);
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      label1.UseMnemonic = false;
      // 
      // groupBox4
      // 
      resources.ApplyResources(groupBox4, "groupBox1");
      groupBox4.Controls.Add(label4);
      groupBox4.Controls.Add(label2);
      groupBox4.Controls.Add(this._retentionUpDown);
      groupBox4.Controls.Add(label3);
      groupBox4.Name = "groupBox1";
      groupBox4.TabStop = false;
      // 
      // label4
      // 
      resources.ApplyResources(label4, "label4");
      label4.Name = "label4";
      // 
      // label2
      // 
      resources.ApplyResources(label2, "label2");
      label2.Name = "label2";
      label2.UseMnemonic = false;
      // 
      // _retentionUpDown
      // 
      resources.ApplyResources(this._retentionUpDown, "_retentionUpDown");
      this._retentionUpDown.Maximum = new decimal(new int[] {
            30,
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
            3,
            0,
            0,
            0});
      this._retentionUpDown.ValueChanged += new System.EventHandler(RetentionUpDown_ValueChanged);
      // 
      // label3
      // 
      resources.ApplyResources(label3, "label3");
      label3.Name = "label3";
      // 
      // _useProxyServerCheckBox
      // 
      resources.ApplyResources(this._useProxyServerCheckBox, "_useProxyServerCheckBox");
      this._useProxyServerCheckBox.Name = "_useProxyServerCheckBox";
      this._useProxyServerCheckBox.UseVisualStyleBackColor = true;
      this._useProxyServerCheckBox.Click += new System.EventHandler(UseProxyServerCheckBox_Click);
      // 
      // _useIntermediaryServerCheckBox
      // 
      resources.ApplyResources(this._useIntermediaryServerCheckBox, "_useIntermediaryServerCheckBox");
      this._useIntermediaryServerCheckBox.Name = "_useIntermediaryServerCheckBox";
      this._useIntermediaryServerCheckBox.Click += new System.EventHandler(UseIntermediaryServerCheckBox_Click);
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(groupBox4);
      this.Controls.Add(label1);
      this.Controls.Add(groupBox1);
      this.Controls.Add(groupBox7);
      this.Controls.Add(this._useProxyServerCheckBox);
      this.Controls.Add(this._useIntermediaryServerCheckBox);
      this.Name = "GeneralSettingsControl";
      this.Load += new System.EventHandler(GeneralSettingsControl_Load);
      groupBox7.ResumeLayout(false);
      groupBox7.PerformLayout();
      groupBox1.ResumeLayout(false);
      groupBox1.PerformLayout();
      groupBox4.ResumeLayout(false);
      groupBox4.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this._retentionUpDown)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Button _intermediaryTestButton;
    private System.Windows.Forms.CheckBox _useProxyServerCheckBox;
    private System.Windows.Forms.CheckBox _useIntermediaryServerCheckBox;
    private TextBox _proxyAddressTextBox;
    private Label _proxyAddressLabel;
    private TextBox _intermediaryAddressTextBox;
    private Label _intermediaryAddressLabel;
    private NumericUpDown _retentionUpDown;
    private Button _proxyCredentialsButton;
  }
}
