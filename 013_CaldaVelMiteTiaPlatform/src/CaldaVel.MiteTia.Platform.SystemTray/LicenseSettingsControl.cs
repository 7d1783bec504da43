using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using CaldaVel.Common;
using CaldaVel.MiteTia.Platform.SystemTray.Properties;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
	/// <summary>
	/// License management settings tab
	/// </summary>
	/// <remarks>
	/// <para>
	/// This user selectable tab is displayed with the <see cref="SettingsForm"/> dialog.
	/// </para>
	/// </remarks>
	/// <seealso cref="SettingsForm"/>
	/// <seealso cref="ITabPageListener"/>
	internal partial class LicenseSettingsControl : UserControl, ITabPageListener
	{
		private string[]	_featureOptions;
		/// <summary>
		/// This is null until Initialize runs, and every handler and DataPassedValidation
		/// dereference it.
		/// </summary>
		private SettingsForm _tabControlHostForm;

		/// <summary>
		/// Creates a class that initializes the control
		/// </summary>
		public LicenseSettingsControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Initializes the control with relevant information
		/// </summary>
		/// <param name="tabControlHostForm">The form containing the tab control.</param>
		/// <remarks>
		/// This method is required as the settings form doesn't know how to initialize each tab.  Instead,
		/// this method is called when the tab is displayed.
		/// </remarks>
		public void Initialize(SettingsForm tabControlHostForm)
		{
			_tabControlHostForm = tabControlHostForm;
			// The form must be assigned first, because UpdateListener sets the server text, which
			// raises TextChanged, and that handler calls the form.
			UpdateListener();
		}

		/// <summary>
		/// Refreshes display with current settings
		/// </summary>
		/// <remarks>
		/// Popuplates and updates controls with current settings.  For example, when the update period
		/// changes via another control, this method updates the update period number to the new setting.
		/// </remarks>
		public void UpdateListener()
		{
			// A non-empty saved server name is what means a license server is in use. An empty
			// string reads back as unchecked.
			UseLicenseServerCheckBox.Checked = SystemSettings.Default.LicenseServer.Length > 0;
			LicenseServerTextBox.Enabled = UseLicenseServerCheckBox.Checked;
			LicenseServerTextBox.Text = SystemSettings.Default.LicenseServer;

			EnableProductNotificationsCheckBox.Checked = SystemSettings.Default.ProductNotificationsEnabled;

			EnableLibraryNotificationsCheckBox.Checked = SystemSettings.Default.LibraryNotificationsEnabled;
			ConnectToSecurePortInLicenseServerCheckBox.Checked = SystemSettings.Default.ConnectToSecurePortInLicenseServer;

			LicenseInformationPanel.Visible = (SoftwareLicense.Class != LicenseClass.Inactive);
			InactiveLicensePanel.Visible = (SoftwareLicense.Class == LicenseClass.Inactive);

			ProductEditionLabel.Text = SoftwareLicense.ProductEditionName;
			LicenseKeyLabel.Text = SoftwareLicense.Key;
			switch (SoftwareLicense.Type)
			{
				// Evaluation and Producer licenses show their expiration date. Every other type
				// shows its maintenance expiration date.
				case LicenseType.Evaluation:	// The intentional fallthrough is being used here
				case LicenseType.Producer:
					LicenseTypeLabel.Text = string.Format(CultureInfo.CurrentUICulture, Resources.LicenseType_Expires, SoftwareLicense.Type, SoftwareLicense.ExpirationDate);
					break;
				default:
					LicenseTypeLabel.Text = string.Format(CultureInfo.CurrentUICulture, Resources.LicenseType_MaintenanceExpires, SoftwareLicense.Type, SoftwareLicense.MaintenanceExpirationDate);
					break;
			}
			// The link shows only the number of feature options. Clicking it opens the full list
			// cached below.
			FeaturesLinkLabel.Text = SoftwareLicense.FeatureOptions.Length.ToString(CultureInfo.CurrentUICulture);
			MachineNameLabel.Text = SoftwareLicense.MachineName;
			ActivationIdLabel.Text = SoftwareLicense.ActivationId.ToString("D", CultureInfo.CurrentUICulture);
			ActivationDateLabel.Text = SoftwareLicense.ActivationDate.ToString(CultureInfo.CurrentUICulture);
			if (SoftwareLicense.Class == LicenseClass.Volume)
			{
				// The label's own text is the format template for the customer name. The result
				// replaces it, so the placeholder is only present on the first call.
				VolumeLicenseLabel.Text = string.Format(CultureInfo.CurrentUICulture, VolumeLicenseLabel.Text, SoftwareLicense.CustomerName);
				VolumeLicenseLabel.Visible = true;
			}
			else
			{
				VolumeLicenseLabel.Visible = false;
			}
			
			// The array is cached so the Features dialog shows the same list the count above came
			// from.
			_featureOptions = SoftwareLicense.FeatureOptions;
		}

		/// <summary>
		/// Determines if all form data passed validation
		/// </summary>
		/// <returns>True if the data is valid.</returns>
		/// <remarks>
		/// Validates all the data in the form and displays related messages to the user.
		/// 
		/// Note that the validation logic in the SettingsPropertyValidator attribute is <b>not</b> 
		/// used for validation against the user interface.  Instead, this gets called by the
		/// SettingsForm class.
		/// </remarks>
		public bool DataPassedValidation()
		{
			bool passedValidation = true;

			// An unchecked box always passes, and the server setting is then stored as empty.
			if (UseLicenseServerCheckBox.Checked == true)
			{
				if (LicenseServerTextBox.Text.Length > 0)
				{
					// If the server can't be reached, the user decides. Only Yes keeps the save;
					// No and Cancel both fail validation.
					if (SoftwareLicense.VerifyLicenseServer(LicenseServerTextBox.Text) == false)
					{
						string message = string.Format(CultureInfo.CurrentUICulture, Resources.LicenseServer_NotAvailable_ContinueSave, LicenseServerTextBox.Text);

						DialogResult result = MessageBox.Show(_tabControlHostForm, message, _tabControlHostForm.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
						passedValidation = (result == DialogResult.Yes);
					}
				}
				else
				{
					// An empty name with the box checked always fails, whichever button is
					// pressed.
					MessageBox.Show(_tabControlHostForm, Resources.LicenseServer_NameOrIpAddressRequired, _tabControlHostForm.Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
					passedValidation = false;
				}
			}

			// Settings are written here rather than in SaveData. A failed validation leaves all
			// four settings unchanged.
			if (passedValidation == true)
			{
				SystemSettings.Default.LicenseServer = UseLicenseServerCheckBox.Checked ? LicenseServerTextBox.Text : string.Empty;

				SystemSettings.Default.ProductNotificationsEnabled = EnableProductNotificationsCheckBox.Checked;

				SystemSettings.Default.LibraryNotificationsEnabled = EnableLibraryNotificationsCheckBox.Checked;
				SystemSettings.Default.ConnectToSecurePortInLicenseServer = ConnectToSecurePortInLicenseServerCheckBox.Checked;
			}
			
			return passedValidation;
		}

		/// <summary>
		/// Data on form was determined to be valid and should be stored.
		/// </summary>
		/// <remarks>
		/// In this particular control data is explicitly saved as privileges are being requested to support Windows Vista.
		/// As a result storing data does not fit in the settings model of setting data from the form to the Settings
		/// store without the form being explicitly saved.  This behavior has been requested by customers.
		/// </remarks>
		public void SaveData()
		{
		}

		/// <summary>
		/// Starts a dialog to let a user supply an activation key
		/// </summary>
		/// <param name="sender">Control invoking this method</param>
		/// <param name="e">Event arguments</param>
		private void ActivateLicenseLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Every exception is caught below, so the cursor reset at the end is reached.
			Cursor = Cursors.WaitCursor;

			try
			{
				FileInfo actionField = new FileInfo(AbsolutePath.GetAbsolutePath(_tabControlHostForm.Settings.ActivationActionFileName));

				// A missing action file does nothing and shows no message.
				if (actionField.Exists == true)
				{
					ProcessStartInfo startInfo = new ProcessStartInfo();
					startInfo.FileName = actionField.FullName;
					// With ErrorDialog set, Windows shows its own dialog when the file can't be
					// started. The Win32Exception that follows is then ignored so no second
					// message appears.
					startInfo.ErrorDialog = true;

					Process.Start(startInfo);
				}
			}
			catch (Win32Exception)
			{
			}
			catch (Exception ex)
			{
				MessageBox.Show(_tabControlHostForm, ex.Message, Resources.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// Notifies enclosing dialog that the Enable Product Notification checkbox was pressed
		/// </summary>
		/// <param name="sender">Control invoking this method</param>
		/// <param name="e">Event arguments</param>
		private void EnableProductNotificationsCheckBox_Click(object sender, EventArgs e)
		{
			_tabControlHostForm.EnableApplyButton();
		}

		/// <summary>
		/// Displays the feature options of the license when the Features label is selected.
		/// </summary>
		/// <param name="sender">Control invoking this method</param>
		/// <param name="e">Event arguments</param>
		private void FeaturesOptionsLinkLabel_Click(object sender, EventArgs e)
		{
			// The form is disposed once the modal dialog closes.
			using (FeaturesOptionsForm optionsForm = new FeaturesOptionsForm(_featureOptions))
			{
				optionsForm.ShowDialog(_tabControlHostForm);
			}
		}

		/// <summary>
		/// Notifies dialog container that the license server text changed.
		/// </summary>
		/// <param name="sender">Control invoking this method</param>
		/// <param name="e">Event arguments</param>
		private void LicenseServerTextBox_TextChanged(object sender, EventArgs e)
		{
			// Here the Verify button follows only the text length, not the Use License Server
			// checkbox.
			VerifyLicenseServerButton.Enabled = (LicenseServerTextBox.Text.Length > 0);
			_tabControlHostForm.EnableApplyButton();
		}

		/// <summary>
		/// Notifies dialog container that the Use License Server checkbox was pressed.
		/// </summary>
		/// <param name="sender">Control invoking this method</param>
		/// <param name="e">Event arguments</param>
		private void UseLicenseServerCheckBox_Click(object sender, EventArgs e)
		{
			LicenseServerTextBox.Enabled = UseLicenseServerCheckBox.Checked;
			// The Verify button needs both the box checked and a non-empty name.
			VerifyLicenseServerButton.Enabled = (UseLicenseServerCheckBox.Checked == true) && (LicenseServerTextBox.Text.Length > 0);
			_tabControlHostForm.EnableApplyButton();
		}

		/// <summary>
		/// Verifies the availability of the license server
		/// </summary>
		/// <param name="sender">Control invoking this method</param>
		/// <param name="e">Event arguments</param>
		private void VerifyLicenseServerButton_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			// The check runs on the UI thread, so the wait cursor covers the whole network call.
			if (SoftwareLicense.VerifyLicenseServer(LicenseServerTextBox.Text) == true)
			{
				MessageBox.Show(_tabControlHostForm, Resources.LicenseServer_Available, _tabControlHostForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				MessageBox.Show(_tabControlHostForm, Resources.LicenseServer_NotAvailable, _tabControlHostForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// Notifies dialog container that the Connect to Secure Port in License Server checkbox was pressed
		/// </summary>
		/// <param name="sender">Control invoking this method</param>
		/// <param name="e">Event arguments</param>
		private void ConnectToSecurePortInLicenseServerCheckBox_Click(object sender, EventArgs e)
		{
			_tabControlHostForm.EnableApplyButton();
		}
	}
}
