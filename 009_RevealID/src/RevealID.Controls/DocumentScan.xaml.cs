/*
 * While the scan screen is loaded, Ctrl+Z on the hosting Window runs the document cancel command,
 * and a classified document from the session moves both the main and popup pages to results. The
 * handler and key binding are attached in Loaded and detached in Unloaded, so the session and
 * window drop their references to this control's handler and binding.
 */
using CaldaVel.MiteTia.SDK.Events;
using RevealID.Utility;
using RevealID.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RevealID.Controls
{
    /// <summary>
    /// Interaction logic for DocumentScanControl.xaml
    /// </summary>
    public partial class DocumentScanControl : UserControl
    {
        #region Fields

        private readonly ICollection<InputBinding> _inputBindings = new List<InputBinding>();
        private FrameworkElement _parent;

        #endregion

        public DocumentScanControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var w = this.FindAncestor<Window>();
            if (w != null)
            {
                _parent = w;
                var appvm = this.DataContext as ApplicationViewModel;
                if (appvm != null)
                {
                    _inputBindings.Add(new KeyBinding(appvm.CancelDocumentCommand, Key.Z, ModifierKeys.Control));

                    // Subscribed only when the DataContext is an ApplicationViewModel at load
                    // time; Unloaded checks the DataContext again before detaching.
                    appvm.Session.DocumentClassified += Session_DocumentClassified;
                }
                _parent.InputBindings.AddRange(_inputBindings.ToList());
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var appvm = this.DataContext as ApplicationViewModel;
            if (appvm != null)
            {
                appvm.Session.DocumentClassified -= Session_DocumentClassified;
            }

            if (_parent != null)
            {
                foreach (var ib in _inputBindings) { _parent.InputBindings.Remove(ib); }
                _inputBindings.Clear();
            }
        }

        private void Session_DocumentClassified(DocumentEventArgs e)
        {
            // The null check covers a DataContext that is no longer an ApplicationViewModel when
            // the event arrives.
            var viewModel = this.DataContext as ApplicationViewModel;
            if (viewModel != null)
            {
                viewModel.CurrentMainPage = ApplicationViewModel.DocumentResultsPageUri;
                viewModel.CurrentPopupPage = ApplicationViewModel.PopupResultsPageUri;
            }
        }
    }
}
