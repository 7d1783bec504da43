/*
 * Code-behind for a small About window that shows the running assembly's version and closes on any
 * mouse click or on the Escape key.
 */
using System;
using System.Windows;
using System.Windows.Input;

using CaldaVel.Common;

namespace DocumentSampleCollector
{
	public partial class About
	{
		public About()
		{
			InitializeComponent();
		}

		void Window_Loaded(object sender, RoutedEventArgs e)
		{
			VersionTextBlock.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
		}

		void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Close();
		}

		void Window_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				Close();
			}
		}

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Cursor = Cursors.Wait;
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Exception thrown while trying to view privacy policy online.");
				MessageBox.Show(this, Properties.Resources.PrivacyStatementLinkFailed, Properties.Resources.PrivacyStatement, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			finally
			{
				// This runs whether or not the try block throws, so the wait cursor is never left
				// set.
				Cursor = Cursors.Arrow;
			}
		}
	}
}
