/*
 * Watches reader status while the error screen is loaded. Once the platform is in Stand_By with at
 * least one active reader Available, it goes to the home page and closes the popup. The
 * ReaderStatusChanged handler is attached in Loaded and detached in Unloaded.
 */
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using RevealID.ViewModel;
using System.Linq;
using System.Windows.Controls;
using Application = System.Windows.Application;

namespace RevealID.Controls
{
    /// <summary>
    /// Interaction logic for ScannerErrorControl.xaml
    /// </summary>
    public partial class ScannerErrorControl : UserControl
    {
        public ScannerErrorControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewModel = this.DataContext as ApplicationViewModel;
            if (viewModel != null)
            {
                viewModel.Session.ReaderStatusChanged += Session_ReaderStatusChanged;
            }
        }

        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewModel = this.DataContext as ApplicationViewModel;
            if (viewModel != null)
            {
                viewModel.Session.ReaderStatusChanged -= Session_ReaderStatusChanged;
            }
        }

        private void Session_ReaderStatusChanged(ReaderStatusEventArgs e)
        {
            var viewModel = this.DataContext as ApplicationViewModel;
            if (viewModel != null)
            {
                // Both conditions are needed: Stand_By alone does not leave the screen unless a
                // reader also reports Available.
                if (viewModel.Session.PlatformStatus == CaldaVel.MiteTia.SDK.PlatformState.Stand_By)
                {
                    // OfType filters out any entries that are not ReaderInfo. For example, three
                    // active readers with one Available gives readyCount 1 and leaves the error
                    // screen.
                    int readyCount = viewModel.Session.GetActiveReaders().OfType<ReaderInfo>().Where(ri => ri.ReaderStatus == CaldaVel.MiteTia.SDK.ReaderStatus.Available).Count();
                    if (readyCount > 0)
                    {
                        viewModel.CurrentMainPage = ApplicationViewModel.HomePageUri;
                        PopupWindow.ClosePopup();
                    }
                }
            }
        }
    }
}
