using System.Windows.Controls;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for SettingsReferencePage.xaml
    /// </summary>
    public partial class SettingsReferencePage : Page
    {
        /// <summary>
        /// The page has no code-behind logic; its content comes from the XAML.
        /// </summary>
        public SettingsReferencePage()
        {
            InitializeComponent();
        }
    }
}
