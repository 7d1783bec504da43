/*
 * Steps the two expiry grace-period settings up or down by one from buttons on the page, writing
 * straight into the shared settings. The decrement buttons stop at zero so neither value goes
 * negative; the increment buttons have no upper limit.
 */
using System.Windows;
using System.Windows.Controls;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for SettingsExpiredPage.xaml
    /// </summary>
    public partial class SettingsExpiredPage : Page
    {
        public SettingsExpiredPage()
        {
            InitializeComponent();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void DecrementAcceptExpiredGracePeriod_Click(object sender, RoutedEventArgs e)
        {
            // Only the value before the step is checked: at 0 the click does nothing, at 1 it goes
            // to 0.
            if (Settings.Default.AcceptExpiredGracePeriod > 0)
            {
                Settings.Default.AcceptExpiredGracePeriod -= 1;
            }
        }

        private void DecrementAcceptExpiringGracePeriod_Click(object sender, RoutedEventArgs e)
        {
            if (Settings.Default.AcceptExpiringGracePeriod > 0)
                Settings.Default.AcceptExpiringGracePeriod -= 1;
        }

        private void IncrementAcceptExpiredGracePeriod_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.AcceptExpiredGracePeriod += 1;
        }

        private void IncrementAcceptExpiringGracePeriod_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.AcceptExpiringGracePeriod += 1;
        }
    }
}
