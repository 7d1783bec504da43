/*
 * Manages the folder where document sample files are collected: choosing it, opening it in the
 * shell and preparing an upload of the files it holds. The path lives in
 * Settings.Default.SampleCollectionPath and is shown in a bound text box, which is pushed back to
 * its source when the page unloads. A single Windows Forms folder dialog is kept for the page's
 * lifetime, so it is reused on every browse.
 */
using RevealID.Utility;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for SettingsSamplesPage.xaml
    /// </summary>
    public partial class SettingsSamplesPage : Page
    {
        private readonly System.Windows.Forms.FolderBrowserDialog _folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog {
            Description = Properties.Resources.Settings_SampleCollectionPath };

        public SettingsSamplesPage()
        {
            InitializeComponent();
        }

        #region Event Handlers

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Forces whatever is currently typed in the text box into the bound setting before the
            // page goes away.
            _SampleCollectionPath.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        private void SampleCollectionPathButton_Click(object sender, RoutedEventArgs e)
        {
            // The enclosing WPF window's handle is looked up so it can be passed as the owner of
            // the Windows Forms dialog.
            WindowInteropHelper helper = new WindowInteropHelper(VisualTreeHelperExt.FindAncestor<Window>(this));
            System.Windows.Forms.Control control = System.Windows.Forms.Control.FromHandle(helper.Handle);
            _folderBrowserDialog.SelectedPath = Settings.Default.SampleCollectionPath.Trim();
            // Only an OK result changes the setting; the text box is also set directly so it shows
            // the new path at once.
            if (System.Windows.Forms.DialogResult.OK == _folderBrowserDialog.ShowDialog(control))
            {
                Settings.Default.SampleCollectionPath = _folderBrowserDialog.SelectedPath;
                _SampleCollectionPath.Text = Settings.Default.SampleCollectionPath;
            }
        }

        private void UploadSamplesButton_Click(object sender, RoutedEventArgs e)
        {
            Window owner = VisualTreeHelperExt.FindAncestor<Window>(this);
            if (MessageBoxResult.Yes == MessageBox.Show(owner, "Are you sure you wish to upload all document sample files to Northwind Imaging?",
                "Reveal ID: Upload Samples", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                try
                {
                    // Only files ending in .sample directly in the collection folder count;
                    // subfolders are not searched. If at least one is found, the sample client's
                    // working directory is created when it does not exist yet.
                    if (Directory.GetFiles(Settings.Default.SampleCollectionPath, "*.sample", SearchOption.TopDirectoryOnly).Length == 0)
                    {
                        MessageBox.Show(owner, "No document sample files were found for upload.", "Reveal ID: Upload Samples",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        DocumentSampleClient client = new DocumentSampleClient();
                        DirectoryInfo directory = new DirectoryInfo(client.WorkingDirectory);
                        if (!directory.Exists)
                            directory.Create();
                    }
                }
                catch
                {
                }
            }
        }

        private void SampleCollectionShowButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string path = Settings.Default.SampleCollectionPath.Trim();
                // A missing folder is created first so the shell has a folder to open.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                System.Diagnostics.Process.Start(path);
            }
            catch
            {

            }
        }

        #endregion

    }
}
