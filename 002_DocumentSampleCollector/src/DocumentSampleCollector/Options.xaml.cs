/*
 * Edits the application's stored settings in a dialog. Window_Loaded copies each stored value into
 * its control, and the Checked handlers enable or disable the SMTP and logon sub-grids to match
 * their toggles. OkButton_Click validates the form, writes every control back to
 * Properties.Settings.Default and saves before closing with DialogResult true. The SMTP password
 * passes through the shared EnDeCoder both on load and on save, so the settings hold the encoded
 * form. Restoring defaults or browsing for a folder only changes the controls, and nothing is
 * stored until OK passes validation.
 */
using CaldaVel.Common;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace DocumentSampleCollector
{
    public partial class Options : Window
    {
        #region Data

        /// <summary>
        /// Used both ways: DecodeString fills the password box, and EncodeString produces the value
        /// that gets stored.
        /// </summary>
        readonly EnDeCoder crypto = new EnDeCoder();
        /// <summary>
        /// A WinForms folder picker kept for the window's lifetime, so its description is set only
        /// once, in the constructor.
        /// </summary>
        readonly System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

        #endregion

        #region Constructors

        public Options()
        {
            InitializeComponent();

            folderBrowserDialog.Description = Properties.Resources.SelectSamplesDirectoryPath;
        }

        #endregion

        #region Methods

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            checkBoxAutoDisplay.IsChecked = Properties.Settings.Default.AutoDisplay;
            textBoxDirectory.Text = Properties.Settings.Default.SamplesDirectory;
            checkBoxCompress.IsChecked = Properties.Settings.Default.CompressImages;

            UseSmtp.IsChecked = Properties.Settings.Default.UseSmtp;
            SmtpFrom.Text = Properties.Settings.Default.SmtpFrom;
            // The two logon radio buttons are set as complements of one stored flag, so exactly
            // one of them starts checked.
            SmtpDefaultLogon.IsChecked = !Properties.Settings.Default.SmtpUseLogon;
            SmtpSpecificLogon.IsChecked = Properties.Settings.Default.SmtpUseLogon;
            SmtpUsername.Text = Properties.Settings.Default.SmtpUsername;
            SmtpPassword.Password = crypto.DecodeString(Properties.Settings.Default.SmtpPassword);
            SmtpHost.Text = Properties.Settings.Default.SmtpHost;
            SmtpPort.Text = Properties.Settings.Default.SmtpPort.ToString();
            checkBoxLocation.IsChecked = Properties.Settings.Default.LocationImages;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checked can be raised while the XAML is still loading, before GridSmtp is assigned,
            // so a null grid is skipped.
            if (GridSmtp != null)
                GridSmtp.IsEnabled = ((sender as CheckBox).IsChecked.Value);
        }

        private void SmtpLogon_Checked(object sender, RoutedEventArgs e)
        {
            // Same guard as above; the grid follows the specific-logon button whichever button
            // raised the event.
            if (SmtpLogonGrid != null)
                SmtpLogonGrid.IsEnabled = SmtpSpecificLogon.IsChecked.Value;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog opens on whatever path is typed, and Cancel leaves the text box
            // unchanged.
            folderBrowserDialog.SelectedPath = textBoxDirectory.Text;
            var result = folderBrowserDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                var path = folderBrowserDialog.SelectedPath;
                textBoxDirectory.Text = path;
            }
        }

        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            // Resets only the checkboxes, the default-logon button and the directory; SMTP text
            // fields and the password keep their current contents.
            checkBoxAutoDisplay.IsChecked = true;
            textBoxDirectory.Text = AbsolutePath.GetAbsolutePath(@"[HKEY_LOCAL_MACHINE\SOFTWARE\CaldaVel\MiteTia Professional\CaldaVelData]\CollectedSamples");
            checkBoxCompress.IsChecked = true;

            UseSmtp.IsChecked = true;
            SmtpDefaultLogon.IsChecked = true;

            checkBoxLocation.IsChecked = false;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The path is trimmed before the existence check and saved trimmed; an empty or
            // nonexistent folder stops the save with an error.
            string directory = textBoxDirectory.Text.Trim();
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                MessageBox.Show(Properties.Resources.ErrorCollectedSamplesDirectory, Properties.Resources.TitleCollectedSamplesDirectory, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (UseSmtp.IsChecked.Value)
            {
                // Only empty strings are rejected, so whitespace-only values pass; the port text
                // is not parsed until later.
                if (string.IsNullOrEmpty(SmtpFrom.Text) || string.IsNullOrEmpty(SmtpHost.Text) || string.IsNullOrEmpty(SmtpPort.Text))
                {
                    MessageBox.Show(Properties.Resources.WarningSmtpSettings, Properties.Resources.TitleSendSample, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            // Runs whether or not SMTP is enabled, so a specific logon with a blank username or
            // password blocks saving even when SMTP is off.
            if (SmtpSpecificLogon.IsChecked.Value)
            {
                if (string.IsNullOrEmpty(SmtpUsername.Text) || string.IsNullOrEmpty(SmtpPassword.Password))
                {
                    MessageBox.Show(Properties.Resources.WarningSmtpLogon, Properties.Resources.TitleSendSample, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            Properties.Settings.Default.AutoDisplay = checkBoxAutoDisplay.IsChecked.Value;
            Properties.Settings.Default.SamplesDirectory = directory;
            Properties.Settings.Default.CompressImages = checkBoxCompress.IsChecked.Value;

            Properties.Settings.Default.UseSmtp = UseSmtp.IsChecked.Value;
            Properties.Settings.Default.SmtpUseLogon = SmtpSpecificLogon.IsChecked.Value;
            Properties.Settings.Default.SmtpFrom = SmtpFrom.Text;
            Properties.Settings.Default.SmtpUsername = SmtpUsername.Text;
            Properties.Settings.Default.SmtpPassword = crypto.EncodeString(SmtpPassword.Password);
            Properties.Settings.Default.SmtpHost = SmtpHost.Text;
            // NumberStyles.None accepts digits only: "587" stores 587, while " 587", "-1", "5a" or
            // a value above int.MaxValue fails and leaves the stored port unchanged.
            int tempPort = Properties.Settings.Default.SmtpPort;
            if (int.TryParse(SmtpPort.Text, NumberStyles.None, CultureInfo.CurrentCulture, out tempPort))
            {
                Properties.Settings.Default.SmtpPort = tempPort;
            }
            Properties.Settings.Default.LocationImages = checkBoxLocation.IsChecked.Value;

            // Persists everything at once; until this call the edits live only in the in-memory
            // settings object.
            Properties.Settings.Default.Save();

            DialogResult = true;
        }

        #endregion
    }
}
