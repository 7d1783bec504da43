/*
 * Turns document and reader events from the session into popup requests and closes the popup
 * through two bound commands. Each event handler maps its event to a PopupDocumentEvent value and
 * passes it to Popup. Popup checks the enabled setting, then queues the rest of the work on the UI
 * dispatcher. That queued work only runs its checks while the main window is minimized. Flip and
 * capture start use Now, which pops up whatever trigger is configured. Every other event pops up
 * only when it matches the configured trigger.
 */
using CaldaVel.MiteTia;
using CaldaVel.MiteTia.SDK.Events;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RevealID.ViewModel
{
    class PopupWindowViewModel : ViewModelBase
    {
        //---------------------------------------------------------------------- 
        // Private Member(s)
        //----------------------------------------------------------------------
        private ApplicationViewModel _vm;

        //---------------------------------------------------------------------- 
        // CTOR
        //----------------------------------------------------------------------
        internal PopupWindowViewModel(ApplicationViewModel vm)
        {
            _vm = vm;

            // Each handler below only picks an event value, and Popup moves the window work onto
            // the dispatcher, so the handlers themselves touch no UI.
            _vm.Session.DocumentClassified += Session_DocumentClassified;
            _vm.Session.DocumentComplete += Session_DocumentComplete;
            _vm.Session.DocumentFlip += Session_DocumentFlip;
            _vm.Session.DocumentNew += Session_DocumentNew;
            _vm.Session.ReaderStatusChanged += Session_ReaderStatusChanged;

            // The popup closes before the main window comes back from the tray, and the cast
            // requires the application's main window to be a MainWindow.
            DetailsCommand = new DelegateCommand(() =>
            {
                PopupWindow.ClosePopup();
                ((MainWindow)Application.Current.MainWindow).RestoreFromSystemTray();
            });

            ExitCommand = new DelegateCommand(() =>
            {
                PopupWindow.ClosePopup();
            });
        }

        //---------------------------------------------------------------------- 
        // Public Member(s)
        //----------------------------------------------------------------------
        public ICommand DetailsCommand { get; private set; }
        public ICommand ExitCommand { get; private set; }

        //---------------------------------------------------------------------- 
        // Event Handlers
        //---------------------------------------------------------------------- 
        private void Session_DocumentClassified(DocumentEventArgs e)
        {
            Popup(PopupDocumentEvent.DocumentClassified);
        }

        private void Session_DocumentComplete(DocumentEventArgs e)
        {
            Popup(PopupDocumentEvent.DocumentCompleted);
        }

        private void Session_DocumentFlip(MiteTiaSessionEventArgs e)
        {
            // Now skips the configured trigger check in Popup, so a flip opens the popup whatever
            // event is selected in settings.
            Popup(PopupDocumentEvent.Now);
        }

        private void Session_DocumentNew(DocumentEventArgs e)
        {
            Popup(PopupDocumentEvent.DocumentInserted);
        }

        private void Session_ReaderStatusChanged(ReaderStatusEventArgs e)
        {
            // Only a change to Capturing triggers a popup, and every other reader status is
            // ignored.
            if (e.ReaderStatus == CaldaVel.MiteTia.SDK.ReaderStatus.Capturing)
            {
                // When scanner starts
                Popup(PopupDocumentEvent.Now);
            }
        }

        //---------------------------------------------------------------------- 
        // Private Methods
        //---------------------------------------------------------------------- 
        private void Popup(PopupDocumentEvent documentEvent)
        {
            // This is checked on the raising thread, and when popups are disabled nothing is
            // queued at all.
            if (Settings.Default.PopupEnabled)
            {
                // BeginInvoke returns at once, and the window state and trigger comparison are
                // evaluated later on the UI thread.
                Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    // Any exception from the window or popup calls is swallowed here, so it does
                    // not escape the dispatched callback.
                    try
                    {
                        if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                        {
                            // For example, with DocumentCompleted configured, a DocumentInserted
                            // event does not pop up, DocumentCompleted does, and Now always does.
                            if (documentEvent == PopupDocumentEvent.Now || Settings.Default.PopupDocumentEvent == documentEvent)
                            {
                                PopupWindow.Popup();
                            }

                            // This runs whether or not the configured trigger matched, so the
                            // popup is told about a completed document even when another event
                            // opens it.
                            if (documentEvent == PopupDocumentEvent.DocumentCompleted)
                            {
                                PopupWindow.DocumentCompleted();
                            }
                        }
                    }
                    catch
                    { }
                }));
            }
        }
    }
}
