/*
 * Backs the system tray icon with two commands and a change-notifying flag for binding. Exit shuts
 * the application down. Show returns the main window to the home page and restores it from the
 * tray. IsAppStarting raises PropertyChanged only when its value actually changes.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace RevealID.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class SystemTrayViewModel : ViewModelBase
    {
        //---------------------------------------------------------------------- 
        // Private Member(s)
        //----------------------------------------------------------------------
        private ApplicationViewModel _vm;
        private bool _isAppStarting;

        //---------------------------------------------------------------------- 
        // CTOR
        //----------------------------------------------------------------------
        internal SystemTrayViewModel(ApplicationViewModel vm)
        {
            _vm = vm;

            ExitCommand = new DelegateCommand(() =>
            {
                // This ends the whole application rather than just hiding a window.
                Application.Current.Shutdown();
            });

            ShowCommand = new DelegateCommand(ShowCommandImpl);
        }

        //---------------------------------------------------------------------- 
        // Public Member(s)
        //----------------------------------------------------------------------
        public ICommand ExitCommand { get; private set; }
        public ICommand ShowCommand { get; private set; }

        //---------------------------------------------------------------------- 
        // Private Methods
        //---------------------------------------------------------------------- 
        private void ShowCommandImpl()
        {
            // The page is switched before the window is restored, so the window reappears already
            // showing the home page.
            _vm.CurrentMainPage = ApplicationViewModel.HomePageUri;
            ((MainWindow)Application.Current.MainWindow).RestoreFromSystemTray();
        }

        #region PROPERTIES
        public bool IsAppStarting
        {
            get { return _isAppStarting; }

            set
            {
                // Comparing first avoids raising PropertyChanged when the same value is assigned
                // again.
                if (value != _isAppStarting)
                {
                    _isAppStarting = value;
                    // The string must match the property name exactly, or bindings to
                    // IsAppStarting will not update.
                    OnPropertyChanged("IsAppStarting");
                }
            }
        }
        #endregion PROPERTIES
    }
}
