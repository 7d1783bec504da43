/*
 * Keeps the current document, transaction, session and settings for the main window, and runs
 * history-database work and report output for it. A completed transaction bumps the stored
 * transaction count, saves the settings and is then written to history on a BackgroundWorker. When
 * the settings ask for it, old history is purged on a second worker at construction. Both workers'
 * completion handlers log failures and show them in a message box. SaveSample and SaveXactReport
 * write a document's sample and PDF report to files named by a TransactionReport and return a
 * status message rather than throwing.
 */
using System;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;

using System.IO;

using System.Windows.Forms;
using System.ComponentModel;

namespace UVTMain.Presenters
{
    public class MainPresenter : basePresenter
    {
        protected Document DOCUMENT;
        protected TransactionInfo TRANSACTION;

        /// <summary>
        /// BWxact writes completed transactions to history and BWDataMgmt purges old history. Both
        /// are created and wired in the parameterless constructor, which the other constructor
        /// chains to.
        /// </summary>
        private System.ComponentModel.BackgroundWorker BWxact;
        private System.ComponentModel.BackgroundWorker BWDataMgmt;


        public MainPresenter() { 
            BWxact = new System.ComponentModel.BackgroundWorker();
            BWxact.DoWork += BWxact_DoWork;
            BWxact.RunWorkerCompleted += BWxact_RunWorkerCompleted;

            BWDataMgmt = new System.ComponentModel.BackgroundWorker();
            BWDataMgmt.DoWork += BWDataMgmt_DoWork;
            BWDataMgmt.RunWorkerCompleted += BWDataMgmt_RunWorkerCompleted;
        }

        /// <summary>
        /// The presenter of the main window: starts with the current document, the session and the settings,
        /// and purges the history that is older than the settings keep.
        /// </summary>
        public MainPresenter(Document D, MiteTiaSession session, UVSettings settings) : this()
        {
            DOCUMENT = D;
            SESSION = session;
            SETTINGS = settings;
            // Works here because this() has already created and wired BWDataMgmt.
            PurgeHistoryData();
        }

        protected MiteTiaSession SESSION;
        protected UVSettings SETTINGS;


        public void SetCompletedDocument(Document D, TransactionInfo T)
        {
            DOCUMENT = D;
            TRANSACTION = T;

            try
            {
                //increment count transaction
                Program.SETTINGS.TransactionCount = Program.SETTINGS.TransactionCount + 1;
                // The count is read and saved through Program.SETTINGS, not the SETTINGS field. It
                // is bumped before the history write starts, so it rises even if that write later
                // fails.
                UVTMain.UVSettingMgr.Save(Program.SETTINGS);

                var _worker = BWxact;
                // RunWorkerAsync throws on a busy BackgroundWorker, so while BWxact is still
                // writing, a fresh worker with the same handlers takes this transaction.
                if (_worker.IsBusy)
                {
                    _worker = new System.ComponentModel.BackgroundWorker();
                    _worker.DoWork += BWxact_DoWork;
                    _worker.RunWorkerCompleted += BWxact_RunWorkerCompleted;
                }
                // The history level is captured now, so a settings change during the write does
                // not affect this transaction.
                _worker.RunWorkerAsync(new Tuple<Document, TransactionInfo, Enums.HistoryLevel>(D, T, Program.SETTINGS.transactionHistorySaveLevel));
            }
            catch (Exception e)
            {
                // Only failures in starting the work land here. Exceptions inside the worker reach
                // BWxact_RunWorkerCompleted instead.
                logger.Error(e, "Error writing transaction to history database : " + e.Message);
            }
        }

        public void PurgeHistoryData()
        {
            // Purging is opt-in. The range and its type come from Program.SETTINGS, and a missing
            // range is passed as 0.
            if (!Program.SETTINGS.doHistoryPurge) return;

            try
            {
                // There is no busy check here: a second call while a purge runs throws from
                // RunWorkerAsync, and the catch below logs it.
                BWDataMgmt.RunWorkerAsync(new Tuple<int,Enums.enumRangeType>((Program.SETTINGS.transactionHistoryRange ?? 0),Program.SETTINGS.transactionHistoryRangeType));
            }
            catch (Exception e)
            {
                logger.Error(e, "Error purging transaction history database : " + e.Message);
            }
        }

        #region BWxact
        private void BWxact_DoWork(object sender, DoWorkEventArgs e)
        {
            var _args = (Tuple<Document, TransactionInfo, Enums.HistoryLevel>)e.Argument;
            Enums.HistoryLevel _hLevel = _args.Item3;
            // Only the Detailed and Basic levels write anything; any other level reports success
            // without touching the database.
            if (_hLevel == Enums.HistoryLevel.Detailed  || _hLevel == Enums.HistoryLevel.Basic)
            {
                lock (BWxact) // one writer at a time: the history file is opened exclusively
                {
                    // The lock is taken on the BWxact field object, not on the running worker, so
                    // the extra workers made in SetCompletedDocument share it and write one at a
                    // time.
                    e.Result = UVDBMgr.InsertTransaction(_args.Item1, _args.Item2, _hLevel);
                }
            }
            else
            {
                e.Result = true;
            }
        }


        private void BWxact_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var statusMessage = string.Empty;
            // An exception thrown in DoWork arrives here as e.Error; on success the result is not
            // used.
            if (e.Error != null)
            {
                logger.Error(e.Error, "Error writing transaction to history database : " + e.Error.Message);
                MessageBox.Show(" There was an error writing transaction to history database : " + e.Error.Message + ". ", "Error", MessageBoxButtons.OK);
            }
        }

        #endregion

        #region BWDataMgmt
        private void BWDataMgmt_DoWork(object sender, DoWorkEventArgs e)
        {
            Tuple<int, Enums.enumRangeType> A = (Tuple<int, Enums.enumRangeType>)e.Argument;
            e.Result = UVDBMgr.PurgeTransactionData(A.Item1,A.Item2);
        }

        private void BWDataMgmt_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var statusMessage = string.Empty;
            if (e.Error != null)
            {
                logger.Error(e.Error, "Error purging transaction history database : " + e.Error.Message);
                MessageBox.Show(" There was an error purging transaction history database : " + e.Error.Message + ". ", "Error", MessageBoxButtons.OK);
            }
            else
            {
                // e.Result is read only when no error occurred, because reading it after a failed
                // DoWork throws. It is cast to int as the number purged.
                logger.Info(string.Format("{0} transactions purged by system.", ((int)e.Result).ToString()));
            }
        }

        #endregion



        public Document CurrentDocument
        {
            // Returns whatever the constructor or the latest SetCompletedDocument stored.
            get { return DOCUMENT; }
        }

        /// <summary>
        /// Writes the document's sample to a file under sampleSaveToPath, named by
        /// TransactionReport.CalculatedFileName. It returns a status message and turns errors into
        /// that message instead of throwing.
        /// </summary>
        public string SaveSample(Document D)
        {
            string sSaveMsg = string.Empty;
            FileInfo _Info = null;
            try
            {
                try
                {
                    TransactionReport _TR = new TransactionReport(D);
                    _Info = FileName.PrepareDirectoryAndFilename(Program.SETTINGS.sampleSaveToPath, _TR.CalculatedFileName, false);

                    // FileMode.Create overwrites an existing file of the same name, and
                    // FileShare.None keeps others from opening it during the write.
                    using (System.IO.FileStream _File = new System.IO.FileStream(_Info.FullName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                    {
                        D.SaveSample(_File);
                    }

                    return "Sample saved " + _Info.FullName + ". ";

                }
                catch (Exception ex)
                {
                    sSaveMsg = "Could not save sample: " + ex.Message + " ";
                    logger.Error(ex, sSaveMsg);
                    return sSaveMsg;
                }
            }
            catch(Exception ex)
            {
                // Reached only if the inner catch itself throws, for example while logging. The
                // message then combines both errors and is also shown in a message box.
                sSaveMsg = "Multiple errors saving Sample to " + _Info.FullName + ": " + sSaveMsg + "; " + ex.Message + ";";
                MessageBox.Show(sSaveMsg, "Sampling Error", MessageBoxButtons.OK);
            }
           
                // Only the outer catch path gets here, so this returns the combined message.
                return sSaveMsg;
        }

        /// <summary>
        /// Renders the document's TransactionReport as a PDF. It goes to reportSaveToPath under the
        /// calculated name, or to overrideFilePath when that is non-empty, and a status message
        /// comes back either way.
        /// </summary>
        public string SaveXactReport(Document D, string overrideFilePath ="")
        {
            try
            {

                TransactionReport _TR = new TransactionReport(D);
                // The default path is prepared even when an override then replaces it.
                var _fileToSaveTo = FileName.PrepareDirectoryAndFilename(Program.SETTINGS.reportSaveToPath, _TR.CalculatedFileName, false).FullName;
                if (!String.IsNullOrEmpty(overrideFilePath))
                {
                    _fileToSaveTo = overrideFilePath;
                }

                // File.Create replaces any existing file at that path.
                using (var _Output = File.Create(_fileToSaveTo))
                {
                    Telerik.Windows.Documents.Fixed.Model.RadFixedDocument _Doc = _TR.GeneratePDF();
                    Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider _Provider = new Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.PdfFormatProvider();
                    // Encryption needs both the flag and a non-empty password; otherwise the
                    // provider's default export settings apply.
                    if (Program.SETTINGS.useEncryptedPDF && !string.IsNullOrEmpty(Program.SETTINGS.pdfPassword))
                    {
                        Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export.PdfExportSettings _PdfExpSetting = new Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export.PdfExportSettings();
                        _PdfExpSetting.IsEncrypted = true;
                        _PdfExpSetting.UserPassword = Program.SETTINGS.pdfPassword;
                        // Compliance is turned off because PDF/A levels do not allow encrypted
                        // output.
                        _PdfExpSetting.ComplianceLevel = Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export.PdfComplianceLevel.None;
                        _Provider.ExportSettings = _PdfExpSetting;
                    }
                    _Provider.Export(_Doc, _Output);
                }

                return "Transaction Report saved to " + _fileToSaveTo + ". ";
            }
            catch (Exception ex)
            {
                // Every failure, including PDF generation and file creation, comes back as this
                // message.
                var _Err = "Could not save transaction report: " + ex.Message + ". ";
                logger.Error(ex, _Err);
                return _Err;
            }
           
        }
    }



}
