/*
 * Waits for the scanning platform service to reach the Started state and then moves the
 * application on to the next main page. On load the page subscribes to the session's status event.
 * If the platform is already Started, it navigates at once. Otherwise it requests a restart,
 * unless one is under way, and runs a one-minute timer. When the event reports Started, the count
 * of idle readers chooses the scanner-connect page (none) or the home page. If the timer fires
 * first, the page's message switches to the start-error text.
 */
using log4net;
using RevealID.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for ServiceStartPage.xaml
    /// </summary>
    public partial class ServiceStartPage : Page
    {
        private readonly ILog _log = LogManager.GetLogger(typeof(ServiceStartPage));
        /// <summary>
        /// Created on each load; raises Timer_Callback every minute until a Started status stops
        /// it.
        /// </summary>
        private DispatcherTimer _timer;

        public ServiceStartPage()
        {
            InitializeComponent();
        }

        #region Event Handlers

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ApplicationViewModel;
            if (viewModel != null)
            {
                // This DispatcherTimer overload starts the timer as soon as it is built, so the
                // Started branch below has to stop it.
                _timer = new DispatcherTimer(TimeSpan.FromMinutes(1),
                    DispatcherPriority.Normal, Timer_Callback, Dispatcher);

                // Initialize the page appropriately based on the current state of the session
                viewModel.Session.PlatformStatusChanged += Session_PlatformStatusChanged;
                if (viewModel.Session.PlatformStatus == CaldaVel.MiteTia.SDK.PlatformState.Started)
                {
                    viewModel.CurrentMainPage = ApplicationViewModel.ScannerConnectPageUri;
                    _timer.Stop();
                }
                else
                {
                    // A platform already Starting is left alone, so a restart is only requested
                    // when it is neither Started nor Starting.
                    if (viewModel.Session.PlatformStatus != CaldaVel.MiteTia.SDK.PlatformState.Starting)
                    {
                        viewModel.Session.RestartService();
                    }
                    _timer.Start();
                }
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ApplicationViewModel;
            if (viewModel != null)
            {
                // Detaching here stops the session from calling into this page after it leaves the
                // frame.
                viewModel.Session.PlatformStatusChanged -= Session_PlatformStatusChanged;
            }
        }

        private void Session_PlatformStatusChanged(CaldaVel.MiteTia.SDK.Events.PlatformStatusEventArgs e)
        {
            if (e.NewPlatformStatus == CaldaVel.MiteTia.SDK.PlatformState.Started)
            {
                _timer.Stop();

                var viewModel = DataContext as ApplicationViewModel;
                var readers = viewModel.Session.GetActiveReaders().OfType<CaldaVel.MiteTia.SDK.ReaderInfo>();
                // Only Idle readers count: two active readers, one Idle and one busy, give 1 and
                // lead to the home page.
                var readerCount = readers.Where(ri => ri.ReaderStatus == CaldaVel.MiteTia.SDK.ReaderStatus.Idle)
                    .Count();
                if (readerCount <= 0)
                {
                    viewModel.CurrentMainPage = ApplicationViewModel.ScannerConnectPageUri;
                }
                else
                {
                    viewModel.CurrentMainPage = ApplicationViewModel.HomePageUri;
                    PopupWindow.ClosePopup();
                }
            }
        }

        private void Timer_Callback(object sender, EventArgs args)
        {
            _Message.Text = Properties.Resources.ServiceStart_Error;
        }

        #endregion
    }
}
