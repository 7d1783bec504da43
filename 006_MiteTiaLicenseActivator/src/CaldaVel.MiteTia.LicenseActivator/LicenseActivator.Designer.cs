namespace CaldaVel.MiteTia.LicenseActivator
{
    partial class LicenseActivator
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.StatusBar FormStatusBar;
        private System.Windows.Forms.RadioButton CreateRequestRadioButton;
        private System.Windows.Forms.RadioButton InstallLicenseRadioButton;
        private System.Windows.Forms.GroupBox ActivationMethodGroupBox;
        private System.Windows.Forms.RadioButton AutomaticRadioButton;
        private System.Windows.Forms.Button InformationButton;
        private System.Windows.Forms.RadioButton ManualRadioButton;
        private System.Windows.Forms.Button ActivateButton;
        private System.Windows.Forms.Timer IconDisplayTimer;
        private System.Windows.Forms.Label MessageLabel;
        private System.Windows.Forms.Label TitleLabel;
        private System.Windows.Forms.Label ActivationStatusLabel;
        private System.Windows.Forms.Button ChangeLicenseKeyButton;
        private System.Windows.Forms.GroupBox LicenseKeyGroupBox;
        private System.Windows.Forms.TextBox LicenseKeyTextBox;
        private System.Windows.Forms.Label LicenseKeyLabel;
        private System.Windows.Forms.Label EditionLabel;
        private System.Windows.Forms.Button DeactivateButton;
        private System.Windows.Forms.RadioButton LicenseServerRadioButton;
        private System.Windows.Forms.RadioButton InternetRadioButton;
        private System.Windows.Forms.Button VerifyLicenseServerButton;
        private System.Windows.Forms.TextBox LicenseServerTextBox;
        private System.Windows.Forms.Label LicenseServerLabel;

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseActivator));
            System.Windows.Forms.StatusBarPanel IconPanel;
            System.Windows.Forms.StatusBarPanel MessagePanel;
            System.Windows.Forms.Panel AutomaticOptionsPanel;
            System.Windows.Forms.Panel ManualOptionsPanel;
            this.LicenseServerLabel = new System.Windows.Forms.Label();
            this.LicenseServerTextBox = new System.Windows.Forms.TextBox();
            this.InternetRadioButton = new System.Windows.Forms.RadioButton();
            this.VerifyLicenseServerButton = new System.Windows.Forms.Button();
            this.LicenseServerRadioButton = new System.Windows.Forms.RadioButton();
            this.CreateRequestRadioButton = new System.Windows.Forms.RadioButton();
            this.InstallLicenseRadioButton = new System.Windows.Forms.RadioButton();
            this.AutomaticRadioButton = new System.Windows.Forms.RadioButton();
            this.ManualRadioButton = new System.Windows.Forms.RadioButton();
            this.ActivateButton = new System.Windows.Forms.Button();
            this.FormStatusBar = new System.Windows.Forms.StatusBar();
            this.ActivationMethodGroupBox = new System.Windows.Forms.GroupBox();
            this.InformationButton = new System.Windows.Forms.Button();
            this.IconDisplayTimer = new System.Windows.Forms.Timer(this.components);
            this.TitleLabel = new System.Windows.Forms.Label();
            this.ActivationStatusLabel = new System.Windows.Forms.Label();
            this.MessageLabel = new System.Windows.Forms.Label();
            this.ChangeLicenseKeyButton = new System.Windows.Forms.Button();
            this.LicenseKeyGroupBox = new System.Windows.Forms.GroupBox();
            this.LicenseKeyLabel = new System.Windows.Forms.Label();
            this.LicenseKeyTextBox = new System.Windows.Forms.TextBox();
            this.EditionLabel = new System.Windows.Forms.Label();
            this.DeactivateButton = new System.Windows.Forms.Button();
            IconPanel = new System.Windows.Forms.StatusBarPanel();
            MessagePanel = new System.Windows.Forms.StatusBarPanel();
            AutomaticOptionsPanel = new System.Windows.Forms.Panel();
            ManualOptionsPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(IconPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(MessagePanel)).BeginInit();
            AutomaticOptionsPanel.SuspendLayout();
            ManualOptionsPanel.SuspendLayout();
            this.ActivationMethodGroupBox.SuspendLayout();
            this.LicenseKeyGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // IconPanel
            // 
            IconPanel.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
            resources.ApplyResources(IconPanel, "IconPanel");
            // 
            // MessagePanel
            // 
            MessagePanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            MessagePanel.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
            resources.ApplyResources(MessagePanel, "MessagePanel");
            // 
            // AutomaticOptionsPanel
            // 
            AutomaticOptionsPanel.Controls.Add(this.LicenseServerLabel);
            AutomaticOptionsPanel.Controls.Add(this.LicenseServerTextBox);
            AutomaticOptionsPanel.Controls.Add(this.InternetRadioButton);
            AutomaticOptionsPanel.Controls.Add(this.VerifyLicenseServerButton);
            AutomaticOptionsPanel.Controls.Add(this.LicenseServerRadioButton);
            resources.ApplyResources(AutomaticOptionsPanel, "AutomaticOptionsPanel");
            AutomaticOptionsPanel.Name = "AutomaticOptionsPanel";
            // 
            // LicenseServerLabel
            // 
            this.LicenseServerLabel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.LicenseServerLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.LicenseServerLabel, "LicenseServerLabel");
            this.LicenseServerLabel.Name = "LicenseServerLabel";
            // 
            // LicenseServerTextBox
            // 
            this.LicenseServerTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            resources.ApplyResources(this.LicenseServerTextBox, "LicenseServerTextBox");
            this.LicenseServerTextBox.Name = "LicenseServerTextBox";
            this.LicenseServerTextBox.ShortcutsEnabled = false;
            this.LicenseServerTextBox.TextChanged += new System.EventHandler(this.LicenseServerTextBox_TextChanged);
            this.LicenseServerTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.LicenseServerTextBox_KeyUp);
            // 
            // InternetRadioButton
            // 
            resources.ApplyResources(this.InternetRadioButton, "InternetRadioButton");
            this.InternetRadioButton.Name = "InternetRadioButton";
            this.InternetRadioButton.Click += new System.EventHandler(this.InternetRadioButton_Click);
            // 
            // VerifyLicenseServerButton
            // 
            resources.ApplyResources(this.VerifyLicenseServerButton, "VerifyLicenseServerButton");
            this.VerifyLicenseServerButton.Name = "VerifyLicenseServerButton";
            this.VerifyLicenseServerButton.UseVisualStyleBackColor = true;
            this.VerifyLicenseServerButton.Click += new System.EventHandler(this.VerifyLicenseServerButton_Click);
            // 
            // LicenseServerRadioButton
            // 
            resources.ApplyResources(this.LicenseServerRadioButton, "LicenseServerRadioButton");
            this.LicenseServerRadioButton.Name = "LicenseServerRadioButton";
            this.LicenseServerRadioButton.Click += new System.EventHandler(this.LicenseServerRadioButton_Click);
            // 
            // ManualOptionsPanel
            // 
            ManualOptionsPanel.Controls.Add(this.CreateRequestRadioButton);
            ManualOptionsPanel.Controls.Add(this.InstallLicenseRadioButton);
            resources.ApplyResources(ManualOptionsPanel, "ManualOptionsPanel");
            ManualOptionsPanel.Name = "ManualOptionsPanel";
            // 
            // CreateRequestRadioButton
            // 
            resources.ApplyResources(this.CreateRequestRadioButton, "CreateRequestRadioButton");
            this.CreateRequestRadioButton.Name = "CreateRequestRadioButton";
            this.CreateRequestRadioButton.Click += new System.EventHandler(this.ManualOptionRadioButton_Click);
            // 
            // InstallLicenseRadioButton
            // 
            resources.ApplyResources(this.InstallLicenseRadioButton, "InstallLicenseRadioButton");
            this.InstallLicenseRadioButton.Name = "InstallLicenseRadioButton";
            // 
            // AutomaticRadioButton
            // 
            resources.ApplyResources(this.AutomaticRadioButton, "AutomaticRadioButton");
            this.AutomaticRadioButton.Name = "AutomaticRadioButton";
            this.AutomaticRadioButton.Click += new System.EventHandler(this.AutomaticRadioButton_Click);
            // 
            // ManualRadioButton
            // 
            resources.ApplyResources(this.ManualRadioButton, "ManualRadioButton");
            this.ManualRadioButton.Name = "ManualRadioButton";
            this.ManualRadioButton.Click += new System.EventHandler(this.ManualRadioButton_Click);
            // 
            // ActivateButton
            // 
            resources.ApplyResources(this.ActivateButton, "ActivateButton");
            this.ActivateButton.Name = "ActivateButton";
            this.ActivateButton.Click += new System.EventHandler(this.ActivateButton_Click);
            // 
            // FormStatusBar
            // 
            resources.ApplyResources(this.FormStatusBar, "FormStatusBar");
            this.FormStatusBar.Name = "FormStatusBar";
            this.FormStatusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            IconPanel,
            MessagePanel});
            this.FormStatusBar.ShowPanels = true;
            this.FormStatusBar.SizingGrip = false;
            // 
            // ActivationMethodGroupBox
            // 
            this.ActivationMethodGroupBox.Controls.Add(ManualOptionsPanel);
            this.ActivationMethodGroupBox.Controls.Add(AutomaticOptionsPanel);
            this.ActivationMethodGroupBox.Controls.Add(this.AutomaticRadioButton);
            this.ActivationMethodGroupBox.Controls.Add(this.ManualRadioButton);
            this.ActivationMethodGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.ActivationMethodGroupBox, "ActivationMethodGroupBox");
            this.ActivationMethodGroupBox.Name = "ActivationMethodGroupBox";
            this.ActivationMethodGroupBox.TabStop = false;
            // 
            // InformationButton
            // 
            resources.ApplyResources(this.InformationButton, "InformationButton");
            this.InformationButton.Name = "InformationButton";
            this.InformationButton.Click += new System.EventHandler(this.InformationButton_Click);
            // 
            // IconDisplayTimer
            // 
            this.IconDisplayTimer.Interval = 500;
            this.IconDisplayTimer.Tick += new System.EventHandler(this.IconDisplayTimer_Tick);
            // 
            // TitleLabel
            // 
            resources.ApplyResources(this.TitleLabel, "TitleLabel");
            this.TitleLabel.Name = "TitleLabel";
            // 
            // ActivationStatusLabel
            // 
            resources.ApplyResources(this.ActivationStatusLabel, "ActivationStatusLabel");
            this.ActivationStatusLabel.Name = "ActivationStatusLabel";
            // 
            // MessageLabel
            // 
            resources.ApplyResources(this.MessageLabel, "MessageLabel");
            this.MessageLabel.Name = "MessageLabel";
            // 
            // ChangeLicenseKeyButton
            // 
            resources.ApplyResources(this.ChangeLicenseKeyButton, "ChangeLicenseKeyButton");
            this.ChangeLicenseKeyButton.Name = "ChangeLicenseKeyButton";
            this.ChangeLicenseKeyButton.UseVisualStyleBackColor = true;
            this.ChangeLicenseKeyButton.Click += new System.EventHandler(this.ChangeLicenseKeyButton_Click);
            // 
            // LicenseKeyGroupBox
            // 
            this.LicenseKeyGroupBox.Controls.Add(this.LicenseKeyLabel);
            this.LicenseKeyGroupBox.Controls.Add(this.LicenseKeyTextBox);
            this.LicenseKeyGroupBox.Controls.Add(this.ChangeLicenseKeyButton);
            resources.ApplyResources(this.LicenseKeyGroupBox, "LicenseKeyGroupBox");
            this.LicenseKeyGroupBox.Name = "LicenseKeyGroupBox";
            this.LicenseKeyGroupBox.TabStop = false;
            // 
            // LicenseKeyLabel
            // 
            this.LicenseKeyLabel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.LicenseKeyLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.LicenseKeyLabel, "LicenseKeyLabel");
            this.LicenseKeyLabel.Name = "LicenseKeyLabel";
            // 
            // LicenseKeyTextBox
            // 
            this.LicenseKeyTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            resources.ApplyResources(this.LicenseKeyTextBox, "LicenseKeyTextBox");
            this.LicenseKeyTextBox.Name = "LicenseKeyTextBox";
            this.LicenseKeyTextBox.ShortcutsEnabled = false;
            this.LicenseKeyTextBox.TextChanged += new System.EventHandler(this.LicenseKeyTextBox_TextChanged);
            this.LicenseKeyTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.LicenseKeyTextBox_KeyPress);
            this.LicenseKeyTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.LicenseKeyTextBox_KeyUp);
            // 
            // EditionLabel
            // 
            resources.ApplyResources(this.EditionLabel, "EditionLabel");
            this.EditionLabel.Name = "EditionLabel";
            // 
            // DeactivateButton
            // 
            resources.ApplyResources(this.DeactivateButton, "DeactivateButton");
            this.DeactivateButton.Name = "DeactivateButton";
            this.DeactivateButton.Click += new System.EventHandler(this.DeactivateButton_Click);
            // 
            // LicenseActivator
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.DeactivateButton);
            this.Controls.Add(this.EditionLabel);
            this.Controls.Add(this.LicenseKeyGroupBox);
            this.Controls.Add(this.MessageLabel);
            this.Controls.Add(this.ActivationStatusLabel);
            this.Controls.Add(this.TitleLabel);
            this.Controls.Add(this.InformationButton);
            this.Controls.Add(this.FormStatusBar);
            this.Controls.Add(this.ActivateButton);
            this.Controls.Add(this.ActivationMethodGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "LicenseActivator";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LicenseActivator_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(IconPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(MessagePanel)).EndInit();
            AutomaticOptionsPanel.ResumeLayout(false);
            AutomaticOptionsPanel.PerformLayout();
            ManualOptionsPanel.ResumeLayout(false);
            ManualOptionsPanel.PerformLayout();
            this.ActivationMethodGroupBox.ResumeLayout(false);
            this.ActivationMethodGroupBox.PerformLayout();
            this.LicenseKeyGroupBox.ResumeLayout(false);
            this.LicenseKeyGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
