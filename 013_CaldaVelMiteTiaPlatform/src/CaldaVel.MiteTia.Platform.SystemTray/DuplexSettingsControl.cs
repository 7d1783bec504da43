using System;
using System.Drawing;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
	/// <summary>
	/// Duplex settings tab: whether the readers capture one side of a document, both, both on request, or detect it.
	/// </summary>
	/// <seealso cref="SettingsForm"/>
	/// <seealso cref="ITabPageListener"/>
	internal class DuplexSettingsControl : UserControl, ITabPageListener
	{
		private SettingsForm _tabControlHostForm;
		private RadioButton[] _modeRadioButtons;

		/// <summary>
		/// Creates the control.
		/// </summary>
		public DuplexSettingsControl()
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
			foreach (RadioButton radioButton in _modeRadioButtons)
			{
				radioButton.Checked = ((DuplexModeType)radioButton.Tag == SystemSettings.Default.DuplexMode);
			}
		}

		/// <summary>
		/// Takes the mode chosen into the settings.
		/// </summary>
		public bool DataPassedValidation()
		{
			foreach (RadioButton radioButton in _modeRadioButtons)
			{
				if (radioButton.Checked)
				{
					SystemSettings.Default.DuplexMode = (DuplexModeType)radioButton.Tag;
				}
			}
			return true;
		}

		/// <summary>
		/// Nothing to store beyond the settings.
		/// </summary>
		public void SaveData()
		{
		}

		private void ModeRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (_tabControlHostForm != null)
			{
				_tabControlHostForm.EnableApplyButton();
			}
		}

		#region Designer Generated Code

		private void InitializeComponent()
		{
			this._modeGroupBox = new GroupBox();
			this.SuspendLayout();
			this._modeRadioButtons = new RadioButton[]
			{
				CreateModeRadioButton(DuplexModeType.Simplex, "Simplex: capture the front side only", 0),
				CreateModeRadioButton(DuplexModeType.Duplex, "Duplex: capture both sides", 1),
				CreateModeRadioButton(DuplexModeType.Manual, "Manual: capture the back side when the document is flipped", 2),
				CreateModeRadioButton(DuplexModeType.AutoDetect, "Auto detect: capture the back side when the document type has one", 3),
			};
			// 
			// _modeGroupBox
			// 
			this._modeGroupBox.Location = new Point(12, 12);
			this._modeGroupBox.Name = "_modeGroupBox";
			this._modeGroupBox.Size = new Size(420, 140);
			this._modeGroupBox.Text = "Duplex mode";
			this._modeGroupBox.Controls.AddRange(this._modeRadioButtons);
			// 
			// DuplexSettingsControl
			// 
			this.Controls.Add(this._modeGroupBox);
			this.Name = "DuplexSettingsControl";
			this.Size = new Size(450, 300);
			this.ResumeLayout(false);
		}

		private RadioButton CreateModeRadioButton(DuplexModeType mode, string text, int index)
		{
			RadioButton radioButton = new RadioButton();
			radioButton.Location = new Point(12, 22 + index * 26);
			radioButton.Name = "_" + mode + "RadioButton";
			radioButton.Size = new Size(400, 22);
			radioButton.Tag = mode;
			radioButton.Text = text;
			radioButton.CheckedChanged += new EventHandler(this.ModeRadioButton_CheckedChanged);
			return radioButton;
		}

		#endregion

		private GroupBox _modeGroupBox;
	}
}
