/*
 * Dialog for the sample collection filter, with a new FilterModel as its DataContext. The four
 * rating handlers keep the result lists under List.List in step with their check boxes, but only
 * while UseRating is checked. Changes made while UseRating is off are not copied into those lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CaldaVel.MiteTia.SDK.TransactionDocument;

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

			DataContext = new FilterModel();
		}

		/// <summary>
		/// Handles both states of the box: when checked it adds Passed to List.List.PassedResults,
		/// and when unchecked it removes it if present.
		/// </summary>
		private void Passed_Checked(object sender, RoutedEventArgs e)
		{
			if (UseRating.IsChecked == true)
			{
				if (Passed.IsChecked == true)
					List.List.PassedResults.Add(AuthenticationResult.Passed);
				else if (List.List.PassedResults.Contains(AuthenticationResult.Passed))
					List.List.PassedResults.Remove(AuthenticationResult.Passed);
			}
		}

		/// <summary>
		/// Same rule as Passed_Checked, applied to Attention and List.List.AttentionResults.
		/// </summary>
		private void Attention_Checked(object sender, RoutedEventArgs e)
		{
			if (UseRating.IsChecked == true)
			{
				if (Attention.IsChecked == true)
					List.List.AttentionResults.Add(AuthenticationResult.Attention);
				else if (List.List.AttentionResults.Contains(AuthenticationResult.Attention))
					List.List.AttentionResults.Remove(AuthenticationResult.Attention);
			}
		}

		private void Caution_Checked(object sender, RoutedEventArgs e)
		{
			if (UseRating.IsChecked == true)
			{
				if (Caution.IsChecked == true)
					List.List.CautionResults.Add(AuthenticationResult.Caution);
				else if (List.List.CautionResults.Contains(AuthenticationResult.Caution))
					List.List.CautionResults.Remove(AuthenticationResult.Caution);
			}
		}

		private void Suspect_Checked(object sender, RoutedEventArgs e)
		{
			if (UseRating.IsChecked == true)
			{
				if (Suspect.IsChecked == true)
					List.List.SuspectResults.Add(AuthenticationResult.Suspect);
				else if (List.List.SuspectResults.Contains(AuthenticationResult.Suspect))
					List.List.SuspectResults.Remove(AuthenticationResult.Suspect);
			}
		}
	}
}
