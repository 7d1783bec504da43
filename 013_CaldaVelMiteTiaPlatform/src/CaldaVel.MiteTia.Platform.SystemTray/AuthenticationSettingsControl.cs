using System;
using System.Drawing;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK;
using AuthenticationResult = CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
	/// <summary>
	/// Authentication settings tab: the sensitivity of the authentication tests, and the result an Attention result
	/// is reported as.
	/// </summary>
	/// <seealso cref="SettingsForm"/>
	/// <seealso cref="ITabPageListener"/>
	internal class AuthenticationSettingsControl : UserControl, ITabPageListener
	{
		private static readonly AuthenticationSensitivityType[] Sensitivities =
		{
			AuthenticationSensitivityType.VeryLow, AuthenticationSensitivityType.Low, AuthenticationSensitivityType.Normal, AuthenticationSensitivityType.High
		};

		private static readonly AuthenticationResult[] ReportResults =
		{
			AuthenticationResult.Passed, AuthenticationResult.Caution, AuthenticationResult.Failed
		};

		private SettingsForm _tabControlHostForm;

		/// <summary>
		/// Creates the control.
		/// </summary>
		public AuthenticationSettingsControl()
		{
			InitializeComponent();
			foreach (AuthenticationSensitivityType sensitivity in Sensitivities)
			{
				_sensitivityComboBox.Items.Add(sensitivity);
			}
			foreach (AuthenticationResult result in ReportResults)
			{
				_reportAttentionAsComboBox.Items.Add(result);
			}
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
		/// Shows the current settings.
		/// </summary>
		public void UpdateListener()
		{
			_sensitivityComboBox.SelectedItem = SystemSettings.Default.AuthenticationSensitivity;
			_reportAttentionAsCheckBox.Checked = SystemSettings.Default.ReportAttentionAsEnabled;
			_reportAttentionAsComboBox.SelectedItem = SystemSettings.Default.ReportAttentionAs;
			_reportAttentionAsComboBox.Enabled = _reportAttentionAsCheckBox.Checked;
		}

		/// <summary>
		/// Takes the values shown into the settings.
		/// </summary>
		public bool DataPassedValidation()
		{
			if (_sensitivityComboBox.SelectedItem != null)
			{
				SystemSettings.Default.AuthenticationSensitivity = (AuthenticationSensitivityType)_sensitivityComboBox.SelectedItem;
			}
			SystemSettings.Default.ReportAttentionAsEnabled = _reportAttentionAsCheckBox.Checked;
			if (_reportAttentionAsComboBox.SelectedItem != null)
			{
				SystemSettings.Default.ReportAttentionAs = (AuthenticationResult)_reportAttentionAsComboBox.SelectedItem;
			}
			return true;
		}

		/// <summary>
		/// Nothing to store beyond the settings.
		/// </summary>
		public void SaveData()
		{
		}

		private void Value_Changed(object sender, EventArgs e)
		{
			_reportAttentionAsComboBox.Enabled = _reportAttentionAsCheckBox.Checked;
			if (_tabControlHostForm != null)
			{
				_tabControlHostForm.EnableApplyButton();
			}
		}

		#region Designer Generated Code

		private void InitializeComponent()
		{
			this._sensitivityLabel = new Label();
			this._sensitivityComboBox = new ComboBox();
			this._reportAttentionAsCheckBox = new CheckBox();
			this._reportAttentionAsComboBox = new ComboBox();
			this.SuspendLayout();
			// 
			// _sensitivityLabel
			// 
			this._sensitivityLabel.Location = new Point(12, 15);
			this._sensitivityLabel.Size = new Size(200, 18);
			this._sensitivityLabel.Text = "Authentication sensitivity:";
			// 
			// _sensitivityComboBox
			// 
			this._sensitivityComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this._sensitivityComboBox.Location = new Point(220, 12);
			this._sensitivityComboBox.Name = "_sensitivityComboBox";
			this._sensitivityComboBox.Size = new Size(150, 21);
			this._sensitivityComboBox.SelectionChangeCommitted += new EventHandler(this.Value_Changed);
			// 
			// _reportAttentionAsCheckBox
			// 
			this._reportAttentionAsCheckBox.Location = new Point(12, 46);
			this._reportAttentionAsCheckBox.Name = "_reportAttentionAsCheckBox";
			this._reportAttentionAsCheckBox.Size = new Size(200, 20);
			this._reportAttentionAsCheckBox.Text = "Report an Attention result as:";
			this._reportAttentionAsCheckBox.Click += new EventHandler(this.Value_Changed);
			// 
			// _reportAttentionAsComboBox
			// 
			this._reportAttentionAsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this._reportAttentionAsComboBox.Location = new Point(220, 45);
			this._reportAttentionAsComboBox.Name = "_reportAttentionAsComboBox";
			this._reportAttentionAsComboBox.Size = new Size(150, 21);
			this._reportAttentionAsComboBox.SelectionChangeCommitted += new EventHandler(this.Value_Changed);
			// 
			// AuthenticationSettingsControl
			// 
			this.Controls.Add(this._sensitivityLabel);
			this.Controls.Add(this._sensitivityComboBox);
			this.Controls.Add(this._reportAttentionAsCheckBox);
			this.Controls.Add(this._reportAttentionAsComboBox);
			this.Name = "AuthenticationSettingsControl";
			this.Size = new Size(400, 300);
			this.ResumeLayout(false);
		}

		#endregion

		private Label _sensitivityLabel;
		private ComboBox _sensitivityComboBox;
		private CheckBox _reportAttentionAsCheckBox;
		private ComboBox _reportAttentionAsComboBox;
	}
}
