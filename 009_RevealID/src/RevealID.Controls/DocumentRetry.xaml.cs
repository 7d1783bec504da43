/*
 * While loaded, the control offers two ways to leave the retry screen: Ctrl+Z on the hosting
 * Window and a 30-second timer, both running the view model's CancelRetryCommand. Unloaded stops
 * the timer and removes the key binding, so neither fires once the control is gone.
 */
using RevealID.Utility;
using RevealID.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace RevealID.Controls
{
    /// <summary>
    /// Interaction logic for DocumentRetryControl.xaml
    /// </summary>
    public partial class DocumentRetryControl : UserControl
    {
        #region Fields

        private readonly ICollection<InputBinding> _inputBindings = new List<InputBinding>();
        private FrameworkElement _parent;
        private DispatcherTimer _timer;

        #endregion

        public DocumentRetryControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This DispatcherTimer constructor starts the timer at once; it ticks on this
            // control's dispatcher every 30 seconds until Stop is called in Unloaded.
            _timer = new DispatcherTimer(TimeSpan.FromSeconds(30), DispatcherPriority.Normal, this.Timer_Callback, this.Dispatcher);
            _parent = this.FindAncestor<Window>();
            if (_parent != null)
            {
                ApplicationViewModel viewModel = this.DataContext as ApplicationViewModel;
                if (viewModel != null)
                {
                    _inputBindings.Add(new KeyBinding(viewModel.CancelRetryCommand, Key.Z, ModifierKeys.Control));
                }
                _parent.InputBindings.AddRange(_inputBindings.ToList());
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _timer.Stop();

            if (_parent != null)
            {
                foreach (var ib in _inputBindings) { _parent.InputBindings.Remove(ib); }
                _inputBindings.Clear();
            }
        }

        /// <summary>
        /// Runs on the control's dispatcher thread. The null parameter matches what the Ctrl+Z
        /// binding passes, since that binding sets no CommandParameter.
        /// </summary>
        private void Timer_Callback(object sender, EventArgs args)
        {
            var viewModel = this.DataContext as ApplicationViewModel;
            if (viewModel != null)
            {
                viewModel.CancelRetryCommand.Execute(null);
            }
        }
    }
}
