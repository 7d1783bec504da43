/*
 * While loaded, the Home key on the hosting Window runs the view model's NavigateCommand with the
 * home page path. HelpKey, HomeEnabled and SettingsEnabled raise PropertyChanged through the
 * control's own INotifyPropertyChanged implementation. The key binding is added in Loaded and
 * removed in Unloaded, so the window handles Home only while this control is in the tree.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RevealID.Utility;
using RevealID.ViewModel;

namespace RevealID.Controls
{
    /// <summary>
    /// Interaction logic for NavigationControl.xaml
    /// </summary>
    public partial class NavigationControl : UserControl, INotifyPropertyChanged
    {
        #region Fields

        private readonly System.Collections.Generic.ICollection<InputBinding> _inputBindings = new System.Collections.Generic.List<InputBinding>();
        private FrameworkElement _parent;
        private string _helpKey;
        /// <summary>
        /// Both flags start true, so HomeEnabled and SettingsEnabled read true until they are set
        /// otherwise.
        /// </summary>
        private bool _homeEnabled = true;
        private bool _settingsEnabled = true;

        #endregion

        #region Constructors

        public NavigationControl()
        {
            InitializeComponent();
        }

        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var w = this.FindAncestor<Window>();
            if (w != null)
            {
                _parent = w;
                var appvm = this.DataContext as ApplicationViewModel;
                if (appvm != null)
                {
                    // ModifierKeys.None makes a bare Home press trigger navigation; the page path
                    // travels as the command parameter.
                    _inputBindings.Add(new KeyBinding(appvm.NavigateCommand, Key.Home, ModifierKeys.None) { CommandParameter = "/Pages/HomePage.xaml" });
                }

                _parent.InputBindings.AddRange(_inputBindings.ToList());
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_parent != null)
            {
                foreach (var ib in _inputBindings) { _parent.InputBindings.Remove(ib); }
                _inputBindings.Clear();
            }
        }

        #region Properties

        public string HelpKey
        {
            get { return _helpKey; }
            set
            {
                // The equality check skips notification when the same value is set again, so
                // listeners only hear real changes; the two bool setters below follow the same
                // pattern.
                if (value != _helpKey)
                {
                    _helpKey = value;
                    OnPropertyChanged("HelpKey");
                }
            }
        }

        public bool HomeEnabled
        {
            get { return _homeEnabled; }
            set
            {
                if (value != _homeEnabled)
                {
                    _homeEnabled = value;
                    OnPropertyChanged("HomeEnabled");
                }
            }
        }

        public bool SettingsEnabled
        {
            get { return _settingsEnabled; }
            set
            {
                if (value != _settingsEnabled)
                {
                    _settingsEnabled = value;
                    OnPropertyChanged("SettingsEnabled");
                }
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check avoids invoking the event when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
