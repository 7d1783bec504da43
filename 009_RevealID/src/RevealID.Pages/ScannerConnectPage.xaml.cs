/*
 * Waits for scanning hardware to come up, then leaves this page. While loaded, it listens to the
 * session's platform and reader status events. When the platform reports Ready, or at least one
 * active reader is Ready, the main page is set to the home page and the popup is closed. Unloading
 * detaches both handlers.
 */
using System;
using System.Windows.Controls;
using log4net;
using RevealID.ViewModel;

using CaldaVel.MiteTia.SDK;
using System.Linq;
using CaldaVel.MiteTia.SDK.Events;

namespace RevealID.Pages {
    /// <summary>
    /// Interaction logic for ScannerConnectPage.xaml
    /// </summary>
    public partial class ScannerConnectPage : Page {
        private readonly ILog _log = LogManager.GetLogger(typeof(ScannerConnectPage));

        public ScannerConnectPage() {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            var avm = DataContext as ApplicationViewModel;
            if (avm != null) {
                // These subscriptions must be matched in Page_Unloaded, because the session's
                // events keep references to these handlers.
                avm.Session.PlatformStatusChanged += Session_PlatformStatusChanged;
                avm.Session.ReaderStatusChanged += Session_ReaderStatusChanged;
            }
        }

        private void Page_Unloaded(object sender, System.Windows.RoutedEventArgs e) {
            var avm = DataContext as ApplicationViewModel;
            if (avm != null) {
                // Without this, a page that is no longer shown would keep switching pages and
                // closing popups.
                avm.Session.PlatformStatusChanged -= Session_PlatformStatusChanged;
                avm.Session.ReaderStatusChanged -= Session_ReaderStatusChanged;
            }
        }

        void Session_PlatformStatusChanged(PlatformStatusEventArgs e) {
            // Other platform states are ignored and the page stays.
            if (e.NewPlatformStatus == PlatformState.Ready) {
                (DataContext as ApplicationViewModel).CurrentMainPage = ApplicationViewModel.HomePageUri;
                PopupWindow.ClosePopup();
            }
        }

        void Session_ReaderStatusChanged(ReaderStatusEventArgs e) {
            var viewModel = DataContext as ApplicationViewModel;
            if (viewModel != null) {
                // OfType skips entries that are not ReaderInfo. For example, with three active
                // readers of which one is Ready, readyCount is 1 and the app goes home.
                int readyCount = viewModel.Session.GetActiveReaders().OfType<ReaderInfo>().Where(ri => ri.ReaderStatus == ReaderStatus.Ready).Count();
                if (readyCount > 0) {
                    viewModel.CurrentMainPage = ApplicationViewModel.HomePageUri;
                    PopupWindow.ClosePopup();
                }
            }
        }

    }
}
