/*
 * Steps the popup display time in five-second increments, keeping it between 5 and 120 seconds.
 */
using System.Windows;
using System.Windows.Controls;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for SettingsPopupPage.xaml
    /// </summary>
    public partial class SettingsPopupPage : Page
    {
        public SettingsPopupPage()
        {
            InitializeComponent();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void DecrementPopupDisplaySeconds_Click(object sender, RoutedEventArgs e)
        {
            // The check is on the value before the step: at 10 a click gives 5, and at 5 it does
            // nothing; likewise 115 rises to 120 and 120 stays.
            if (Settings.Default.PopupDisplaySeconds > 5)
                Settings.Default.PopupDisplaySeconds -= 5;
        }

        private void IncrementPopupDisplaySeconds_Click(object sender, RoutedEventArgs e)
        {
            if (Settings.Default.PopupDisplaySeconds < 120)
                Settings.Default.PopupDisplaySeconds += 5;
        }
    }
}
