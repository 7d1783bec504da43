using System;
using System.Windows;
using System.Windows.Threading;

namespace RevealID
{
	/// <summary>
	/// The small window shown on document events while the main window is minimized; it closes
	/// itself after the popup display time of the settings once the document is complete.
	/// </summary>
	public partial class PopupWindow : Window
	{
		private static PopupWindow _popup;
		private DispatcherTimer _timer;

		public PopupWindow()
		{
			InitializeComponent();
			_PopupFrame.Navigated += (sender, e) =>
			{
				var page = _PopupFrame.Content as FrameworkElement;
				if (page != null)
					page.DataContext = this.DataContext;
			};
		}

		/// <summary>
		/// Shows the popup over the main window's view model.
		/// </summary>
		public static void Popup()
		{
			if (_popup == null)
			{
				_popup = new PopupWindow { DataContext = Application.Current.MainWindow.DataContext };
				_popup.Closed += (sender, e) => _popup = null;
				_popup.Show();
			}
		}

		/// <summary>
		/// Closes the popup, if it shows.
		/// </summary>
		public static void ClosePopup()
		{
			if (_popup != null)
			{
				_popup.Close();
			}
		}

		/// <summary>
		/// The document is complete: close the popup after the display time.
		/// </summary>
		public static void DocumentCompleted()
		{
			if (_popup != null)
			{
				if (_popup._timer != null)
					_popup._timer.Stop();
				_popup._timer = new DispatcherTimer(TimeSpan.FromSeconds(Settings.Default.PopupDisplaySeconds), DispatcherPriority.Normal, (sender, e) =>
				{
					((DispatcherTimer)sender).Stop();
					ClosePopup();
				}, _popup.Dispatcher);
			}
		}
	}
}
