using System;
using System.Reflection;
using System.Windows.Input;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using log4net;
using RevealID.Utility;

namespace RevealID.ViewModel
{
	/// <summary>
	/// The view model of the whole application: the platform session, the current document, the page
	/// shown in the main and popup windows and the commands of the pages. At the end of each document it
	/// collects the sample and saves the transaction report as the settings ask, and offers a retry when
	/// a document fails.
	/// </summary>
	[Obfuscation(Exclude = true)]
	class ApplicationViewModel : ViewModelBase
	{
		private static readonly ILog _log = LogManager.GetLogger(typeof(ApplicationViewModel));

		#region Page URIs

		public static readonly Uri HomePageUri = new Uri("/Pages/HomePage.xaml", UriKind.Relative);
		public static readonly Uri ScannerConnectPageUri = new Uri("/Pages/ScannerConnectPage.xaml", UriKind.Relative);
		public static readonly Uri DocumentResultsPageUri = new Uri("/Pages/DocumentResultsPage.xaml", UriKind.Relative);
		public static readonly Uri DocumentRetryPageUri = new Uri("/Pages/DocumentRetryPage.xaml", UriKind.Relative);
		public static readonly Uri PopupResultsPageUri = new Uri("/Pages/PopupResultsPage.xaml", UriKind.Relative);

		#endregion

		/// <summary>
		/// The main window starts on the scanner connect page and the popup on the results page.
		/// </summary>
		private Uri _currentMainPage = ScannerConnectPageUri;
		private Uri _currentPopupPage = PopupResultsPageUri;
		private RetryDocument _retryDocument;

		/// <summary>
		/// Creates the view model over a session (not opened here).
		/// </summary>
		public ApplicationViewModel(MiteTiaSession session)
		{
			this.Session = session;
			// Dereferenced at once, so the session must not be null.
			this.Session.DocumentComplete += Session_DocumentComplete;
			this.Document = new DocumentViewModel(this);

			this.NavigateCommand = new DelegateCommand(parameter =>
			{
				// A Uri parameter is used as is, and any other value through its text, relative or
				// absolute. A null parameter goes to the home page.
				Uri uri = parameter as Uri ?? (parameter != null ? new Uri(parameter.ToString(), UriKind.RelativeOrAbsolute) : HomePageUri);
				this.CurrentMainPage = uri;
			});
			this.CancelDocumentCommand = new DelegateCommand(() => this.Session.CancelDocument());
			this.CancelDocumentFlipCommand = new DelegateCommand(() => this.Session.CancelDocumentFlip());
			this.CancelRetryCommand = new DelegateCommand(() =>
			{
				// With the retry dropped, the next failed document can start a new one.
				_retryDocument = null;
				this.CurrentMainPage = DocumentResultsPageUri;
			});
			this.ResetSettingsCommand = new DelegateCommand(() =>
			{
				Settings.Default.Reset();
				// Saved after Reset so the defaults also persist.
				Settings.Default.Save();
			});
		}

		#region Properties

		public MiteTiaSession Session { get; private set; }

		public DocumentViewModel Document { get; private set; }

		public Uri CurrentMainPage
		{
			get { return _currentMainPage; }
			set
			{
				// Uri equality compares values, so navigating to the page already shown raises no
				// change.
				if (value != _currentMainPage)
				{
					_currentMainPage = value;
					OnPropertyChanged(nameof(CurrentMainPage));
				}
			}
		}

		public Uri CurrentPopupPage
		{
			get { return _currentPopupPage; }
			set
			{
				if (value != _currentPopupPage)
				{
					_currentPopupPage = value;
					OnPropertyChanged(nameof(CurrentPopupPage));
				}
			}
		}

		/// <summary>True while a failed document waits to be presented again.</summary>
		public bool IsRetryPending
		{
			get { return _retryDocument != null; }
		}

		public ICommand NavigateCommand { get; private set; }

		public ICommand CancelDocumentCommand { get; private set; }

		public ICommand CancelDocumentFlipCommand { get; private set; }

		public ICommand CancelRetryCommand { get; private set; }

		public ICommand ResetSettingsCommand { get; private set; }

		#endregion

		/// <summary>
		/// Runs the end-of-document jobs: sample collection, transaction report, and the retry of a
		/// failed document (the same document presented again ends the retry).
		/// </summary>
		internal void Session_DocumentComplete(DocumentEventArgs e)
		{
			Document document = e.Document;
			if (document == null)
				return;

			bool pathFound;
			// pathFound is only an out sink; neither call's result is read.
			SampleCollection.TryCollectSample(document, out pathFound);
			// A report needs both the allowed and the enabled setting.
			if (Settings.Default.TxReportsAllowed && Settings.Default.TxReportsEnabled)
			{
				TxReports.TrySaveReport(document, this.Session.SoftwareVersion, out pathFound);
			}

			// Example: document A fails and the retry page shows. Presenting A again ends the
			// retry, whatever its result. Presenting another document instead drops it.
			if (_retryDocument != null && _retryDocument.IsMatch(document))
			{
				_retryDocument = null;
			}
			else if (_retryDocument == null && document.DocumentInfo.Result == AuthenticationResult.Failed)
			{
				// A failure starts a retry only when none is pending, and it returns before the
				// log line.
				_retryDocument = new RetryDocument(document);
				this.CurrentMainPage = DocumentRetryPageUri;
				return;
			}
			else
			{
				_retryDocument = null;
			}
			_log.Debug("Document complete: " + document.DocumentInfo.Result);
		}
	}
}
