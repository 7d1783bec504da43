/*
 * Keeps at most five of the nine biographic display fields switched on. While the page is loaded
 * it listens to every property change on the shared settings object. After each change it counts
 * the enabled display flags. When the count exceeds the limit, it shows a warning and switches the
 * flag that just changed back off.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RevealID.Pages
{
    /// <summary>
    /// Interaction logic for SettingsBiographicsPage.xaml
    /// </summary>
    public partial class SettingsBiographicsPage : Page
    {
        /// <summary>
        /// Largest number of display flags allowed at once; it is both the threshold in IsTooMany
        /// and the number inserted into the warning text.
        /// </summary>
        private readonly int MaximumSelectionCount = 5;

        public SettingsBiographicsPage()
        {
            InitializeComponent();
        }

        #region Event Handlers

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Settings.Default.PropertyChanged += Settings_PropertyChanged;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            Settings.Default.PropertyChanged -= Settings_PropertyChanged;
        }

        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Example: five flags are on and the user ticks a sixth, so the count is 6 > 5 and
            // that sixth flag is cleared, leaving five.
            if (IsTooMany())
            {
                // There are more than the maximum selected, enforce the maximum 
                MessageBox.Show(string.Format(Properties.Resources.Settings_DisplayFields_Max, MaximumSelectionCount), Properties.Resources.MainWindow_Title);
                // Clearing the flag raises PropertyChanged again and re-enters this handler, but
                // the recount is then back at the limit, so nothing more happens. A property name
                // not listed here still gets the warning but changes no setting.
                switch (e.PropertyName)
                {
                    case "DisplayAddressEnabled":
                        Settings.Default.DisplayAddressEnabled = false;
                        break;
                    case "DisplayAgeBirthDateEnabled":
                        Settings.Default.DisplayAgeBirthDateEnabled = false;
                        break;
                    case "DisplayDocumentNumberEnabled":
                        Settings.Default.DisplayDocumentNumberEnabled = false;
                        break;
                    case "DisplayExpiresIssuedEnabled":
                        Settings.Default.DisplayExpiresIssuedEnabled = false;
                        break;
                    case "DisplayFullNameEnabled":
                        Settings.Default.DisplayFullNameEnabled = false;
                        break;
                    case "DisplayHairEyeColorEnabled":
                        Settings.Default.DisplayHairEyeColorEnabled = false;
                        break;
                    case "DisplayHeightWeightEnabled":
                        Settings.Default.DisplayHeightWeightEnabled = false;
                        break;
                    case "DisplayNationalityBirthPlaceEnabled":
                        Settings.Default.DisplayNationalityBirthPlaceEnabled = false;
                        break;
                    case "DisplaySexEnabled":
                        Settings.Default.DisplaySexEnabled = false;
                        break;
                }
            }
        }
        /// <summary>
        /// Builds a list of the nine display flags, counts the true ones and returns whether that
        /// count is strictly above the maximum, so exactly five is allowed.
        /// </summary>
        private bool IsTooMany()
        {
            return (new List<bool> { Settings.Default.DisplayAddressEnabled,
                Settings.Default.DisplayAgeBirthDateEnabled,
                Settings.Default.DisplayDocumentNumberEnabled,
                Settings.Default.DisplayExpiresIssuedEnabled,
                Settings.Default.DisplayFullNameEnabled,
                Settings.Default.DisplayHairEyeColorEnabled,
                Settings.Default.DisplayHeightWeightEnabled,
                Settings.Default.DisplayNationalityBirthPlaceEnabled,
                Settings.Default.DisplaySexEnabled }.Where(b => b)
                .Count() > MaximumSelectionCount);
        }

        #endregion
    }
}
