using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CaldaVel.Common;
using CaldaVel.MiteTia.Platform.SystemTray.Properties;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
	/// <summary>
	/// Logging settings tab: the categories the platform logs, how long and how large its log files are kept, and
	/// whether errors also go to the system event log.
	/// </summary>
	/// <seealso cref="SettingsForm"/>
	/// <seealso cref="ITabPageListener"/>
	internal class LoggingSettingsControl : UserControl, ITabPageListener
	{
		private static readonly Log.Category[] Categories =
		{
			Log.Category.CallError, Log.Category.CallWarning, Log.Category.CallInfo, Log.Category.CallDebug, Log.Category.CallInternal
		};

		private SettingsForm _tabControlHostForm;

		/// <summary>
		/// Creates the control.
		/// </summary>
		public LoggingSettingsControl()
		{
			InitializeComponent();
			foreach (Log.Category category in Categories)
			{
				_filterCheckedListBox.Items.Add(new CheckListboxLogEventFilter(category));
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
			Log.Category filter = SystemSettings.Default.LogFilter;
			for (int i = 0; i < _filterCheckedListBox.Items.Count; i++)
			{
				Log.Category category = ((CheckListboxLogEventFilter)_filterCheckedListBox.Items[i]).LogCategoryFilter;
				_filterCheckedListBox.SetItemChecked(i, (filter & category) == category);
			}
			_retentionDaysUpDown.Value = Math.Max(_retentionDaysUpDown.Minimum, Math.Min(_retentionDaysUpDown.Maximum, SystemSettings.Default.LogRetentionDays));
			_maxFileSizeUpDown.Value = Math.Max(_maxFileSizeUpDown.Minimum, Math.Min(_maxFileSizeUpDown.Maximum, SystemSettings.Default.LogMaxFileSize));
			_eventLogCheckBox.Checked = SystemSettings.Default.WriteErrorsToSystemEventLog;
		}

		/// <summary>
		/// Takes the values shown into the settings.
		/// </summary>
		public bool DataPassedValidation()
		{
			Log.Category filter = Log.Category.None;
			foreach (CheckListboxLogEventFilter item in _filterCheckedListBox.CheckedItems)
			{
				filter |= item.LogCategoryFilter;
			}
			SystemSettings.Default.LogFilter = filter;
			SystemSettings.Default.LogRetentionDays = (int)_retentionDaysUpDown.Value;
			SystemSettings.Default.LogMaxFileSize = (int)_maxFileSizeUpDown.Value;
			SystemSettings.Default.WriteErrorsToSystemEventLog = _eventLogCheckBox.Checked;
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
			if (_tabControlHostForm != null)
			{
				_tabControlHostForm.EnableApplyButton();
			}
		}

		private void OpenLogDirectoryLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				Process.Start(new ProcessStartInfo(Path.GetFullPath(_tabControlHostForm.Settings.LogDirectory)) { UseShellExecute = true });
			}
			catch (Exception)
			{
				MessageBox.Show(_tabControlHostForm, Resources.OpenLogFileDirectoryFailed, _tabControlHostForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#region Designer Generated Code

		private void InitializeComponent()
		{
			this._filterLabel = new Label();
			this._filterCheckedListBox = new CheckedListBox();
			this._retentionDaysLabel = new Label();
			this._retentionDaysUpDown = new NumericUpDown();
			this._maxFileSizeLabel = new Label();
			this._maxFileSizeUpDown = new NumericUpDown();
			this._eventLogCheckBox = new CheckBox();
			this._openLogDirectoryLinkLabel = new LinkLabel();
			((System.ComponentModel.ISupportInitialize)(this._retentionDaysUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._maxFileSizeUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// _filterLabel
			// 
			this._filterLabel.Location = new Point(12, 12);
			this._filterLabel.Size = new Size(300, 18);
			this._filterLabel.Text = "Log these events:";
			// 
			// _filterCheckedListBox
			// 
			this._filterCheckedListBox.CheckOnClick = true;
			this._filterCheckedListBox.Location = new Point(12, 32);
			this._filterCheckedListBox.Name = "_filterCheckedListBox";
			this._filterCheckedListBox.Size = new Size(200, 94);
			this._filterCheckedListBox.ItemCheck += new ItemCheckEventHandler(this.Value_Changed);
			// 
			// _retentionDaysLabel
			// 
			this._retentionDaysLabel.Location = new Point(12, 140);
			this._retentionDaysLabel.Size = new Size(200, 18);
			this._retentionDaysLabel.Text = "Keep log files (days, 0: always):";
			// 
			// _retentionDaysUpDown
			// 
			this._retentionDaysUpDown.Location = new Point(220, 138);
			this._retentionDaysUpDown.Maximum = 3650;
			this._retentionDaysUpDown.Name = "_retentionDaysUpDown";
			this._retentionDaysUpDown.Size = new Size(70, 20);
			this._retentionDaysUpDown.ValueChanged += new EventHandler(this.Value_Changed);
			// 
			// _maxFileSizeLabel
			// 
			this._maxFileSizeLabel.Location = new Point(12, 168);
			this._maxFileSizeLabel.Size = new Size(200, 18);
			this._maxFileSizeLabel.Text = "Largest log file (0: no limit):";
			// 
			// _maxFileSizeUpDown
			// 
			this._maxFileSizeUpDown.Location = new Point(220, 166);
			this._maxFileSizeUpDown.Maximum = int.MaxValue;
			this._maxFileSizeUpDown.Name = "_maxFileSizeUpDown";
			this._maxFileSizeUpDown.Size = new Size(70, 20);
			this._maxFileSizeUpDown.ValueChanged += new EventHandler(this.Value_Changed);
			// 
			// _eventLogCheckBox
			// 
			this._eventLogCheckBox.Location = new Point(12, 196);
			this._eventLogCheckBox.Name = "_eventLogCheckBox";
			this._eventLogCheckBox.Size = new Size(300, 20);
			this._eventLogCheckBox.Text = "Also write errors to the system event log";
			this._eventLogCheckBox.CheckedChanged += new EventHandler(this.Value_Changed);
			// 
			// _openLogDirectoryLinkLabel
			// 
			this._openLogDirectoryLinkLabel.Location = new Point(12, 228);
			this._openLogDirectoryLinkLabel.Name = "_openLogDirectoryLinkLabel";
			this._openLogDirectoryLinkLabel.Size = new Size(300, 18);
			this._openLogDirectoryLinkLabel.Text = "Open the log file folder";
			this._openLogDirectoryLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OpenLogDirectoryLinkLabel_LinkClicked);
			// 
			// LoggingSettingsControl
			// 
			this.Controls.Add(this._filterLabel);
			this.Controls.Add(this._filterCheckedListBox);
			this.Controls.Add(this._retentionDaysLabel);
			this.Controls.Add(this._retentionDaysUpDown);
			this.Controls.Add(this._maxFileSizeLabel);
			this.Controls.Add(this._maxFileSizeUpDown);
			this.Controls.Add(this._eventLogCheckBox);
			this.Controls.Add(this._openLogDirectoryLinkLabel);
			this.Name = "LoggingSettingsControl";
			this.Size = new Size(400, 300);
			((System.ComponentModel.ISupportInitialize)(this._retentionDaysUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._maxFileSizeUpDown)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private Label _filterLabel;
		private CheckedListBox _filterCheckedListBox;
		private Label _retentionDaysLabel;
		private NumericUpDown _retentionDaysUpDown;
		private Label _maxFileSizeLabel;
		private NumericUpDown _maxFileSizeUpDown;
		private CheckBox _eventLogCheckBox;
		private LinkLabel _openLogDirectoryLinkLabel;
	}
}
