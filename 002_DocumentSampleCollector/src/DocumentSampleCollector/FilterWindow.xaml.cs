/*
 * Lets the user choose which documents are collected as samples by editing the Samples entries of
 * the application settings. On load the check boxes mirror the stored values. The Default button
 * only resets the boxes, and nothing is stored until OK writes the boxes back and saves the
 * settings.
 */
using System;
using System.Windows;

using CaldaVel.Common;

namespace DocumentSampleCollector
{
	/// <summary>
	/// Interaction logic for FilterWindow.xaml
	/// </summary>
	public partial class FilterWindow : Window
	{
		public FilterWindow()
		{
			InitializeComponent();
		}

		void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// All Documents and Filter Only are two views of the single SamplesUseFilter setting,
			// so they always load as opposites.
			FilterAllDocuments.IsChecked = !Properties.Settings.Default.SamplesUseFilter;
			FilterOnly.IsChecked = Properties.Settings.Default.SamplesUseFilter;
			FilterUnknowns.IsChecked = Properties.Settings.Default.SamplesCollectUnknown;
			FilterUntrained.IsChecked = Properties.Settings.Default.SamplesCollectUntrained;
			FilterUseRating.IsChecked = Properties.Settings.Default.SamplesUseRating;
			FilterSuspect.IsChecked = Properties.Settings.Default.SamplesCollectSuspect;
			FilterCaution.IsChecked = Properties.Settings.Default.SamplesCollectCaution;
			FilterAttention.IsChecked = Properties.Settings.Default.SamplesCollectAttention;
			FilterPassed.IsChecked = Properties.Settings.Default.SamplesCollectPassed;
		}

		private void DefaultButton_Click(object sender, RoutedEventArgs e)
		{
			// Restore the default filter setting
			FilterAllDocuments.IsChecked = false;
			FilterOnly.IsChecked = true;
			// The defaults collect only unknown documents, and these values are not saved unless
			// OK is clicked afterwards.
			FilterUnknowns.IsChecked = true;
			FilterUntrained.IsChecked = false;
			FilterUseRating.IsChecked = false;
			FilterSuspect.IsChecked = false;
			FilterCaution.IsChecked = false;
			FilterAttention.IsChecked = false;
			FilterPassed.IsChecked = false;
		}

        /// <summary>
        /// Called when Ok button is clicked.  Saves all settings and closes the window.
        /// </summary>
        void OkButton_Click(object sender, RoutedEventArgs e)
        {
			// SamplesUseFilter is written first, and SamplesUseRating is written before the rating
			// flags, because each later line reads the stored values back. With Filter Only
			// unchecked, every collect flag is saved as false whatever its box shows.
			Properties.Settings.Default.SamplesUseFilter = FilterOnly.IsChecked.Value;
			Properties.Settings.Default.SamplesCollectUnknown = Properties.Settings.Default.SamplesUseFilter && FilterUnknowns.IsChecked.Value;
			Properties.Settings.Default.SamplesCollectUntrained = Properties.Settings.Default.SamplesUseFilter && FilterUntrained.IsChecked.Value;
			Properties.Settings.Default.SamplesUseRating = Properties.Settings.Default.SamplesUseFilter && FilterUseRating.IsChecked.Value;
            // The rating flags also need SamplesUseRating: with Filter Only and Suspect checked
            // but Use Rating unchecked, SamplesCollectSuspect is saved as false.
            Properties.Settings.Default.SamplesCollectSuspect = Properties.Settings.Default.SamplesUseFilter && Properties.Settings.Default.SamplesUseRating && FilterSuspect.IsChecked.Value;
            Properties.Settings.Default.SamplesCollectCaution = Properties.Settings.Default.SamplesUseFilter && Properties.Settings.Default.SamplesUseRating && FilterCaution.IsChecked.Value;
            Properties.Settings.Default.SamplesCollectAttention = Properties.Settings.Default.SamplesUseFilter && Properties.Settings.Default.SamplesUseRating && FilterAttention.IsChecked.Value;
            Properties.Settings.Default.SamplesCollectPassed = Properties.Settings.Default.SamplesUseFilter && Properties.Settings.Default.SamplesUseRating && FilterPassed.IsChecked.Value;
            
            Properties.Settings.Default.Save();

            // Setting DialogResult works only on a window opened with ShowDialog, where it also
            // ends the dialog with a true result.
            DialogResult = true;
            Close();
        }

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Cursor = System.Windows.Input.Cursors.Wait;
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Exception thrown while trying to view privacy policy online.");
				MessageBox.Show(this, Properties.Resources.PrivacyStatementLinkFailed, Properties.Resources.PrivacyStatement, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			finally
			{
				// This puts the arrow cursor back whether or not the try block throws.
				Cursor = System.Windows.Input.Cursors.Arrow;
			}
		}
	}
}
