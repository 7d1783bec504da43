/*
 * Adjusts Settings.Default.UnderageYears by one per button click, keeping it within 0 to 150.
 */
using System.Windows;
using System.Windows.Controls;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for SettingsUnderagePage.xaml
    /// </summary>
    public partial class SettingsUnderagePage : Page
    {
        public SettingsUnderagePage()
        {
            InitializeComponent();
        }

        private void Decrement_Button_Click(object sender, RoutedEventArgs e)
        {
            // The checks clamp the value: at 0 a decrement does nothing, and at 150 an increment
            // does nothing, so the range is 0 through 150 inclusive.
            if (Settings.Default.UnderageYears > 0)
                Settings.Default.UnderageYears--;
        }

        private void Increment_Button_Click(object sender, RoutedEventArgs e)
        {
            if (Settings.Default.UnderageYears < 150)
                Settings.Default.UnderageYears++;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
