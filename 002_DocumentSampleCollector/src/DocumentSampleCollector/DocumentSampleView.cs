/*
 * Wraps a lightweight sample header for display in a bound list and acts on the sample's file or
 * folder on disk. The caption shown depends on SortBy, which code inside the assembly sets to
 * match the current grouping. Delete works on the header's Source path directly, while every Save
 * overload ends in Save(Stream), which loads the full sample from Source only at that point and
 * writes it out.
 */
using System;
using System.Globalization;
using System.IO;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;

namespace DocumentSampleCollector
{
    /// <summary>
    /// A data bound representation of a document sample header.
	/// The full sample is only loaded when it is saved.
    /// </summary>
    public sealed class DocumentSampleView
    {
        public DocumentSampleView(IDocumentSampleHeader sample)
        {
            Sample = sample;
        }

		public IDocumentSampleHeader Sample
		{
			get;
			private set;
		}

        public SortBy SortBy
        {
            get;
            internal set;
        }

		public string DocumentReader
        {
            get { return Sample.DocumentReader; }
        }

		public string DocumentType
        {
            get { return Sample.DocumentType; }
        }

        public DateTime Timestamp
        {
            get { return Sample.Timestamp; }
        }

        public string DisplayString
        {
            get
            {
                // The caption leaves out whichever field the list is grouped by: grouped by date
                // it shows type and reader, by type it shows timestamp and reader, and by reader
                // it shows type and timestamp. An empty type or reader is replaced by the Unknown
                // resource text.
                switch (SortBy)
                {
                    case SortBy.ByDate:
						return string.Format(CultureInfo.CurrentCulture, "{0} [{1}]", String.IsNullOrEmpty(Sample.DocumentType) ? Properties.Resources.Unknown : Sample.DocumentType, String.IsNullOrEmpty(Sample.DocumentReader) ? Properties.Resources.Unknown : Sample.DocumentReader);
                    case SortBy.ByDocumentType:
                        return string.Format(CultureInfo.CurrentCulture, "{0} [{1}]", Sample.Timestamp.ToString(CultureInfo.CurrentCulture), String.IsNullOrEmpty(Sample.DocumentReader) ? Properties.Resources.Unknown : Sample.DocumentReader);
                    case SortBy.ByReader:
                        return string.Format(CultureInfo.CurrentCulture, "{0} [{1}]", String.IsNullOrEmpty(Sample.DocumentType) ? Properties.Resources.Unknown : Sample.DocumentType, Sample.Timestamp.ToString(CultureInfo.CurrentCulture));
                    default:
                        return string.Empty;
                }
            }
        }

        public void Delete()
        {
            try
            {
				// Source can name a folder as well as a file, so the Directory attribute chooses
				// between a recursive folder delete and a single file delete.
				if ((File.GetAttributes(Sample.Source) & System.IO.FileAttributes.Directory) == FileAttributes.Directory)
				{
					Directory.Delete(Sample.Source, true);
				}
				else
				{
					File.Delete(Sample.Source);
				}
            }
            catch (Exception e)
            {
                // Failures are logged and shown in a message box that has Source as its caption;
                // nothing is rethrown to the caller.
                Log.Error(e);
                System.Windows.MessageBox.Show(Properties.Resources.ErrorDeleting, Sample.Source);
            }
        }

        /// <summary>
        /// Save the DocumentSample to a directory
        /// </summary>
        public void Save()
        {
            Save(Properties.Settings.Default.SamplesDirectory);
        }

        /// <summary>
        /// Save the DocumentSample to a specific path
        /// </summary>
        public void Save(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    // Create the directory if it doesn't exist
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    // Save the sample
					using (FileStream fileStream = new FileStream(System.IO.Path.Combine(path, Sample.SampleName), FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        // The file is named after SampleName inside path, and FileMode.Create
                        // overwrites an existing file of that name. Errors here, including those
                        // from loading the full sample, are caught and only logged.
                        Save(fileStream);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
            else
            {
                Log.Error("Save path '{0}' does not exist.", path);
            }
        }

		/// <summary>
		/// Save the DocumentSample to a stream.
		/// </summary>
        public void Save(Stream stream)
        {
			// Load the full sample and save it to the stream.
			IDocumentSample documentSample = DocumentSampleManager.Load(Sample.Source);
			documentSample.Save(stream);
            // The stream is flushed but not closed, because the caller owns it, as the using block
            // in Save(string) does.
            stream.Flush();
        }
    }
}
