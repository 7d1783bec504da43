/*
 * Sends the application back to its home page after a configurable delay once the results page is
 * shown, if auto-clear is enabled in settings. One timer is started on load and stopped on unload,
 * so no clear happens after leaving. It is also stopped on its first tick, so it fires once per
 * visit.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RevealID.Pages
{
    public partial class DocumentResultsPage : Page
    {
        System.Windows.Threading.DispatcherTimer _timer = new System.Windows.Threading.DispatcherTimer();

        public DocumentResultsPage()
        {
            InitializeComponent();

            _timer.Tick += new EventHandler(AutoClear_Tick);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (RevealID.Settings.Default.AutoClearEnabled == true)
            {
                // The delay is read on each load, so a changed AutoClearDelay takes effect on the
                // next visit.
                _timer.Interval = TimeSpan.FromSeconds(RevealID.Settings.Default.AutoClearDelay);
                _timer.Start();
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            _timer.Stop();
        }

        private void AutoClear_Tick(object sender, EventArgs e)
        {
            var _timer = sender as System.Windows.Threading.DispatcherTimer;
            _timer.Stop();

            (this.DataContext as ViewModel.ApplicationViewModel).CurrentMainPage = ViewModel.ApplicationViewModel.HomePageUri;
            PopupWindow.ClosePopup();
        }
    }
}
