/*
 * Copies the page's key bindings onto the enclosing window while the page is loaded and takes them
 * off again when it unloads. The list starts empty and is cleared after each removal, so each load
 * adds only what the list holds at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using RevealID.Utility;
using RevealID.ViewModel;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for HomePage.xaml
    /// </summary>
    public partial class HomePage : Page
    {
        /// <summary>
        /// Set on each load; null when no ancestor window exists, and then unload skips removal.
        /// </summary>
        private FrameworkElement _parent;
        private readonly ICollection<InputBinding> _inputBindings = new List<InputBinding>();

        public HomePage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _parent = this.FindAncestor<Window>();
            if (_parent != null)
            {
                var avm = DataContext as ApplicationViewModel;
                _parent.InputBindings.AddRange(_inputBindings.ToList());
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_parent != null)
            {
                // Removes only this page's own bindings, leaving any others on the window.
                foreach (InputBinding ib in _inputBindings)
                {
                    _parent.InputBindings.Remove(ib);
                }
                _inputBindings.Clear();
            }
        }
    }
}
