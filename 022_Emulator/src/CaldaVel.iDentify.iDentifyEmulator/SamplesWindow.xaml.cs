/*
 * Lets the user browse a samples directory, tick samples and save that choice. Window_Loaded
 * starts a first background worker that reads the saved selection and walks the directory tree for
 * candidates; its completion handler, back on the UI thread, starts a second worker that loads
 * each candidate and reports progress. The final handler builds sorted views, pre-checking those
 * whose Source matches the saved selection. On OK the checked samples are stored in
 * SelectedSamples and written to the same file that Utility.LoadSelectedSamples reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Input;
using CaldaVel.MiteTia.Common;
using CaldaVel.iDentify.iDentifyEmulator.Properties;
using CaldaVel.Common;
using System.Windows.Controls;

namespace CaldaVel.iDentify.iDentifyEmulator
{
	public partial class SamplesWindow : Window
	{
		/// <summary>
		/// Views bound to SampleList; it is replaced by a new sorted list once loading finishes, so
		/// the select-all and clear-all buttons see nothing until then.
		/// </summary>
		private IList<DocumentSampleView> Samples = new List<DocumentSampleView>();

		/// <summary>
		/// The item highlighted in the list when OK was pressed; it stays null if nothing was
		/// highlighted.
		/// </summary>
		public IDocumentSampleHeader SelectedSample
		{
			get;
			private set;
		}

		/// <summary>
		/// Set off the UI thread by the first worker and read by later handlers to pre-check
		/// samples, so those handlers rely on the first worker having finished.
		/// </summary>
		public IList<IDocumentSampleHeader> SelectedSamples
		{
			get;
			private set;
		}

        public SamplesWindow()
        {
            InitializeComponent();
        }

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			SamplesDirectory.Content = Settings.Default.EmulatorSamplesDirectory;
			SamplesDirectory.ToolTip = Settings.Default.EmulatorSamplesDirectory;

			// The wait cursor is reset only in InitWorker_RunWorkerCompleted, after both workers
			// have run.
			Cursor = Cursors.Wait;

			BackgroundWorker loadWorker = new BackgroundWorker();
			loadWorker.DoWork += LoadWorker_DoWork;
			loadWorker.RunWorkerCompleted += LoadWorker_RunWorkerCompleted;
			loadWorker.RunWorkerAsync();
		}

		private void LoadWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			SelectedSamples = Utility.LoadSelectedSamples();

			string rootPath = Settings.Default.EmulatorSamplesDirectory;

			ICollection<string> sampleCandidates = LocateSampleCandidates(rootPath);

			e.Result = sampleCandidates;
		}


		private void LoadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			ICollection<string> sampleCandidates = e.Result as ICollection<string>;

			// With 40 candidates the maximum is 40, and each processed candidate raises the value
			// by one, from 1 to 40.
			ProgressBar.Maximum = sampleCandidates.Count;
			ProgressBar.Visibility = Visibility.Visible;

			BackgroundWorker initWorker = new BackgroundWorker() {WorkerReportsProgress = true};
			initWorker.DoWork += InitWorker_DoWork;
			initWorker.ProgressChanged += InitWorker_ProgressChanged;
			initWorker.RunWorkerCompleted += InitWorker_RunWorkerCompleted;
			initWorker.RunWorkerAsync(sampleCandidates);
		}

		/// <summary>
		/// A directory becomes a candidate when it directly holds sample.xml or a file with one of
		/// the listed extensions. Every other file becomes its own candidate, and subdirectories
		/// other than ".svn" are searched recursively. For A holding sample.xml, notes.txt and
		/// subfolder B with x.jpg, the result is A, A\notes.txt, A\B. Any exception ends the search
		/// at that level and returns what was gathered so far.
		/// </summary>
		private ICollection<string> LocateSampleCandidates(string path)
		{
			ICollection<string> sampleCandidates = new List<string>();

			try
			{
				DirectoryInfo dir = new DirectoryInfo(path);

				if (dir.Exists)
				{
					FileInfo[] files = dir.GetFiles();

					if (files.Where(it => it.Name.Equals("sample.xml", StringComparison.InvariantCultureIgnoreCase)
										 || it.Name.EndsWith(".dat", StringComparison.InvariantCultureIgnoreCase)
										 || it.Name.EndsWith(".bmp", StringComparison.InvariantCultureIgnoreCase)
										 || it.Name.EndsWith(".jp2", StringComparison.InvariantCultureIgnoreCase)
										 || it.Name.EndsWith(".jpg", StringComparison.InvariantCultureIgnoreCase)
										 || it.Name.EndsWith(".jpeg", StringComparison.InvariantCultureIgnoreCase)
										 || it.Name.EndsWith(".png", StringComparison.InvariantCultureIgnoreCase)
                                         || it.Name.EndsWith(".wdp", StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
					{
						sampleCandidates.Add(dir.FullName);
					}

					// These files are kept so the second worker can check their leading bytes and
					// treat matching ones as single-file samples.
					foreach (FileInfo fi in files.Where(it => !it.Name.Equals("sample.xml", StringComparison.InvariantCultureIgnoreCase)
															 && !it.Name.EndsWith(".dat", StringComparison.InvariantCultureIgnoreCase)
															 && !it.Name.EndsWith(".bmp", StringComparison.InvariantCultureIgnoreCase)
															 && !it.Name.EndsWith(".jp2", StringComparison.InvariantCultureIgnoreCase)
															 && !it.Name.EndsWith(".jpg", StringComparison.InvariantCultureIgnoreCase)
															 && !it.Name.EndsWith(".jpeg", StringComparison.InvariantCultureIgnoreCase)
															 && !it.Name.EndsWith(".png", StringComparison.InvariantCultureIgnoreCase)
                                                             && !it.Name.EndsWith(".wdp", StringComparison.InvariantCultureIgnoreCase)).ToArray())
					{
						sampleCandidates.Add(fi.FullName);
					}

					foreach (DirectoryInfo subdir in dir.GetDirectories())
					{
						if (subdir.Name != ".svn")
						{
							foreach (string subsubdir in LocateSampleCandidates(subdir.FullName))
							{
								sampleCandidates.Add(subsubdir);
							}
						}
					}
				}
			}
			catch
			{
			}

			return sampleCandidates;
		}

		/// <summary>
		/// Entries are ordered by SampleName, or by DocumentType when the name is empty. Failures
		/// to create the folder or write the file are logged, not thrown.
		/// </summary>
		private void SaveSelectedSamples(ICollection<IDocumentSampleHeader> checkedSamples)
		{
			XDocument xDoc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"),
										   new XElement("samples"));

			foreach (IDocumentSampleHeader sample in checkedSamples.OrderBy(s => string.IsNullOrEmpty(s.SampleName) ? s.DocumentType : s.SampleName))
			{
				xDoc.Root.Add(new XElement("sample", sample.Source));
			}

			try
			{
				string dirPath = AbsolutePath.GetAbsolutePath("[CommonApplicationData]\\CaldaVel\\MiteTia\\devices\\i-DentifyEmulator");

				if (!Directory.Exists(dirPath))
				{
					Directory.CreateDirectory(dirPath);
				}

				string filePath = Path.Combine(dirPath, "SelectedSamples.ats");

				Utility.WriteXml(xDoc, filePath);
			}
			catch (Exception exception)
			{
				Log.Error(exception);
			}
		}

		/// <summary>
		/// Directories are checked again for sample files before loading. Plain files are loaded
		/// only when their first eight bytes equal the fixed signature. A candidate that fails or
		/// does not qualify is skipped, but progress is still reported with a null sample so the
		/// bar keeps pace.
		/// </summary>
		private void InitWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			ICollection<string> sampleCandidates = e.Argument as ICollection<string>;
			ICollection<IDocumentSampleHeader> samples = new List<IDocumentSampleHeader>();

			int item = 0;
			foreach (string sampleCandidate in sampleCandidates)
			{
				IDocumentSampleHeader sample = null;

				try
				{
					if ((File.GetAttributes(sampleCandidate) & FileAttributes.Directory) == FileAttributes.Directory)
					{
						if (new DirectoryInfo(sampleCandidate).GetFiles().Where(it =>   it.Name.Equals("sample.xml", StringComparison.InvariantCultureIgnoreCase)
																					 || it.Name.EndsWith(".dat", StringComparison.InvariantCultureIgnoreCase)
																					 || it.Name.EndsWith(".bmp", StringComparison.InvariantCultureIgnoreCase)
																					 || it.Name.EndsWith(".jp2", StringComparison.InvariantCultureIgnoreCase)
																					 || it.Name.EndsWith(".jpg", StringComparison.InvariantCultureIgnoreCase)
																					 || it.Name.EndsWith(".jpeg", StringComparison.InvariantCultureIgnoreCase)
																					 || it.Name.EndsWith(".png", StringComparison.InvariantCultureIgnoreCase)
                                                                                     || it.Name.EndsWith(".wdp", StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
						{
							sample = DocumentSampleHeaderManager.Load(sampleCandidate);

							samples.Add(sample);
						}
					}
					else
					{
						// Opened read-only with FileShare.Read, so the check works while another
						// reader has the file open.
						using (FileStream fs = new FileStream(sampleCandidate, FileMode.Open, FileAccess.Read, FileShare.Read))
						{
							BinaryReader br = new BinaryReader(fs);

							byte[] expectedBytes = new byte[]{ 0x84, 0xBC, 0x00, 0x00, 0x80, 0xC4, 0x7B, 0x9E };
							byte[] originalBytes = new byte[8];

							br.Read(originalBytes, 0, originalBytes.Length);

							if (originalBytes.SequenceEqual(expectedBytes))
							{
								sample = DocumentSampleHeaderManager.Load(sampleCandidate);

								samples.Add(sample);
							}
						}
					}
				}
				catch
				{
				}

				(sender as BackgroundWorker).ReportProgress(++item, sample);
			}

			// The result is sorted by SampleName, falling back to DocumentType, the same key used
			// when saving.
			e.Result = new List<IDocumentSampleHeader>(samples.OrderBy(s => string.IsNullOrEmpty(s.SampleName) ? s.DocumentType : s.SampleName));
		}

		private void InitWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// ProgressPercentage carries the count of processed candidates, not a percentage,
			// which matches the maximum set from the candidate count.
			ProgressBar.Value = e.ProgressPercentage;

			if (e.UserState is DocumentSample)
			{
				IDocumentSampleHeader sample = e.UserState as IDocumentSampleHeader;

				DocumentSampleView sampleView = new DocumentSampleView(sample);

				if (SelectedSamples.Where(it => it.Source == sample.Source).Count() > 0)
				{
					sampleView.IsChecked = true;
				}
			}
		}


		/// <summary>
		/// Runs on the UI thread, so the list, labels and cursor can be updated directly.
		/// </summary>
		private void InitWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			ICollection<IDocumentSampleHeader> samples = e.Result as ICollection<IDocumentSampleHeader>;
			ICollection<DocumentSampleView> sampleViews = new List<DocumentSampleView>();

			foreach (IDocumentSampleHeader sample in samples)
			{
				DocumentSampleView sampleView = new DocumentSampleView(sample);
				
				if (SelectedSamples.Where(it => it.Source == sample.Source).Count() > 0)
				{
					sampleView.IsChecked = true;
				}

				sampleViews.Add(sampleView);
			}

			lock (Samples)
			{
				// The views are sorted again, this time by DisplayString, which is the order the
				// user sees.
				Samples = sampleViews.OrderBy(sample => sample.DisplayString).ToList();
			}

			SampleCount.Content = string.Format(Properties.Resources.SampleCount, Samples.Count);

			SampleList.ItemsSource = Samples;

			ProgressBar.Visibility = Visibility.Hidden;
			ProgressBar.Value = 0;

			Cursor = Cursors.Arrow;
		}

		private void SelectAllButton_Click(object sender, RoutedEventArgs e)
		{
			foreach (DocumentSampleView sample in Samples)
			{
				sample.IsChecked = true;
			}
		}

		private void ClearAllButton_Click(object sender, RoutedEventArgs e)
		{
			foreach (DocumentSampleView sample in Samples)
			{
				sample.IsChecked = false;
			}
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			// Only the highlighted row sets SelectedSample; ticking a check box alone leaves it
			// unchanged.
			if (SampleList.SelectedItem != null)
			{
				SelectedSample = (SampleList.SelectedItem as DocumentSampleView).Sample;
			}

            ICollection<IDocumentSampleHeader> checkedSamples = new List<IDocumentSampleHeader>();

			foreach (DocumentSampleView sample in Samples.OrderBy(s => s.DisplayString))
			{
				if (sample.IsChecked)
				{
					checkedSamples.Add(sample.Sample);
				}
			}

			// The in-memory selection is replaced before saving, so it matches what was written
			// even if logging swallows a write failure.
			SelectedSamples = new List<IDocumentSampleHeader>(checkedSamples);

			SaveSelectedSamples(SelectedSamples);

			DialogResult = true;
		}     
	}
}
