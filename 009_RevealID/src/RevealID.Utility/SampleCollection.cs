using System;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System.IO;
using log4net;

namespace RevealID.Utility
{
    /// <summary>
    /// Holds only static members; the private constructor keeps it from being instantiated.
    /// </summary>
    internal class SampleCollection
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(SampleCollection));

        /// <summary>
        /// Private constructor to prevent instances of <see cref="SampleCollection"/>.
        /// </summary>
        private SampleCollection()
        {
        }

        /// <summary>
        /// Saves a document as a file for sample collection.
        /// </summary>
        /// <param name="document">The <see cref="Document"/> instance to save as a file.</param>
        /// <param name="pathFound">Whether or not the path is found or if it is invalid.</param>
        /// <returns>True if the sample was saved; false otherwise.</returns>
        public static bool CollectSample(Document document, out bool pathFound)
        {
            bool result = false;
            // pathFound becomes false only when a DirectoryNotFoundException is caught, so a
            // skipped save or any other failure still reports the path as found.
            pathFound = true;

            try
            {
                if (document.IsSampleAvailable)
                {
                    // Surrounding whitespace in the configured path is removed before the folder
                    // is checked or created.
                    string path = Settings.Default.SampleCollectionPath.Trim();
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    string name = string.IsNullOrEmpty(document.DocumentInfo.Issue) ? document.DocumentInfo.Name : string.Format("{0} ({1})", document.DocumentInfo.Name, document.DocumentInfo.Issue);
                    // The doubled braces emit literal braces around the Id, e.g. Name "X", Issue
                    // "B", Id "42" gives "X (B) {42}.sample".
                    string file = string.Format("{0} {{{1}}}.sample", name, document.DocumentInfo.Id);
                    string fullPath = Path.Combine(path, file);

                    if (document != null && !File.Exists(fullPath))
                    {
                        // CreateNew throws IOException if the file appears after the existence
                        // check; that is logged as a warning below and nothing is overwritten.
                        using (FileStream fs = File.Open(fullPath, FileMode.CreateNew))
                        {
                            document.SaveSample(fs, true);
                            result = true;
                        }
                    }
                }
            }
            catch (DirectoryNotFoundException ex)
            {
                // This handler must stay ahead of the IOException one, because
                // DirectoryNotFoundException derives from IOException.
                _log.Error("SampleCollection.CollectSample", ex);
                pathFound = false;
            }
            catch (IOException ex)
            {
                _log.Warn("SampleCollection.CollectSample", ex);
            }
            catch (Exception ex)
            {
                _log.Error("SampleCollection.CollectSample", ex);
            }
            return result;
        }

        /// <summary>
        /// Saves a document as a file for sample collection, if the settings allow it.
        /// </summary>
        /// <param name="document">The <see cref="Document"/> instance to save as a file.</param>
        /// <param name="saveResult">False if the directory could not be found; true otherwise</param>
        /// <returns>True if the sample was saved; false otherwise.</returns>
        public static bool TryCollectSample(Document document, out bool saveResult)
        {
            bool result = false;
            saveResult = true;

            try
            {
                if (document.IsSampleAvailable)
                {
                    // Any one matching setting is enough. Failed results need both
                    // SampleCollectionWithResult and SampleCollectionWithFailed, while Caution and
                    // Passed need only their own flag.
                    if (
                        Settings.Default.SampleCollectionAll ||
                        (Settings.Default.SampleCollectionUnknown && "Unknown" == document.DocumentInfo.ClassName) ||
                        (Settings.Default.SampleCollectionGeneric && document.DocumentInfo.IsGenericType) ||
                        (Settings.Default.SampleCollectionWithResult && Settings.Default.SampleCollectionWithFailed && AuthenticationResult.Failed == document.DocumentInfo.Result) ||
                        (Settings.Default.SampleCollectionWithAttention && AuthenticationResult.Caution == document.DocumentInfo.Result) ||
                        (Settings.Default.SampleCollectionWithPassed && document.DocumentInfo.Result == AuthenticationResult.Passed))
                    {
                        // CollectSample handles its own exceptions, so the catch below covers
                        // failures in the settings and document checks.
                        result = CollectSample(document, out saveResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("SampleCollection.TryCollectSample", ex);
            }
            return result;
        }

    }
}
