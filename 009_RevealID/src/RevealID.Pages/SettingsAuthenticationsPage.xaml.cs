using System.Windows.Controls;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for SettingsAuthenticationsPage.xaml
    /// </summary>
    public partial class SettingsAuthenticationsPage : Page
    {
        /// <summary>
        /// The page has no code-behind logic; its content comes from the XAML.
        /// </summary>
        public SettingsAuthenticationsPage()
        {
            InitializeComponent();
        }
    }
}
