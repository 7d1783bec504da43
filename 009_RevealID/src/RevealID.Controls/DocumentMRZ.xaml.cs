/*
 * While loaded, binds Ctrl+Z on the hosting Window to the MRZ view model's cancel command.
 * Unloaded removes that binding again, so the window stops routing the key to it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RevealID.Utility;
using RevealID.ViewModel;

namespace RevealID.Controls
{
    /// <summary>
    /// Interaction logic for DocumentMRZControl.xaml
    /// </summary>
    public partial class DocumentMRZControl : UserControl
    {
        #region Fields

        private readonly ICollection<InputBinding> _inputBindings = new List<InputBinding>();
        private FrameworkElement _parent;

        #endregion

        public DocumentMRZControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var w = this.FindAncestor<Window>();
            if (w != null)
            {
                _parent = w;
                ApplicationViewModel viewModel = this.DataContext as ApplicationViewModel;
                if (viewModel != null)
                {
                    // The command is read from Document.MRZ at load time; if that object is
                    // replaced later, this binding still targets the earlier command.
                    _inputBindings.Add(new KeyBinding(viewModel.Document.MRZ.CancelCommand, new KeyGesture(Key.Z, ModifierKeys.Control)));
                }
                _parent.InputBindings.AddRange(_inputBindings.ToList());
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_parent != null)
            {
                // Only the bindings this control added are removed; other window bindings stay.
                foreach (var ib in _inputBindings) { _parent.InputBindings.Remove(ib); }
                _inputBindings.Clear();
            }
        }
    }
}
