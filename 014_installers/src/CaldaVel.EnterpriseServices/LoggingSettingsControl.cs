/*
 * Backs a logging settings page that edits the category filter, log retention, the maximum log
 * file size and writing errors to the system event log. Unlike the general page, each handler
 * writes its value straight into CustomerExperience.Settings.Default and then marks the parent
 * MainForm as changed, so Save has nothing to do. The filter list holds FilterListItem wrappers
 * whose ToString supplies the localized label that the list box displays.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace CaldaVel.EnterpriseServices
{
  internal partial class LoggingSettingsControl: UserControl
  {
    #region Nested Classes

    private class FilterListItem
    {
      private Common.Log.Category _category;

      public FilterListItem(Common.Log.Category category)
      {
        _category = category;
      }

      /// <summary>
      /// CheckedListBox shows this text. A category without a case here throws when its item is
      /// displayed.
      /// </summary>
      public override string ToString()
      {
        switch (_category)
        {
          case Common.Log.Category.Debug:
            return Properties.Resources.LogCategory_Debug;

          case Common.Log.Category.Device:
            return Properties.Resources.LogCategory_Device;

          case Common.Log.Category.Error:
            return Properties.Resources.LogCategory_Error;

          case Common.Log.Category.Information:
            return Properties.Resources.LogCategory_Info;

          case Common.Log.Category.Internal:
            return Properties.Resources.LogCategory_Internal;

          case Common.Log.Category.Warning:
            return Properties.Resources.LogCategory_Warning;

          default:
            throw new NotSupportedException("Unsupported log category");
          }
      }

      public Common.Log.Category Category
      {
        get { return _category; }
      }
    }

    #endregion

    private MainForm _parentForm;

    public LoggingSettingsControl()
    {
      InitializeComponent();

      // Values 0 and -1 are skipped. The Any check keeps only the first enum member for each
      // value, and Internal is hidden in production builds.
      foreach (Common.Log.Category category in Enum.GetValues(typeof(Common.Log.Category)))
      {
        // the enum holds alias members with the same values: list each category once
        if (category != (Common.Log.Category)0 && ((int)category != -1) && !_filterListBox.Items.Cast<FilterListItem>().Any(item => item.Category == category))
        {
          if (!Common.Log.IsProductionBuild || (category != Common.Log.Category.Internal))
          {
            _filterListBox.Items.Add(new FilterListItem(category));
          }
        }
      }
    }

    public void Initialize()
    {
      Common.Log.Category filter = CustomerExperience.Settings.Default.LogFilter;
      for (int index = 0; index < _filterListBox.Items.Count; index++)
      {
        FilterListItem item = (FilterListItem) _filterListBox.Items[index];
        // An item is checked only when all of its bits are present in the mask; for example, a
        // filter of Error | Warning checks exactly those two items.
        if ((filter & item.Category) == item.Category)
        {
          _filterListBox.SetItemChecked(index, true);
        }
      }

      _retentionUpDown.Value = CustomerExperience.Settings.Default.LogRetentionDays;

      // A size of 0 or less means no limit. Value is set only when positive, because the up-down
      // accepts only 1 to 2000.
      if (CustomerExperience.Settings.Default.LogMaxFileSize > 0)
      {
        _limitSizeCheckBox.Checked = true;
        _maxSizeUpDown.Enabled = true;
        _maxSizeLabel.Enabled = true;
        _maxSizeUpDown.Value = CustomerExperience.Settings.Default.LogMaxFileSize;
      }
      else
      {
        _limitSizeCheckBox.Checked = false;
        _maxSizeUpDown.Enabled = false;
        _maxSizeLabel.Enabled = false;
      }

      _eventLogCheckBox.Checked = CustomerExperience.Settings.Default.WriteErrorsToSystemEventLog;
    }

    public void Save()
    {
    }

    private void EventLogCheckBox_Click(object sender, EventArgs e)
    {
      CustomerExperience.Settings.Default.WriteErrorsToSystemEventLog = _eventLogCheckBox.Checked;
      _parentForm.EnableSaveButton(true);
    }

    private void LoggingSettingsControl_Load(object sender, EventArgs e)
    {
      _parentForm = (MainForm) ParentForm;
    }

    private void FilterListBox_SelectedValueChanged(object sender, EventArgs e)
    {
      // Rebuilds the mask from scratch out of the checked items, so unchecking an item clears its
      // bits. It is also queued by the ItemCheck handler, since the new check state is applied
      // only after ItemCheck returns.
      CustomerExperience.Settings.Default.LogFilter = 0;
      foreach (FilterListItem item in _filterListBox.CheckedItems)
      {
        CustomerExperience.Settings.Default.LogFilter |= item.Category;
      }

      _parentForm.EnableSaveButton(true);
    }

    private void LimitSizeCheckBox_Click(object sender, EventArgs e)
    {
      if (_limitSizeCheckBox.Checked)
      {
        _maxSizeUpDown.Enabled = true;
        _maxSizeLabel.Enabled = true;

        CustomerExperience.Settings.Default.LogMaxFileSize = (int) _maxSizeUpDown.Value;
      }
      else
      {
        _maxSizeUpDown.Enabled = false;
        _maxSizeLabel.Enabled = false;

        // Unticking stores 0 (no limit) but leaves the up-down value in place, so ticking again
        // restores it.
        CustomerExperience.Settings.Default.LogMaxFileSize = 0;
      }

      _parentForm.EnableSaveButton(true);
    }

    private void LogsButton_Click(object sender, EventArgs e)
    {
      try
      {
        _parentForm.Cursor = Cursors.WaitCursor;

        // Resolves the configured path, creates the directory if needed and opens it through the
        // shell. Any failure, including failing to create the directory, shows an error, and the
        // finally block always restores the cursor.
        string logFilePath = Common.AbsolutePath.GetAbsolutePath(Properties.Resources.LogFilePath);
        if (!System.IO.Directory.Exists(logFilePath))
        {
          System.IO.Directory.CreateDirectory(logFilePath);
        }

        System.Diagnostics.Process.Start(logFilePath);
      }
      catch
      {
        MessageBox.Show(_parentForm, Properties.Resources.OpenLogFileDirectoryFailed,
          _parentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        _parentForm.Cursor = Cursors.Default;
      }
    }

    private void MaxSizeUpDown_ValueChanged(object sender, EventArgs e)
    {
      // The up-down values are set during InitializeComponent and Initialize, possibly before Load
      // assigns _parentForm, so nothing is written until the page is hosted.
      if (_parentForm != null)
      {
        CustomerExperience.Settings.Default.LogMaxFileSize = (int) _maxSizeUpDown.Value;
        _parentForm.EnableSaveButton(true);
      }
    }

    private void RetentionUpDown_ValueChanged(object sender, EventArgs e)
    {
      if (_parentForm != null)
      {
        // Retention is stored as a whole number of days in the range 1 to 365 enforced by the
        // control.
        CustomerExperience.Settings.Default.LogRetentionDays = (int) _retentionUpDown.Value;
        _parentForm.EnableSaveButton(true);
      }
    }
  }
}
