/*
 * Pushes the page's checkbox choices straight into the live session and steps the auto-clear delay
 * setting. Each checkbox handler acts only when the DataContext is an ApplicationViewModel and is
 * otherwise ignored. Duplex on maps to manual duplex mode and off to no duplex.
 */
using System.Windows;
using System.Windows.Controls;
using CaldaVel.MiteTia.SDK;
using RevealID.ViewModel;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for SettingsGeneralPage.xaml
    /// </summary>
    public partial class SettingsGeneralPage : Page
    {

        public SettingsGeneralPage()
        {
            InitializeComponent();
        }

        private void ChipEnabled_Checked(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ApplicationViewModel;
            if (viewModel != null)
                viewModel.Session.ContactlessChipReadEnabled = true;
        }

        private void ChipEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ApplicationViewModel;
            if (viewModel != null)
                viewModel.Session.ContactlessChipReadEnabled = false;
        }

        private void DuplexEnabled_Checked(object sender, RoutedEventArgs e)
        {
            if (DataContext is ApplicationViewModel viewModel)
                viewModel.Session.DuplexMode = DuplexModeType.Manual;
        }

        private void DuplexEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            if (DataContext is ApplicationViewModel viewModel)
                viewModel.Session.DuplexMode = DuplexModeType.Off;
        }

        private void DecrementAutoClearDelay_Click(object sender, RoutedEventArgs e)
        {
            // Steps by 5 while the value is above 15, so from 20 it goes to 15 and then stops; the
            // increment mirrors this with a ceiling of 180, so 175 rises to 180 and 180 stays.
            if (Settings.Default.AutoClearDelay > 15)
                Settings.Default.AutoClearDelay -= 5;
        }

        private void IncrementAutoClearDelay_Click(object sender, RoutedEventArgs e)
        {
            if (Settings.Default.AutoClearDelay < 180)
                Settings.Default.AutoClearDelay += 5;
        }
    }
}
