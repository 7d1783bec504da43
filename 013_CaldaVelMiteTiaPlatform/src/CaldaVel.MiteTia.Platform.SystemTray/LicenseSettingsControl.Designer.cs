namespace CaldaVel.MiteTia.Platform.SystemTray
{
	partial class LicenseSettingsControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.TextBox LicenseServerTextBox;
		private System.Windows.Forms.Button VerifyLicenseServerButton;
		private System.Windows.Forms.Label LicenseTypeLabel;
		private System.Windows.Forms.Label LicenseKeyLabel;
		private System.Windows.Forms.Label ProductEditionLabel;
		private System.Windows.Forms.Panel LicenseInformationPanel;
		private System.Windows.Forms.Label ActivationIdLabel;
		private System.Windows.Forms.Label MachineNameLabel;
		private System.Windows.Forms.Label ActivationDateLabel;
		private System.Windows.Forms.Label VolumeLicenseLabel;
		private System.Windows.Forms.LinkLabel FeaturesLinkLabel;
		private System.Windows.Forms.CheckBox EnableProductNotificationsCheckBox;
		private System.Windows.Forms.CheckBox ConnectToSecurePortInLicenseServerCheckBox;
		private System.Windows.Forms.Panel InactiveLicensePanel;
		private System.Windows.Forms.CheckBox UseLicenseServerCheckBox;
		private System.Windows.Forms.CheckBox EnableLibraryNotificationsCheckBox;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseSettingsControl));
			this.LicenseServerTextBox = new System.Windows.Forms.TextBox();
			this.VerifyLicenseServerButton = new System.Windows.Forms.Button();
			this.LicenseTypeLabel = new System.Windows.Forms.Label();
			this.LicenseKeyLabel = new System.Windows.Forms.Label();
			this.ProductEditionLabel = new System.Windows.Forms.Label();
			this.LicenseInformationPanel = new System.Windows.Forms.Panel();
			this.FeaturesLinkLabel = new System.Windows.Forms.LinkLabel();
			this.VolumeLicenseLabel = new System.Windows.Forms.Label();
			this.ActivationDateLabel = new System.Windows.Forms.Label();
			this.ActivationIdLabel = new System.Windows.Forms.Label();
			this.MachineNameLabel = new System.Windows.Forms.Label();
			this.EnableProductNotificationsCheckBox = new System.Windows.Forms.CheckBox();
			this.ConnectToSecurePortInLicenseServerCheckBox = new System.Windows.Forms.CheckBox();
			this.InactiveLicensePanel = new System.Windows.Forms.Panel();
			this.UseLicenseServerCheckBox = new System.Windows.Forms.CheckBox();
			this.EnableLibraryNotificationsCheckBox = new System.Windows.Forms.CheckBox();
			System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label5 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
			System.Windows.Forms.GroupBox groupBox1 = new System.Windows.Forms.GroupBox();
			System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label7 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label8 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label9 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label6 = new System.Windows.Forms.Label();
			System.Windows.Forms.LinkLabel linkLabel1 = new System.Windows.Forms.LinkLabel();
			groupBox1.SuspendLayout();
			this.LicenseInformationPanel.SuspendLayout();
			this.InactiveLicensePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			label3.UseMnemonic = false;
			// 
			// label5
			// 
			resources.ApplyResources(label5, "label5");
			label5.Name = "label5";
			label5.UseMnemonic = false;
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			label4.UseMnemonic = false;
			// 
			// groupBox1
			// 
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Controls.Add(label2);
			groupBox1.Controls.Add(this.LicenseServerTextBox);
			groupBox1.Controls.Add(this.VerifyLicenseServerButton);
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// LicenseServerTextBox
			// 
			resources.ApplyResources(this.LicenseServerTextBox, "LicenseServerTextBox");
			this.LicenseServerTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.LicenseServerTextBox.Name = "LicenseServerTextBox";
			this.LicenseServerTextBox.ShortcutsEnabled = false;
			this.LicenseServerTextBox.TextChanged += new System.EventHandler(this.LicenseServerTextBox_TextChanged);
			// 
			// VerifyLicenseServerButton
			// 
			resources.ApplyResources(this.VerifyLicenseServerButton, "VerifyLicenseServerButton");
			this.VerifyLicenseServerButton.Name = "VerifyLicenseServerButton";
			this.VerifyLicenseServerButton.UseVisualStyleBackColor = true;
			this.VerifyLicenseServerButton.Click += new System.EventHandler(this.VerifyLicenseServerButton_Click);
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			label1.UseMnemonic = false;
			// 
			// label7
			// 
			resources.ApplyResources(label7, "label7");
			label7.Name = "label7";
			label7.UseMnemonic = false;
			// 
			// label8
			// 
			resources.ApplyResources(label8, "label8");
			label8.Name = "label8";
			label8.UseMnemonic = false;
			// 
			// label9
			// 
			resources.ApplyResources(label9, "label9");
			label9.Name = "label9";
			label9.UseMnemonic = false;
			// 
			// label6
			// 
			resources.ApplyResources(label6, "label6");
			label6.Name = "label6";
			label6.UseMnemonic = false;
			// 
			// linkLabel1
			// 
			linkLabel1.ActiveLinkColor = System.Drawing.Color.Blue;
			resources.ApplyResources(linkLabel1, "linkLabel1");
			linkLabel1.Name = "linkLabel1";
			linkLabel1.TabStop = true;
			linkLabel1.UseCompatibleTextRendering = true;
			linkLabel1.VisitedLinkColor = System.Drawing.Color.Blue;
			linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ActivateLicenseLinkLabel_LinkClicked);
			// 
			// LicenseTypeLabel
			// 
			resources.ApplyResources(this.LicenseTypeLabel, "LicenseTypeLabel");
			this.LicenseTypeLabel.Name = "LicenseTypeLabel";
			this.LicenseTypeLabel.UseMnemonic = false;
			// 
			// LicenseKeyLabel
			// 
			resources.ApplyResources(this.LicenseKeyLabel, "LicenseKeyLabel");
			this.LicenseKeyLabel.Name = "LicenseKeyLabel";
			this.LicenseKeyLabel.UseMnemonic = false;
			// 
			// ProductEditionLabel
			// 
			resources.ApplyResources(this.ProductEditionLabel, "ProductEditionLabel");
			this.ProductEditionLabel.Name = "ProductEditionLabel";
			this.ProductEditionLabel.UseMnemonic = false;
			// 
			// LicenseInformationPanel
			// 
			resources.ApplyResources(this.LicenseInformationPanel, "LicenseInformationPanel");
			this.LicenseInformationPanel.BackColor = System.Drawing.SystemColors.Window;
			this.LicenseInformationPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.LicenseInformationPanel.Controls.Add(this.FeaturesLinkLabel);
			this.LicenseInformationPanel.Controls.Add(label6);
			this.LicenseInformationPanel.Controls.Add(this.VolumeLicenseLabel);
			this.LicenseInformationPanel.Controls.Add(this.ActivationDateLabel);
			this.LicenseInformationPanel.Controls.Add(label9);
			this.LicenseInformationPanel.Controls.Add(this.ActivationIdLabel);
			this.LicenseInformationPanel.Controls.Add(label8);
			this.LicenseInformationPanel.Controls.Add(this.MachineNameLabel);
			this.LicenseInformationPanel.Controls.Add(label7);
			this.LicenseInformationPanel.Controls.Add(label3);
			this.LicenseInformationPanel.Controls.Add(label4);
			this.LicenseInformationPanel.Controls.Add(this.LicenseTypeLabel);
			this.LicenseInformationPanel.Controls.Add(label5);
			this.LicenseInformationPanel.Controls.Add(this.LicenseKeyLabel);
			this.LicenseInformationPanel.Controls.Add(this.ProductEditionLabel);
			this.LicenseInformationPanel.Name = "LicenseInformationPanel";
			// 
			// FeaturesLinkLabel
			// 
			this.FeaturesLinkLabel.ActiveLinkColor = System.Drawing.Color.Blue;
			resources.ApplyResources(this.FeaturesLinkLabel, "FeaturesLinkLabel");
			this.FeaturesLinkLabel.Name = "FeaturesLinkLabel";
			this.FeaturesLinkLabel.UseMnemonic = false;
			this.FeaturesLinkLabel.VisitedLinkColor = System.Drawing.Color.Blue;
			this.FeaturesLinkLabel.Click += new System.EventHandler(this.FeaturesOptionsLinkLabel_Click);
			// 
			// VolumeLicenseLabel
			// 
			resources.ApplyResources(this.VolumeLicenseLabel, "VolumeLicenseLabel");
			this.VolumeLicenseLabel.Name = "VolumeLicenseLabel";
			this.VolumeLicenseLabel.UseMnemonic = false;
			// 
			// ActivationDateLabel
			// 
			resources.ApplyResources(this.ActivationDateLabel, "ActivationDateLabel");
			this.ActivationDateLabel.Name = "ActivationDateLabel";
			this.ActivationDateLabel.UseMnemonic = false;
			// 
			// ActivationIdLabel
			// 
			resources.ApplyResources(this.ActivationIdLabel, "ActivationIdLabel");
			this.ActivationIdLabel.Name = "ActivationIdLabel";
			this.ActivationIdLabel.UseMnemonic = false;
			// 
			// MachineNameLabel
			// 
			resources.ApplyResources(this.MachineNameLabel, "MachineNameLabel");
			this.MachineNameLabel.Name = "MachineNameLabel";
			this.MachineNameLabel.UseMnemonic = false;
			// 
			// EnableProductNotificationsCheckBox
			// 
			resources.ApplyResources(this.EnableProductNotificationsCheckBox, "EnableProductNotificationsCheckBox");
			this.EnableProductNotificationsCheckBox.Name = "EnableProductNotificationsCheckBox";
			this.EnableProductNotificationsCheckBox.UseVisualStyleBackColor = true;
			this.EnableProductNotificationsCheckBox.Click += new System.EventHandler(this.EnableProductNotificationsCheckBox_Click);
			// 
			// ConnectToSecurePortInLicenseServerCheckBox
			// 
			resources.ApplyResources(this.ConnectToSecurePortInLicenseServerCheckBox, "ConnectToSecurePortInLicenseServerCheckBox");
			this.ConnectToSecurePortInLicenseServerCheckBox.Name = "ConnectToSecurePortInLicenseServerCheckBox";
			this.ConnectToSecurePortInLicenseServerCheckBox.Click += new System.EventHandler(this.ConnectToSecurePortInLicenseServerCheckBox_Click);
			// 
			// InactiveLicensePanel
			// 
			resources.ApplyResources(this.InactiveLicensePanel, "InactiveLicensePanel");
			this.InactiveLicensePanel.BackColor = System.Drawing.SystemColors.Window;
			this.InactiveLicensePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.InactiveLicensePanel.Controls.Add(linkLabel1);
			this.InactiveLicensePanel.Name = "InactiveLicensePanel";
			// 
			// UseLicenseServerCheckBox
			// 
			resources.ApplyResources(this.UseLicenseServerCheckBox, "UseLicenseServerCheckBox");
			this.UseLicenseServerCheckBox.Name = "UseLicenseServerCheckBox";
			this.UseLicenseServerCheckBox.UseVisualStyleBackColor = true;
			this.UseLicenseServerCheckBox.Click += new System.EventHandler(this.UseLicenseServerCheckBox_Click);
			// 
			// EnableLibraryNotificationsCheckBox
			// 
			resources.ApplyResources(this.EnableLibraryNotificationsCheckBox, "EnableLibraryNotificationsCheckBox");
			this.EnableLibraryNotificationsCheckBox.Name = "EnableLibraryNotificationsCheckBox";
			this.EnableLibraryNotificationsCheckBox.UseVisualStyleBackColor = true;
			this.EnableLibraryNotificationsCheckBox.Click += new System.EventHandler(this.EnableProductNotificationsCheckBox_Click);
			// 
			// LicenseSettingsControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.EnableLibraryNotificationsCheckBox);
			this.Controls.Add(this.LicenseInformationPanel);
			this.Controls.Add(this.InactiveLicensePanel);
			this.Controls.Add(this.UseLicenseServerCheckBox);
			this.Controls.Add(this.EnableProductNotificationsCheckBox);
			this.Controls.Add(this.ConnectToSecurePortInLicenseServerCheckBox);
			this.Controls.Add(label1);
			this.Controls.Add(groupBox1);
			this.Name = "LicenseSettingsControl";
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			this.LicenseInformationPanel.ResumeLayout(false);
			this.InactiveLicensePanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
