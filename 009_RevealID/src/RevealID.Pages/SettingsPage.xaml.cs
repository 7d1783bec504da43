/*
 * While loaded, makes Ctrl+R run the view model's ResetSettingsCommand anywhere in the hosting
 * window by adding that binding to the ancestor Window, and removes the same instance on unload.
 * Pages shown inside its settings frame receive this page's DataContext when they are navigated
 * to.
 */
using RevealID.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace RevealID.Pages
{
    public partial class SettingsPage : Page
    {
        private FrameworkElement _parent;
        private readonly ICollection<InputBinding> _inputBindings = new List<InputBinding>();

        public SettingsPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // If there is no Window ancestor, no binding is added and Page_Unloaded has nothing to
            // remove.
            _parent = Utility.VisualTreeHelperExt.FindAncestor<Window>(this);

            if (_parent != null)
            {
                var _applicationViewModel = this.DataContext as ViewModel.ApplicationViewModel;

                if (_applicationViewModel != null)
                {
                    _inputBindings.Add(new KeyBinding(_applicationViewModel.ResetSettingsCommand, Key.R, ModifierKeys.Control));
                }

                _parent.InputBindings.AddRange(_inputBindings.ToList());
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_parent != null)
            {
                foreach (var inputBinding in _inputBindings)
                {
                    _parent.InputBindings.Remove(inputBinding);
                }

                _inputBindings.Clear();
            }
        }

        private void SettingsFrame_Navigated(object sender, NavigationEventArgs e)
        {
            var _page = e.Content as Page;

            if (_page != null)
            {
                // Content of a Frame does not inherit the DataContext of the page around it, so it
                // is assigned here on each navigation.
                _page.DataContext = this.DataContext;
            }
        }
    }
}
