/*
 * Lets the user pick and open the folder where reports go, stored in
 * Settings.Default.TxReportsPath. The folder button shows a Windows Forms folder dialog and writes
 * the choice to both the setting and the text box; the show button creates the folder if needed
 * and opens it; unloading pushes the path and password text boxes into their binding sources.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using RevealID.Utility;
using TextBox = System.Windows.Controls.TextBox;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for SettingsReportsPage.xaml
    /// </summary>
    public partial class SettingsReportsPage : Page
    {
        private readonly FolderBrowserDialog _folderBrowserDialog = new FolderBrowserDialog { Description = Properties.Resources.Settings_TxReportsPath };

        public SettingsReportsPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            _TxReportsPath.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            _TxReportsPassword.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        private void TxReportsPathButton_Click(object sender, RoutedEventArgs e)
        {
            var windowInteropHelper = new WindowInteropHelper(VisualTreeHelperExt.FindAncestor<Window>(this));
            var owner = System.Windows.Forms.Control.FromHandle(windowInteropHelper.Handle);

            _folderBrowserDialog.SelectedPath = Settings.Default.TxReportsPath.Trim();
            // On cancel the setting and text box keep their old values.
            if (DialogResult.OK == _folderBrowserDialog.ShowDialog(owner))
            {
                Settings.Default.TxReportsPath = _folderBrowserDialog.SelectedPath;
                _TxReportsPath.Text = Settings.Default.TxReportsPath;
            }
        }

        private void TxReportsShowButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var path = Settings.Default.TxReportsPath.Trim();
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // Any failure, such as an empty path making CreateDirectory throw, is swallowed so
                // the click does nothing.
                Process.Start(path);
            }
            catch
            {
                 // ignored
            }
        }
    }
}
