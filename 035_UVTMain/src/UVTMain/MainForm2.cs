/*
 * Main window of a document-scanning station. On load it runs an optional update check, configures
 * and opens a MiteTia session, looks for a reader, warns about recalibration, and fills the
 * settings panels from Program.SETTINGS. After that, session events drive the UI. Insertion
 * switches to the home page, and a flip shows a modal prompt whose buttons continue or cancel the
 * flip. Completion stores the document in D, hands it to the presenter P, fills the general
 * results panel and starts two background workers that save a sample and a report from that same
 * D. Detail pages are filled when first selected, and _resetAllResults empties them whenever the
 * user leaves the results page or the auto-clear timer fires.
 */
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using UVTMain.Presenters;
using UVTMain.Enums;
using UVTMain.Forms;
using Telerik.WinControls.UI;
using System.Text;
using System.Linq;
using System.Drawing;
using NLog;
using wyDay.Controls;
using Telerik.WinControls;
namespace UVTMain
{
    public partial class MainForm2 : ShapedForm
    {
        /// <summary>
        /// One session serves the form's whole life: setupMiteTiaSession wires its events, and the
        /// reader lookup, version labels, status refresh and presenter all use this instance.
        /// </summary>
        private readonly MiteTiaSession AssureSession = new MiteTiaSession();

        /// <summary>
        /// Holds the last completed document. It is set only in Session_DocumentComplete and read
        /// by both background workers and the detail pages, so a newer scan replaces what they will
        /// read.
        /// </summary>
        private Document D;
        /// <summary>
        /// Presenter created once at the end of MainForm2_Load; completion, report saving and
        /// sample saving all go through it.
        /// </summary>
        private MainPresenter P;

        /// <summary>
        /// Static, and assigned in the constructor to the logger named "file", the same logger
        /// Program uses for startup failures.
        /// </summary>
        private static NLog.Logger logger;
        /// <summary>
        /// Created on the first completed scan that needs it and reused afterwards; each completion
        /// sets its interval again and starts it.
        /// </summary>
        System.Windows.Forms.Timer autoClearTimer;
        /// <summary>
        /// Created on the first completion with a positive popup auto-hide duration and reused
        /// afterwards, like autoClearTimer.
        /// </summary>
        System.Windows.Forms.Timer autoHideTimer;

        /// <summary>
        /// Flip prompt created on the first flip event and kept for reuse. It is hidden on
        /// completion, and on insertion only in manual trigger mode.
        /// </summary>
        private frmFlipDoc m_DocumentFlipForm;
        /// <summary>
        /// Result panels are recreated per scan: the general one in _resetAllResults and the others
        /// when their page is first selected.
        /// </summary>
        private Panels._resultsGeneral GeneralResultsPanel;
        private Panels._resultsImages2 ImagesResultsPanel;
        private Panels._resultsBiographicDynamic BioResultsPanel;
        private Panels._resultsAuthentication AuthResultsPanel;
        private Panels._resultsTransactionReport TransReportViewerPanel;
        private Panels._resultsChipData ChipDataPanel;

        private System.ComponentModel.IContainer components;
        private RadTitleBar radTitleBar1;
        private RadPageView rpvTop;
        private RadPageViewPage pvpResultsParent;
        private RadPageViewPage pvpSettingsParent;
        private RadPageViewPage pvpExportsParent;
        private RadPageView rpvResults;
        private RadPageViewPage pvpResultsMain;
        private RadPageViewPage pvpResultsImages;
        private RadPageViewPage pvpResultsBiographic;
        private RadPageViewPage pvpResultsAuthentication;
        private RadPageViewPage pvpResultsChip;
        private RadPageViewPage pvpResultsReport;
        private RadPageViewPage pvpHomeParent;
        private RadStatusStrip radStatusStrip1;
        private RadLabelElement lblExceptionMessage;
        private RadPageView rpvSettings;
        private RadPageViewPage pvpSettingsGeneral;
        private RadPageViewPage pvpSettingsAuth;
        private RadPageViewPage pvpSettingsExpired;
        private RadPageViewPage pvpAgeVerification;
        private RadPageViewPage pvpSettingsPopup;
        private RadPageViewPage pvpSettingsDisplay;
        private RadPageViewPage pvpSettingsSampling;
        private RadPageViewPage pvpSettingsReport;
        private Panels._settingsGeneral _settingsGeneral1;
        private Panels._settingsAuth _settingsAuth1;
        private Panels._settingsExpired _settingsExpired1;
        private Panels._settingsAgeVerification _settingsAgeVerification1;
        private Panels._settingsPopup _settingsPopup1;
        private Panels._settingsDisplay _settingsDisplay1;
        private Panels._settingsSampleCollection _settingsSampleCollection1;
        private Panels._settingsTransactionReport _settingsTransactionReport1;
        private RoundRectShape roundRectShape1;
        private Panels._settingsExports _settingsExports1;
        private RadLabel lblVersion;
        private RadLabel lblAssureVersion;
        private Telerik.WinControls.Themes.TelerikMetroBlueTheme telerikMetroBlueTheme1;
        private RadThemeManager radThemeManager1;
        private RadLabel lblScannerStatus;
        private RadLabel lblEventMessages;
        private AutomaticUpdater automaticUpdater1;
        private RadLabel lblAssLibVersion;
        private TableLayoutPanel tableLayoutPanel1;
        private System.ComponentModel.BackgroundWorker backgroundWorkerSample;
        private System.ComponentModel.BackgroundWorker backgroundWorkerReport;
        private RadPageViewPage pvpDataManagement;
        private Panels._settingsDataManagement _settingsDataManagement1;

        /// <summary>
        /// Obtains the shared logger, then builds the designer layout; session setup waits until
        /// the Load handler runs.
        /// </summary>
        public MainForm2()
        {
            logger = NLog.LogManager.GetLogger("file");
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Form Events

        /// <summary>
        /// The async modifier allows an event-handler signature, but nothing is awaited. The whole
        /// body, including the blocking reader scan and any modal prompts, therefore runs to
        /// completion on the UI thread before the form is usable.
        /// </summary>
        private async void MainForm2_Load(object sender, EventArgs e)
        {
            #region Check For Updates
            // The popup is owned by the form so it centres over it. It is shown only when startup
            // checks are enabled, and the finally block closes it even if the check throws.
            UpdateProgressPopup updatePopup = new UpdateProgressPopup();
            updatePopup.Owner = this;
            updatePopup.StartPosition = FormStartPosition.CenterParent;
            try
            {
                if (Program.SETTINGS.CheckForUpdatesOnStartup)
                {
                    updatePopup.Show();

                    // After the forced check, a step of 0 takes the branch that sets the version
                    // labels and the update mode. Any other step exits the app when
                    // UpdateSecurityMode is on; otherwise loading continues.
                    automaticUpdater1.ForceCheckForUpdate();
                    if (automaticUpdater1.UpdateStepOn == 0)
                    {
                        lblAssLibVersion.Text = "MiteTia Version: " + AssureSession.GetVersion();
                        lblVersion.Text = "App Version: [ " + Program.RELEASE_VERSION + " ]";
                        // Frequency is compared in lower case. "manual" or "ask" keep the updater
                        // UI visible in manual mode. Any other value creates the update folder and
                        // quits the process once an update is ready, and only "auto" also hides
                        // the UI.
                        if (Program.SETTINGS.UpdateCheckFrequency.ToLower() == "manual" || Program.SETTINGS.UpdateCheckFrequency.ToLower() == "ask")
                        {
                            this.automaticUpdater1.ShowsUI = true;
                            this.automaticUpdater1.ManualOperation = true; //ManualOperation required to allow UpdateStepOn to return 0
                        }
                        else
                        {
                            if (!Directory.Exists(Program.SETTINGS.UpdateLocation))
                                Directory.CreateDirectory(Program.SETTINGS.UpdateLocation);

                            // Environment.Exit ends the process immediately, without the normal
                            // form-closing sequence, as soon as the updater reports an update
                            // ready.
                            this.automaticUpdater1.ReadyToBeInstalled += delegate
                            {
                                //close the application
                                Environment.Exit(0);
                            };

                            if (Program.SETTINGS.UpdateCheckFrequency.ToLower() == "auto") { this.automaticUpdater1.ShowsUI = false; }

                        }
                    }
                    else
                    {

                        if (Program.SETTINGS.UpdateSecurityMode)
                        {
                            // Application.Exit returns to this handler, so session setup below
                            // still runs before the message loop ends.
                            Application.Exit();
                        }
                    }
                }
                else
                {
                    // With startup checks off, only the SDK version is shown and the updater
                    // component is disposed.
                    lblAssureVersion.Text = "MiteTia Version: " + AssureSession.GetVersion();
                    automaticUpdater1.Dispose();
                }
                updatePopup.Close();
            }
            catch (Exception ex)
            {
                // Update failures go to the status bar instead of stopping startup; session setup
                // below still runs.
                lblExceptionMessage.Text = "Error during Update Check: [" + ex.Message + "]";
            }
            finally
            {
                if (updatePopup.Visible == true)
                    updatePopup.Close();
            }
            #endregion

            // The session is configured and opened first. If Open failed, IsConnected below is
            // false and the close-and-rescan fallback runs.
            setupMiteTiaSession();

            showStatusBarMessage("Searching for a Connected MiteTia Reader...");
            // Active readers are queried only on a connected session; a null result or an empty
            // list both lead to closing and rescanning.
            CaldaVel.MiteTia.SDK.ReaderInfoCollection readers = AssureSession.IsConnected ? AssureSession.GetActiveReaders() : null;

            if (readers == null || readers.Count == 0)
            {
                // Attempts to close an existant connection (make sure the scanner is closed).
                // Some reader types (mainly SDR Reader) hold a permanent connection,
                // which will prevent live session detection and will need to be closed.
                AssureSession.CloseReaders();

                // Attempts to locate any unopened readers. This call is blocking.
                AssureSession.ScanForReaders();
            }
            // Called directly with null only to refresh the status labels; the handler never reads
            // its argument.
            Session_ReaderStatusChanged(null);

            // Can block on a modal Yes/No prompt before the presenter and panels are created.
            warnTransactionCounter(); //tell user they should re-calibrate

            // The presenter takes whatever D holds now; each finished document reaches it later
            // through SetCompletedDocument.
            P = new MainPresenter(D, AssureSession, Program.SETTINGS);
            // Only the general panel is placed on a page, by _resetAllResults. The other panels
            // created here are replaced by new ones when their page is first selected.
            GeneralResultsPanel = new Panels._resultsGeneral() { Dock = DockStyle.Fill };
            ImagesResultsPanel = new Panels._resultsImages2() { Dock = DockStyle.Fill };
            BioResultsPanel = new Panels._resultsBiographicDynamic() { Dock = DockStyle.Fill };
            AuthResultsPanel = new Panels._resultsAuthentication() { Dock = DockStyle.Fill };
            TransReportViewerPanel = new Panels._resultsTransactionReport() { Dock = DockStyle.Fill };
            ChipDataPanel = new Panels._resultsChipData() { Dock = DockStyle.Fill };

            // Every settings panel reads its initial state from the same shared settings object
            // that the rest of the form uses.
            _settingsGeneral1.OnLoad(Program.SETTINGS);
            _settingsAuth1.OnLoad(Program.SETTINGS);
            _settingsExpired1.OnLoad(Program.SETTINGS);
            _settingsAgeVerification1.OnLoad(Program.SETTINGS);
            _settingsPopup1.OnLoad(Program.SETTINGS);
            _settingsDisplay1.OnLoad(Program.SETTINGS);
            _settingsSampleCollection1.OnLoad(Program.SETTINGS);
            _settingsTransactionReport1.OnLoad(Program.SETTINGS);
            _settingsDataManagement1.OnLoad(Program.SETTINGS);
            _settingsExports1.OnLoad(Program.SETTINGS);

            DisableNGeolocationAPI();
        }

        /// <summary>
        /// Checks the scan counter against the configured threshold and offers a reset. A stored
        /// reset date earlier than the built-in cutoff is replaced with now and saved first. A null
        /// date compares false with &lt; and is kept, so the prompt prints the default date from
        /// GetValueOrDefault.
        /// </summary>
        private void warnTransactionCounter()
        {
            if (Program.SETTINGS.TransactionResetDate < new DateTime(2016, 01, 01))
            {
                Program.SETTINGS.TransactionResetDate = DateTime.Now;
                UVSettingMgr.Save(Program.SETTINGS);
            }
            // A threshold of 0 or less turns the warning off, and the count must exceed the
            // threshold. For example, with a threshold of 5000 the prompt first appears at a count
            // of 5001.
            if (Program.SETTINGS.scannerUsageThreshold > 0 && Program.SETTINGS.TransactionCount > Program.SETTINGS.scannerUsageThreshold)
            {
                if (MessageBox.Show(string.Format("This unit has completed {0} scans since {1}, and should now be re-calibrated. Do you want to reset the counter now?", Program.SETTINGS.TransactionCount, Program.SETTINGS.TransactionResetDate.GetValueOrDefault().ToShortDateString()), "Scanner Transaction Counter", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Yes clears the count and restarts the date. No leaves both unchanged, so the
                    // prompt appears again at the next start, since this runs only from the Load
                    // handler.
                    Program.SETTINGS.TransactionCount = 0;
                    Program.SETTINGS.TransactionResetDate = DateTime.Now;
                    UVSettingMgr.Save(Program.SETTINGS);
                }
            }
        }
        #endregion
        #region MiteTia Event Handlers

        /// <summary>
        /// Queries the session on every access instead of caching. It returns info for the first
        /// active reader only, or null when no reader is active.
        /// </summary>
        private ReaderInfo _currentReader
        {
            get
            {
                ReaderInfoCollection activeReaders = AssureSession.GetActiveReaders();
                if (activeReaders != null && activeReaders.Count > 0)
                {
                    return AssureSession.GetReaderInfo(activeReaders[0].DeviceName);

                }
                return null;
            }
        }

        /// <summary>
        /// Removes the container's child controls and disposes each one;
        /// rpvResults_SelectedPageChanged treats a page without controls as one it must fill.
        /// </summary>
        private void _disposeAll(Control C)
        {
            foreach (Control c in C.Controls)
            {
                C.Controls.Remove(c);
                c.Dispose();
            }
        }

        /// <summary>
        /// Returns the results area to its empty state. All six detail pages are cleared, a new
        /// general panel goes on the main page, the results tab is disabled until the next
        /// completed scan enables it, and the theme is reapplied to style the new panel.
        /// </summary>
        private void _resetAllResults()
        {
            _disposeAll(pvpResultsMain);
            _disposeAll(pvpResultsImages);
            _disposeAll(pvpResultsBiographic);
            _disposeAll(pvpResultsAuthentication);
            _disposeAll(pvpResultsReport);
            _disposeAll(pvpResultsChip);

            GeneralResultsPanel = new Panels._resultsGeneral() { Dock = DockStyle.Fill };
            pvpResultsMain.Controls.Add(GeneralResultsPanel);

            pvpResultsParent.Enabled = false;
            showStatusBarMessage(string.Empty);
            Telerik.WinControls.ThemeResolutionService.ApplyThemeToControlTree(rpvResults, Program.themeName);
        }

        /// <summary>
        /// If setting the label throws, a message box shows the text instead, so the message is not
        /// lost.
        /// </summary>
        public void showStatusBarMessage(string msg)
        {
            try
            {
                lblExceptionMessage.Text = msg;
            }
            catch (Exception)
            {
                MessageBox.Show(msg, "Error", MessageBoxButtons.OK);
            }
        }

        protected void clearStatusBarMessage()
        {
            showStatusBarMessage(string.Empty);
        }

        /// <summary>
        /// Options are set before the handlers are attached and before Open. Contactless capture
        /// and duplex come from the shared settings: duplex is required when enabled and otherwise
        /// left to auto-detection.
        /// </summary>
        private void setupMiteTiaSession()
        {
            AssureSession.AutoDispose = true;
            AssureSession.OrientationCorrection = true;


            // With the single-threaded model chosen here, the handlers below write to controls
            // directly without Invoke.
            AssureSession.ThreadingModel = ThreadModel.SingleThreaded;
            AssureSession.ContactlessChipReadEnabled = Program.SETTINGS.enableContactlessChipCapture;
            AssureSession.DuplexMode = Program.SETTINGS.enableDuplexCapture ? DuplexModeType.Required : DuplexModeType.AutoDetect;

            // All seven handlers are attached before Open is called.
            AssureSession.DocumentComplete += new DocumentEventHandler(Session_DocumentComplete);
            AssureSession.DocumentError += new DocumentEventHandler(Session_DocumentError);
            AssureSession.DocumentFlip += new MiteTiaSessionEventHandler(Session_DocumentFlip);
            AssureSession.ReaderDocumentInserted += new MiteTiaSessionEventHandler(Session_ReaderDocumentInserted);
            AssureSession.ReaderDocumentMayBeRemoved += new MiteTiaSessionEventHandler(Session_ReaderDocumentMayBeRemoved);
            AssureSession.PlatformStatusChanged += new PlatformStatusEventHandler(Session_PlatformStatusChanged);
            AssureSession.ReaderStatusChanged += new ReaderStatusEventHandler(Session_ReaderStatusChanged);

            // Connects to the platform service; without it the readers are looked for again below.
            try { AssureSession.Open(); }
            catch (MiteTiaException ex) { logger.Warn(ex.Message); }
        }

        private void Session_PlatformStatusChanged(PlatformStatusEventArgs e)
        {

        }

        /// <summary>
        /// Refreshes the two status labels from _currentReader, whose getter queries the session on
        /// each read. Any exception is swallowed, so a failing query leaves the labels unchanged.
        /// </summary>
        private void Session_ReaderStatusChanged(ReaderStatusEventArgs e)
        {
            try
            {
                if (_currentReader != null)
                {
                    lblScannerStatus.Text = "Scanner Status : " + _currentReader.ReaderStatus.ToString();
                    lblEventMessages.Text = "Insert a document to begin scanning.";
                }
                else
                {
                    lblScannerStatus.Text = "No scanner detected.";
                    lblEventMessages.Text = "Connect a scanner to begin checking documents.";
                }
            }
            catch (Exception)
            { }
        }

        private void Session_ReaderDocumentMayBeRemoved(MiteTiaSessionEventArgs e)
        {
            lblEventMessages.Text = "Remove Document. Processing results...";
        }

        /// <summary>
        /// Hides a visible flip prompt only in manual trigger mode. It then refreshes reader status
        /// and restores the window when the popup trigger is Inserted.
        /// </summary>
        private void Session_ReaderDocumentInserted(MiteTiaSessionEventArgs e)
        {
            if (m_DocumentFlipForm != null && AssureSession.DocumentTriggerMode == DocumentTriggerType.Manual)
            {
                m_DocumentFlipForm.Hide();
            }
            Session_ReaderStatusChanged(null);

            lblEventMessages.Text = "Now scanning a document...";
            // Selecting the home page raises rpvTop_SelectedPageChanged, which clears the previous
            // scan's results.
            rpvTop.SelectedPage = pvpHomeParent;

            if (Program.SETTINGS.enablePopup && Program.SETTINGS.popupEventTrigger == enumEventSetting.Inserted)
                this.Restore();
        }

        /// <summary>
        /// Handles the end of a scan according to its completion status. Any exception is logged
        /// and shown, and the Completed popup restore at the end runs whatever happened.
        /// </summary>
        private void Session_DocumentComplete(DocumentEventArgs e)
        {
            try
            {
                if (m_DocumentFlipForm != null)
                {
                    m_DocumentFlipForm.Hide();
                }
                // D is set before anything else uses it, because the workers and the detail pages
                // all read this field rather than the event argument.
                D = e.Document;

                // The chip flag comes from a property named RFIDChipPresent; when that property is
                // absent, hasChip stays false and the chip tab is collapsed.
                var documentProperty = D.Properties
                    .OfType<DocumentProperty>()
                    .FirstOrDefault(p => p.Name == "RFIDChipPresent");

                bool hasChip = false;
                if (documentProperty != null)
                {
                    hasChip = (bool)documentProperty.Value;
                }

                switch (e.Document.DocumentInfo.CompletionStatus)
                {
                    //Scan Completed  
                    case DocumentCompletionStatus.DocumentScanCompleted:
                        // The override result is computed before the reset and passed to the
                        // general panel further down.
                        RuleOverrideResult overriddenResults = ValridexExtensions.OverriddenResult(D);
                        // _resetAllResults disables the results tab, so it is enabled again
                        // immediately afterwards.
                        _resetAllResults();
                        pvpResultsParent.Enabled = true;

                        if (hasChip == true)
                        {
                            pvpResultsChip.Item.Visibility = ElementVisibility.Visible;
                        }
                        else
                        {
                            pvpResultsChip.Item.Visibility = ElementVisibility.Collapsed;
                        }

                        if (Program.SETTINGS.enableReportCollection)
                        {
                            pvpResultsReport.Item.Visibility = ElementVisibility.Visible;
                        }
                        else
                        {
                            pvpResultsReport.Item.Visibility = ElementVisibility.Collapsed;
                        }

                        // The presenter gets the document before either worker starts, since both
                        // workers call into P.
                        P.SetCompletedDocument(D, e.TransactionInfo);
                        lblExceptionMessage.Text = "Scan Complete.";
                        lblEventMessages.Text = "Insert a document to begin scanning.";

                        // Collects problems with saving; if there are any, they replace the "Scan
                        // Complete." text below.
                        StringBuilder outputText = new StringBuilder();

                        if (e.Document.IsSampleAvailable)
                        {
                            // The sample worker is skipped while busy, and a note records that
                            // this scan's sample was not saved.
                            if (!backgroundWorkerSample.IsBusy)
                                backgroundWorkerSample.RunWorkerAsync(new Tuple<bool, enumSettingsFilters>(Program.SETTINGS.sampleAutoCollect, Program.SETTINGS.sampleFilters));
                            else
                                outputText.Append("Sample not saved: a previous sample is still being saved. ");
                        }
                        else
                        {
                            if (Program.SETTINGS.sampleAutoCollect)
                                outputText.Append("Sample unavailable with this source. ");
                        }
                        try
                        {
                            // RunWorkerAsync throws InvalidOperationException while the previous
                            // report is still running; the catch turns that into a status message.
                            backgroundWorkerReport.RunWorkerAsync(new Tuple<bool, enumSettingsFilters>(Program.SETTINGS.reportAutoCollect, Program.SETTINGS.reportFilters));

                        }
                        catch (Exception ex)
                        {
                            outputText.Append("Unable to save report: [" + ex.Message + "]. ");
                        }
                        GeneralResultsPanel.SetResults(D, overriddenResults);
                        // Selecting the results parent does not clear it, because
                        // rpvTop_SelectedPageChanged skips pvpResultsParent; the detail pages are
                        // filled only when selected.
                        rpvTop.SelectedPage = pvpResultsParent;
                        rpvResults.SelectedPage = pvpResultsMain;


                        // The workers' completion messages are appended to this text later with
                        // +=.
                        if (outputText.Length > 0)
                            lblExceptionMessage.Text = outputText.ToString();

                        if (Program.SETTINGS.enableAutoClearTransactionResult)
                        {
                            if (autoClearTimer == null)
                            {
                                autoClearTimer = new System.Windows.Forms.Timer();
                                autoClearTimer.Tick += onAutoCloseTimerTick;
                            }
                            // The setting is in seconds; for example, 15 gives an interval of
                            // 15000 ms before the results are cleared.
                            autoClearTimer.Interval = Program.SETTINGS.autoClearTransactionResult.Value * 1000;
                            autoClearTimer.Start();
                        }


                        if (Program.SETTINGS.enablePopup)
                        {
                            // A missing or zero duration starts no timer. For example, 10
                            // minimizes the window after an interval of 10000 ms.
                            if (Program.SETTINGS.popupAutoHideDuration.GetValueOrDefault(0) > 0)
                            {
                                if (autoHideTimer == null)
                                {
                                    autoHideTimer = new System.Windows.Forms.Timer();
                                    autoHideTimer.Tick += onAutoHideTimerTick;
                                }
                                autoHideTimer.Interval = Program.SETTINGS.popupAutoHideDuration.Value * 1000;
                                autoHideTimer.Start();
                            }
                        }

                        break;

                    //Scan Canceled   
                    case DocumentCompletionStatus.DocumentScanCancelled:
                        lblEventMessages.Text = "Canceled. Insert a document to begin scanning.";
                        break;

                    //Scan Failed
                    case DocumentCompletionStatus.DocumentScanFailed:
                        lblEventMessages.Text = "Correct the error and insert a document to begin scanning.";

                        // The failure text shown is the one carried by the document itself.
                        MessageBox.Show(e.Document.DocumentInfo.DocumentError, "Error", MessageBoxButtons.OK);
                        break;
                }
            }
            catch (Exception exc)
            {
                // A failure while loading results is logged with its stack trace, shown modally,
                // and also written to the status bar.
                string msg = "Error loading results: [" + exc.Message + "]";
                logger.Error(exc, msg + exc.StackTrace);
                MessageBox.Show(msg, "Error", MessageBoxButtons.OK);
                lblEventMessages.Text = "Correct the error and insert a document to begin scanning.";
                showStatusBarMessage(msg);
            }


            // Sits outside the try/catch, so on the Completed trigger the window is restored
            // whatever the status and even after an error.
            if (Program.SETTINGS.enablePopup && Program.SETTINGS.popupEventTrigger == enumEventSetting.Completed)
                this.Restore();
        }

        /// <summary>
        /// Fires once: it stops the timer, and selecting the home page clears the results. The
        /// explicit _resetAllResults covers the case where home is already selected, because
        /// selecting the current page raises no page-change event.
        /// </summary>
        private void onAutoCloseTimerTick(object sender,EventArgs e)
        {
            autoClearTimer.Stop();
            rpvTop.SelectedPage = pvpHomeParent;
            _resetAllResults();
        }

        /// <summary>
        /// Fires once and minimizes the window; the next popup trigger calls Restore and brings it
        /// back.
        /// </summary>
        private void onAutoHideTimerTick(object sender, EventArgs e)
        {
            autoHideTimer.Stop();
            this.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Logs and shows the SDK error. When promptRetryOnScanFail is on, Retry resumes the
        /// document through ContinueDocument; Cancel and the OK-only variant do nothing further.
        /// </summary>
        private void Session_DocumentError(DocumentEventArgs e)
        {
            try
            {
                string msg = "There was an error: " + e.Document.DocumentInfo.DocumentError + ".";
                logger.Warn(msg);
                if (Program.SETTINGS.promptRetryOnScanFail)
                {
                    if (MessageBox.Show(msg, "Error", MessageBoxButtons.RetryCancel) == DialogResult.Retry)
                    {
                        AssureSession.ContinueDocument();
                    }
                }
                else
                    MessageBox.Show(msg, "Error", MessageBoxButtons.OK);
            }
            catch (Exception exc)
            {

                logger.Error(exc, "Error in document error handler: " + exc.Message + ".");
                showStatusBarMessage("Error in document error handler: " + exc.Message + ".");
            }
        }

        /// <summary>
        /// Shows the flip prompt modally. The prompt is built and its Continue and Cancel events
        /// are wired only on first use, so the handlers are not attached twice.
        /// </summary>
        private void Session_DocumentFlip(MiteTiaSessionEventArgs e)
        {
            try
            {
                if (m_DocumentFlipForm == null)
                {
                    m_DocumentFlipForm = new frmFlipDoc();
                    m_DocumentFlipForm.Owner = this;
                    m_DocumentFlipForm.StartPosition = FormStartPosition.CenterParent;
                    m_DocumentFlipForm.ContinueDocumentFlip += new EventHandler(DocumentFlipForm_ContinueDocumentFlip);
                    m_DocumentFlipForm.CancelDocumentFlip += new EventHandler(DocumentFlipForm_CancelDocumentFlip);
                }
                m_DocumentFlipForm.ShowDialog(this);
            }
            catch (Exception exc)
            {
                showStatusBarMessage(exc.Message);
            }
        }

        private void DocumentFlipForm_ContinueDocumentFlip(object sender, EventArgs e)
        {
            AssureSession.ContinueDocument();
        }

        private void DocumentFlipForm_CancelDocumentFlip(object sender, EventArgs e)
        {
            AssureSession.CancelDocumentFlip();
        }

        #endregion
        #region UI Event Handlers
        /// <summary>
        /// Blocks switching to the settings page unless the settings allow any user or the current
        /// user is an admin; cancelling the change keeps the current page selected.
        /// </summary>
        private void rpvTop_SelectedPageChanging(object sender, RadPageViewCancelEventArgs e)
        {
            if (e.Page.Name == "pvpSettingsParent" && !Program.SETTINGS.allowAnyUserToModify && !UVSettingMgr.isUserAdmin)
            {
                MessageBox.Show("You are not authorized to modify settings. Please login as a Windows Administrator user.", "UnAuthorized");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs on a worker thread and reads D and P directly, so it uses whichever document D
        /// holds when it runs. Item1 is the auto-collect flag and Item2 the filters passed to
        /// ShouldTakeReport; an empty result means no report was taken.
        /// </summary>
        private void backgroundWorkerReport_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Tuple<bool, enumSettingsFilters> args = (Tuple<bool, enumSettingsFilters>)e.Argument;

            if (DocumentSettingBehaviors.ShouldTakeReport(D, args.Item1, args.Item2))
            {
                string result = P.SaveXactReport(D, "");
                e.Result = result;
            }
            else
            {
                e.Result = string.Empty;
            }
        }

        /// <summary>
        /// Appends the outcome to the status text with a space on each side; a skipped report with
        /// an empty result adds only spaces.
        /// </summary>
        private void backgroundWorkerReport_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            string str = string.Empty;
            if (e.Error != null)
            {
                str = " There was an error creating the report: " + e.Error.Message + ". ";
            }
            else if (e.Cancelled)
            {
                str = " Transaction Report canceled. ";
            }
            else
            {
                str = " " + e.Result.ToString() + " ";
            }

            lblExceptionMessage.Text += str;
        }

        /// <summary>
        /// Same pattern as the report worker: Item1 and Item2 go to ShouldTakeSample, and an empty
        /// result means no sample was saved.
        /// </summary>
        private void backgroundWorkerSample_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Tuple<bool, enumSettingsFilters> args = (Tuple<bool, enumSettingsFilters>)e.Argument;

            if (DocumentSettingBehaviors.ShouldTakeSample(D, args.Item1, args.Item2))
            {
                string result = P.SaveSample(D);
                e.Result = result;
            }
            else
            {
                e.Result = string.Empty;
            }
        }

        /// <summary>
        /// Appends the sample outcome to whatever the status text already shows, after any report
        /// message.
        /// </summary>
        private void backgroundWorkerSample_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            string str = string.Empty;
            if (e.Error != null)
            {
                str = " There was an error saving the sample: " + e.Error.Message + ". ";
            }
            else if (e.Cancelled)
            {
                str = " Sample canceled. ";
            }
            else
            {
                str = " " + e.Result.ToString() + " ";
            }

            lblExceptionMessage.Text += str;
        }

        /// <summary>
        /// The home page background is removed during a resize and put back when it ends, so it is
        /// not repainted at every resize step.
        /// </summary>
        Image backgroundSave;
        ImageLayout backgroundSaveLayout;
        private void MainForm2_ResizeBegin(object sender, EventArgs e)
        {
            backgroundSave = pvpHomeParent.BackgroundImage;
            backgroundSaveLayout = pvpHomeParent.BackgroundImageLayout;
            pvpHomeParent.BackgroundImage = null;
        }

        private void MainForm2_ResizeEnd(object sender, EventArgs e)
        {
            pvpHomeParent.BackgroundImage = backgroundSave;
            pvpHomeParent.BackgroundImageLayout = backgroundSaveLayout;
        }

        /// <summary>
        /// Leaving the results page for any other top page clears all results; the check matches
        /// the page's Name string.
        /// </summary>
        private void rpvTop_SelectedPageChanged(object sender, EventArgs e)
        {
            if (rpvTop.SelectedPage.Name != "pvpResultsParent")
                _resetAllResults();
        }

        private void rpvResults_SelectedPageChanged(object sender, EventArgs e)
        {
            // The detail pages are filled when first shown after a scan (_resetAllResults empties them).
            RadPageViewPage page = rpvResults.SelectedPage;
            // Nothing is shown before the first scan. A page that already has a control was filled
            // earlier, so each page is built at most once per scan.
            if (D == null || page == null || page.Controls.Count > 0)
                return;

            // Only the five detail pages are built here; the main page keeps the general panel
            // added by _resetAllResults.
            UserControl panel = null;
            if (page == pvpResultsImages) panel = ImagesResultsPanel = new Panels._resultsImages2();
            else if (page == pvpResultsBiographic) panel = BioResultsPanel = new Panels._resultsBiographicDynamic();
            else if (page == pvpResultsAuthentication) panel = AuthResultsPanel = new Panels._resultsAuthentication();
            else if (page == pvpResultsReport) panel = TransReportViewerPanel = new Panels._resultsTransactionReport();
            else if (page == pvpResultsChip) panel = ChipDataPanel = new Panels._resultsChipData();
            if (panel == null)
                return;

            panel.Dock = DockStyle.Fill;
            page.Controls.Add(panel);
            // The override result is computed again from the same D for each page that is built.
            panel.UVPanelSetResults(D, ValridexExtensions.OverriddenResult(D));
            Telerik.WinControls.ThemeResolutionService.ApplyThemeToControlTree(panel, Program.themeName);
        }

        #endregion
        private void lblAssureVersion_Click(object sender, EventArgs e)
        {

        }
    }
}
