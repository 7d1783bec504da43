/*
 * Edits emulator options: on load it copies Settings and the caller-supplied
 * resolutionIndependentProp into the controls, and OK validates the samples directory, writes the
 * controls back to Settings, saves at once and closes with DialogResult true. Resolution
 * independence goes back only through the property, which the caller reads after ShowDialog.
 * Closing without OK leaves Settings untouched.
 */
using System;
using System.IO;
using System.Windows;
using CaldaVel.MiteTia.SDK;
using CaldaVel.Common;
using CaldaVel.iDentify.iDentifyEmulator.Properties;

namespace CaldaVel.iDentify.iDentifyEmulator
{
    /// <summary>
    /// Interaction logic for OptionsWindow.xaml
    /// </summary>
    public partial class OptionsWindow : System.Windows.Window
    {

        /// <summary>
        /// Must be set before ShowDialog, because Window_Loaded copies it into the check box.
        /// </summary>
        public bool resolutionIndependentProp { get; set; }

        private readonly System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

        public OptionsWindow()
        {
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.SamplesDirectory.Text = Properties.Settings.Default.EmulatorSamplesDirectory;
            this.IconSm.IsChecked = Properties.Settings.Default.IconSm;
            // The two boxes are kept as opposites; only IconSm is stored, so IconLg is derived
            // from it.
            this.IconLg.IsChecked = !Properties.Settings.Default.IconSm;
            this.ShowStatus.IsChecked = Properties.Settings.Default.ShowStatus;
            this.ResolutionIndependent.IsChecked = this.resolutionIndependentProp;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            this.folderBrowserDialog.Description = Properties.Resources.SelectSamplesDirectoryPath;
            this.folderBrowserDialog.SelectedPath = this.SamplesDirectory.Text;
            if (this.folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string directory = this.folderBrowserDialog.SelectedPath;
                this.SamplesDirectory.Text = directory;
            }
        }

        /// <summary>
        /// Resets the controls only; nothing is saved until OK, and the directory resolves from the
        /// same registry-based default MainWindow uses.
        /// </summary>
        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            string defaultDirectory = "[HKEY_LOCAL_MACHINE\\SOFTWARE\\CaldaVel\\MiteTia Professional\\CaldaVelData]\\EmulatorSamples";
            this.SamplesDirectory.Text = AbsolutePath.GetAbsolutePath(defaultDirectory);
            this.IconSm.IsChecked = false;
            this.ShowStatus.IsChecked = true;
            this.ResolutionIndependent.IsChecked = false;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            string path = SamplesDirectory.Text.Trim();
            // An empty, missing or non-local directory, as judged by Utility.IsPathLocal, is
            // rejected and the dialog stays open, since DialogResult is not set.
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path) || !Utility.IsPathLocal(path))
            {
                MessageBox.Show(string.Format("{0}{1}{2}", Properties.Resources.ErrorEmulatorSamplesDirectory, Environment.NewLine, path), Properties.Resources.EmulatorSamplesDirectory, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            this.resolutionIndependentProp = this.ResolutionIndependent.IsChecked.Value;
            Properties.Settings.Default.EmulatorSamplesDirectory = path;
            Properties.Settings.Default.IconSm = this.IconSm.IsChecked.Value;
            Properties.Settings.Default.ShowStatus = this.ShowStatus.IsChecked.Value;
            Properties.Settings.Default.Save();
            this.DialogResult = true;
        }

    }
}
