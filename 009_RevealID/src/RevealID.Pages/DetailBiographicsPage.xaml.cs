/*
 * Gives the page a Backspace shortcut back to the document results page by adding a key binding to
 * the enclosing window on load and removing it on unload, with the _inputBindings list tracking
 * which bindings this page owns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RevealID.Utility;
using RevealID.ViewModel;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for DetailBiographicsPage.xaml
    /// </summary>
    public partial class DetailBiographicsPage : Page
    {
        /// <summary>
        /// Set only when an ancestor Window exists; while null, Page_Unloaded skips removal.
        /// </summary>
        private FrameworkElement _parent;
        private readonly ICollection<InputBinding> _inputBindings = new List<InputBinding>();

        public DetailBiographicsPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var parent = VisualTreeHelperExt.FindAncestor<Window>(this);
            if (parent != null)
            {
                _parent = parent;

                var viewModel = DataContext as ApplicationViewModel;
                if (viewModel != null)
                {
                    _inputBindings.Add(new KeyBinding(viewModel.NavigateCommand, Key.Back, ModifierKeys.None)
                    {
                        CommandParameter = "/Pages/DocumentResultsPage.xaml"
                    });
                }

                // The bindings go on the window rather than the page, so they must be taken off
                // again in Page_Unloaded.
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
    }
}
