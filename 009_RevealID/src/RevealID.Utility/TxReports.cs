using System;
using System.IO;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using log4net;

namespace RevealID.Utility
{
    internal class TxReports
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(TxReports));

        /// <summary>
        /// Private constructor to prevent instances of <see cref="TxReports"/>.
        /// </summary>
        private TxReports()
        {
        }

        /// <summary>
        /// Saves a transaction report for a document.
        /// </summary>
        /// <param name="document">The document for which to save the report.</param>
        /// <param name="version">An instance of <see cref="Version"/> containing the application's version.</param>
        /// <param name="pathFound">Whether or not the path is found or if it is invalid.</param>
        /// <returns>True if the report was saved;  false otherwise.</returns>
        public static bool SaveReport(Document document, Version version, out bool pathFound)
        {
            bool result = false;
            pathFound = true;

            try
            {
                // Trimming keeps stray whitespace in the setting out of the directory path.
                string path = Settings.Default.TxReportsPath.Trim();
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                string name = string.IsNullOrEmpty(document.DocumentInfo.Issue) ? document.DocumentInfo.Name : string.Format("{0} ({1})", document.DocumentInfo.Name, document.DocumentInfo.Issue);
                // Doubled braces produce literal braces, e.g. "Name (Issue) {Id}". The Id keeps
                // the file names of different documents distinct.
                string file = string.Format("{0} {{{1}}}", name, document.DocumentInfo.Id);
            	string fullPath = Path.Combine(path, string.Format("{0}.pdf", file));

                // An existing report is never overwritten. In that case nothing is written and the
                // method returns false.
                if (document != null && !File.Exists(fullPath))
                {
                    using (DocumentReport report = new DocumentReport(document, version))
                    {
                        report.Run(true);

                        using (DataDynamics.ActiveReports.Export.Pdf.PdfExport pdfExport = new DataDynamics.ActiveReports.Export.Pdf.PdfExport())
                        {
                            // CreateNew throws IOException if the file appeared after the check
                            // above. That exception is logged and the result stays false.
                            using (FileStream fs = File.Open(fullPath, FileMode.CreateNew))
                            {
                                pdfExport.Export(report.Document, fs);
                                // The result is set only after Export returns without throwing.
                                result = true;
                            }
                        }
                    }
                }
            }
            catch (DirectoryNotFoundException ex)
            {
                // DirectoryNotFoundException derives from IOException, so this handler must stay
                // ahead of it. It is the only failure that sets pathFound to false.
                _log.Warn("TxtReports.SaveReport", ex);
                pathFound = false;
            }
            catch (IOException ex)
            {
                _log.Warn("TxtReports.SaveReport", ex);
            }
            catch (Exception ex)
            {
                _log.Warn("TxReports.SaveReport", ex);
            }
            return result;
        }

        /// <summary>
        /// Saves a transaction report for a document, if the settings allow saving.
        /// </summary>
        /// <param name="document">The <see cref="Document"/> for which to save the report.</param>
        /// <param name="version">An instance of System.Version containing the application's version.</param>
        /// <param name="saveResult">False if the directory could not be found; true otherwise</param>
        /// <returns>True if the report was saved;  false otherwise.</returns>
        public static bool TrySaveReport(Document document, Version version, out bool saveResult)
        {
            bool result = false;
            // saveResult stays true when the settings skip saving or an exception is caught here.
            saveResult = true;

            try
            {
                // Any single enabled rule is enough. Failed results also need TxReportsWithResult,
                // and the "Unknown" test is an ordinal, case-sensitive comparison.
                if (
                    Settings.Default.TxReportsAll ||
                    (Settings.Default.TxReportsUnknown && "Unknown" == document.DocumentInfo.ClassName) ||
                    (Settings.Default.TxReportsGeneric && document.DocumentInfo.IsGenericType) ||
                    (Settings.Default.TxReportsWithResult && Settings.Default.TxReportsWithFailed && AuthenticationResult.Failed == document.DocumentInfo.Result) ||
                    (Settings.Default.TxReportsWithAttention && AuthenticationResult.Caution == document.DocumentInfo.Result) ||
                    (Settings.Default.TxReportsWithPassed && document.DocumentInfo.Result == AuthenticationResult.Passed))
                {
                    result = SaveReport(document, version, out saveResult);
                }
            }
            catch (Exception ex)
            {
                _log.Warn("TxReports.TrySaveReport", ex);
            }
            return result;
        }
    }
}
