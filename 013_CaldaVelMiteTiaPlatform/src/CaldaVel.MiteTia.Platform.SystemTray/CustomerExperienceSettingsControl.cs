using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CaldaVel.MiteTia.Platform.SystemTray.Properties;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
	/// <summary>
	/// Customer experience settings tab: whether the platform takes part in the customer experience program.
	/// </summary>
	/// <seealso cref="SettingsForm"/>
	/// <seealso cref="ITabPageListener"/>
	internal class CustomerExperienceSettingsControl : UserControl, ITabPageListener
	{
		private SettingsForm _tabControlHostForm;

		/// <summary>
		/// Creates the control.
		/// </summary>
		public CustomerExperienceSettingsControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Initializes the control with the settings form hosting it.
		/// </summary>
		public void Initialize(SettingsForm tabControlHostForm)
		{
			_tabControlHostForm = tabControlHostForm;
			UpdateListener();
		}

		/// <summary>
		/// Shows the current setting.
		/// </summary>
		public void UpdateListener()
		{
			_joinRadioButton.Checked = SystemSettings.Default.CustomerExperienceEnabled;
			_declineRadioButton.Checked = !SystemSettings.Default.CustomerExperienceEnabled;
		}

		/// <summary>
		/// Takes the choice into the settings.
		/// </summary>
		public bool DataPassedValidation()
		{
			SystemSettings.Default.CustomerExperienceEnabled = _joinRadioButton.Checked;
			return true;
		}

		/// <summary>
		/// Nothing to store beyond the settings.
		/// </summary>
		public void SaveData()
		{
		}

		private void RadioButton_Click(object sender, EventArgs e)
		{
			if (_tabControlHostForm != null)
			{
				_tabControlHostForm.EnableApplyButton();
			}
		}

		private void PrivacyStatementLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				Process.Start(Resources.PrivacyStatementLinkUrl);
			}
			catch (Exception)
			{
				MessageBox.Show(_tabControlHostForm, Resources.PrivacyStatementLinkFailed, _tabControlHostForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#region Designer Generated Code

		private void InitializeComponent()
		{
			this._messageLabel = new Label();
			this._joinRadioButton = new RadioButton();
			this._declineRadioButton = new RadioButton();
			this._privacyStatementLinkLabel = new LinkLabel();
			this.SuspendLayout();
			// 
			// _messageLabel
			// 
			this._messageLabel.Location = new Point(12, 12);
			this._messageLabel.Size = new Size(420, 60);
			this._messageLabel.Text = "The Customer Experience Program collects anonymous information about how the platform is used and how its readers perform, to improve the product. No personal information or document data is collected.";
			// 
			// _joinRadioButton
			// 
			this._joinRadioButton.Location = new Point(12, 80);
			this._joinRadioButton.Name = "_joinRadioButton";
			this._joinRadioButton.Size = new Size(420, 22);
			this._joinRadioButton.Text = "Yes, I want to take part in the Customer Experience Program";
			this._joinRadioButton.Click += new EventHandler(this.RadioButton_Click);
			// 
			// _declineRadioButton
			// 
			this._declineRadioButton.Location = new Point(12, 106);
			this._declineRadioButton.Name = "_declineRadioButton";
			this._declineRadioButton.Size = new Size(420, 22);
			this._declineRadioButton.Text = "No, thanks";
			this._declineRadioButton.Click += new EventHandler(this.RadioButton_Click);
			// 
			// _privacyStatementLinkLabel
			// 
			this._privacyStatementLinkLabel.Location = new Point(12, 140);
			this._privacyStatementLinkLabel.Name = "_privacyStatementLinkLabel";
			this._privacyStatementLinkLabel.Size = new Size(300, 18);
			this._privacyStatementLinkLabel.Text = "Read the privacy statement";
			this._privacyStatementLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.PrivacyStatementLinkLabel_LinkClicked);
			// 
			// CustomerExperienceSettingsControl
			// 
			this.Controls.Add(this._messageLabel);
			this.Controls.Add(this._joinRadioButton);
			this.Controls.Add(this._declineRadioButton);
			this.Controls.Add(this._privacyStatementLinkLabel);
			this.Name = "CustomerExperienceSettingsControl";
			this.Size = new Size(450, 300);
			this.ResumeLayout(false);
		}

		#endregion

		private Label _messageLabel;
		private RadioButton _joinRadioButton;
		private RadioButton _declineRadioButton;
		private LinkLabel _privacyStatementLinkLabel;
	}
}
