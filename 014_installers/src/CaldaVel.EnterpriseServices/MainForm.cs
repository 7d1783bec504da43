using System;
using System.Windows.Forms;

namespace CaldaVel.EnterpriseServices
{
  /// <summary>
  /// The window of the customer experience admin program: the general and the logging settings of the
  /// customer experience service, saved together.
  /// </summary>
  internal partial class MainForm: Form
  {
    public MainForm()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Enables the Save button once a setting has changed, or disables it once they are saved.
    /// </summary>
    public void EnableSaveButton(bool enable)
    {
      _saveButton.Enabled = enable;
    }

    /// <summary>
    /// Checks and saves the settings; returns false if a setting is not valid.
    /// </summary>
    public bool Save()
    {
      // Only the general control is validated. On failure its tab is shown so the field can be
      // seen, and nothing is saved.
      if (!_generalSettingsControl.ValidateChildren())
      {
        _tabControl.SelectedTab = _generalTabPage;
        return false;
      }

      _generalSettingsControl.Save();
      _loggingSettingsControl.Save();
      // This stores whatever the two controls' handlers have already written into
      // Settings.Default.
      CustomerExperience.Settings.Default.Save();

      EnableSaveButton(false);
      return true;
    }

    private void MainForm_Load(object sender, EventArgs e)
    {
      _generalSettingsControl.Initialize();
      _loggingSettingsControl.Initialize();
      // The button is disabled after Initialize so the loaded values do not count as changes.
      EnableSaveButton(false);
    }

    private void SaveButton_Click(object sender, EventArgs e)
    {
      Save();
    }

    private void CloseButton_Click(object sender, EventArgs e)
    {
      Close();
    }
  }
}
