using System.Windows;
using CaldaVel.MiteTia.SDK;
using RevealID.ViewModel;

namespace RevealID
{
	/// <summary>
	/// The application: opens the platform session, creates the application view model and shows the
	/// main window over it; saves the settings and closes the session on exit.
	/// </summary>
	public partial class App : Application
	{
		private MiteTiaSession _session;
		private PopupWindowViewModel _popup;

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			_session = new MiteTiaSession { ThreadingModel = ThreadModel.Sta };
			var viewModel = new ApplicationViewModel(_session);
			// shows the popup on document events while the main window is minimized
			_popup = new PopupWindowViewModel(viewModel);
			var window = new MainWindow { DataContext = viewModel };
			this.MainWindow = window;
			window.Show();
			_session.Open();
		}

		private void Application_Exit(object sender, ExitEventArgs e)
		{
			Settings.Default.Save();
			if (_session != null)
			{
				_session.Close();
			}
		}
	}
}
