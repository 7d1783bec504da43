/*
 * Main window of a WPF tool that collects, browses and replays document samples from a reader
 * session. On load it sets up logging and the samples folder, starts a background scan that fills
 * Samples (the list behind listSamples), then opens the session and wires its events. Session
 * events update the status bar and menu state. DocumentComplete writes a sample file on
 * saveSampleWorker, and that file is then added to the list. Selecting a list item loads its
 * images, binary data and transaction tree on a per-request worker. Menu commands trigger, send,
 * upload, print or delete samples, mostly on thread-pool threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;
using Keys = System.Windows.Input.Key;
using Forms = System.Windows.Forms;
using CaldaVel.Common;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common.Imaging;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace DocumentSampleCollector
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Characters that Windows forbids in file names. SaveSampleWorker_DoWork splits the
		/// document name on them and joins the pieces with underscores, so "A/B:C" becomes "A_B_C".
		/// </summary>
		private static readonly char[] reserved = new char[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' };
		
		/// <summary>
		/// Folder picker used at load only when the configured samples folder is empty or missing.
		/// Its description text is set in the constructor.
		/// </summary>
		private readonly Forms.FolderBrowserDialog folderBrowserDialog = new Forms.FolderBrowserDialog();

		/// <summary>
		/// One dialog shared by the Open and Import commands. Each command sets Multiselect itself
		/// before showing it.
		/// </summary>
		private readonly Forms.OpenFileDialog openFileDialog = new Forms.OpenFileDialog();

		/// <summary>
		/// Target folder for UploadCommand, read from DocumentSampleClient at load. It stays null
		/// if that client throws, and a null or empty value makes UploadCommand do nothing.
		/// </summary>
		private string UploadWorkingDirectory;
		/// <summary>
		/// Device name that Ctrl+T triggers on. It is set by SetTriggerReader, by the first reader
		/// entry added to MenuTriggerOnDevice, and when the entry holding the gesture is removed.
		/// </summary>
		private string TriggerOnDeviceReader;

		/// <summary>
		/// The one session for the window. It is opened at the end of Window_Loaded and closed in
		/// Window_Closing, and every device command goes through it.
		/// </summary>
		private readonly MiteTiaSession Session = new MiteTiaSession();

		/// <summary>
		/// Collection bound to listSamples. Entries are added on the UI thread, either directly or
		/// through Dispatcher.BeginInvoke from InitWorker. Code that iterates or fills it takes a
		/// lock on it.
		/// </summary>
		private readonly ObservableCollection<DocumentSampleView> Samples = new ObservableCollection<DocumentSampleView>();

		/// <summary>
		/// Current sort and grouping mode. SortSamples copies it into each DocumentSampleView and
		/// into the Grouper; new views get it when they are created.
		/// </summary>
		private SortBy CurrentSortBy = SortBy.ByDocumentType;
		
		/// <summary>
		/// Worker that writes captured samples to disk. Session_DocumentComplete swaps in a freshly
		/// wired worker when this one is still busy, because RunWorkerAsync throws on a busy
		/// worker.
		/// </summary>
		private BackgroundWorker saveSampleWorker = new BackgroundWorker();

		/// <summary>
		/// Worker of the most recent DisplaySample call, or null when no load is wanted.
		/// LoadSampleWorker_RunWorkerCompleted compares its sender with this field to throw away
		/// results from loads that have been replaced.
		/// </summary>
		private BackgroundWorker loadSampleWorker;
				
		public MainWindow()
		{
			InitializeComponent();

			folderBrowserDialog.Description = Properties.Resources.SelectSamplesDirectoryPath;

			openFileDialog.Filter = Properties.Resources.OpenFileFilter;

			// Only saveSampleWorker is wired here because it exists from construction; every other
			// worker is created and wired per request.
			saveSampleWorker.DoWork += new DoWorkEventHandler(SaveSampleWorker_DoWork);
			saveSampleWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SaveSampleWorker_RunWorkerCompleted);
		}

		/// <summary>
		/// Order matters here: logging first, then checking the samples folder (which may end the
		/// application), then the list scan, the session, the upload and SMTP menus, and finally
		/// any file handed over at launch.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CaldaVel\MiteTia Professional");
			// A missing key or value gives an empty directory, so Path.Combine yields the relative
			// "logs\..." path.
			string directory = key == null ? string.Empty : key.GetValue("CaldaVelData") as string;
			// The braces stay unformatted here; the whole string is passed to Log.Open as is.
			string logfile = Path.Combine((directory ?? string.Empty), "logs\\DocumentSampleCollector_{0:yyyy-MM-ddTHH-mm}_{1}_{2}.log");
			
			Log.Filter = Log.Category.All;
			Log.RetentionDays = 3;
			Log.Open(logfile);
			CaldaVel.Common.Imaging.Intel.Ipp.ippInit();

			// Restore application position & size
			WindowHelper.RestoreSettings(this);
			
			//
			// Directory
			//
			if (string.IsNullOrEmpty(Properties.Settings.Default.SamplesDirectory.Trim()))
			{
				// An empty or whitespace-only setting falls back to a CollectedSamples folder.
				// AbsolutePath.GetAbsolutePath resolves the bracketed registry value that begins
				// the path.
				Properties.Settings.Default.SamplesDirectory = AbsolutePath.GetAbsolutePath(@"[HKEY_LOCAL_MACHINE\SOFTWARE\CaldaVel\MiteTia Professional\CaldaVelData]\CollectedSamples");
			}
			string samplesDirectory = Properties.Settings.Default.SamplesDirectory;
			// If the folder does not exist, the user may pick one, starting from the configured
			// path. Cancelling keeps the bad path, so the next check fails.
			if (string.IsNullOrEmpty(samplesDirectory) || !Directory.Exists(samplesDirectory))
			{
				folderBrowserDialog.SelectedPath = samplesDirectory;

				if (folderBrowserDialog.ShowDialog() == Forms.DialogResult.OK)
				{
					samplesDirectory = folderBrowserDialog.SelectedPath;
				}
			}

			// Still no usable folder: the error is shown and the application is asked to shut down
			// with exit code -1.
			if (string.IsNullOrEmpty(samplesDirectory) || !Directory.Exists(samplesDirectory))
			{
				MessageBox.Show(string.Format(Properties.Resources.ErrorInvalidDirectory, samplesDirectory), Properties.Resources.TitleCollectedSamplesDirectory, MessageBoxButton.OK, MessageBoxImage.Error);
				Application.Current.Shutdown(-1);
			}
			else
			{
				// The chosen folder is saved so the picker does not appear on the next start.
				Properties.Settings.Default.SamplesDirectory = samplesDirectory;
				Properties.Settings.Default.Save();
			}

			// Starts the two-stage background scan. The list only fills later, on the UI thread.
			InitializeSampleList();
			
			//
			// Session
			//
			Session.ThreadingModel = ThreadModel.MultiThreaded;

			// Handlers are attached before Session.Open so that status and reader events raised
			// while opening reach them.
			Session.DocumentComplete += new DocumentEventHandler(Session_DocumentComplete);
			Session.DocumentError += new DocumentEventHandler(Session_DocumentError);
			Session.DocumentFlip += new MiteTiaSessionEventHandler(Session_DocumentFlip);
			Session.DocumentNew += new DocumentEventHandler(Session_DocumentNew);
			Session.PlatformError += new PlatformErrorEventHandler(Session_PlatformError);
			Session.PlatformStatusChanged += new PlatformStatusEventHandler(Session_PlatformStatusChanged);
			Session.ReaderDocumentInserted += new MiteTiaSessionEventHandler(Session_ReaderDocumentInserted);
			Session.ReaderDocumentMayBeRemoved += new MiteTiaSessionEventHandler(Session_ReaderDocumentMayBeRemoved);
			Session.ReaderDocumentRemoved += new MiteTiaSessionEventHandler(Session_ReaderDocumentRemoved);
			Session.ReaderStatusChanged += new ReaderStatusEventHandler(Session_ReaderStatusChanged);
			Session.Open();
			// Shows no sample tabs until a sample is selected.
			tabControl.Items.Clear();

			//
			// Upload
			//
			try
			{
				// Building the upload client may throw. Any exception only hides the Upload menu
				// and leaves UploadWorkingDirectory null.
				DocumentSampleClient client = new DocumentSampleClient();

				ContextMenuUpload.Visibility = client.IsEnabled ? Visibility.Visible : Visibility.Collapsed;

				UploadWorkingDirectory = client.WorkingDirectory;
			}
			catch
			{
				ContextMenuUpload.Visibility = Visibility.Collapsed;
			}

			//
			// SMTP
			//
			ContextMenuSend.Visibility = Properties.Settings.Default.UseSmtp ? Visibility.Visible : Visibility.Collapsed;
			
			//
			// Samples
			//
			((INotifyCollectionChanged)listSamples.Items).CollectionChanged += new NotifyCollectionChangedEventHandler(ListSamples_CollectionChanged);

			// Sets the Filtered label from the saved filter setting.
			UpdateFilteredButton();
			
			//
			// Launch with file
			//
			string pathToOpen = Application.Current.Properties["PathToOpen"] as string;
			// A file passed at launch through Application.Current.Properties["PathToOpen"] is
			// displayed but not added to Samples. A load failure is only logged.
			if (!string.IsNullOrEmpty(pathToOpen))
			{
				try
				{
					var samples = new DocumentSampleView(DocumentSampleHeaderManager.Load(pathToOpen));
					DisplaySample(samples);
				}
				catch (Exception ex)
				{
					Log.Error(ex);
				}
			}
		}
		
		/// <summary>
		/// The session is closed first, then the flip dialog, and then the window placement is
		/// saved. Any exception is logged, and this handler never cancels the close.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			try
			{
				Session.Close();
				if (m_DocumentFlip != null)
					m_DocumentFlip.Close();
				
				// Save application position & size
				WindowHelper.SaveSettings(this);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}
		
		//
		// DocumentFlip
		//
		private DocumentFlip m_DocumentFlip;

		/// <summary>
		/// The session call runs on a thread-pool thread so the dialog's button handler returns at
		/// once. Failures are only logged.
		/// </summary>
		private void DocumentFlip_DocumentFlipContinue(object sender, EventArgs e)
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					Session.ContinueDocument();
				}
				catch (Exception ex)
				{
					Log.Error(ex);
				}
			});
		}

		/// <summary>
		/// Same pattern as DocumentFlip_DocumentFlipContinue, but it cancels the flip step.
		/// </summary>
		private void DocumentFlip_DocumentFlipCanceled(object sender, EventArgs args)
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					Session.CancelDocumentFlip();
				}
				catch (Exception ex)
				{
					Log.Error(ex);
				}
			});
		}

		private void SortBy_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The Tag of every ComboBoxItem must be the exact name of a SortBy member, such as
			// "ByDate", or Enum.Parse throws.
			string selection = ((sender as ComboBox).SelectedItem as ComboBoxItem).Tag as string;
			
			CurrentSortBy = (SortBy)Enum.Parse(typeof(SortBy), selection);
			
			// The event can fire while InitializeComponent runs, before listSamples exists;
			// CurrentSortBy is still updated then and is applied later.
			if (listSamples != null)
			{
				SortSamples();
			}
		}
		
		/// <summary>
		/// Clears the tabs and sets loadSampleWorker to null before binding, so a load still
		/// running for an earlier selection counts as stale when it finishes. A null sample, such
		/// as a cleared selection, leaves the tabs empty and binds the information grid to null.
		/// </summary>
		private void DisplaySample(DocumentSampleView sample)
		{
			StatusLabel.Text = "Opening sample...";

			tabControl.Items.Clear();
			loadSampleWorker = null;

			gridSampleInformation.DataContext = sample;

			if (sample != null)
			{
				this.Cursor = Cursors.Wait;

				// Each request gets its own worker, so overlapping selections never call
				// RunWorkerAsync on a busy worker. Only the worker stored in loadSampleWorker
				// counts.
				BackgroundWorker sampleWorker = new BackgroundWorker();
				sampleWorker.DoWork += new DoWorkEventHandler(LoadSampleWorker_DoWork);
				sampleWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(LoadSampleWorker_RunWorkerCompleted);
				loadSampleWorker = sampleWorker;
				sampleWorker.RunWorkerAsync(sample);
			}
		}
		
		/// <summary>
		/// Adds a read-only tree tab of header fields in three expanded groups. It is called only
		/// when the loaded sample is a DocumentSample.
		/// </summary>
		private void DisplaySampleInformation(DocumentSample sample)
		{
			//
			// Information
			//
			TabItem tab = new TabItem { Header = Properties.Resources.SampleInformation };
			tabControl.Items.Add(tab);

			ScrollViewer scrollViewer = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
			tab.Content = scrollViewer;

			TreeView tree = new TreeView();
			scrollViewer.Content = tree;
			
			tree.Items.Add(NewTreeViewItem("SampleId = {0}", sample.Id));
			tree.Items.Add(NewTreeViewItem("Timestamp = {0}", sample.Timestamp));

			TreeViewItem itMiteTia = NewTreeViewItem("MiteTia");
			tree.Items.Add(itMiteTia);
			itMiteTia.IsExpanded = true;

			itMiteTia.Items.Add(NewTreeViewItem("SoftwareVersion = {0}", sample.SoftwareVersion));
			itMiteTia.Items.Add(NewTreeViewItem("LibraryVersion = {0}", sample.LibraryVersion));
			itMiteTia.Items.Add(NewTreeViewItem("LicenseKey = {0}", sample.LicenseKey));
			itMiteTia.Items.Add(NewTreeViewItem("CustomerName = {0}", sample.CustomerName));

			TreeViewItem itReader = NewTreeViewItem("Reader");
			tree.Items.Add(itReader);
			itReader.IsExpanded = true;

			itReader.Items.Add(NewTreeViewItem("DeviceClass = {0}", sample.DeviceClass));
			itReader.Items.Add(NewTreeViewItem("DeviceName = {0}", sample.DeviceName));
			itReader.Items.Add(NewTreeViewItem("SerialNumber = {0}", sample.SerialNumber));
			itReader.Items.Add(NewTreeViewItem("Calibrated = {0}", sample.Calibrated));
			itReader.Items.Add(NewTreeViewItem("CalibrationDate = {0}", sample.CalibrationDate));

			TreeViewItem itSession = NewTreeViewItem("Session");
			tree.Items.Add(itSession);
			itSession.IsExpanded = true;

			itSession.Items.Add(NewTreeViewItem("DocumentType = {0}", sample.DocumentType));
			itSession.Items.Add(NewTreeViewItem("DocumentTypeId = {0}", sample.DocumentTypeId));
			itSession.Items.Add(NewTreeViewItem("FrontDocumentType = {0}", sample.FrontDocumentType));
			itSession.Items.Add(NewTreeViewItem("FrontDocumentTypeId = {0}", sample.FrontDocumentTypeId));
			itSession.Items.Add(NewTreeViewItem("BackDocumentType = {0}", sample.BackDocumentType));
			itSession.Items.Add(NewTreeViewItem("BackDocumentTypeId = {0}", sample.BackDocumentTypeId));
			itSession.Items.Add(NewTreeViewItem("Result = {0}", sample.Result));
		}

		/// <summary>
		/// Formats the header with string.Format. A text without braces and with no arguments comes
		/// back unchanged, which is how the group nodes get plain titles.
		/// </summary>
		private TreeViewItem NewTreeViewItem(string format, params object[] args)
		{
			return new TreeViewItem { Header = string.Format(format, args) };
		}

		/// <summary>
		/// Carries the loaded sample and the optional transaction document from the load worker to
		/// its completion handler.
		/// </summary>
		private class SampleResult
		{
			public IDocumentSample Sample { get; set; }

			public Document Document { get; set; }
		}
		
		/// <summary>
		/// Runs on a worker thread and reloads the full sample from the view's Source path. A
		/// transaction document is rebuilt only for IDocumentSample2 samples while the session is
		/// connected; otherwise Document stays null and no transaction tab appears. Exceptions
		/// reach the completion handler through e.Error.
		/// </summary>
		private void LoadSampleWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			IDocumentSample sample = DocumentSampleManager.Load((e.Argument as DocumentSampleView).Sample.Source);

			Document document = null;
			if (sample is IDocumentSample2 && Session.IsConnected)
			{
				// The file is opened for reading with FileShare.Read, so other readers can still
				// open it at the same time.
				using (var stream = new FileStream(sample.Source, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					document = Session.LoadDocumentFromSample(stream);
				}
			}

			e.Result = new SampleResult
			{
				Sample = sample,
				Document = document
			};
		}

		private void LoadSampleWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Result of a replaced load: the sample is disposed without being shown. If no load is
			// pending at all (selection cleared), the status and cursor are reset here, because no
			// later completion will do it.
			if (sender != loadSampleWorker)
			{
				if (e.Error == null)
				{
					(e.Result as SampleResult).Sample.Dispose();
				}
				if (loadSampleWorker == null)
				{
					StatusLabel.Text = Session.PlatformStatus + "";
					this.Cursor = Cursors.Arrow;
				}
				return;
			}

			if (e.Error == null)
			{
				var result = e.Result as SampleResult;

				// Only DocumentSample instances carry the header fields shown in the information
				// tab; other sample types go straight to their image tabs.
				if (result.Sample is DocumentSample)
				{
					DocumentSample sample = result.Sample as DocumentSample;

					DisplaySampleInformation(sample);
				}

				//
				// Image descriptions
				//
				foreach (ImageDescription imageDescription in result.Sample.ImageDescriptions)
				{
					TabItem newTab = new TabItem();
					// The header is the lighting name alone for the front side, and "Lighting
					// (Side)" otherwise.
					newTab.Header = imageDescription.Side == "Front" ? imageDescription.Lighting : string.Format("{0} ({1})", imageDescription.Lighting, imageDescription.Side);
					tabControl.Items.Add(newTab);
					// Selects the White/Front tab. If no image matches, none of these tabs is
					// selected.
					newTab.IsSelected = (imageDescription.Lighting == "White" && imageDescription.Side == "Front");

					System.Windows.Controls.Image image = new System.Windows.Controls.Image();
					newTab.Content = image;

					// GetImage may return null, which leaves an empty Image control in the tab.
					CaldaVel.Common.Imaging.FastBitmap bitmap = result.Sample.GetImage(imageDescription.Side, imageDescription.Lighting);

					if (bitmap != null)
					{
						using (MemoryStream stream = new MemoryStream())
						{
							// The GDI bitmap goes through an in-memory BMP because WPF cannot show
							// it directly. With OnLoad caching, BitmapFrame.Create reads the whole
							// stream at once, so disposing the MemoryStream afterwards is fine.
							bitmap.ToBitmap().Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);

							image.Source = BitmapFrame.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
						}
					}
				}

				foreach (BinaryDescription binaryDescription in result.Sample.BinaryDescriptions)
				{
					// Removes "ContactlessChip" from the data source name for the header, so
					// "ContactlessChipX" is shown as "X".
					TabItem newTab = new TabItem { Header = binaryDescription.DataSource.Replace("ContactlessChip", string.Empty) };
					tabControl.Items.Add(newTab);

					ScrollViewer scrollViewer = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
					newTab.Content = scrollViewer;

					byte[] data = result.Sample.GetBinary(binaryDescription.DataSource);

					// Decodes the bytes with the system's default code page and shows them as
					// read-only text.
					string text = System.Text.Encoding.Default.GetString(data);

					TextBox textBox = new TextBox { IsReadOnly = true, Text = text };

					scrollViewer.Content = textBox;
				}

				if (result.Document != null)
				{
					var docTab = new TabItem { Header = "Document Transaction" };
					tabControl.Items.Add(docTab);

					ScrollViewer sv = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
					docTab.Content = sv;

					TreeView tree = new TreeView();
					sv.Content = tree;

					// The transaction tree is built from the SDK document that the worker created.
					PopulateDocumentTree(result.Document, tree);
				}

				//
				// Debugging of location images
				//
				if (Properties.Settings.Default.LocationImages && result.Sample is IDocumentSample2)
				{
					// Only runs when the LocationImages setting is on. It tries every DocumentSide
					// value and skips the sides with no location image.
					IDocumentSample2 source = result.Sample as IDocumentSample2;

					foreach (CaldaVel.MiteTia.Common.DocumentSide side in Enum.GetValues(typeof(CaldaVel.MiteTia.Common.DocumentSide)))
					{
						CaldaVel.Common.Imaging.FastBitmap image = source.GetLocationImage(side);

						if (image != null)
						{
							TabItem newTab = new TabItem();
							newTab.Header = string.Format("Location({0})", side);
							tabControl.Items.Add(newTab);

							using (MemoryStream stream = new MemoryStream())
							{
								using (Bitmap bitmap = image.ToBitmap())
								{
									bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);

									ImageSource imageSource = BitmapFrame.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);

									System.Windows.Controls.Image guiImage = new System.Windows.Controls.Image { Source = imageSource };

									newTab.Content = guiImage;
								}
							}
						}
					}
				}

				// Disposed only after every tab is built, because images and binaries are read
				// from the sample up to this point.
				result.Sample.Dispose();
			}
			else
			{
				// A load failure is shown to the user, and the tabs stay as they were cleared by
				// DisplaySample.
				MessageBox.Show(string.Format("{0} - {1}", Properties.Resources.ErrorOpenSample, e.Error.Message), Properties.Resources.TitleOpenSample, MessageBoxButton.OK, MessageBoxImage.Error);
			}

			// Status and cursor are reset for both success and failure.
			StatusLabel.Text = Session.PlatformStatus + "";
			this.Cursor = Cursors.Arrow;
		}
		
		/// <summary>
		/// Stage one finds candidate paths (LoadWorker); stage two loads their headers with
		/// progress (InitWorker). The Wait cursor is reset in InitWorker_RunWorkerCompleted.
		/// </summary>
		private void InitializeSampleList()
		{
			this.Cursor = Cursors.Wait;

			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += new DoWorkEventHandler(LoadWorker_DoWork);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(LoadWorker_RunWorkerCompleted);
			worker.RunWorkerAsync();
		}

		private void LoadWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Reads the folder setting on the worker thread and does a recursive walk there.
			ICollection<string> samples = LocateSampleCandidates(Properties.Settings.Default.SamplesDirectory);
			e.Result = samples;
		}

		private void LoadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// LocateSampleCandidates returns a List<string>, so the cast to IList succeeds, and
			// its Count sets the progress maximum.
			ICollection<string> samples = e.Result as IList<string>;

			ProgressBar.Maximum = samples.Count;
			ProgressBar.Visibility = Visibility.Visible;

			// ReportProgress passes a running count, not a percentage. That works because
			// ProgressBar.Maximum is the candidate count.
			BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
			worker.DoWork += new DoWorkEventHandler(InitWorker_DoWork);
			worker.ProgressChanged += new ProgressChangedEventHandler(InitWorker_ProgressChanged);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(InitWorker_RunWorkerCompleted);
			worker.RunWorkerAsync(samples);
		}
		
		/// <summary>
		/// Walks folders recursively. A folder becomes one candidate if it holds a sample.xml,
		/// .dat, .bmp, .jp2, .jpg or .jpeg file. Every other file, except those and .png files, is
		/// a candidate that InitWorker later checks by signature. Example: a folder with front.jpg,
		/// notes.txt and a.sample yields the folder, notes.txt and a.sample. A folder with only
		/// .png files yields nothing.
		/// </summary>
		private ICollection<string> LocateSampleCandidates(string path)
		{
			ICollection<string> samples = new List<string>();
			try
			{
				DirectoryInfo directory = new DirectoryInfo(path);
				if (directory.Exists)
				{
					FileInfo[] files = directory.GetFiles();

					//
					// If there is at least one valid sample file or referenced file,
					// then we add it as a valid candidate.
					//
					if (files.Where(it => (it.Name == "sample.xml" || it.Name.EndsWith(@".dat") || it.Name.EndsWith(@".bmp") || it.Name.EndsWith(@".jp2") || it.Name.EndsWith(@".jpg") || it.Name.EndsWith(@".jpeg"))).Count() > 0)
					{
						samples.Add(directory.FullName);
					}

					foreach (FileInfo file in files.Where(it => !(it.Name == "sample.xml" || it.Name.EndsWith(@".dat") || it.Name.EndsWith(@".bmp") || it.Name.EndsWith(@".jp2") || it.Name.EndsWith(@".jpg") || it.Name.EndsWith(@".jpeg") || it.Name.EndsWith(@".png"))).ToArray())
					{
						samples.Add(file.FullName);
					}

					// Subfolders are searched depth-first, except folders named exactly ".svn".
					foreach (DirectoryInfo subDirectory in directory.GetDirectories())
					{
						if (subDirectory.Name != ".svn")
						{
							foreach (string sample in LocateSampleCandidates(subDirectory.FullName))
								samples.Add(sample);
						}
					}
				}
			}
			catch (UnauthorizedAccessException) { }
			catch (Exception ex)
			{
				// Access-denied folders are skipped silently; other errors are logged. Either way
				// the candidates found so far are returned.
				Log.Warning(ex, "While trying to LocateSampleCandidates in {0}", path);
			}
			return samples;
		}

		/// <summary>
		/// Runs on a worker thread: loads the header of the external file, calls Save on the view,
		/// and sets the current sort mode so the new entry groups correctly.
		/// </summary>
		private void ImportWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			var sample = new DocumentSampleView(DocumentSampleHeaderManager.Load(e.Argument as string));
			sample.Save();
			sample.SortBy = CurrentSortBy;
			e.Result = sample;
		}

		private void ImportWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			DocumentSampleView sample = e.Result as DocumentSampleView;

			// Adding triggers ListSamples_CollectionChanged, which may select and display the
			// imported sample.
			Samples.Add(sample);
		}

		/// <summary>
		/// Tries to load each candidate. For a folder it looks for a matching file again (now
		/// including .png) and loads the folder's header. For a file it loads the header only when
		/// the file starts with a fixed eight-byte signature. Any exception silently skips the
		/// candidate. Progress is still reported for every candidate, so the bar reaches its
		/// maximum.
		/// </summary>
		private void InitWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			IList<string> list = e.Argument as IList<string>;

			int i = 0;
			foreach (string sample in list)
			{
				try
				{
					if ((File.GetAttributes(sample) & FileAttributes.Directory) == FileAttributes.Directory)
					{
						DirectoryInfo directory = new DirectoryInfo(sample);
						FileInfo info = directory.GetFiles().Where(it => (it.Name == "sample.xml" || it.Name.EndsWith(@".dat") || it.Name.EndsWith(@".bmp") || it.Name.EndsWith(@".jp2") || it.Name.EndsWith(@".jpg") || it.Name.EndsWith(@".jpeg") || it.Name.EndsWith(@".png"))).FirstOrDefault();
						if (info != null)
						{
							// The header is loaded on this thread, and only the Add is queued to
							// the UI thread with BeginInvoke.
							lock (Samples)
							{
								var result = new DocumentSampleView(DocumentSampleHeaderManager.Load(sample));
								Dispatcher.BeginInvoke(new Action(() => Samples.Add(result)));
							}
						}
					}
					else
					{
						using (FileStream fs = new FileStream(sample, FileMode.Open, FileAccess.Read, FileShare.Read))
						{
							BinaryReader reader = new BinaryReader(fs);
							// Fixed signature a standalone file must start with to be loaded as a
							// sample.
							byte[] OmniquiPdfSignature = new byte[] { 0x84, 0xBC, 0x00, 0x00, 0x80, 0xC4, 0x7B, 0x9E };
							byte[] signature = new byte[OmniquiPdfSignature.Length];
							// Reads at most eight bytes. In a shorter file the unread bytes stay
							// zero, so the comparison fails.
							reader.Read(signature, 0, signature.Length);

							if (signature.SequenceEqual(OmniquiPdfSignature))
							{
								lock (Samples)
								{
									var result = new DocumentSampleView(DocumentSampleHeaderManager.Load(sample));
									Dispatcher.BeginInvoke(new Action(() => Samples.Add(result)));
								}
							}
						}
					}
				}
				catch { }

				(sender as BackgroundWorker).ReportProgress(++i);
			}
		}

		private void InitWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// ProgressPercentage holds the number of candidates processed so far.
			ProgressBar.Value = e.ProgressPercentage;
		}

		private void InitWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			ProgressBar.Visibility = Visibility.Hidden;
			ProgressBar.Value = 0;

			// listSamples is bound only once the scan ends. SortSamples needs that binding because
			// it works on the default view of ItemsSource.
			listSamples.ItemsSource = Samples;

			SortSamples();
			
			this.Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// Loads the header of a chosen file on a worker thread. The completion handler displays it
		/// without adding it to Samples.
		/// </summary>
		private void OpenWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			var sample = new DocumentSampleView(DocumentSampleHeaderManager.Load(e.Argument as string));
			e.Result = sample;
		}

		private void OpenWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error == null)
			{
				DocumentSampleView result = e.Result as DocumentSampleView;

				DisplaySample(result);
			}
			else
			{
				MessageBox.Show(string.Format("{0} - {1}", Properties.Resources.ErrorOpenSample, e.Error.Message), Properties.Resources.TitleOpenSample, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Recursively mirrors an XML element: a node for the element, one child per attribute,
		/// then one subtree per child element. A Value attribute on a Field or Character element is
		/// read as Base64 text of UTF-8 bytes and shown decoded; text that is not valid Base64
		/// throws FormatException.
		/// </summary>
		private static void PopulateTree(System.Windows.Controls.ItemsControl control, XElement xElement)
		{
			TreeViewItem item = new TreeViewItem { Header = xElement.Name };
			control.Items.Add(item);

			foreach (XAttribute attribute in xElement.Attributes())
			{
				string value = (xElement.Name == "Field" || xElement.Name == "Character") && attribute.Name == "Value" ? Encoding.UTF8.GetString(Convert.FromBase64String(attribute.Value)) : attribute.Value;
				TreeViewItem subItem = new TreeViewItem { Header = string.Format("{0} = {1}", attribute.Name, value) };
				item.Items.Add(subItem);
			}

			foreach (XElement element in xElement.Elements())
			{
				PopulateTree(item, element);
			}
		}

		/// <summary>
		/// Builds fixed groups from a DocumentSample XML through XPath. Every element and attribute
		/// read here is required, so a missing one throws NullReferenceException. Only
		/// ManualDocumentType and DocumentError are optional and are skipped when absent. Entries
		/// are plain strings, which the TreeViewItem shows as its children.
		/// </summary>
		private static void PopulateDocumentTransaction(XElement xDocument, TreeView tree)
		{
			//
			// Document Transaction
			//
			TreeViewItem itMiteTia = new TreeViewItem { Header = "MiteTia", IsExpanded = true };
			tree.Items.Add(itMiteTia);

			itMiteTia.Items.Add(string.Format("Software Version = {0}", xDocument.XPathSelectElement("/DocumentSample/MiteTia").Attribute("SoftwareVersion").Value));
			itMiteTia.Items.Add(string.Format("Library Version = {0}", xDocument.XPathSelectElement("/DocumentSample/MiteTia").Attribute("LibraryVersion").Value));
			
			//
			// Document
			//
			TreeViewItem itDocument = new TreeViewItem { Header = "Document", IsExpanded = true };
			tree.Items.Add(itDocument);

			itDocument.Items.Add(string.Format("Id = {0}", xDocument.XPathSelectElement("/DocumentSample/Document").Attribute("Id").Value));
			itDocument.Items.Add(string.Format("Name = {0}", xDocument.XPathSelectElement("/DocumentSample/Document").Attribute("Name").Value));
			itDocument.Items.Add(string.Format("Timestamp = {0}", xDocument.XPathSelectElement("/DocumentSample/Document").Attribute("Timestamp").Value));

			// Optional attribute: the line is added only when the attribute exists.
			XAttribute manualDocumentType = xDocument.XPathSelectElement("/DocumentSample/Document").Attribute("ManualDocumentType");
			if (manualDocumentType != null)
			{
				itDocument.Items.Add(string.Format("Manual Document Type = {0}", manualDocumentType.Value));
			}

			//
			// DocumentInfo
			//
			TreeViewItem itDocumentInfo = new TreeViewItem { Header = "Document Info", IsExpanded = true };
			tree.Items.Add(itDocumentInfo);

			itDocumentInfo.Items.Add(string.Format("Result = {0}", xDocument.XPathSelectElement("/DocumentSample/Document/DocumentInfo").Attribute("Result").Value));
			XAttribute xDocumentError = xDocument.XPathSelectElement("/DocumentSample/Document/DocumentInfo").Attribute("DocumentError");
			if (xDocumentError != null)
			{
				itDocumentInfo.Items.Add(string.Format("Document Error = {0}", xDocumentError.Value));
			}

			//
			// Document Type
			//
			TreeViewItem itDocumentType = new TreeViewItem { Header = "Document Type", IsExpanded = true };
			tree.Items.Add(itDocumentType);

			itDocumentType.Items.Add(string.Format("Class Code = {0}", xDocument.XPathSelectElement("/DocumentSample/Document/DocumentInfo/DocumentType").Attribute("ClassCode").Value));
			itDocumentType.Items.Add(string.Format("Class Name = {0}", xDocument.XPathSelectElement("/DocumentSample/Document/DocumentInfo/DocumentType").Attribute("ClassName").Value));
			itDocumentType.Items.Add(string.Format("Document Id = {0}", xDocument.XPathSelectElement("/DocumentSample/Document/DocumentInfo/DocumentType").Attribute("DocumentId").Value));
			itDocumentType.Items.Add(string.Format("Issue = {0}", xDocument.XPathSelectElement("/DocumentSample/Document/DocumentInfo/DocumentType").Attribute("Issue").Value));
			itDocumentType.Items.Add(string.Format("Issuer Code = {0}", xDocument.XPathSelectElement("/DocumentSample/Document/DocumentInfo/DocumentType").Attribute("IssuerCode").Value));
			itDocumentType.Items.Add(string.Format("Issuer Name = {0}", xDocument.XPathSelectElement("/DocumentSample/Document/DocumentInfo/DocumentType").Attribute("IssuerName").Value));
			itDocumentType.Items.Add(string.Format("Name = {0}", xDocument.XPathSelectElement("/DocumentSample/Document/DocumentInfo/DocumentType").Attribute("Name").Value));
			itDocumentType.Items.Add(string.Format("Type of Issue = {0}", xDocument.XPathSelectElement("/DocumentSample/Document/DocumentInfo/DocumentType").Attribute("TypeOfIssue").Value));
			
			//
			// Reader Info
			//
			TreeViewItem itReaderInfo = new TreeViewItem { Header = "Reader Info", IsExpanded = true };
			tree.Items.Add(itReaderInfo);

			itReaderInfo.Items.Add(string.Format("Calibrated = {0}", xDocument.XPathSelectElement("/DocumentSample/Document/DocumentInfo/ReaderInfo").Attribute("Calibrated").Value));
			itReaderInfo.Items.Add(string.Format("Device Class = {0}", xDocument.XPathSelectElement("/DocumentSample/Document/DocumentInfo/ReaderInfo").Attribute("DeviceClass").Value));
			itReaderInfo.Items.Add(string.Format("Device Name = {0}", xDocument.XPathSelectElement("/DocumentSample/Document/DocumentInfo/ReaderInfo").Attribute("DeviceName").Value));
			itReaderInfo.Items.Add(string.Format("Serial Number = {0}", xDocument.XPathSelectElement("/DocumentSample/Document/DocumentInfo/ReaderInfo").Attribute("SerialNumber").Value));

			//
			// License Info
			//
			TreeViewItem itLicenseInfo = new TreeViewItem { Header = "License Info", IsExpanded = true };
			tree.Items.Add(itLicenseInfo);

			itLicenseInfo.Items.Add(string.Format("Activation Date = {0}", xDocument.XPathSelectElement("/DocumentSample/LicenseInfo").Attribute("ActivationDate").Value));
			itLicenseInfo.Items.Add(string.Format("Customer Name = {0}", xDocument.XPathSelectElement("/DocumentSample/LicenseInfo").Attribute("CustomerName").Value));
			itLicenseInfo.Items.Add(string.Format("License Key = {0}", xDocument.XPathSelectElement("/DocumentSample/LicenseInfo").Attribute("LicenseKey").Value));
		}

		/// <summary>
		/// Builds the tree from the SDK document, with every value read through
		/// document.DocumentInfo. The Document Type and Reader Info nodes start collapsed, and
		/// their headers repeat the type name and device name so they can be told apart while
		/// closed.
		/// </summary>
		private void PopulateDocumentTree(CaldaVel.MiteTia.SDK.TransactionDocument.Document document, TreeView tree)
		{
			TreeViewItem itDocument = new TreeViewItem { Header = string.Format("Document"), IsExpanded = true };
			tree.Items.Add(itDocument);

			itDocument.Items.Add(new TreeViewItem { Header = string.Format("Id = {0}", document.DocumentInfo.Id) });

			//
			// DocumentInfo
			//
			TreeViewItem itDocumentInfo = new TreeViewItem { Header = "Document Info", IsExpanded = true };
			itDocument.Items.Add(itDocumentInfo);

			itDocumentInfo.Items.Add(new TreeViewItem { Header = string.Format("Completion Status = {0}", document.DocumentInfo.CompletionStatus) });

			//
			// Document Type
			//
			TreeViewItem itDocumentType = new TreeViewItem { Header = string.Format("Document Type ({0})", document.DocumentInfo.DocumentType.Name) };
			itDocumentInfo.Items.Add(itDocumentType);

			itDocumentType.Items.Add(new TreeViewItem { Header = string.Format("Class = {0}", document.DocumentInfo.DocumentType.Class) });
			itDocumentType.Items.Add(new TreeViewItem { Header = string.Format("Class Code = {0}", document.DocumentInfo.DocumentType.ClassCode) });
			itDocumentType.Items.Add(new TreeViewItem { Header = string.Format("Class Name = {0}", document.DocumentInfo.DocumentType.ClassName) });
			itDocumentType.Items.Add(new TreeViewItem { Header = string.Format("Guid = {0}", document.DocumentInfo.DocumentType.Guid) });
			itDocumentType.Items.Add(new TreeViewItem { Header = string.Format("Is Generic Type = {0}", document.DocumentInfo.DocumentType.IsGenericType) });
			itDocumentType.Items.Add(new TreeViewItem { Header = string.Format("Issue = {0}", document.DocumentInfo.DocumentType.Issue) });
			itDocumentType.Items.Add(new TreeViewItem { Header = string.Format("Issuer Code = {0}", document.DocumentInfo.DocumentType.IssuerCode) });
			itDocumentType.Items.Add(new TreeViewItem { Header = string.Format("Issuer Name = {0}", document.DocumentInfo.DocumentType.IssuerName) });
			itDocumentType.Items.Add(new TreeViewItem { Header = string.Format("Keesing Code = {0}", document.DocumentInfo.DocumentType.KeesingCode) });
			itDocumentType.Items.Add(new TreeViewItem { Header = string.Format("Name = {0}", document.DocumentInfo.DocumentType.Name) });
			itDocumentType.Items.Add(new TreeViewItem { Header = string.Format("Type Of Issue = {0}", document.DocumentInfo.DocumentType.TypeOfIssue) });
			
			// ElapsedTime is labelled in milliseconds.
			itDocumentInfo.Items.Add(new TreeViewItem { Header = string.Format("Elapsed Time = {0} ms", document.DocumentInfo.ElapsedTime) });
			itDocumentInfo.Items.Add(new TreeViewItem { Header = string.Format("Orientation Changed = {0}", document.DocumentInfo.OrientationChanged) });
			itDocumentInfo.Items.Add(new TreeViewItem { Header = string.Format("Orientation Correction = {0}", document.DocumentInfo.OrientationCorrection) });

			//
			// Reader Info
			//
			TreeViewItem itReaderInfo = new TreeViewItem { Header = string.Format("Reader Info ({0})", document.DocumentInfo.ReaderInfo.DeviceName) };
			itDocumentInfo.Items.Add(itReaderInfo);

			itReaderInfo.Items.Add(new TreeViewItem { Header = string.Format("Calibrated = {0}", document.DocumentInfo.ReaderInfo.Calibrated) });
			itReaderInfo.Items.Add(new TreeViewItem { Header = string.Format("Calibration Date = {0}", document.DocumentInfo.ReaderInfo.CalibrationDate) });
			itReaderInfo.Items.Add(new TreeViewItem { Header = string.Format("Device Class = {0}", document.DocumentInfo.ReaderInfo.DeviceClass) });
			itReaderInfo.Items.Add(new TreeViewItem { Header = string.Format("Device Name = {0}", document.DocumentInfo.ReaderInfo.DeviceName) });
			itReaderInfo.Items.Add(new TreeViewItem { Header = string.Format("Document Detect Enabled = {0}", document.DocumentInfo.ReaderInfo.DocumentDetectEnabled) });
			itReaderInfo.Items.Add(new TreeViewItem { Header = string.Format("Document Trigger Mode = {0}", document.DocumentInfo.ReaderInfo.DocumentTriggerMode) });
			itReaderInfo.Items.Add(new TreeViewItem { Header = string.Format("Duplex Mode = {0}", document.DocumentInfo.ReaderInfo.DuplexMode) });
			itReaderInfo.Items.Add(new TreeViewItem { Header = string.Format("Serial Number = {0}", document.DocumentInfo.ReaderInfo.SerialNumber) });
			
			itDocumentInfo.Items.Add(new TreeViewItem { Header = string.Format("Result = {0}", document.DocumentInfo.Result) });
			itDocumentInfo.Items.Add(new TreeViewItem { Header = string.Format("Size = {0}", document.DocumentInfo.Size) });
			itDocumentInfo.Items.Add(new TreeViewItem { Header = string.Format("Source = {0}", document.DocumentInfo.Source) });
			itDocumentInfo.Items.Add(new TreeViewItem { Header = string.Format("Standard Size = {0}", document.DocumentInfo.StandardSize) });
			itDocumentInfo.Items.Add(new TreeViewItem { Header = string.Format("Timestamp = {0}", document.DocumentInfo.Timestamp) });
		}

		/// <summary>
		/// Copies the mode into every view under the Samples lock, then rebuilds the sort and group
		/// descriptions of the list's default view. With ByDate, groups are the short date strings
		/// from Grouper; inside a group, items sort by day descending, then type ascending, then
		/// full timestamp descending.
		/// </summary>
		private void SortSamples()
		{
			lock (Samples)
			{
				foreach (var sample in Samples)
				{
					sample.SortBy = CurrentSortBy;
				}
			}

			ListCollectionView view = CollectionViewSource.GetDefaultView(listSamples.ItemsSource) as ListCollectionView;
			// ItemsSource is unset until the first scan ends. The views still carry the new mode,
			// and InitWorker_RunWorkerCompleted calls SortSamples again later.
			if (view == null)
			{
				return;
			}

			view.SortDescriptions.Clear();
			switch (CurrentSortBy)
			{
				case SortBy.ByDate:
					// "Timestamp.Date" sorts by calendar day, so the date groups come in
					// newest-first order.
					view.SortDescriptions.Add(new SortDescription("Timestamp.Date", ListSortDirection.Descending));
					view.SortDescriptions.Add(new SortDescription("DocumentType", ListSortDirection.Ascending));
					view.SortDescriptions.Add(new SortDescription("Timestamp", ListSortDirection.Descending));
					break;
				case SortBy.ByDocumentType:
					view.SortDescriptions.Add(new SortDescription("DocumentType", ListSortDirection.Ascending));
					view.SortDescriptions.Add(new SortDescription("Timestamp", ListSortDirection.Descending));
					break;
				case SortBy.ByReader:
					view.SortDescriptions.Add(new SortDescription("DocumentReader", ListSortDirection.Ascending));
					view.SortDescriptions.Add(new SortDescription("DocumentType", ListSortDirection.Ascending));
					view.SortDescriptions.Add(new SortDescription("Timestamp", ListSortDirection.Descending));
					break;
			}

			// A new Grouper is made each time so its SortBy matches the mode used for grouping.
			Grouper grouper = new Grouper();
			grouper.SortBy = CurrentSortBy;

			view.GroupDescriptions.Clear();
			switch (CurrentSortBy)
			{
				case SortBy.ByDate:
					view.GroupDescriptions.Add(new PropertyGroupDescription("Timestamp", grouper));
					break;
				case SortBy.ByDocumentType:
					view.GroupDescriptions.Add(new PropertyGroupDescription("DocumentType", grouper));
					break;
				case SortBy.ByReader:
					view.GroupDescriptions.Add(new PropertyGroupDescription("DocumentReader", grouper));
					break;
			}
		}

		private void ListSamples_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// With AutoDisplay on, each single Add (a saved, imported or scanned sample) scrolls
			// to the new item and selects it. That selection loads the item through
			// ListSamples_SelectionChanged. Only the first new item is used, which covers
			// ObservableCollection.Add.
			if (e.Action == NotifyCollectionChangedAction.Add && Properties.Settings.Default.AutoDisplay)
			{
				listSamples.ScrollIntoView(e.NewItems[0]);
				listSamples.SelectedItem = e.NewItems[0];
			}
		}

		private void ListSamples_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// When the selection is cleared, item is null: the delete and trigger commands are
			// disabled and DisplaySample clears the tabs.
			var item = e.AddedItems.Count > 0 ? e.AddedItems[0] as DocumentSampleView : null;
			MenuDelete.IsEnabled = item != null;
			ContextMenuDelete.IsEnabled = item != null;
			// Triggering from a sample also requires a connected session.
			MenuTriggerFromSample.IsEnabled = item != null && Session.IsConnected;
			ContextTriggerFromSample.IsEnabled = item != null && Session.IsConnected;

			DisplaySample(item);
		}

		/// <summary>
		/// Runs on a worker thread and writes the finished document as a .sample file in the
		/// samples folder. Example: Name "ID: Card", Issue "B", Id 42 gives title "ID_ Card", then
		/// "ID_ Card (B)", then the file "ID_ Card (B) {42}.sample". FileMode.Create overwrites an
		/// existing file with that name. Errors are logged and rethrown so the completion handler
		/// can report them.
		/// </summary>
		private void SaveSampleWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			var document = (e.Argument as DocumentEventArgs).Document;

			//
			// File name
			//
			string title = string.IsNullOrEmpty(document.DocumentInfo.Name) ? Properties.Resources.Unknown : string.Join("_", document.DocumentInfo.Name.Split(reserved));

			string name = string.IsNullOrEmpty(document.DocumentInfo.Issue) ? title : string.Format(CultureInfo.CurrentCulture, "{0} ({1})", title, document.DocumentInfo.Issue);

			// The doubled braces produce literal braces around the document Id.
			string samplename = string.Format(CultureInfo.CurrentCulture, "{0} {{{1}}}.sample", name, document.DocumentInfo.Id);

			//
			// Samples
			//
			string path = Path.Combine(Properties.Settings.Default.SamplesDirectory, samplename);
			bool compressImages = Properties.Settings.Default.CompressImages;
			try
			{
				using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					document.SaveSample(stream, compressImages);
				}
				e.Result = path;
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				throw;
			}
		}

		/// <summary>
		/// Runs after a save. It reloads the header from the written file and adds it under the
		/// Samples lock, which may auto-display it. A failure shows a message box instead. Status
		/// and cursor are reset in both cases.
		/// </summary>
		private void SaveSampleWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error == null)
			{
				string fileName = e.Result as string;
				if (!string.IsNullOrEmpty(fileName))
				{
					DocumentSampleView sample = new DocumentSampleView(DocumentSampleHeaderManager.Load(fileName));
					sample.SortBy = CurrentSortBy;

					lock (Samples)
					{
						Samples.Add(sample);
					}
				}
			}
			else
			{
				MessageBox.Show(string.Format("{0} - {1}", Properties.Resources.ErrorSaveSample, e.Error.Message), Properties.Resources.TitleSaveSample, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			StatusLabel.Text = Session.PlatformStatus + "";
			this.Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// Hides the flip dialog, then starts a save only when the document offers a sample and
		/// passes ShouldCollectSample.
		/// </summary>
		private void Session_DocumentComplete(DocumentEventArgs e)
		{
			if (m_DocumentFlip != null)
				m_DocumentFlip.Hide();

			if (e.Document.IsSampleAvailable && ShouldCollectSample(e.Document))
			{
				StatusLabel.Text = "Collecting sample...";
				this.Cursor = Cursors.Wait;
				// The busy worker keeps running and reports to the same handlers. The new one
				// takes this document.
				if (saveSampleWorker.IsBusy)
				{
					saveSampleWorker = new BackgroundWorker();
					saveSampleWorker.DoWork += new DoWorkEventHandler(SaveSampleWorker_DoWork);
					saveSampleWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SaveSampleWorker_RunWorkerCompleted);
				}
				saveSampleWorker.RunWorkerAsync(e);
			}
		}

		private void Session_DocumentError(DocumentEventArgs e)
		{
			// The document's own error text is both logged and shown in the status bar.
			string message = e.Document.DocumentInfo.DocumentError;
			Log.Error(message);
			StatusLabel.Text = message;
		}

		/// <summary>
		/// The flip dialog is created on first use and reused afterwards. ShowDialog blocks this
		/// handler until the dialog closes or is hidden by DocumentComplete or
		/// ReaderDocumentInserted.
		/// </summary>
		private void Session_DocumentFlip(MiteTiaSessionEventArgs e)
		{
			if (m_DocumentFlip == null)
			{
				m_DocumentFlip = new DocumentFlip();
				m_DocumentFlip.DocumentFlipContinue += new EventHandler(DocumentFlip_DocumentFlipContinue);
				m_DocumentFlip.DocumentFlipCanceled += new EventHandler(DocumentFlip_DocumentFlipCanceled);
			}

			m_DocumentFlip.ShowDialog();
		}

		private void Session_DocumentNew(DocumentEventArgs e)
		{
			StatusLabel.Text = Properties.Resources.DocumentNew;
			// The reader that produced the new document becomes the Ctrl+T target.
			SetTriggerReader(e.Document.DocumentInfo.ReaderInfo.DeviceName);
		}

		private void Session_PlatformError(PlatformErrorEventArgs e)
		{
			// A null ErrorInfo falls back to a resource message.
			string message = e.ErrorInfo == null ? Properties.Resources.PlatformError : e.ErrorInfo.Message;
			Log.Error(message);
			StatusLabel.Text = message;
		}

		private void Session_PlatformStatusChanged(PlatformStatusEventArgs e)
		{
			// Each state sets the status text, the connection label and which menus are enabled.
			// Only Ready enables triggering, detect, duplex and auto-trigger, and it fills the
			// reader menu. The check marks after the switch are read back from the session for
			// every state.
			switch (e.NewPlatformStatus)
			{
				case PlatformState.ActivationRequired:
					StatusLabel.Text = "Activation Required";
					ConnectedLabel.Content = Properties.Resources.Disconnected;

					MenuAutoTrigger.IsEnabled = false;
					MenuCancel.IsEnabled = false;
					MenuDetect.IsEnabled = false;
					MenuDuplex.IsEnabled = false;
					MenuStop.IsEnabled = false;

					MenuTriggerFromSample.IsEnabled = false;
					MenuTriggerOnDevice.IsEnabled = false;

					ContextTriggerFromSample.IsEnabled = false;
					break;
				case PlatformState.Busy:
					StatusLabel.Text = "Busy";
					ConnectedLabel.Content = Properties.Resources.Connected;

					MenuAutoTrigger.IsEnabled = false;
					MenuCancel.IsEnabled = true;
					MenuDetect.IsEnabled = false;
					MenuDuplex.IsEnabled = false;
					MenuStop.IsEnabled = true;

					MenuTriggerFromSample.IsEnabled = false;
					MenuTriggerOnDevice.IsEnabled = false;

					ContextTriggerFromSample.IsEnabled = false;
					break;
				case PlatformState.Created:
					StatusLabel.Text = string.Empty;
					ConnectedLabel.Content = Properties.Resources.Disconnected;

					MenuAutoTrigger.IsEnabled = false;
					MenuCancel.IsEnabled = false;
					MenuDetect.IsEnabled = false;
					MenuDuplex.IsEnabled = false;
					MenuStop.IsEnabled = false;

					MenuTriggerFromSample.IsEnabled = false;
					MenuTriggerOnDevice.IsEnabled = false;

					ContextTriggerFromSample.IsEnabled = false;
					break;
				case PlatformState.Error:
					StatusLabel.Text = "Error";
					ConnectedLabel.Content = Properties.Resources.Connected;

					MenuAutoTrigger.IsEnabled = false;
					MenuCancel.IsEnabled = false;
					MenuDetect.IsEnabled = false;
					MenuDuplex.IsEnabled = false;
					MenuStop.IsEnabled = false;

					MenuTriggerFromSample.IsEnabled = false;
					MenuTriggerOnDevice.IsEnabled = false;

					ContextTriggerFromSample.IsEnabled = false;
					break;
				case PlatformState.Ready:
					// While a save is running, "Ready" does not replace "Collecting sample...".
					if (!saveSampleWorker.IsBusy)
					{
						StatusLabel.Text = "Ready";
					}
					ConnectedLabel.Content = Properties.Resources.Connected;

					MenuAutoTrigger.IsEnabled = true;
					MenuCancel.IsEnabled = false;
					MenuDetect.IsEnabled = true;
					MenuDuplex.IsEnabled = true;
					MenuStop.IsEnabled = true;

					MenuTriggerOnDevice.IsEnabled = true;

					// The reader menu is filled only while it is empty, so repeated Ready states
					// do not add duplicates. Emulator and message-queue device classes are left
					// out (case-insensitive). The entry that lands at index 0 gets Ctrl+T and
					// becomes the trigger target.
					if (MenuTriggerOnDevice.Items.Count == 0)
					{
						foreach (ReaderInfo reader in Session.GetActiveReaders())
						{
							if (string.Compare(reader.DeviceClass, "IdentifyEmulator", true) != 0 && string.Compare(reader.DeviceClass, "MessageQueueReader", true) != 0)
							{
								MenuItem newItem = new MenuItem();
								newItem.Header = reader.DeviceName;
								newItem.Tag = reader.DeviceName;
								newItem.Click += new RoutedEventHandler(Trigger_Click);

								if (MenuTriggerOnDevice.Items.Add(newItem) == 0)
								{
									newItem.InputGestureText = "Ctrl+T";
									TriggerOnDeviceReader = reader.DeviceName;
								}
							}
						}
					}

					// Triggering from a sample needs exactly one selected sample.
					ContextTriggerFromSample.IsEnabled = listSamples.SelectedItems.Count == 1 && Session.IsConnected;
					MenuTriggerFromSample.IsEnabled = listSamples.SelectedItems.Count == 1 && Session.IsConnected;
					break;
				case PlatformState.Starting:
					StatusLabel.Text = "Starting...";
					ConnectedLabel.Content = Properties.Resources.Disconnected;

					MenuAutoTrigger.IsEnabled = false;
					MenuCancel.IsEnabled = false;
					MenuDetect.IsEnabled = false;
					MenuDuplex.IsEnabled = false;
					MenuStop.IsEnabled = true;

					MenuTriggerFromSample.IsEnabled = false;
					MenuTriggerOnDevice.IsEnabled = false;

					ContextTriggerFromSample.IsEnabled = false;
					break;
				case PlatformState.Stopped:
					StatusLabel.Text = "Stopped";
					ConnectedLabel.Content = Properties.Resources.Disconnected;

					MenuAutoTrigger.IsEnabled = false;
					MenuCancel.IsEnabled = false;
					MenuDetect.IsEnabled = false;
					MenuDuplex.IsEnabled = false;
					MenuStop.IsEnabled = false;

					MenuTriggerFromSample.IsEnabled = false;
					MenuTriggerOnDevice.IsEnabled = false;

					ContextTriggerFromSample.IsEnabled = false;
					break;
				case PlatformState.Stopping:
					StatusLabel.Text = "Stopping...";
					ConnectedLabel.Content = Properties.Resources.Connected;

					MenuAutoTrigger.IsEnabled = false;
					MenuCancel.IsEnabled = false;
					MenuDetect.IsEnabled = false;
					MenuDuplex.IsEnabled = false;
					MenuStop.IsEnabled = false;

					MenuTriggerFromSample.IsEnabled = false;
					MenuTriggerOnDevice.IsEnabled = false;

					ContextTriggerFromSample.IsEnabled = false;
					break;
				default:
					StatusLabel.Text = string.Empty;
					ConnectedLabel.Content = string.Empty;

					MenuAutoTrigger.IsEnabled = false;
					MenuCancel.IsEnabled = false;
					MenuDetect.IsEnabled = false;
					MenuDuplex.IsEnabled = false;
					MenuStop.IsEnabled = false;

					MenuTriggerFromSample.IsEnabled = false;
					MenuTriggerOnDevice.IsEnabled = false;

					ContextTriggerFromSample.IsEnabled = false;
					break;
			}

			MenuAutoTrigger.IsChecked = Session.DocumentTriggerMode == DocumentTriggerType.Auto;

			MenuDetect.IsChecked = Session.DocumentDetectEnabled;

			DocumentTriggerModeLabel.Text = Session.DocumentTriggerMode == DocumentTriggerType.Auto ? Properties.Resources.AutoTrigger : Properties.Resources.ManualTrigger;

			MenuDuplex.IsChecked = Session.DuplexMode == DuplexModeType.On;
		}

		private void Session_ReaderDocumentInserted(MiteTiaSessionEventArgs e)
		{
			// In auto-trigger mode, inserting a document dismisses the flip prompt.
			if (m_DocumentFlip != null && Session.DocumentTriggerMode == DocumentTriggerType.Auto)
				m_DocumentFlip.Hide();
			StatusLabel.Text = Properties.Resources.DocumentInserted;
		}

		private void Session_ReaderDocumentMayBeRemoved(MiteTiaSessionEventArgs e)
		{
			StatusLabel.Text = Properties.Resources.DocumentMayBeRemoved;
		}

		private void Session_ReaderDocumentRemoved(MiteTiaSessionEventArgs e)
		{
			// Removal only clears the status text.
			StatusLabel.Text = string.Empty;
		}

		private void Session_ReaderStatusChanged(ReaderStatusEventArgs e)
		{
			string name = e.ReaderInfo.DeviceName;

			// Available removes the reader's menu entry. Active and Jammed find the entry or add
			// it, and enable it only when Active. Jammed also offers a device reset. Other
			// statuses change nothing.
			switch (e.ReaderStatus)
			{
				case ReaderStatus.Available:
					{
						MenuItem found = MenuTriggerOnDevice.Items.Cast<MenuItem>().FirstOrDefault(it => (it.Tag as string) == name);
						if (found != null)
						{
							MenuTriggerOnDevice.Items.Remove(found);

							// If the removed entry held Ctrl+T and entries remain, the first
							// remaining entry takes over the gesture and the trigger target.
							if (!string.IsNullOrEmpty(found.InputGestureText) && MenuTriggerOnDevice.Items.Count > 0)
							{
								(MenuTriggerOnDevice.Items[0] as MenuItem).InputGestureText = "Ctrl+T";
								TriggerOnDeviceReader = (MenuTriggerOnDevice.Items[0] as MenuItem).Tag as string;
							}
						}
					}
					break;
				case ReaderStatus.Active:
				case ReaderStatus.Jammed:
					{
						MenuItem menu = null;

						// The existing entry is matched by its Header; Header and Tag are both set
						// to the device name.
						if (MenuTriggerOnDevice.Items.OfType<MenuItem>().Where(i => name.CompareTo(i.Header) == 0).Count() > 0)
						{
							menu = MenuTriggerOnDevice.Items.OfType<MenuItem>().Where(i => name.CompareTo(i.Header) == 0).FirstOrDefault();
						}
						else if (string.Compare(e.ReaderInfo.DeviceClass, "IdentifyEmulator", true) != 0 && string.Compare(e.ReaderInfo.DeviceClass, "MessageQueueReader", true) != 0)
						{
							menu = new MenuItem();
							menu.Header = name;
							menu.Tag = name;
							menu.Click += new RoutedEventHandler(Trigger_Click);

							MenuTriggerOnDevice.Items.Add(menu);

							// An entry added to an empty menu becomes the Ctrl+T target.
							if (MenuTriggerOnDevice.Items.Count == 1)
							{
								menu.InputGestureText = "Ctrl+T";
								TriggerOnDeviceReader = name;
							}
						}

						if (menu != null)
						{
							menu.IsEnabled = e.ReaderStatus == ReaderStatus.Active;
						}

						// On Yes, the reset runs synchronously inside this event handler.
						if (e.ReaderStatus == ReaderStatus.Jammed && MessageBox.Show(string.Format("Reader {0} may be jammed. Would you like to attempt to reset the device?", name), "Reader Jammed", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
						{
							Session.ResetDevice(name);
						}
					}
					break;
			}
		}

		private void AboutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			About about = new About();
			about.ShowDialog();
		}

		private void AutoTriggerCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// The label changes at once from the menu state. The flag is passed as the work item's
			// state so the thread-pool code never reads the control.
			DocumentTriggerModeLabel.Text = MenuAutoTrigger.IsChecked ? Properties.Resources.AutoTrigger : Properties.Resources.ManualTrigger;

			ThreadPool.QueueUserWorkItem(delegate(object _target)
			{
				bool auto = (bool)_target;
				try
				{
					Session.DocumentTriggerMode = auto ? DocumentTriggerType.Auto : DocumentTriggerType.Manual;
				}
				catch (Exception ex)
				{
					Log.Error(ex);
				}
			}, MenuAutoTrigger.IsChecked);
		}

		private void CancelCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					Session.CancelDocument();
				}
				catch (Exception ex)
				{
					Log.Error(ex);
				}
			});
		}

		private void CollapseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
		}

		private void DeleteCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			var sample = listSamples.SelectedItem as DocumentSampleView;
			// The confirmation defaults to No. The entry leaves the list on the UI thread first,
			// and the view's Delete then runs on a thread-pool thread.
			if (sample != null && MessageBox.Show(string.Format("{0}\n{1}", Properties.Resources.DeleteCaption, sample.DisplayString), Properties.Resources.DeleteWindowTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
			{
				Samples.Remove(sample);
				ThreadPool.QueueUserWorkItem(delegate (object _target)
				{
					(_target as DocumentSampleView).Delete();
				}, sample);
			}
		}

		private void DetectCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					// Toggles the session's current value, not the menu check state.
					Session.DocumentDetectEnabled = !Session.DocumentDetectEnabled;
				}
				catch (Exception ex)
				{
					Log.Error(ex);
				}
			});
		}

		private void DuplexCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Unlike the other device commands, this one sets duplex mode synchronously on the UI
			// thread.
			Session.DuplexMode = MenuDuplex.IsChecked ? DuplexModeType.On : DuplexModeType.Off;
		}

		private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Application.Current.Shutdown();
		}

		private void ExpandCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
		}

		private void FilterCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			FilterWindow filter = new FilterWindow();
			bool? result = filter.ShowDialog();
			// The Filtered label is refreshed only when the dialog returns true.
			if (result == true)
			{
				UpdateFilteredButton();
			}
		}

		private void ImportCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			openFileDialog.Multiselect = false;
			openFileDialog.Title = Properties.Resources.TitleImportSample;
			if (Forms.DialogResult.OK == openFileDialog.ShowDialog())
			{
				// Files whose path starts with the samples folder path (case-sensitive prefix
				// match) are rejected as already imported.
				if (openFileDialog.FileName.StartsWith(Properties.Settings.Default.SamplesDirectory))
				{
					MessageBox.Show(Properties.Resources.ErrorAlreadyImported, Properties.Resources.TitleImportSample, MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				// Clearing the selection clears the shown tabs before the import worker starts.
				listSamples.SelectedItem = null;

				BackgroundWorker openWorker = new BackgroundWorker();
				openWorker.DoWork += new DoWorkEventHandler(ImportWorker_DoWork);
				openWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ImportWorker_RunWorkerCompleted);
				openWorker.RunWorkerAsync(openFileDialog.FileName);
			}
		}

		private void OpenCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			openFileDialog.Multiselect = false;
			if (Forms.DialogResult.OK == openFileDialog.ShowDialog())
			{
				// Clearing the selection first means the list does not appear to own the opened
				// file, which is displayed without being added.
				listSamples.SelectedItem = null;

				BackgroundWorker openWorker = new BackgroundWorker();
				openWorker.DoWork += new DoWorkEventHandler(OpenWorker_DoWork);
				openWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OpenWorker_RunWorkerCompleted);
				openWorker.RunWorkerAsync(openFileDialog.FileName);
			}
		}
		
		private void OpenFolderCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			var sample = listSamples.SelectedItem as DocumentSampleView;
			if (sample != null)
			{
				// Loads the sample only to get its Source path. Explorer's /select option opens
				// the folder with that file highlighted, and the sample is disposed afterwards.
				using (IDocumentSample source = DocumentSampleManager.Load(sample.Sample.Source))
				{
					try
					{
						System.Diagnostics.Process.Start("explorer.exe", string.Format("/select,{0}", source.Source));
					}
					catch (Exception ex)
					{
						Log.Warning(ex,"OpenFolderCommand_Executed");
					}
				}
			}
		}

		private void OptionsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Options options = new Options();
			options.ShowDialog();

			// Refreshed after the modal dialog because UseSmtp may have changed there.
			ContextMenuSend.Visibility = Properties.Settings.Default.UseSmtp ? Visibility.Visible : Visibility.Collapsed;
		}
		
		private void PrintCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			var sample = listSamples.SelectedItem as DocumentSampleView;
			if (sample != null)
			{
				// The sample stays open for as long as the print dialog runs, because ShowDialog
				// blocks until the dialog closes.
				using (IDocumentSample source = DocumentSampleManager.Load(sample.Sample.Source))
				{
					Print print = new Print { Sample = source };
					print.ShowDialog();
				}
			}
		}
		
		private void RefreshCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// listSamples stays bound to Samples, so the rescan refills the same collection.
			Samples.Clear();

			InitializeSampleList();
		}

		private void RestartCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					Session.RestartService();
				}
				catch (Exception ex)
				{
					Log.Error(ex);
				}
			});
		}
		
		private void SendCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			var sample = listSamples.SelectedItem as DocumentSampleView;
			if (sample != null)
			{
				// Runs on a thread-pool thread with the selected view as state. Failures are
				// logged and shown in a message box.
				ThreadPool.QueueUserWorkItem(delegate (object _target)
				{
					DocumentSampleView _sample = _target as DocumentSampleView;
					try
					{
						string host = Properties.Settings.Default.SmtpHost;
						int port = Properties.Settings.Default.SmtpPort;
						string from = Properties.Settings.Default.SmtpFrom;
						string to = "samples@collector.example";

						// Used only to decode the stored SMTP password.
						EnDeCoder decoder = new EnDeCoder();


						using (MemoryStream stream = new MemoryStream())
						{
							// Serializes into memory while holding a lock on the view object.
							lock (_sample)
							{
								_sample.Save(stream);
							}
							// Rewinds the stream so the attachment reads it from the start.
							stream.Position = 0;

							System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient(host, port);
							// Credentials are set only when the logon setting is on; otherwise the
							// client sends without them.
							if (Properties.Settings.Default.SmtpUseLogon)
							{
								string username = Properties.Settings.Default.SmtpUsername;
								string password = decoder.DecodeString(Properties.Settings.Default.SmtpPassword);
								smtp.Credentials = new System.Net.NetworkCredential(username, password);
							}

							string subject = _sample.Sample.SampleName;
							using (System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage(from, to, subject, null))
							{
								// The attachment is named after SampleName, so "X" becomes
								// "X.sample".
								string attachName = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.sample", _sample.Sample.SampleName);

								System.Net.Mail.Attachment attach = new System.Net.Mail.Attachment(stream, attachName);
								message.Attachments.Add(attach);

								smtp.Send(message);
							}
						}
					}
					catch (Exception ex)
					{
						Log.Error(ex);
						MessageBox.Show(Properties.Resources.ErrorSendSample, Properties.Resources.TitleSendSample, MessageBoxButton.OK, MessageBoxImage.Error);
					}

				}, sample);
			}
		}

		private void StopCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					Session.StopService();
				}
				catch (Exception ex)
				{
					Log.Error(ex);
				}
			});
		}

		private void Trigger_Click(object sender, RoutedEventArgs e)
		{
			// The clicked entry becomes the Ctrl+T target, and then that reader is triggered.
			string name = (sender as MenuItem).Tag as string;
			
			SetTriggerReader(name);
			
			if (!string.IsNullOrEmpty(TriggerOnDeviceReader))
			{
				TriggerOnDevice(TriggerOnDeviceReader);
			}
		}

		private void TriggerFromSampleCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			var sample = listSamples.SelectedItem as DocumentSampleView;
			if (sample != null)
			{
				ThreadPool.QueueUserWorkItem(delegate(object _s)
				{
					try
					{
						DocumentSampleView _sample = _s as DocumentSampleView;
						// .sample files are streamed straight into the session. Other formats are
						// loaded, written again with Save into memory, and that buffer is sent.
						if (_sample.Sample.Source.EndsWith(".sample"))
						{
							using (Stream stream = new FileStream(_sample.Sample.Source, FileMode.Open, FileAccess.Read, FileShare.Read))
							{
								Session.TriggerNewDocumentFromSample(stream);
							}
						}
						else
						{
							byte[] buffer = null;
							using (MemoryStream source = new MemoryStream())
							{
								DocumentSampleManager.Load(_sample.Sample.Source).Save(source);
								buffer = source.ToArray();
							}
							if (buffer != null)
							{
								using (MemoryStream target = new MemoryStream(buffer))
								{
									Session.TriggerNewDocumentFromSample(target);
								}
							}
						}
					}
					catch (Exception ex)
					{
						Log.Error(ex);
					}
				}, sample);
			}
		}

		private void TriggerOnDeviceCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Does nothing until a trigger reader is known.
			if (!string.IsNullOrEmpty(TriggerOnDeviceReader))
			{
				TriggerOnDevice(TriggerOnDeviceReader);
			}
		}

		private void SetTriggerReader(string name)
		{
			// Moves the Ctrl+T label to the entry whose Tag matches and clears it on all others. A
			// name with no menu entry, such as a filtered-out emulator from DocumentNew, still
			// becomes the target but shows no gesture.
			TriggerOnDeviceReader = name;
			foreach (MenuItem menu in MenuTriggerOnDevice.Items)
			{
				menu.InputGestureText = (menu.Tag as string == TriggerOnDeviceReader) ? "Ctrl+T" : string.Empty;
			}
		}

		private void TriggerOnDevice(string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				// Runs on a thread-pool thread with the reader name as state. Failures are only
				// logged.
				ThreadPool.QueueUserWorkItem(delegate(object _target)
				{
					try
					{
						string reader = _target as string;
						Session.TriggerNewDocumentOnDevice(reader);
					}
					catch (Exception ex)
					{
						Log.Error(ex);
					}
				}, name);
			}
		}
		
		private void UploadCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (!string.IsNullOrEmpty(UploadWorkingDirectory))
			{
				var sample = listSamples.SelectedItem as DocumentSampleView;
				if (sample != null)
				{
					ThreadPool.QueueUserWorkItem(delegate (object _target)
					{
						DocumentSampleView _sample = _target as DocumentSampleView;
						// Each upload gets a new GUID in its file name, so repeated uploads of the
						// same sample make separate files such as "Passport {guid}.sample".
						string path = Path.Combine(UploadWorkingDirectory, string.Format(CultureInfo.InvariantCulture, "{0} {{{1}}}.sample", _sample.Sample.DocumentType, Guid.NewGuid()));
						try
						{
							using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
							{
								_sample.Save(fs);
							}
						}
						catch (Exception ex)
						{
							Log.Error(ex);
						}
					}, sample);
				}
			}
		}
		
		/// <summary>
		/// With the filter off, every document is collected. With it on, the result is true when
		/// any enabled rule matches; the rating rules count only when SamplesUseRating is also on.
		/// Example: filter on and CollectUnknown on with ClassName "Unknown" gives true whatever
		/// the rating. With no rule enabled, nothing is collected.
		/// </summary>
		private bool ShouldCollectSample(Document document)
		{
			bool result = false;
			if (Properties.Settings.Default.SamplesUseFilter)
			{
				if (Properties.Settings.Default.SamplesCollectUnknown && "Unknown" == document.DocumentInfo.ClassName)
				{
					result = true;
				}

				if (Properties.Settings.Default.SamplesCollectUntrained && document.DocumentInfo.IsGenericType)
				{
					result = true;
				}
				
				if (Properties.Settings.Default.SamplesUseRating)
				{
					if (Properties.Settings.Default.SamplesCollectPassed && document.DocumentInfo.Result == AuthenticationResult.Passed)
					{
						result = true;
					}

					if (Properties.Settings.Default.SamplesCollectAttention && document.DocumentInfo.Result == AuthenticationResult.Attention)
					{
						result = true;
					}

					if (Properties.Settings.Default.SamplesCollectCaution && document.DocumentInfo.Result == AuthenticationResult.Caution)
					{
						result = true;
					}

					if (Properties.Settings.Default.SamplesCollectSuspect && document.DocumentInfo.Result == AuthenticationResult.Suspect)
					{
						result = true;
					}
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		private void UpdateFilteredButton()
		{
			bool useFilter = Properties.Settings.Default.SamplesUseFilter;

			Filtered.Content = useFilter ? Properties.Resources.Filtered : Properties.Resources.Unfiltered;
			// Red text marks that the collection filter is active.
			Filtered.Foreground = new SolidColorBrush(useFilter ? Colors.Red : Colors.Black);
		}
	}
}
