using System.Windows;

namespace RevealID
{
	/// <summary>
	/// The main window: a frame showing the application view model's current page.
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();
			_MainFrame.Navigated += (sender, e) =>
			{
				// the pages bind to the application view model
				var page = _MainFrame.Content as FrameworkElement;
				if (page != null)
					page.DataContext = this.DataContext;
			};
		}

		/// <summary>
		/// Shows the window again after it was minimized to the system tray.
		/// </summary>
		public void RestoreFromSystemTray()
		{
			this.Show();
			this.WindowState = WindowState.Normal;
			this.Activate();
		}
	}
}
