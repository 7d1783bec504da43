using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using static CaldaVel.Common.Imaging.Intel.Ipp;
using CaldaVel.Common.Threading;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Globalization;
using static CaldaVel.Common.Measure;
using System.IO;
using System.Text;
using Document = CaldaVel.MiteTia.DocumentLibrary.Document;
using DocumentSide = CaldaVel.MiteTia.Common.DocumentSide;
using Region = CaldaVel.MiteTia.DocumentLibrary.Region;
using ImageOp = CaldaVel.Common.Imaging.ImageOp;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// This object defines an MiteTiaEngine
    /// </summary>
    public class MiteTiaEngine : IDisposable
    {
        #region Member Fields

        /// <summary>
        /// Default alert thresholds per sensitivity level. LoadSettings can override each one from
        /// platformEngine/documentAlertThresholds.
        /// </summary>
        const float defaultAlertThresholdVeryLowCaution         = .7f;
        const float defaultAlertThresholdVeryLowFail            = .7f;
        const float defaultAlertThresholdLowCaution             = .7f;
        const float defaultAlertThresholdLowFail                = .7f;
        const float defaultAlertThresholdNormalCaution          = .55f;
        const float defaultAlertThresholdNormalFail             = .7f;
        const float defaultAlertThresholdHighCaution            = .3f;
        const float defaultAlertThresholdHighFail               = .7f;

        /// <summary>
        /// P-value thresholds used by CloseDocument: above the caution value passes, above the fail
        /// value gives Caution, otherwise Failed. Higher sensitivity uses larger values, so more
        /// documents fall below them.
        /// </summary>
        const double PValueThresholdVeryLowCaution              = 1.9999999949504854E-06;
        const double PValueThresholdVeryLowFail                 = 1.9999999949504854E-06;
        const double PValueThresholdLowCaution                  = 9.999999747378752E-06;
        const double PValueThresholdLowFail                     = 9.999999747378752E-06;
        const double PValueThresholdNormalCaution               = 4.999999873689376E-05;
        const double PValueThresholdNormalFail                  = 4.999999873689376E-05;
        const double PValueThresholdHighCaution                 = 0.00019999999494757503;
        const double PValueThresholdHighFail                    = 0.00019999999494757503;

        /// <summary>
        /// Z-score thresholds fall as sensitivity rises (fail 4.5 for VeryLow down to 3.5 for
        /// High). At every level the fail value is exactly one above the caution value.
        /// </summary>
        const double ZScoreThresholdVeryLowCaution              = 3.5;
        const double ZScoreThresholdVeryLowFail                 = 4.5;
        const double ZScoreThresholdLowCaution                  = 3.5;
        const double ZScoreThresholdLowFail                     = 4.5;
        const double ZScoreThresholdNormalCaution               = 3.0;
        const double ZScoreThresholdNormalFail                  = 4.0;
        const double ZScoreThresholdHighCaution                 = 2.5;
        const double ZScoreThresholdHighFail                    = 3.5;

        const int MinimumDegreesOfFreedom                   = 0;

        /// <summary>
        /// Registry key under HKLM whose InstallationFolder value, when present, replaces the
        /// configured library location in OpenLibrary.
        /// </summary>
        const string LibraryInstallationDirReg = @"SOFTWARE\CaldaVel\MiteTia Document Library";
        private DocumentClassifier m_Classifier = null;
        private DocumentRegionExtractor m_RegionExtractor = null;
        private DocumentFieldExtractor m_FieldExtractor = null;
        private DocumentAuthenticator m_Authenticator = null;
        PlatformState m_CurrentState = PlatformState.Idle;
        private ConfigurationNode m_DocRefLibraryNode = null;
        private AssignableWorkerThread m_DocumentProcessingThread = null;
        private DelegateWorker m_DocumentProcessingWorker = null;
        private MiteTiaException m_LastPlatformError = null;
        /// <summary>
        /// Can be overridden per document by the reader's own sensitivity in ProcessDocument, which
        /// restores this value afterwards.
        /// </summary>
        AuthenticationSensitivityType m_AuthenticationSensitivity = AuthenticationSensitivityType.Normal;
        DocumentContext m_CurrentDocument = null;
        Transaction m_CurrentTransaction = null;
        /// <summary>
        /// Kept after closing so its TransactionInfo stays usable until the next BeginTransaction
        /// disposes it.
        /// </summary>
        Transaction m_PreviousTransaction = null;
        /// <summary>
        /// Per-document timings, reset by BeginDocument and filled in by ProcessDocument and
        /// CloseDocument.
        /// </summary>
        internal TimeSpan ClassificationTime = TimeSpan.Zero;
        internal TimeSpan ExtractionTime = TimeSpan.Zero;
        internal TimeSpan AuthenticationTime = TimeSpan.Zero;
        internal TimeSpan TotalTime = TimeSpan.Zero;
        /// <summary>
        /// Filled by LoadSettings and afterwards only read. ProcessDocument builds new profiles
        /// from these rather than changing them.
        /// </summary>
        DocumentCaptureProfileCollection m_InitialDocumentCaptureProfiles = new DocumentCaptureProfileCollection();
        DataCaptureProfileCollection m_InitialDataCaptureProfiles = new DataCaptureProfileCollection();
        DocumentCaptureProfileCollection m_UnknownTypeCaptureProfiles = new DocumentCaptureProfileCollection();
        /// <summary>
        /// Set by CaptureCompleted or by a processing failure, and reset by BeginCapture.
        /// ProcessDocument waits on it before closing the document.
        /// </summary>
        private EventWaitHandle m_CaptureCompletedSignal = new ManualResetEvent(false);
        private TimeSpan m_CaptureTimeout = TimeSpan.FromSeconds(60);
        private TimeSpan m_DuplexTimeout = TimeSpan.FromSeconds(30);
        public const bool defaultPresentationCorrection = true;
        private bool m_LoadMRZData = true;
        /// <summary>
        /// Set to true only by ContinueDocument. It is read after DuplexSignal fires to tell a real
        /// flip from a cancel or timeout.
        /// </summary>
        private bool m_DocumentFlip = false;
        private Stopwatch m_TransactionStopwatch = null;
        private Stopwatch m_DocumentStopwatch = null;
        private DocumentSampleDocumentLoader m_DocumentSampleDocumentLoader = null;
        private float m_AlertThresholdVeryLowCaution        = defaultAlertThresholdVeryLowCaution;
        private float m_AlertThresholdVeryLowFail           = defaultAlertThresholdVeryLowFail;
        private float m_AlertThresholdLowCaution            = defaultAlertThresholdLowCaution;
        private float m_AlertThresholdLowFail               = defaultAlertThresholdLowFail;
        private float m_AlertThresholdNormalCaution         = defaultAlertThresholdNormalCaution;
        private float m_AlertThresholdNormalFail            = defaultAlertThresholdNormalFail;
        private float m_AlertThresholdHighCaution           = defaultAlertThresholdHighCaution;
        private float m_AlertThresholdHighFail              = defaultAlertThresholdHighFail;

        private IOzoneClientSettings m_OzoneClientSettings = null;

        #endregion

        #region Public Event Declarations

        /// <summary>
        /// Event raised to request a new image for each current capture req
        /// </summary>
        public event ImageRequestEventHandler ImageRequest;
        /// <summary>
        /// Event raised to request any unexpected reader triggered captures (i.e. Identify M-525 eBadge)
        /// </summary>
        public event DataRequestEventHandler DataRequest;
        /// <summary>
        /// Event raised to signal a flip action back to /from a second document side during document processing
        /// </summary>
        public event EventHandler DocumentFlip;
        /// <summary>
        /// Event raised to signal a request for all necessary images and e-datas for document processing from the multi-scan capture device
        /// </summary>
        public event EventHandler<RequestCapturesEventArgs> RequestCaptures;
        /// <summary>
        /// Event raised to signal the completion of all image capture and/or data capture requests
        /// </summary>
        public event EventHandler CaptureCompleteRequest;
        /// <summary>
        /// Event raised to allow comparison or logical assocation of a lighting pair
        /// </summary>
        public event CompareLightingEventHandler CompareLightingRequest;
        /// <summary>
        /// Event raised to notify the current state of the MiteTiaEngine <see cref="PlatformState"/>
        /// </summary>
        public event PlatformStatusEventHandler PlatformStatusChanged;
        /// <summary>
        /// Event raised when an underlying error occurs, accompanied by an MiteTiaException describing the error
        /// </summary>
        public event PlatformErrorEventHandler PlatformError;
        /// <summary>
        /// Event raised following classification to signal data access key availablity for only certain documents (For RFID doc authentications)
        /// </summary>
        public event EventHandler<DataAccessKeyEventArgs> DataAccessKeyAvailable;

        /// <summary>
        /// Event raised following the creation of a new Document (Start of processing for the current document
        /// </summary>
        public event DocumentEventHandler DocumentNew;
        /// <summary>
        /// Event raised following the completion of a documnet classification pass (first or second pass)
        /// </summary>
        public event DocumentEventHandler DocumentClassified;
        /// <summary>
        /// Event raised following the classification of the first document side, before a document flip
        /// </summary>
        public event DocumentEventHandler DocumentFirstSideClassified;
        /// <summary>
        /// Event raised following document image addition
        /// </summary>
        public event DocumentImageEventHandler DocumentImageAdded;
        /// <summary>
        /// Event raised following document region addition
        /// </summary>
        public event DocumentRegionEventHandler DocumentRegionAdded;
        /// <summary>
        /// Event raised following document field extraction
        /// </summary>
        public event DocumentFieldEventHandler DocumentFieldChanged;
        /// <summary>
        /// Event raised following document authentication test
        /// </summary>
        public event DocumentAuthenticationEventHandler DocumentAuthenticationAdded;
        /// <summary>
        /// Event raised following processing, before producing a complete result, but after the creation of a document info object to be sent to a susbscribed delegate
        /// </summary>
        public event DocumentEventHandler DocumentFinalize;
        /// <summary>
        /// Event raised following processing, after the creation of a document info object to be sent to a subscribed delegate
        /// </summary>
        public event DocumentEventHandler DocumentComplete;
        /// <summary>
        /// Event raised following an error while processing the current document
        /// </summary>
        public event DocumentEventHandler DocumentError;

        /// <summary>
        /// Event raised following the start of a new transaction
        /// </summary>
        public event TransactionEventHandler TransactionNew;
        /// <summary>
        /// Event raised following the completion of each document and following any following docuement processing that could come in after the completion of a document.
        /// </summary>
        public event TransactionEventHandler TransactionComplete;

        /// <summary>
        /// Gets the duplex signal event which can be waited on to wait for a document flip and then another scan.
        /// </summary>
        public EventWaitHandle DuplexSignal { get; private set; }

        #endregion

        #region Public Constructor, Method, and Properties

        /// <summary>
        /// Creates an MiteTiaEngine object
        /// </summary>
        public MiteTiaEngine()
        {
            // Each sub-component receives the engine so it can call back into it for extraction
            // and events.
            m_Classifier = new DocumentClassifier(this);
            m_RegionExtractor = new DocumentRegionExtractor(this);
            m_FieldExtractor = new DocumentFieldExtractor(this);
            m_Authenticator = new DocumentAuthenticator(this);
            m_DocumentSampleDocumentLoader = new DocumentSampleDocumentLoader();

            // Initialize MiteTiaEngine defaults
            CaptureTimeout = TimeSpan.FromSeconds(60);
            PresentationCorrection = defaultPresentationCorrection;
            DuplexSignal = new ManualResetEvent(false);

            // Subscribe to SoftwareLicense Changed event
            SoftwareLicense.Changed += delegate (object sender, LicenseChangedEventArgs e)
            {
                // Leaves the license-halted state only when the status flag changed and the
                // license is now active. Every other license change is ignored.
                if (e.ChangeType.HasFlag(LicenseChangeType.Status) && 
                    m_CurrentState == PlatformState.HaltedPendingLicenseActivation && 
                    SoftwareLicense.Status == LicenseStatus.Active)
                {
                    ChangeState(PlatformState.HaltedPendingLicenseActivation, PlatformState.Ready);
                }
            };
        }

        /// <summary>
        /// Disposes an MiteTiaEngine object
        /// </summary>
        public void Dispose()
        {
            // The sample loader is disposed first. Stop then closes the library and shuts down the
            // worker thread.
            m_DocumentSampleDocumentLoader.Dispose();
            Stop(false);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Starts an MiteTiaEngine
        /// </summary>
        /// <param name="settings">Expects XmlElement, produced by the XML Configuration DLL</param>
        /// <return>returns true if started</return>
        public bool Start(XmlElement settings)
        {
            // Settings are read only while no library node is held. Later calls reuse it and
            // ignore the new XmlElement.
            if (m_DocRefLibraryNode == null)
            {
                LoadSettings(new ConfigurationNode(settings), out m_DocRefLibraryNode);
            }

            // Without an active license, the engine is parked in HaltedPendingLicenseActivation
            // and no thread is started. The license Changed handler can later move it to Ready.
            if (SoftwareLicense.Status != LicenseStatus.Active)
            {
                ChangeState(PlatformState.Initializing, PlatformState.HaltedPendingLicenseActivation);
                Log.Error("MiteTia requires software license activation in order to operate.  Please run the CaldaVel.MiteTia.LicenseActivator application.");

                return false;
            }

            // If the processing thread is already running, only the state is returned to Ready.
            if (m_DocumentProcessingThread != null && m_DocumentProcessingThread.IsAlive)
            {
                ChangeState(PlatformState.Initializing, PlatformState.Ready);
                return true;
            }

            Stopwatch stopwatch = Stopwatch.StartNew();
            Log.Info("Starting MiteTiaEngine");

            try
            {
                // Start is allowed only from Idle or the license-halted state. The lock keeps two
                // callers from both passing this check.
                lock (this)
                {
                    if (m_CurrentState != PlatformState.Idle && m_CurrentState != PlatformState.HaltedPendingLicenseActivation)
                    {
                        throw new CaldaVelException("MiteTiaEngine: Cannot start engine when state is {0}", m_CurrentState);
                    }

                    ChangeState(PlatformState.Initializing, PlatformState.Starting);
                }

                m_DocumentProcessingWorker = new DelegateWorker();
                m_DocumentProcessingThread = new AssignableWorkerThread();
                m_DocumentProcessingThread.Name = "MiteTiaEngine Document Processing Thread";
                m_DocumentProcessingThread.Add(m_DocumentProcessingWorker);
                m_DocumentProcessingThread.Start();

                // Open the library.
                m_DocumentProcessingWorker.QueueTaskAndWait((Action<ConfigurationNode>)OpenLibrary, m_DocRefLibraryNode);
                // The library must be open before Ready is reported, so opening is waited for.
                // Optimizing is only queued on the same worker and is not awaited.
                m_DocumentProcessingWorker.QueueTask((Action)OptimizeLibrary);

                ChangeState(PlatformState.Starting, PlatformState.Ready);
            }
            catch (Exception ex)
            {
                // Recorded before the state change so that the move to Error raises PlatformError
                // with this error.
                m_LastPlatformError = new MiteTiaException(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                // An expected state of Initializing matches any current state.
                ChangeState(PlatformState.Initializing, PlatformState.Error);
                throw;
            }

            stopwatch.Stop();
            Log.Info("MiteTiaEngine started ({0:F3} seconds)", stopwatch.Elapsed.TotalSeconds);

            return true;
        }

        /// <summary>
        /// Stops an MiteTiaEngine
        /// </summary>
        /// <param name="licenseActivationRequired">determines if engine is stopped until a valid software license is applied</param>
        public void Stop(bool licenseActivationRequired)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            Log.Debug("MiteTiaEngine: Stopping");

            // Stop is accepted from any state.
            ChangeState(PlatformState.Initializing, PlatformState.Stopping);

            // Closing the library gets up to 60 s and thread shutdown up to 10 s. A slow close is
            // only logged, and shutdown continues.
            if (m_DocumentProcessingThread != null)
            {
                // Close the library.
                if (!m_DocumentProcessingWorker.QueueTask((Action)CloseLibrary).Signal.WaitOne(60000, false))
                {
                    Log.Warning("MiteTiaEngine: Document library not closed in a timely manner");
                }

                m_DocumentProcessingThread.Stop(10000, true);
                m_DocumentProcessingThread.Dispose();
                m_DocumentProcessingThread = null;
            }

            ChangeState(PlatformState.Initializing, PlatformState.Idle);

            // The engine passes through Idle first, so listeners see both transitions.
            if (licenseActivationRequired)
            {
                ChangeState(PlatformState.Initializing, PlatformState.HaltedPendingLicenseActivation);
            }

            stopwatch.Stop();
            Log.Debug("MiteTiaEngine stopped ({0} seconds)", stopwatch.Elapsed.TotalSeconds);
        }

        /// <summary>
        /// Gets or sets authentication sensitivity
        /// </summary>
        public AuthenticationSensitivityType AuthenticationSensitivity
        {
            get { return m_AuthenticationSensitivity; }
            set { Log.Debug("MiteTiaEngine:  Setting AuthenticationSensitivity to {0}", value); m_AuthenticationSensitivity = value; }
        }

        /// <summary>
        /// Gets or sets a timeout in seconds to wait for captures via the capture event.
        /// </summary>
        public TimeSpan CaptureTimeout
        {
            get { return m_CaptureTimeout; }

            set
            {
                // Zero is accepted; the CaptureCompleted wait in ProcessDocument then does not
                // block.
                if (value < TimeSpan.Zero)
                {
                    throw new ArgumentException(string.Format("Value cannot be negative, value={0}", value), "CaptureTimeout");
                }

                if (value != m_CaptureTimeout)
                {
                    m_CaptureTimeout = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a timeout in seconds to wait for data to process a duplex document.
        /// </summary>
        public TimeSpan DuplexTimeout
        {
            get { return m_DuplexTimeout; }

            set
            {
                // Zero is accepted; the flip wait in ProcessDocument then does not block.
                if (value < TimeSpan.Zero)
                {
                    throw new ArgumentException(string.Format("Value cannot be negative, value={0}", value), "DuplexTimeout");
                }

                if (value != m_DuplexTimeout)
                {
                    m_DuplexTimeout = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the document classification mode
        /// </summary>
        public ClassificationMode ClassificationMode
        {
            get { return m_Classifier.ClassificationMode; }
            set { m_Classifier.ClassificationMode = value; }
        }

        /// <summary>
        /// Gets the current document context
        /// </summary>
        public DocumentContext CurrentDocument
        {
            get { return m_CurrentDocument; }
        }
 
        public DocumentType ManualDocumentType
        {
            get { return m_Classifier.ManualDocumentType; }
            set { m_Classifier.ManualDocumentType = value; }
        }

        /// <summary>
        /// Gets the root <see cref="DocumentLibrary"/> document
        /// </summary>
        public Document RootLibraryDocument
        {
            get { return DocumentLibraryManager.GetRootDocument(); }
        }

        /// <summary>
        /// Gets the <see cref="DocumentLibrary"/>v3 referenced and non referenced documents
        /// </summary>
        public IEnumerable<Document> LibraryDocuments
        {
            get { return DocumentLibraryManager.GetDocuments(); }
        }

        /// <summary>
        /// Signals the start of a new transaction
        /// </summary>
        public void BeginTransaction()
        {
            Log.Debug("MiteTiaEngine: BeginTransaction enter");
            TransactionEventArgs args = null;

            // An inactive license halts the engine and returns without opening a transaction.
            // ChangeState throws if the engine was not Ready.
            if (SoftwareLicense.Status != LicenseStatus.Active)
            {
                Log.Warning("Software license not active. Cannot process document transaction.");
                ChangeState(PlatformState.Ready, PlatformState.HaltedPendingLicenseActivation);

                return;
            }

            VerifyState(PlatformState.Ready);

            // Only one transaction is open at a time. An open one is closed first, which also
            // completes its current document.
            if (m_CurrentTransaction != null)
            {
                EndTransaction();
            }

            lock (this)
            {
                m_TransactionStopwatch = Stopwatch.StartNew();
                m_CurrentTransaction = new Transaction();

                Log.Info("TRANSACTION id={{{0}}}", m_CurrentTransaction.TransactionInfo.Id);
                args = new TransactionEventArgs(m_CurrentTransaction.TransactionInfo);
            }

            // Raised outside the lock, so handler code never runs while the engine lock is held.
            if (TransactionNew != null)
            {
                TransactionNew(this, args);
            }

            lock (this)
            {
                // The transaction closed earlier is disposed only now, after TransactionNew has
                // run.
                if (m_PreviousTransaction != null)
                {
                    m_PreviousTransaction.Dispose();
                    m_PreviousTransaction = null;
                }
            }

            Log.Debug("MiteTiaEngine: BeginTransaction exit");
        }

        /// <summary>
        /// signals the end of a current transaction (This methos is automatically called whenever a BeginTransction call is made
        /// so there is no need to explicitly call this method, unless you want to manually signal the end of a transaction without starting another.
        /// </summary>
        public void EndTransaction()
        {
            Log.Debug("MiteTiaEngine: EndTransaction enter");
            // Throws unless Ready, so a transaction cannot be ended while a document is
            // processing.
            VerifyState(PlatformState.Ready);
 
            if (m_CurrentTransaction != null)
            {
                CloseTransaction();
            }
 
            Log.Debug("MiteTiaEngine: EndTransaction exit");
        }

        /// <summary>
        /// Signals the start of document processing
        /// </summary>
        /// <param name="readerInfo">the <see cref="DocumentReaderInfo"/> information about the device that is starting document processing</param>
        public void BeginDocument(DocumentReaderInfo readerInfo)
        {
            Log.Debug("MiteTiaEngine: BeginDocument enter");
            VerifyState(PlatformState.Ready);

            m_DocumentStopwatch = Stopwatch.StartNew();
            ClassificationTime = TimeSpan.Zero;
            ExtractionTime = TimeSpan.Zero;
            AuthenticationTime = TimeSpan.Zero;
            TotalTime = TimeSpan.Zero;
            // readerInfo must not be null, because it is dereferenced here before any check.
            Log.Info("BEGIN DOCUMENT: Reader class='{0}', name='{1}', sn='{2}', calibrated={3}, caldate={4}, hasSC={5}, hasMS={6}, trustRes={7}",
                     readerInfo.DeviceClass, readerInfo.DeviceName, readerInfo.SerialNumber, readerInfo.Calibrated, readerInfo.CalibrationDate, readerInfo.HasContactlessChipReader, readerInfo.HasMagstripeReader, 
                     readerInfo.MeasuredResolution);

            // A document started without a transaction opens one implicitly.
            if (m_CurrentTransaction == null)
            {
                BeginTransaction();
            }

            lock (this)
            {
                // Clears the previous document's error so that LastPlatformError reflects only
                // this document.
                m_LastPlatformError = null;
                m_CurrentDocument = new DocumentContext(this, m_OzoneClientSettings, readerInfo, m_CurrentTransaction);

                Log.Info("DOCUMENT id={{{0}}}", m_CurrentDocument.DocumentInfo.Id);

                m_CurrentTransaction.Documents.Add(m_CurrentDocument.Document);
                // AddImage, AddData and the request methods all require the Processing state set
                // here.
                ChangeState(PlatformState.Ready, PlatformState.Processing);
            }

            if (DocumentNew != null)
            {
                DocumentNew(this, new DocumentEventArgs(m_CurrentDocument.Document, m_CurrentTransaction.TransactionInfo));
            }

            Log.Debug("MiteTiaEngine: BeginDocument exit");
        }

        /// <summary>
        /// Signals the start of the document capture process
        /// </summary>
        public void BeginCapture()
        {
            Log.Debug("MiteTiaEngine: BeginCapture enter");

            lock (this)
            {
                // The signals are reset before ProcessDocument is queued, so it never sees a set
                // left over from the last document.
                m_CaptureCompletedSignal.Reset();
                m_DocumentFlip = false;
                DuplexSignal.Reset();
                m_DocumentProcessingWorker.QueueTask((Action)ProcessDocument);
            }

            Log.Debug("MiteTiaEngine: BeginCapture exit");
        }

        /// <summary>
        /// Cancels the current document without producing a document result but does not cancel the transaction
        /// </summary>
        public void CancelDocument()
        {
            Log.Debug("MiteTiaEngine: CancelDocument enter");

            lock (this)
            {
                if (m_CurrentDocument == null)
                {
                    Log.Info("MiteTiaEngine: CancelDocument called with no current document");
                }
                else
                {
                    // A status already set, such as DataComplete, is kept. Only an unset status
                    // becomes DocumentCanceled.
                    if (m_CurrentDocument.DocumentInfo.CompletionStatus == DocumentCompletionStatus.Unspecified)
                    {
                        m_CurrentDocument.DocumentInfo.CompletionStatus = DocumentCompletionStatus.DocumentCanceled;
                    }
                    m_CurrentDocument.CancelAllWaits();
                    m_DocumentFlip = false;
                    // Releases a pending flip wait. Because m_DocumentFlip is false,
                    // ProcessDocument skips the back side.
                    DuplexSignal.Set();
                }

                // Cancelling always returns classification to Automatic.
                if (ClassificationMode == ClassificationMode.Manual)
                {
                    ClassificationMode = ClassificationMode.Automatic;
                }
            }

            Log.Debug("MiteTiaEngine: CancelDocument exit"); 
        }

        /// <summary>
        /// Cancels the duplex flip
        /// </summary>
        public void CancelDocumentFlip()
        {
            Log.Debug("MiteTiaEngine: CancelDocumentFlip enter");

            lock (this)
            {
                if (m_CurrentDocument == null)
                {
                    Log.Info("MiteTiaEngine: CancelDocumentFlip called with no current document");
                }
                else
                {
                    // Unlike CancelDocument, the completion status is left alone. Processing
                    // therefore continues with the front side only.
                    m_CurrentDocument.CancelAllWaits();

                    m_DocumentFlip = false;
                    DuplexSignal.Set();
                }
            }

            Log.Debug("MiteTiaEngine: CancelDocumentFlip exit");
        }

        /// <summary>
        /// Signals the scanner to continue with the second portion of a duplex pair of capture profiles
        /// </summary>
        public void ContinueDocument()
        {
            Log.Debug("MiteTiaEngine: ContinueDocument enter");
            // The flag is set before the signal so the waiting thread reads true once it is
            // released.
            m_DocumentFlip = true;
            DuplexSignal.Set();
            Log.Debug("MiteTiaEngine: ContinueDocument exit");
        }

        /// <summary>
        /// Adds an image to the current document image as part of the current platform processing flow (Recommended over AddImage(bitmap method)
        /// </summary>
        /// <param name="side">the <see cref="DocumentSide"/> of the image to try to add</param>
        /// <param name="lighting">type of light, <see cref="DocumentLighting"/> used to capture this image</param>
        /// <param name="settings">exposure settings, <see cref="DocumentCaptureSettings"/> describing special characteristics of this image</param>
        /// <param name="fastBitmap"><see cref="FastBitmap"/> image that needs processed as part of a document</param>
        /// <param name="source">source of the image (at this point not used but reserved for future use of knowing where the image came from (Ex: Scanner or Document Sample</param>
        /// <param name="lacksFrequencyFeatures">True if bitmap lacks sufficient frequency features for further feature detection.  For example, partial signature captures will not be able to determine document bounds, and will give bogus results if used as a reference image</param>
        public void AddImage(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings, FastBitmap fastBitmap, string source, bool lacksFrequencyFeatures)
        {
            Bitmap bitmap = null;

            if (fastBitmap != null)
            {
                // The FastBitmap is converted and then disposed here, so callers must not use it
                // afterwards.
                bitmap = fastBitmap.ToBitmap();
                fastBitmap.Dispose();
            }

            AddImage(side, lighting, settings, bitmap, source, lacksFrequencyFeatures);
        }

        /// <summary>
        /// Adds an image to the current document image as part of the current platform processing flow (Recommended over AddImage(FastBitmap method)
        /// </summary>
        /// <param name="side">the <see cref="DocumentSide"/> of the image to try to add</param>
        /// <param name="lighting">type of light, <see cref="DocumentLighting"/> used to capture this image</param>
        /// <param name="settings">exposure settings, <see cref="DocumentCaptureSettings"/> describing special characteristics of this image</param>
        /// <param name="bitmap"><see cref="System.Drawing.Bitmap"/> image that needs processed as part of a document</param>
        /// <param name="source">source of the image (at this point not used but reserved for future use of knowing where the image came from (Ex: Scanner or Document Sample</param>
        /// <param name="lacksFrequencyFeatures">True if bitmap lacks sufficient frequency features for further feature detection.  For example, partial signature captures will not be able to determine document bounds, and will give bogus results if used as a reference image</param>
        public void AddImage(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings, Bitmap bitmap, string source, bool lacksFrequencyFeatures)
        {
            Log.Debug("MiteTiaEngine: AddImage enter, side={0}, lighting={1}, settings={2}, bitmap={3}, source={4}",
                      side, lighting, settings, bitmap != null, source);

            if (m_CurrentDocument != null)
            {
                // The capture is audited before the state and slot checks, so rejected images are
                // recorded too.
                var entry = m_CurrentDocument.Audit.Add(Audit.ImageCaptured, 1);
                 
                entry.SetPropertyValue(Audit.Side, side);
                entry.SetPropertyValue(Audit.Lighting, lighting.Spectrum);
                entry.SetPropertyValue(Audit.Axis, lighting.Axis);
                entry.SetPropertyValue(Audit.IsNull, bitmap == null);
                entry.SetPropertyValue(Audit.Height, bitmap == null? 0 : bitmap.Height);
                entry.SetPropertyValue(Audit.Width, bitmap == null? 0 : bitmap.Width);
                entry.SetPropertyValue(Audit.Resolution, bitmap == null? 0 : bitmap.HorizontalResolution);
                entry.SetPropertyValue(Audit.ResolutionHorizontal, bitmap == null? 0 : bitmap.HorizontalResolution);
                entry.SetPropertyValue(Audit.ResolutionVertical, bitmap == null? 0 : bitmap.VerticalResolution);
                   
            }

            bool hadBitmap = false;
            DocumentImage image = null;
            DocumentInfo info = null;

            lock (this)
            {
                VerifyState(PlatformState.Processing);

                if (m_CurrentDocument == null)
                {
                    throw new CaldaVelException("MiteTiaEngine: AddImage called with no current document");
                }

                // The slot must already exist in the document; AddImage never creates one.
                image = m_CurrentDocument.Document.Images[side, lighting];

                if (image == null)
                {
                    throw new CaldaVelException("MiteTiaEngine.AddImage: Image (side={0}, lighting={1}, settings={2}) not found in current document", side, lighting, settings);
                }

                info = m_CurrentDocument.Document.DocumentInfo;
            }

            // Taken before the depth check below, which may drop the bitmap.
            hadBitmap = bitmap != null;

            if (hadBitmap)
            {
                // The first non-null bitmap fixes the document size; later images do not change
                // it.
                if (info.DocumentSize.Size.IsEmpty)
                {
                    info.DocumentSize.Size = new SizeM(bitmap.Size, bitmap.HorizontalResolution, ResolutionUnit.PixelsPerInch);
                    Log.Debug("MiteTiaEngine: Bitmap size={0}, Document size={1}", bitmap.Size, info.DocumentSize.Size);
                }

                // Make sure image is correct color depth.
                if (lighting.Spectrum != DocumentLighting.LightSpectrum.IR && Image.GetPixelFormatSize(bitmap.PixelFormat) == 8)
                {
                    // 8-bit images are accepted only under IR lighting. Any other 8-bit image is
                    // disposed, and the slot receives a null bitmap.
                    Log.Warning("MiteTiaEngine.AddImage: Specified image depth not supported, side={0}, lighting={1}, depth={2}, source={3}",
                        side, lighting, Image.GetPixelFormatSize(bitmap.PixelFormat), source);
                    bitmap.Dispose();
                    bitmap = null;
                }
            }

            // Locked on the image because ProcessDocument reads the bitmap under the same lock.
            lock (image)
            {
                image.LacksFrequencyFeatures = lacksFrequencyFeatures;
                image.Bitmap = bitmap;
            }

            if (hadBitmap && DocumentImageAdded != null)
            {
                DocumentImageAdded(this, new DocumentImageEventArgs(image, m_CurrentDocument.Document, m_CurrentTransaction.TransactionInfo));
            }

            Log.Debug("MiteTiaEngine: AddImage exit, side={0}, lighting={1}, settings={2}, bitmap={3}, source={4}",
                      side, lighting, settings, bitmap != null, source);
        }

        /// <summary>
        /// Adds a location image for Stereobarcode-driven viewport captures
        /// </summary>
        /// <param name="side">the side of the document for the image</param>
        /// <param name="image">The image to add</param>
        public void AddLocationImage(DocumentSide side, FastBitmap image)
        {
            Log.Debug("MiteTiaEngine: AddLocationImage enter, side={0}", side);

            lock (this)
            {
                VerifyState(PlatformState.Processing);
                if (m_CurrentDocument == null)
                {
                    throw new CaldaVelException("MiteTiaEngine: AddLocationImage called with no current document");
                }

                m_CurrentDocument.Document.AddLocationImage(side, image);
            }

            Log.Debug("MiteTiaEngine: AddLocationImage exit, side={0}", side);
        }

        /// <summary>
        /// Adds electronic data to the current document as a part of the current platform processing flow
        /// </summary>
        /// <param name="dataIdentifier">a specified identifier name <see cref="DataCaptureProfile"/> that identifies the type of data being added to the current document</param>
        /// <param name="data">the data object to add to the current document must cast appropriately to the specified dataIdentifier type</param>
        /// <param name="source">a string reflecting the source of the data for logging and auditing purposes (currently uesd for logging purposes)</param>
        public void AddData(string dataIdentifier, object data, string source)
        {
            Log.Debug("MiteTiaEngine: AddData enter (dataIdentifier={0}, data={1})", dataIdentifier, data != null && data is ChipData ? (data as ChipData).RawData != null : data is BarcodeData ? (data as BarcodeData).RawData != null : data != null);
            DocumentEData eData = null;

            lock (this)
            {
                VerifyState(PlatformState.Processing);

                if (m_CurrentDocument == null)
                {
                    throw new CaldaVelException("MiteTiaEngine: AddData called with no current document");
                }

                // Every call is audited. The recorded length is the element count for barcode
                // arrays, the byte count for chip raw data and byte arrays, and zero otherwise.
                var entry = m_CurrentDocument.Audit.Add(Audit.DataCaptured, 1);
                entry.SetPropertyValue(Audit.DataIdentifier, dataIdentifier);
                entry.SetPropertyValue(Audit.IsNull, data == null);

                if (data != null)
                {
                    int length = 0;

                    if (data is BarcodeData[])
                    {
                        length = (data as BarcodeData[]).Length;
                    }
                    else if (data is ChipData)
                    {
                        ChipData chipData = (ChipData)data;

                        if (chipData.RawData != null)
                        {
                            length = chipData.RawData.Length;
                        }
                    }
                    else if (data is byte[])
                    {
                        length = ((byte[])data).Length;
                    }

                    entry.SetPropertyValue(Audit.Length, length);
                }
                else
                {
                    entry.SetPropertyValue(Audit.Length, 0);
                }

                // The identifier must already be registered in the document's e-data; unknown
                // identifiers throw.
                eData = m_CurrentDocument.Document.EData[dataIdentifier];

                if (eData == null)
                {
                    throw new CaldaVelException("MiteTiaEngine: AddData (dataIdentifier={0}) not found in current document", dataIdentifier);
                }

                // If this is bar code data union it with what is already added
                if (dataIdentifier == "BARCODE")
                {
                    // Barcode reads accumulate across calls, and Union drops entries that compare
                    // equal. Anything other than a BarcodeData array, including null, clears all
                    // barcode data.
                    if ((data as BarcodeData[]) != null)
                    {
                        if (eData.Data != null)
                        {
                            var bds = (BarcodeData[])eData.Data;
                            eData.Data = bds.Union((BarcodeData[])data).ToArray();
                        }
                        else
                        {
                            eData.Data = data;
                        }
                    }
                    else
                    {
                        eData.Data = null;
                    }
                }
                else
                {
                    // Handle the incoming data
                    if (eData.Data is ChipData && (eData.Data as ChipData).RawData == null)
                    {
                        // A ChipData with no raw bytes counts as empty and is replaced.
                        eData.Data = data;
                    }
                    else if (eData.Data == null)
                    {
                        // For other identifiers the first non-empty value wins, and later data is
                        // ignored.
                        if (dataIdentifier == "MRZ")
                        {
                            byte[] mrzRaw = data as byte[];
                            var mrz = mrzRaw == null ? string.Empty : Encoding.ASCII.GetString(mrzRaw);
                            // MRZ bytes are kept only if the text is at least 5 characters long,
                            // characters 3 to 5 (with '<' trimmed) name a known issuer, and no '*'
                            // or '^' appears. Example: "I<AB<..." gives the issuer code "AB".
                            // Otherwise the MRZ is cleared.
                            if (mrzRaw != null && mrz.Length >= 5 && DocumentLibraryManager.GetIssuerByCode(mrz.Substring(2, 3).Trim('<')) != null
                                && !mrz.ToCharArray().Intersect(new[] { '*', '^' }).Any())
                            {
                                eData.Data = mrzRaw;
                            }
                            else
                            {
                                eData.Data = null;
                            }
                        }
                        else
                        {
                            eData.Data = data;
                        }
                    }

                }
            }

            Log.Debug("MiteTiaEngine: AddData exit (dataIdentifier={0}, data={1})", dataIdentifier, eData != null && eData.Data != null && eData.Data is ChipData ? (eData.Data as ChipData).RawData != null : eData.Data is BarcodeData ? (eData.Data as BarcodeData).RawData != null : eData.Data != null);
        }

        /// <summary>
        /// Signifies the completion of the last peice of capture for the current document in cases where a document cannot be completed through the normal processing channels (such as no images, or incomplete optical triggers
        /// </summary>
        public void CaptureCompleted()
        {
            Log.Debug("MiteTiaEngine: CaptureCompleted enter");

            lock (this)
            {
                // Cancel any waits for incoming data - we're not expecting any.
                if (CurrentDocument == null)
                {
                    Log.Warning("MiteTiaEngine.CaptureCompleted called with no current document.");
                }
                else
                {
                    // No more data is expected, so any pending data waits are released.
                    CurrentDocument.CancelAllWaits();
                }

                // Set even without a document, so a waiting ProcessDocument is released.
                m_CaptureCompletedSignal.Set();
            }

            Log.Debug("MiteTiaEngine: CaptureCompleted exit");
        }

        /// <summary>
        /// Gets the current <see cref="PlatformState"/>
        /// </summary>
        public PlatformState PlatformState
        {
            get { return m_CurrentState; }
        }

        /// <summary>
        /// Gets the last error <see cref="MiteTiaException"/> posted by the engine during the document process
        /// </summary>
        public MiteTiaException LastPlatformError
        {
            get { return m_LastPlatformError; }
        }

        /// <summary>
        /// Gets the <see cref="LicenseInfo"/> for the currently used license
        /// </summary>
        public LicenseInfo LicenseInfo
        {
            get
            {
                // Dates that do not apply to the license type are DateTime.MinValue, and an empty
                // activation id becomes null.
                return new LicenseInfo()
                {
                    Activated = SoftwareLicense.Status == LicenseStatus.Active,
                    ActivationDate = SoftwareLicense.Status == LicenseStatus.Active ? SoftwareLicense.ActivationDate : DateTime.MinValue,
                    ActivationId = SoftwareLicense.ActivationId != Guid.Empty ? SoftwareLicense.ActivationId.ToString("D") : null,
                    AnnualLicense = SoftwareLicense.Type == LicenseType.Annual,
                    AnnualExpirationDate = SoftwareLicense.Type == LicenseType.Annual ? SoftwareLicense.ExpirationDate : DateTime.MinValue,
                    EvalLicense = SoftwareLicense.Type == LicenseType.Evaluation,
                    EvalExpirationDate = SoftwareLicense.Type == LicenseType.Evaluation ? SoftwareLicense.ExpirationDate : DateTime.MinValue,
                    MaintenanceExpirationDate = SoftwareLicense.Type == LicenseType.License ? SoftwareLicense.MaintenanceExpirationDate : DateTime.MinValue,
                    LicenseKey = SoftwareLicense.Key,
                    CustomerName = SoftwareLicense.CustomerName,
                    HasAuthenticationSupport = SoftwareLicense.GetIsFeatureOptionEnabled("Feature_Authentication")
                };
            }
        }

        /// <summary>
        /// Gets the <see cref="Version"/> of the Software
        /// </summary>
        public Version SoftwareVersion
        {
            get
            {
                var result = new Version(0, 0, 0);
                try
                {
                    // Only major.minor.build are kept; any failure yields 0.0.0.
                    result = new Version(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3));
                }
                catch { }
                return result;
            }
        }
        
        /// <summary>
        /// Gets the <see cref="Version"/> of the document library currently loaded using the MiteTia Library
        /// </summary>
        public Version LibraryVersion
        {
            get
            {
                var result = new Version(0, 0, 0, 0);
                try
                {
                    result = DocumentLibraryManager.GetProductInfo().Version;
                }
                catch { }
                return result;
            }
        }

        /// <summary>
        /// Gets or sets the flag to flip the visible image to align with the document when the reader and the document
        /// are in opposing orientation (DEFAULT is True - document flipped if necessary)
        /// </summary>
        /// <remarks>Does not affect the actual orientation of ALL images but only the document (visible) image</remarks>
        public bool PresentationCorrection { get; set; }
        #endregion

        #region Internal - Public Method API's used within the engine

        internal float AlertThresholdCaution
        {
            get
            {
                // Any sensitivity other than VeryLow, Low or High uses the Normal threshold.
                switch (m_AuthenticationSensitivity)
                {
                    case AuthenticationSensitivityType.VeryLow:
                        return m_AlertThresholdVeryLowCaution;
                    case AuthenticationSensitivityType.Low:
                        return m_AlertThresholdLowCaution;
                    case AuthenticationSensitivityType.High:
                        return m_AlertThresholdHighCaution;
                    default:
                        return m_AlertThresholdNormalCaution;
                }
            }
        }
        internal float AlertThresholdFail
        {
            get
            {
                switch (m_AuthenticationSensitivity)
                {
                    case AuthenticationSensitivityType.VeryLow:
                        return m_AlertThresholdVeryLowFail;
                    case AuthenticationSensitivityType.Low:
                        return m_AlertThresholdLowFail;
                    case AuthenticationSensitivityType.High:
                        return m_AlertThresholdHighFail;
                    default:
                        return m_AlertThresholdNormalFail;
                }
            }
        }
        internal double PValueThresholdCaution
        {
            get
            {
                switch (m_AuthenticationSensitivity)
                {
                    case AuthenticationSensitivityType.VeryLow:
                        return PValueThresholdVeryLowCaution;
                    case AuthenticationSensitivityType.Low:
                        return PValueThresholdLowCaution;
                    case AuthenticationSensitivityType.High:
                        return PValueThresholdHighCaution;
                    default:
                        return PValueThresholdNormalCaution;
                }
            }
        }

        internal double PValueThresholdFail
        {
            get
            {
                switch (m_AuthenticationSensitivity)
                {
                    case AuthenticationSensitivityType.VeryLow:
                        return PValueThresholdVeryLowFail;
                    case AuthenticationSensitivityType.Low:
                        return PValueThresholdLowFail;
                    case AuthenticationSensitivityType.High:
                        return PValueThresholdHighFail;
                    default:
                        return PValueThresholdNormalFail;
                }
            }
        }
        internal double ZScoreThresholdCaution
        {
            get
            {
                switch (m_AuthenticationSensitivity)
                {
                    case AuthenticationSensitivityType.VeryLow:
                        return ZScoreThresholdVeryLowCaution;
                    case AuthenticationSensitivityType.Low:
                        return ZScoreThresholdLowCaution;
                    case AuthenticationSensitivityType.High:
                        return ZScoreThresholdHighCaution;
                    default:
                        return ZScoreThresholdNormalCaution;
                }
            }
        }

        internal double ZScoreThresholdFail
        {
            get
            {
                switch (m_AuthenticationSensitivity)
                {
                    case AuthenticationSensitivityType.VeryLow:
                        return ZScoreThresholdVeryLowFail;
                    case AuthenticationSensitivityType.Low:
                        return ZScoreThresholdLowFail;
                    case AuthenticationSensitivityType.High:
                        return ZScoreThresholdHighFail;
                    default:
                        return ZScoreThresholdNormalFail;
                }
            }
        }

        /// <summary>
        /// Valid only while Processing; throws otherwise.
        /// </summary>
        internal void FireImageRequest(DocumentCaptureProfile profile)
        {
            VerifyState(PlatformState.Processing);
            Log.Internal("MiteTiaEngine: Firing image request for {0}", profile);

            if (ImageRequest != null)
            {
                ImageRequest(this, new ImageRequestEventArgs(profile.Side, profile.Lighting, profile.Settings));
            }
        }

        internal void FireDataRequest(string dataIdentifier)
        {
            VerifyState(PlatformState.Processing);
            Log.Internal("MiteTiaEngine: Queueing capture request for e-Data {0}", dataIdentifier);

            if (DataRequest != null)
            {
                DataRequest(this, new DataRequestEventArgs(dataIdentifier));
            }
        }

        private void FireDocumentFlipEvent()
        {
            // With no subscriber nothing is reset, so the flip wait depends on DuplexSignal as
            // BeginCapture left it.
            if (DocumentFlip != null)
            {
                m_DocumentFlip = false;     // Force the flipped signal to false because we need to wait for the flip command from the caller
                DuplexSignal.Reset();

                DocumentFlip(this, EventArgs.Empty);
            }
        }

        internal void FireRequestCaptures(IList<DocumentCaptureProfile> imageCaptures, IList<DataCaptureProfile> dataCaptures)
        {
            // Valid only while Processing. Handlers receive the two lists exactly as passed in.
            VerifyState(PlatformState.Processing);
            Log.Debug("MiteTiaEngine: Queueing capture requests, images={0}, binaries={1}", imageCaptures.Count, dataCaptures.Count);
            foreach (var p in dataCaptures)
            {
                Log.Debug("MiteTiaEngine: request data capture - {0}", p.Name);

            }

            foreach (var p in imageCaptures)
            {

                Log.Debug("MiteTiaEngine: request image capture - {0}:{1}", p.Side, p.Lighting);
            }

            if (RequestCaptures != null)
            {
                var args = new RequestCapturesEventArgs(imageCaptures, dataCaptures);
                RequestCaptures(this, args);
            }
        }

        /// <summary>
        /// Determines the DataAccess key for RFID-bearing documents through the document MRZ or RFID fields
        /// </summary>
        /// <param name="cancelDataRequests">Signifies whether no more data requests are expected</param>
        /// <returns>the data access key for an RFID-bearing document or null if the information is not available</returns>
        public string GetDataAccessKey(bool cancelDataRequests)
        {
            // Requires a current document. Marks the data complete unless a status is already set,
            // then stops all data waits.
            if (cancelDataRequests)
            {
                if (m_CurrentDocument.DocumentInfo.CompletionStatus == DocumentCompletionStatus.Unspecified)
                {
                    m_CurrentDocument.DocumentInfo.CompletionStatus = DocumentCompletionStatus.DataComplete;
                }
                m_CurrentDocument.Document.EData.CancelAllWaits();
            }

            // Sources are tried in order: the key already extracted, then the raw MRZ text, then a
            // poll of up to three one-second sleeps (about 3 s at most) for the key to appear.
            string result = m_CurrentDocument.DataAccessKey;

            if (string.IsNullOrEmpty(result))
            {
                // Wait for a while for data access key to move through the capture/process pipeline.
                DocumentEData mrz = null;
                mrz = m_CurrentDocument.Document.EData["MRZ"];
                if (mrz != null && mrz.Data != null)
                {
                    Log.Debug("GetDataAccessKey, MRZ based on EData MRZ");
                    // The MRZ bytes are decoded as ASCII and returned as the key.
                    result = Encoding.ASCII.GetString((byte[])mrz.Data);
                }
                else
                {
                    int count = 3;
                    DocumentContext document = m_CurrentDocument; // the document may close while this waits

                    while (document.DataAccessKey == null && count-- > 0)
                    {
                        Thread.Sleep(1000);
                    }

                    result = document.DataAccessKey;
                }
            }

            return result;
        }

        /// <summary>
        /// Compares two lighting configurations
        /// </summary>
        /// <param name="lighting1">DocumentLighting to compare</param>
        /// <param name="lighting2">DocumentLighting to compare</param>
        /// <returns>boolean indicating if they are equivalent</returns>
        internal bool CompareLighting(DocumentLighting lighting1, DocumentLighting lighting2)
        {
            bool result = false;

            // All handlers share one args object, so the value set by the last handler wins.
            // Without handlers, DocumentLighting.Equals decides.
            if (CompareLightingRequest != null)
            {
                var args = new CompareLightingEventArgs(lighting1, lighting2);
                CompareLightingRequest(this, args);
                result = args.Equivalent;
            }
            else
            {
                result = lighting1.Equals(lighting2);
            }

            return result;
        }

        /// <summary>
        /// Extracts a region
        /// </summary>
        internal DocumentRegion ExtractRegion(DocumentContext document, Region libraryRegion)
        {
            return m_RegionExtractor.ExtractRegion(document, libraryRegion);
        }

        /// <summary>
        /// Extracts a field
        /// </summary>
        internal DocumentField ExtractField(DocumentContext document, Field libraryField)
        {
            return m_FieldExtractor.ExtractField(document, libraryField);
        }

        /// <summary>
        /// Extracts a subordinate anchor
        /// </summary>
        internal DocumentAnchor ExtractAnchor(DocumentContext document, Anchor libraryAnchor)
        {
            var docType = document.DocumentInfo.Type;

            Log.Debug("Extracting anchor {0}", libraryAnchor.Name);

            // The anchor object must be a Field, Region or Validation, and anything else throws. A
            // processor that is not IAnchorable only logs and returns null.
            if (libraryAnchor.Object == null)
            {
                throw new CaldaVelException("ExtractAnchor({0}) failed; anchor object not found", libraryAnchor.Name);
            }

            Processor processor;

            if (libraryAnchor.Object is Field)
            {
                processor = (libraryAnchor.Object as Field).Processor;
            }
            else if (libraryAnchor.Object is Region)
            {
                processor = (libraryAnchor.Object as Region).Processor;
            }
            else if (libraryAnchor.Object is Validation)
            {
                processor = (libraryAnchor.Object as Validation).Processor;
            }
            else
            {
                throw new CaldaVelException("ExtractAnchor: Invalid anchor processor");
            }

            IAnchorable anchor = processor.Instance as IAnchorable;
            if (anchor == null)
            {
                Log.Error("ExtractAnchor: Invalid anchor processor.");
                return null;
            }

            DocumentAnchor result = anchor.Anchor(document, libraryAnchor);

            if (result != null)
            {
                Log.Debug("MiteTiaEngine: Extract anchor complete. Anchor position = ({0},{1})", result.Position.X, result.Position.Y);
            }
            else
            {
                Log.Debug("MiteTiaEngine: Extract anchor failed.");
            }

            return result;
        }

        internal void FireRegionAdded(DocumentRegion region)
        {
            if (DocumentRegionAdded != null)
            {
                DocumentRegionAdded(this, new DocumentRegionEventArgs(region, m_CurrentDocument.Document, m_CurrentTransaction.TransactionInfo));
            }
        }

        internal void FireFieldChanged(DocumentField field)
        {
            if (DocumentFieldChanged != null)
            {
                DocumentFieldChanged(this, new DocumentFieldEventArgs(field, m_CurrentDocument.Document, m_CurrentTransaction.TransactionInfo));
            }
        }

        internal void FireAuthenticationAdded(DocumentAuthentication authentication)
        {
            if (DocumentAuthenticationAdded != null)
            {
                DocumentAuthenticationAdded(this, new DocumentAuthenticationEventArgs(authentication, m_CurrentDocument.Document, m_CurrentTransaction.TransactionInfo));
            }
        }

        internal void FireCaptureCompleteRequest()
        {
            Log.Debug("MiteTiaEngine: FireCaptureCompleteRequest enter");

            if (CaptureCompleteRequest != null)
            {
                CaptureCompleteRequest(this, new EventArgs());
            }

            Log.Debug("MiteTiaEngine: FireCaptureCompleteRequest exit");
        }

        private void TryExtractDataAccessKey(Document libraryDocument)
        {
            // Does nothing once a key is set, so the first key found sticks. A null library
            // document, a missing property or a non-Field value leaves the key null.
            if (CurrentDocument.DataAccessKey == null)
            {
                // The first property named RFIDChipBACField or EUDLChipBACField is used.
                var keyProperty = libraryDocument != null ? libraryDocument.Properties.FirstOrDefault(p => p.Name == "RFIDChipBACField" || p.Name == "EUDLChipBACField") : null;
                var keyField = keyProperty != null && (keyProperty.Value is Field) ? (keyProperty.Value as Field) : null;
                var field = keyField != null ? ExtractField(this.CurrentDocument, keyField) : null;

                // The key itself is never logged; only whether it is non-empty appears, and only
                // at Internal level.
                if (Log.IsInternalEnabled)
                {
                    Log.Internal("MiteTiaEngine: TryExtractDataAccessKey, document={0}, property={1}, field={2}, value={3}",
                        libraryDocument == null ? string.Empty : libraryDocument.FullName,
                        keyProperty == null ? string.Empty : keyProperty.Name,
                        keyField == null ? string.Empty : keyField.Name,
                        field == null ? string.Empty : (!string.IsNullOrEmpty(field.Value as string)).ToString());
                }
                else
                {
                    Log.Debug("MiteTiaEngine: TryExtractDataAccessKey, document={0}, property={1}, field={2}",
                        libraryDocument == null ? string.Empty : libraryDocument.FullName,
                        keyProperty == null ? string.Empty : keyProperty.Name,
                        keyField == null ? string.Empty : keyField.Name);
                }

                CurrentDocument.DataAccessKey = field != null ? field.Value as string : null;
            }
        }

        private void CloseTransaction()
        {
            // CloseDocument also calls this after clearing the document, so every closed document
            // ends its transaction.
            Log.Debug("MiteTiaEngine: CloseTransaction enter");

            try
            {
                if (m_CurrentTransaction == null)
                {
                    Log.Error("MiteTiaEngine: CloseTransaction called with no transaction in progress");
                    return;
                }

                // An open document is completed before the transaction is reported complete.
                if (m_CurrentDocument != null)
                {
                    CloseDocument();
                }

                if (TransactionComplete != null)
                {
                    TransactionComplete(this, new TransactionEventArgs(m_CurrentTransaction.TransactionInfo));
                }

                lock (this)
                {
                    if (m_CurrentTransaction != null)
                    {
                        // The closed transaction stays referenced until the next BeginTransaction
                        // disposes it.
                        m_PreviousTransaction = m_CurrentTransaction;
                        m_CurrentTransaction = null;
                    }
                }

                Log.Info("TRANSACTION id={{{0}}}", m_PreviousTransaction.TransactionInfo.Id);
                m_TransactionStopwatch.Stop();
                Log.Info("TRANSACTION COMPLETED: elapsed={0}", m_TransactionStopwatch.Elapsed);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MiteTiaEngine: Exception occurred in CloseTransaction");
            }
            finally 
            {
                // Always make sure we get a the transaction closed if there was one.
                m_CurrentTransaction = null;     
                
            }
            Log.Debug("MiteTiaEngine: CloseTransaction exit");
        }

        /// <summary>
        /// Chi-squared combination of normalized z-scores: each authentication that has one adds
        /// its square and one degree of freedom. Example: z-scores 1.5 and 2.0 give 2.25 + 4.0 =
        /// 6.25 with 2 degrees of freedom. With none, the p-value is 1.0.
        /// </summary>
        public double? CalcChiSquaredPValue()
        {

            int degreesOfFreedom = 0;
            double chiSquaredScore = 0.0;


            foreach (var auth in m_CurrentDocument.Document.Authentications.Where(it => it.NormalizedZScore.HasValue))
            {
                var normalzScore = auth.NormalizedZScore.Value;
               
                
                double chiScoreLocal = normalzScore * normalzScore;           

                chiSquaredScore += chiScoreLocal;
                degreesOfFreedom++;              



            } //end foreach


            double? pValue = degreesOfFreedom < 1 ? 1.0 : chiSquaredPvalue.pochisq(chiSquaredScore, degreesOfFreedom);

            // The results are stored on the document info as well as returned.
            m_CurrentDocument.DocumentInfo.ChiSquaredScore = chiSquaredScore;
            m_CurrentDocument.DocumentInfo.DegreesOfFreedom = degreesOfFreedom;
            m_CurrentDocument.DocumentInfo.PValue = pValue;

            Log.Debug("MiteTiaEngine.CalcChiSquaredPValue: ChiSquaredScore = {0}, DegreesOfFreedom = {1}, PValue = {2}", chiSquaredScore, degreesOfFreedom, pValue);
            return pValue;
        }


        /// <summary>
        /// Performs post-processing and final result production stuff
        /// </summary>
        private void CloseDocument()
        {
            Log.Debug("MiteTiaEngine: CloseDocument enter");

            try
            {
                if (m_CurrentDocument == null)
                {
                    Log.Error("MiteTiaEngine: CloseDocument called with no document in progress");
                    return;
                }
                //calculate the ChiSquqrePValue
                var pValue = CalcChiSquaredPValue();
                // Unless the result is unknown or authentication was skipped, resolve result based on collected authentication score.
                if (pValue != null &&  m_CurrentDocument.DocumentInfo.Result != AuthenticationResult.Unknown && m_CurrentDocument.DocumentInfo.Result != AuthenticationResult.Skipped)
                {
                    // Above the caution threshold the document passes, reported as Attention if
                    // any single test is Attention. Between the thresholds it is Caution, and at
                    // or below the fail threshold it is Failed. Unknown and Skipped results are
                    // never overwritten.
                    if (pValue > PValueThresholdCaution)
                    {
                        m_CurrentDocument.DocumentInfo.Result = m_CurrentDocument.Document.Authentications.Count(it => it.Result == AuthenticationResult.Attention) > 0 ? 
                            AuthenticationResult.Attention : 
                            AuthenticationResult.Passed;
                    }
                    else if (pValue > PValueThresholdFail)
                    {
                        m_CurrentDocument.DocumentInfo.Result = AuthenticationResult.Caution;
                    }
                    else
                    {
                        m_CurrentDocument.DocumentInfo.Result = AuthenticationResult.Failed; 
                    }
                }

                // Raised before the no-image check and before DocumentInfo.DocumentComplete()
                // runs.
                if (DocumentFinalize != null)
                {
                    DocumentFinalize(this, new DocumentEventArgs(m_CurrentDocument.Document, m_CurrentTransaction.TransactionInfo));
                }

                // A document that was not cancelled and has no error still fails if no image slot
                // received a bitmap.
                if (m_CurrentDocument.Document.DocumentInfo.CompletionStatus != DocumentCompletionStatus.DocumentCanceled && m_CurrentDocument.Document.DocumentInfo.DocumentError == null)
                {
                    if (m_CurrentDocument.Document.Images.Count(it => it.Bitmap != null) == 0)
                    {
                        m_CurrentDocument.Document.DocumentInfo.DocumentError = new MiteTiaException("Failed to capture document, no images available");
                    }
                }

                m_CurrentDocument.Document.DocumentInfo.DocumentComplete();

                // Exactly one of DocumentError or DocumentComplete is raised.
                if (m_CurrentDocument.Document.DocumentInfo.DocumentError != null)
                {
                    if (DocumentError != null)
                    {
                        DocumentError(this, new DocumentEventArgs(m_CurrentDocument.Document, m_CurrentTransaction.TransactionInfo));
                    }
                }
                else
                {
                    if (DocumentComplete != null)
                    {
                        DocumentComplete(this, new DocumentEventArgs(m_CurrentDocument.Document, m_CurrentTransaction.TransactionInfo));
                    }
                }

                m_DocumentStopwatch.Stop();
                TotalTime = m_DocumentStopwatch.Elapsed;
                var libraryDoc = m_CurrentDocument.LibraryDocument;

                Log.Info("DOCUMENT id={{{0}}}", m_CurrentDocument.DocumentInfo.Id);
                Log.Info("DOCUMENT COMPLETED: type='{0}', series='{1}', id={2} - risk={3}, result={4}", libraryDoc != null ? libraryDoc.Name : "<None>", libraryDoc != null ? libraryDoc.Issue : "<None>", libraryDoc != null ? libraryDoc.DocumentId.ToString("B") : "<None>", m_CurrentDocument.DocumentInfo.RiskFactor, m_CurrentDocument.DocumentInfo.Result);
                Log.Info("DOCUMENT COMPLETED: total={0} ms, classify={1} ms, extract={2} ms, authenticate={3} ms", TotalTime.TotalMilliseconds, ClassificationTime.TotalMilliseconds, ExtractionTime.TotalMilliseconds, AuthenticationTime.TotalMilliseconds);

                // Save the audit file

                SaveAudit();

                // Clear the document context

                lock (this)
                {
                    // SaveAudit reads m_CurrentDocument, so it must run before this is cleared.
                    // The transaction is closed only after that.
                    m_CurrentDocument = null;
                }

                // Close the transaction

                CloseTransaction();
            }
            finally
            {
                // Cleared again so that an exception anywhere above still leaves no current
                // document.
                lock (this)
                {
                    m_CurrentDocument = null;
                }
            }

            Log.Debug("MiteTiaEngine: CloseDocument exit");

        }

        /// <summary>
        /// Verifies that the engine is in the expected state
        /// </summary>
        /// <param name="expectedState">The expected state of the engine</param>
        /// <exception cref="CaldaVelException">The engine is not in the expected state</exception>
        private void VerifyState(PlatformState expectedState)
        {
            lock (this)
            {
                // Initializing as the expected state acts as a wildcard that matches any state.
                if (expectedState != m_CurrentState && expectedState != PlatformState.Initializing)
                {
                    throw new CaldaVelException("MiteTiaEngine: Expected platform state to be {0} when actual state is {1}", expectedState, m_CurrentState);
                }
            }
        }

        private void ChangeState(PlatformState expectedState, PlatformState newState)
        {
            PlatformState oldState;
            Exception evtError = null;

            lock (this)
            {
                VerifyState(expectedState);

                // Initializing can only be expected, never set.
                if (newState == PlatformState.Initializing)
                {
                    throw new CaldaVelException("MiteTiaEngine: Cannot set platform state to {0}", newState);
                }

                // Setting the current state again does nothing and raises no event.
                if (m_CurrentState == newState)
                {
                    Log.Debug("MiteTiaEngine: State already set to {0}", m_CurrentState);
                    return;
                }

                Log.Debug("MiteTiaEngine: Platform state changed from {0} to {1}", m_CurrentState, newState);

                oldState = m_CurrentState;
                m_CurrentState = newState;
                // The error is captured inside the lock, and the events are raised only after the
                // lock is released.
                evtError = LastPlatformError;
            }

            if (PlatformStatusChanged != null)
            {
                PlatformStatusChanged(this, new PlatformStatusEventArgs(oldState, newState));
            }

            // Let listeners know about error so they can take appropriate action.
            if (newState == PlatformState.Error && evtError != null && PlatformError != null)
            {
                // PlatformError is raised only on entering Error with a recorded error.
                PlatformError(this, new PlatformErrorEventArgs(evtError));
            }
        }

        public CaldaVel.MiteTia.SDK.TransactionDocument.Document LoadDocumentFromSample(Stream stream)
        {
            Log.Debug("MiteTiaEngine: LoadDocumentFromSample entered");

            CaldaVel.MiteTia.SDK.TransactionDocument.Document result = m_DocumentSampleDocumentLoader.LoadDocumentFromSample(stream);

            Log.Debug("MiteTiaEngine: LoadDocumentFromSample exited");

            return result;
        }

        public void ReleaseDocumentSharedMemory(string documentId)
        {
            Log.Debug("MiteTiaEngine: ReleaseDocumentSharedMemory entered");

            m_DocumentSampleDocumentLoader.ReleaseDocumentSharedMemory(documentId);

            Log.Debug("MiteTiaEngine: ReleaseDocumentSharedMemory exited");
        }

        /// <summary>
        /// Loads and applies settings from the specified configuration
        /// </summary>
        /// <param name="settings">The configuration settings to load</param>
        private void LoadSettings(ConfigurationNode settings, out ConfigurationNode librarySettings)
        {
            Log.Debug("MiteTiaEngine: LoadSettings entered");
            lock (this)
            {
                // Each sub-component reads its own section, and the library section is handed back
                // for OpenLibrary.
                librarySettings = settings["documentLibrary"];
                m_Classifier.LoadConfigData(settings["documentClassifier"]);
                m_RegionExtractor.LoadConfigData(settings["documentRegionExtractor"]);
                m_FieldExtractor.LoadConfigData(settings["documentFieldExtractor"]);
                m_Authenticator.LoadConfigData(settings["documentAuthenticator"]);

                m_AlertThresholdVeryLowCaution      = settings.GetSingle("platformEngine/documentAlertThresholds/veryLowSensitivity/cautionThreshold", m_AlertThresholdVeryLowCaution);
                m_AlertThresholdVeryLowFail         = settings.GetSingle("platformEngine/documentAlertThresholds/veryLowSensitivity/failThreshold", m_AlertThresholdVeryLowFail);
                m_AlertThresholdLowCaution          = settings.GetSingle("platformEngine/documentAlertThresholds/lowSensitivity/cautionThreshold", m_AlertThresholdLowCaution);
                m_AlertThresholdLowFail             = settings.GetSingle("platformEngine/documentAlertThresholds/lowSensitivity/failThreshold", m_AlertThresholdLowFail);
                m_AlertThresholdNormalCaution       = settings.GetSingle("platformEngine/documentAlertThresholds/normalSensitivity/cautionThreshold", m_AlertThresholdNormalCaution);
                m_AlertThresholdNormalFail          = settings.GetSingle("platformEngine/documentAlertThresholds/normalSensitivity/failThreshold", m_AlertThresholdNormalFail);
                m_AlertThresholdHighCaution         = settings.GetSingle("platformEngine/documentAlertThresholds/highSensitivity/cautionThreshold", m_AlertThresholdHighCaution);
                m_AlertThresholdHighFail            = settings.GetSingle("platformEngine/documentAlertThresholds/highSensitivity/failThreshold", m_AlertThresholdHighFail);

                m_LoadMRZData     = settings.GetBoolean("platformEngine/loadMRZData", m_LoadMRZData);

                // Profiles are appended to the existing collections rather than replacing them.
                foreach (ConfigurationNode captureProfileNode in settings.GetNodes("platformEngine/initialCaptureProfiles/documentProfiles/captureProfile"))
                {
                    DocumentCaptureProfile profile = new DocumentCaptureProfile();
                    profile.LoadConfigData(captureProfileNode);
                    m_InitialDocumentCaptureProfiles.Add(profile);
                }

                foreach (ConfigurationNode dataProfileNode in settings.GetNodes("platformEngine/initialCaptureProfiles/dataProfiles/captureProfile"))
                {
                    DataCaptureProfile profile = new DataCaptureProfile();
                    profile.LoadConfigData(dataProfileNode);
                    m_InitialDataCaptureProfiles.Add(profile);
                }

                foreach (ConfigurationNode captureProfileNode in settings.GetNodes("platformEngine/unknownTypeCaptureProfiles/captureProfile"))
                {
                    DocumentCaptureProfile profile = new DocumentCaptureProfile();
                    profile.LoadConfigData(captureProfileNode);
                    m_UnknownTypeCaptureProfiles.Add(profile);
                }

                // Additional settings
                m_OzoneClientSettings = new OzoneClientSettings()
                {
                    ApiEndpoint = settings.GetString("platformEngine/ozone/apiEndpoint"),
                    ApiVersion = settings.GetInt32("platformEngine/ozone/apiVersion", 1),
                    Enabled = settings.GetBoolean("platformEngine/ozone/enabled", false),
                    Timeout = TimeSpan.FromMilliseconds(settings.GetDouble("platformEngine/ozone/timeout", 5000))
                };

                Log.Info("MiteTiaEngine: Settings loaded:");
                Log.Info("     Alert sensitivity thresholds");
                Log.Info("          Low sensitivity: caution = {0}, fail = {1}", m_AlertThresholdLowCaution, m_AlertThresholdLowFail);
                Log.Info("          Normal sensitivity: caution = {0}, fail = {1}", m_AlertThresholdNormalCaution, m_AlertThresholdNormalFail);
                Log.Info("          High sensitivity: caution = {0}, fail = {1}", m_AlertThresholdHighCaution, m_AlertThresholdHighFail);
                Log.Info("     Load MRZ data = {0}", m_LoadMRZData);

                Log.Info("     Initial captures ({0} profiles):", m_InitialDocumentCaptureProfiles.Count);
                foreach (DocumentCaptureProfile captureProfile in m_InitialDocumentCaptureProfiles)
                {
                    Log.Info("          {0}", captureProfile);
                }

                Log.Info("     Unknown type captures ({0} profiles):", m_UnknownTypeCaptureProfiles.Count);
                foreach (DocumentCaptureProfile captureProfile in m_UnknownTypeCaptureProfiles)
                {
                    Log.Info("          {0}", captureProfile);
                }

                Log.Info("     Ozone");
                Log.Info("              ApiEndpoint={0}", m_OzoneClientSettings.ApiEndpoint);
                Log.Info("              ApiVersion={0}", m_OzoneClientSettings.ApiVersion);
                Log.Info("              enabled={0}", m_OzoneClientSettings.Enabled);
                Log.Info("              timeout={0}", m_OzoneClientSettings.Timeout);
            }

            Log.Debug("MiteTiaEngine: LoadSettings exit");
        }

        /// <summary>
        /// Opens the document library
        /// </summary>
        /// <param name="libraryNode">the library settings node</param>
        internal void OpenLibrary(ConfigurationNode libraryNode)
        {
            // The configured node is used unless a registry installation folder is found.
            var nodeToUse = libraryNode;

            try
            {
                // Try HKLM64
                var libraryLocation = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64)
                    .OpenSubKey(LibraryInstallationDirReg);

                // The 64-bit registry view is tried first, then the 32-bit view. A missing key or
                // value gives an empty folder.
                var installedLibraryDir = libraryLocation == null ? String.Empty : libraryLocation.GetValue("InstallationFolder") as String;

                if (String.IsNullOrWhiteSpace(installedLibraryDir))
                {
                    // Try HKLM32
                    libraryLocation = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32)
                        .OpenSubKey(LibraryInstallationDirReg);

                    installedLibraryDir = libraryLocation == null ? String.Empty : libraryLocation.GetValue("InstallationFolder") as String;
                }

                if (!String.IsNullOrWhiteSpace(installedLibraryDir))
                {
                    // A found folder replaces the whole configured node with one that holds only
                    // libraryFileName, pointing at DocumentLibrary.ats in that folder.
                    nodeToUse = ConfigurationNode.CreateEmptyNode("settings");
                    nodeToUse.AddValue("libraryFileName", Path.Combine(installedLibraryDir, "DocumentLibrary.ats"));
                }
            }
            catch (Exception) { /* Swallow it. Not important if library not installed. */ }

            Stopwatch stopwatch = Stopwatch.StartNew();

            try
            {
                // A load failure is logged and moves the engine to Error, so Start's later
                // Starting-to-Ready change throws. The classifier is compiled regardless.
                DocumentLibraryManager.Load(nodeToUse, SystemSettings.Default.ServiceLanguage, SoftwareVersion);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                ChangeState(PlatformState.Initializing, PlatformState.Error);
            }

            m_Classifier.Compile();

            Log.Info("MiteTiaEngine: Library version={0}", LibraryVersion);
            stopwatch.Stop();
            Log.Debug("MiteTiaEngine: Library load={0} ms", stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Optimizes the document library
        /// </summary>
        internal void OptimizeLibrary()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            m_Classifier.RootNode.Optimize();

            stopwatch.Stop();
            Log.Debug("MiteTiaEngine: Library optimize={0} ms", stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Closes the document library
        /// </summary>
        internal void CloseLibrary()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            DocumentLibraryManager.Unload();

            stopwatch.Stop();
            Log.Debug("MiteTiaEngine: Library close={0} ms", stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Gets whether the specified capture profile is active 
        /// </summary>
        /// <param name="profile">The capture profile to check for</param>
        /// <returns>True if profile is active, false otherwise</returns>
        internal bool GetIsCaptureProfileActive(DocumentCaptureProfile profile)
        {
            // A profile is active only if the library has an active profile type with the same
            // side, spectrum and axis.
            return DocumentLibraryManager.GetCaptureProfileTypes().FirstOrDefault((it) =>
                it.DocumentSide == profile.Side &&
                it.LightSpectrum == profile.Lighting.Spectrum &&
                it.LightAxis == profile.Lighting.Axis && it.Active) != null;
        }

        internal bool IsCaptureProfileAllowed(DocumentCaptureProfile profile)
        {
            // Only the Manual edition is restricted, to White and IR lighting.
            if (SoftwareLicense.ProductEdition != LicenseProductEdition.MiteTia_Manual)
            {
                return true;
            }

            return (profile.Lighting.Spectrum == DocumentLighting.LightSpectrum.White || profile.Lighting.Spectrum == DocumentLighting.LightSpectrum.IR);
        } 
        /// <summary>
        /// Scales the image to have equal x and y resolutions.
        /// </summary>
        /// <param name="bitmap">
        /// The image to scale; replaced by the scaled image when resampling is needed
        /// </param>
        internal void ScaleImageToEqualResolution(ref Bitmap bitmap)
        {
            // Resamples to the lower of the two resolutions. Example: 300 x 600 dpi gives scaleX
            // 1.0 and scaleY 0.5, so the height halves. A difference within 1% is left alone: 300
            // x 302 dpi gives scaleY 0.993.
            float dimRes = bitmap.HorizontalResolution;

            if (bitmap.HorizontalResolution != bitmap.VerticalResolution)
            {
                dimRes = Math.Min(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            }

            float scaleX = dimRes / bitmap.HorizontalResolution;
            float scaleY = dimRes / bitmap.VerticalResolution;

            if (Math.Abs(1.0F - scaleX) > 0.01F || Math.Abs(1.0F - scaleY) > 0.01F)
            {
                Bitmap resizedBitmap = null;
                ImageOp.Resize.Execute(bitmap, Rectangle.Empty, ref resizedBitmap, Rectangle.Empty, scaleX, scaleY, InterpolationType.Linear);

                Log.Debug("MiteTiaEngine: Bitmap resampled from {0} x {1} dpi to {2} by {2} dpi", bitmap.HorizontalResolution, bitmap.VerticalResolution, dimRes);

                // The original bitmap is disposed and the ref argument replaced, so callers must
                // not keep the old reference.
                bitmap.Dispose();
                bitmap = resizedBitmap;
            }
        }

        /// <summary>
        /// Chooses the primary classification document type from the results of a pair of classifications.
        /// </summary>
        /// <param name="firstAndDefault">The first document type</param>
        /// <param name="alternate">The second document type</param>
        /// <returns>The selected document type</returns>
        private static Document ChoosePrimaryDocumentType(Document firstAndDefault, Document alternate)
        {
            // Rules in order: a known type beats an unknown one, a non-back side beats the back
            // side, and a non-generic type beats a generic one. Otherwise the first argument wins.
            if (alternate.IsUnknown)
            {
                return firstAndDefault;
            }
            else if (firstAndDefault.IsUnknown && !alternate.IsUnknown)
            {
                return alternate;
            }
            else if (firstAndDefault.Side == DocumentSide.Back && alternate.Side != DocumentSide.Back)
            {
                return alternate;
            }
            else if (alternate.Side == DocumentSide.Back && firstAndDefault.Side != DocumentSide.Back)
            {
                return firstAndDefault;
            }
            else if (firstAndDefault.IsGeneric && !alternate.IsGeneric)
            {
                return alternate;
            }
            else if (alternate.IsGeneric)
            {
                return firstAndDefault.IsGeneric ? firstAndDefault : firstAndDefault;
            }
            else
            {
                return firstAndDefault; // Favor the read order, if equal
            }
        }

        /// <summary>
        /// Processes the current document
        /// </summary>
        internal void ProcessDocument()
        {
            Log.Debug("MiteTiaEngine: Processing a document entered");
            // The engine-wide sensitivity is saved so that the device override below lasts for
            // this document only; finally restores it.
            AuthenticationSensitivityType saveAuthenticationSensitivity = m_AuthenticationSensitivity;

            try
            {
                if (m_CurrentDocument.DeviceInfo.ReaderAuthSensitivity != ReaderAuthenticationSensitivity.Unspecified)
                {
                    m_AuthenticationSensitivity = ConvertDeviceAuthenticationSensitivity(m_CurrentDocument.DeviceInfo.ReaderAuthSensitivity);
                    Log.Info("System authentication sensitivity level is {0}, for this document is set by the device {1} to {2}, ", saveAuthenticationSensitivity, m_CurrentDocument.DeviceInfo.DeviceName, m_AuthenticationSensitivity);
                }

                var automaticClassification = ClassificationMode == ClassificationMode.Automatic;

                // Start off with the initial set of capture profiles.
                // IMPORTANT: DO NOT MODIFY THESE COLLECTIONS

                DocumentSide primarySide = DocumentSide.Front;
                DocumentSide secondarySide = DocumentSide.Back;

                // Front profiles that the edition allows and the library marks active, plus
                // back-side copies when the device scans both sides itself.
                var captureProfiles = m_InitialDocumentCaptureProfiles
                    .OfType<DocumentCaptureProfile>()
                    .Where(profile => IsCaptureProfileAllowed(profile) && GetIsCaptureProfileActive(profile))
                    .Union(m_CurrentDocument.DeviceInfo.DuplexSupported ? 
                        m_InitialDocumentCaptureProfiles
                            .OfType<DocumentCaptureProfile>()
                            .Where(profile => IsCaptureProfileAllowed(profile) && GetIsCaptureProfileActive(profile))
                            .Select(profile => new DocumentCaptureProfile(DocumentSide.Back, profile.Lighting, profile.Settings)) :
                        Enumerable.Empty<DocumentCaptureProfile>());

                // ContactlessChip expands into one profile per chip data group, named
                // ContactlessChip_<group>. Other profiles pass through unchanged.
                var dataCaptureProfiles = m_InitialDataCaptureProfiles
                    .OfType<DataCaptureProfile>()
                    .SelectMany(profile => profile.Name == "ContactlessChip"
                            ? ((ChipDataGroup[])Enum.GetValues(typeof(ChipDataGroup))).Cast<ChipDataGroup>().Distinct() // once a data group, not once a name of it
                            .Select(dg => new DataCaptureProfile(string.Format("{0}_{1}", profile.Name, dg)))
                            : new[] { profile });

                // Fire capture requests if we're not done with the document
                if (m_CurrentDocument.Document.DocumentInfo.CompletionStatus != DocumentCompletionStatus.DocumentCanceled)
                {
                    // Prime the pipeline with the initial capture profiles
                    m_CurrentDocument.RequestCaptures(captureProfiles, dataCaptureProfiles);
                }

                // A front White image with a bitmap is required. Without it the document gets an
                // error, and finally still closes it.
                var inputImage = CurrentDocument.GetImage(DocumentSide.Front, new DocumentLighting(DocumentLighting.LightSpectrum.White));
                SizeM documentSize = SizeM.Empty;
                if (inputImage != null)
                {
                    // Same lock that AddImage takes when it stores the bitmap.
                    lock (inputImage)
                    {
                        if (inputImage.Bitmap != null)
                        {
                            documentSize = new SizeM(inputImage.Bitmap.Size, inputImage.Bitmap.HorizontalResolution, ResolutionUnit.PixelsPerInch);
                        }
                    }
                }

                if (documentSize == SizeM.Empty)
                {
                    CurrentDocument.SetDocumentError(new MiteTiaException("No white image available."));
                    return;
                }

                // Do first classification pass.
 
                Stopwatch stopwatch = Stopwatch.StartNew();
                // Classification time accumulates across passes. The stopwatch is resumed rather
                // than restarted for each later pass, so the waits between passes are excluded.
                Document firstClassificationResult = m_Classifier.Classify(m_CurrentDocument, primarySide, true);
                stopwatch.Stop();

                // Only a known first-side type adds its own, its references' and, if generic, the
                // unknown-type capture profiles.
                if (firstClassificationResult != null && !firstClassificationResult.IsUnknown)
                {
                    IEnumerable<DocumentCaptureProfile> additionalCaptureProfiles =
                        GetAdditionalDocumentCaptureProfilesForDocument(firstClassificationResult).Distinct();

                    // Prime the pipeline with the additional capture profiles
                    if (m_CurrentDocument.Document.DocumentInfo.CompletionStatus != DocumentCompletionStatus.DocumentCanceled)
                    {
                        m_CurrentDocument.RequestCaptures(additionalCaptureProfiles, Enumerable.Empty<DataCaptureProfile>());
                    }
                }

                // Let publishers know that document capture is complete, no more capture is expected.
                FireCaptureCompleteRequest();

                // Try to extract data access key here.  This covers cases like Canadian OCR Reader for RFID docs.
                TryExtractDataAccessKey(firstClassificationResult);
                // Raised after every key attempt, even when the key is still null.
                if (DataAccessKeyAvailable != null)
                {
                    DataAccessKeyAvailable(this, new DataAccessKeyEventArgs(CurrentDocument.DataAccessKey));
                }

                // For card-sized documents or documents with references, wait for a possible second side
 
                if ((documentSize.Millimeters.Width > 0 && documentSize.Millimeters.Width < 95.6 &&
                     documentSize.Millimeters.Height > 0 && documentSize.Millimeters.Height < 63.98) || firstClassificationResult.References.Any())
                {
                    // Reached for documents under 95.6 x 63.98 mm (for example 85.6 x 54 mm) or
                    // for types with references. A manual flip is awaited only on devices without
                    // built-in duplex that have duplex enabled and engaged.
                    if (!CurrentDocument.DeviceInfo.DuplexSupported && CurrentDocument.DeviceInfo.DuplexEnabled && 
                        CurrentDocument.DeviceInfo.DuplexEngaged && 
                        CurrentDocument.Document.DocumentInfo.CompletionStatus != DocumentCompletionStatus.DocumentCanceled)
                    {
                        // Front-side captures get 20 s. On timeout all waits are cancelled and the
                        // back side is skipped.
                        if (CurrentDocument.WaitForData(TimeSpan.FromSeconds(20)))
                        {
                            if (m_CurrentDocument.Document.DocumentInfo.CompletionStatus != DocumentCompletionStatus.DocumentCanceled)
                            {
                                // Listeners hear about the front-side type before being asked to
                                // flip.
                                if (automaticClassification && firstClassificationResult != null && DocumentFirstSideClassified != null)
                                {
                                    DocumentFirstSideClassified(this, new DocumentEventArgs(m_CurrentDocument.Document, m_CurrentTransaction.TransactionInfo));
                                }

                                // If we need to duplex, make sure there are back images to process.
                                FireDocumentFlipEvent();

                                // Wait for someone to flip the document so we get back images.
                                if (DuplexSignal.WaitOne(DuplexTimeout) && m_DocumentFlip)
                                {
                                    // ReSharper disable once PossibleMultipleEnumeration - it's a required signature for capture capability
                                    IEnumerable<DocumentCaptureProfile> backCaptureProfiles = m_InitialDocumentCaptureProfiles
                                        .OfType<DocumentCaptureProfile>()
                                        .Where(profile => IsCaptureProfileAllowed(profile) && GetIsCaptureProfileActive(profile))
                                        .Select(profile => new DocumentCaptureProfile(DocumentSide.Back, profile.Lighting, profile.Settings));

                                    // Also make sure we haven't already gotten barcode or Chip data
                                    IEnumerable<DataCaptureProfile> backDataCaptureProfiles = m_InitialDataCaptureProfiles
                                        .OfType<DataCaptureProfile>()
                                        .Where(it => it.Name == "BARCODE")
                                        .Union(CurrentDocument.HasChipData ? Enumerable.Empty<DataCaptureProfile>() :
                                            m_InitialDataCaptureProfiles
                                                .OfType<DataCaptureProfile>()
                                                .SelectMany(profile => profile.Name == "ContactlessChip"
                                                        ? ((ChipDataGroup[])Enum.GetValues(typeof(ChipDataGroup))).Cast<ChipDataGroup>().Distinct() // once a data group, not once a name of it
                                                        .Select(dg => new DataCaptureProfile(string.Format("{0}_{1}", profile.Name, dg)))
                                                        : Enumerable.Empty<DataCaptureProfile>()));

                                    // Back data always includes BARCODE, plus the chip groups only
                                    // if no chip data has been read yet.
                                    if (m_CurrentDocument.Document.DocumentInfo.CompletionStatus != DocumentCompletionStatus.DocumentCanceled)
                                    {
                                        // Prime the pipeline with additional data that may or may not actually exist (such as back image MRZ, etc.)
                                        // Scan in case the operator didn't select duplex but needed it in auto mode.
                                        m_CurrentDocument.RequestCaptures(backCaptureProfiles, backDataCaptureProfiles);

                                        // Let publishers know that document capture is complete, no more capture is expected.
                                        FireCaptureCompleteRequest();
                                    }
                                }
                            }
                        }
                        else
                        {
                            CurrentDocument.CancelAllWaits();
                        }
                    }
                }

                // Do second classification pass, if in automatic classification mode and we expect to have a second side.

                if (automaticClassification)
                {
                    // A missing, unknown or generic front type is retried with the back as the
                    // primary side. If the back result is also unknown, the front becomes primary
                    // again.
                    if (firstClassificationResult == null || firstClassificationResult.IsUnknown || firstClassificationResult.IsGeneric)
                    {
                        if (CurrentDocument.IsDuplex)
                        {
                            primarySide = DocumentSide.Back;
                            secondarySide = DocumentSide.Front;

                            // Actually second classification using the back image
                            stopwatch.Start();
                            firstClassificationResult = m_Classifier.Classify(m_CurrentDocument, primarySide, true);
                            stopwatch.Stop();

                            // In the event that we get a reference to a sample with RFID on it, we need to let the application know in this case also.
                            TryExtractDataAccessKey(firstClassificationResult);
                            if (DataAccessKeyAvailable != null)
                            {
                                DataAccessKeyAvailable(this, new DataAccessKeyEventArgs(CurrentDocument.DataAccessKey));
                            }

                            // In case we didn't find a real doc classification on the back, we'll do a secondary classfication pass on the original primary side
                            if (firstClassificationResult == null || firstClassificationResult.IsUnknown)
                            {
                                primarySide = DocumentSide.Front;
                                secondarySide = DocumentSide.Back;
                            }
                        }
                    }


 
                    // The other side is classified too, with false as the last argument, when it
                    // has a White image. Its result replaces firstClassificationResult.
                    if (automaticClassification && CurrentDocument.IsDuplex && CurrentDocument.GetImage(secondarySide, new DocumentLighting(DocumentLighting.LightSpectrum.White)) != null)
                    {
                        stopwatch.Start();
                        firstClassificationResult = m_Classifier.Classify(m_CurrentDocument, secondarySide, false);
                        stopwatch.Stop();

                        // So far we've only gotten result back for docs with RFID via the a single side classification assignment.
                        // We need to let the application know in the event that the there is info and it hasn't been let known happen for multiple reasons (regions may have shown up or RFID info found for first sides)
                        TryExtractDataAccessKey(firstClassificationResult);
                        if (DataAccessKeyAvailable != null)
                        {
                            DataAccessKeyAvailable(this, new DataAccessKeyEventArgs(CurrentDocument.DataAccessKey));
                        }
                    } 
                }

                // The final type is chosen from the per-side library documents, not from the last
                // pass result.
                var firstSideType = m_CurrentDocument.GetLibraryDocument(DocumentSide.Front);
                var backSideType = m_CurrentDocument.GetLibraryDocument(DocumentSide.Back);

                // Resolve primary document type
                m_CurrentDocument.DocumentInfo.Type = ChoosePrimaryDocumentType(firstSideType, backSideType);
                m_CurrentDocument.ClassificationDetails.docTypeFront = firstSideType;
                m_CurrentDocument.ClassificationDetails.docTypeBack = backSideType;
                CaldaVel.MiteTia.SDK.TransactionDocument.DocumentInfo frontSDKInfo = new CaldaVel.MiteTia.SDK.TransactionDocument.DocumentInfo();
                frontSDKInfo = (new DocumentInfo(m_CurrentDocument.DocumentInfo.ReaderInfo) { Type = firstSideType }).CloneForSDK();
                m_CurrentDocument.ClassificationDetails.SDKTypeFront = frontSDKInfo.DocumentType;
                m_CurrentDocument.ClassificationDetails.docTypeFront = firstSideType;
                CaldaVel.MiteTia.SDK.TransactionDocument.DocumentInfo backSDKInfo = new CaldaVel.MiteTia.SDK.TransactionDocument.DocumentInfo();
                backSDKInfo = (new DocumentInfo(m_CurrentDocument.DocumentInfo.ReaderInfo) { Type = backSideType }).CloneForSDK();
                m_CurrentDocument.ClassificationDetails.SDKTypeBack = backSDKInfo.DocumentType;
                m_CurrentDocument.ClassificationDetails.docTypeBack = backSideType;
                // Presentation counts as changed when the chosen type is not the one classified
                // for the library document's own side. PresentationCorrection can turn this off,
                // and every image gets the same flag.
                bool flipping = (m_CurrentDocument.DocumentInfo.Type != firstSideType && m_CurrentDocument.LibraryDocument.Side == DocumentSide.Front) ||
                                 (m_CurrentDocument.DocumentInfo.Type != backSideType && m_CurrentDocument.LibraryDocument.Side == DocumentSide.Back);
                m_CurrentDocument.DocumentInfo.PresentationChanged = PresentationCorrection && flipping;

                foreach (var image in m_CurrentDocument.Document.Images)
                {
                    image.PresentationChanged = m_CurrentDocument.DocumentInfo.PresentationChanged;
                }

                m_CurrentDocument.SetClassified();
                ClassificationTime = stopwatch.Elapsed;

                if (m_CurrentDocument.Document.DocumentInfo.CompletionStatus != DocumentCompletionStatus.DocumentCanceled && DocumentClassified != null)
                {
                    DocumentClassified(this, new DocumentEventArgs(m_CurrentDocument.Document, m_CurrentTransaction.TransactionInfo));
                }

                // Do regions
                Stopwatch extractionStopwatch = Stopwatch.StartNew();
                if (m_CurrentDocument.Document.DocumentInfo.CompletionStatus != DocumentCompletionStatus.DocumentCanceled)
                {
                    m_RegionExtractor.ExtractRegions(m_CurrentDocument);
                }

                // Do fields
                if (m_CurrentDocument.Document.DocumentInfo.CompletionStatus != DocumentCompletionStatus.DocumentCanceled)
                {
                    m_FieldExtractor.ExtractFields(m_CurrentDocument);
                }
                extractionStopwatch.Stop();
                ExtractionTime = extractionStopwatch.Elapsed;

                // Authenticate document
                Stopwatch authenticationStopwatch = Stopwatch.StartNew();

                if (m_CurrentDocument.Document.DocumentInfo.CompletionStatus != DocumentCompletionStatus.DocumentCanceled)
                {
                    // The Manual edition never authenticates. It reports Unknown for an unknown
                    // type and Skipped otherwise, and CloseDocument leaves both unchanged.
                    if (SoftwareLicense.ProductEdition == LicenseProductEdition.MiteTia_Manual)
                    {
                        m_CurrentDocument.DocumentInfo.Result = m_CurrentDocument.DocumentInfo.Type.IsUnknown ?
                            AuthenticationResult.Unknown : AuthenticationResult.Skipped;
                    }
                    else
                    {
                        m_Authenticator.Authenticate(m_CurrentDocument);
                    }
                } 

                authenticationStopwatch.Stop();
                AuthenticationTime = authenticationStopwatch.Elapsed;

                // Wait for captures and i/o to complete

                if (m_CurrentDocument.Document.DocumentInfo.CompletionStatus != DocumentCompletionStatus.DocumentCanceled)
                {
                    // Generic types wait for every image bitmap before the general data wait.
                    if (m_CurrentDocument.Document.DocumentInfo.IsGenericType)
                    {
                        foreach (var i in m_CurrentDocument.Document.Images)
                        {
                            if (i != null)
                            {
                                i.WaitForBitmap();
                            }
                        }
                    }

                    // Remaining captures get CaptureTimeout. A timeout cancels the waits, and
                    // processing continues.
                    if (!m_CurrentDocument.WaitForData(CaptureTimeout))
                    {
                        Log.Warning("MiteTiaEngine:  Timeout waiting for captures to complete");
                        CurrentDocument.CancelAllWaits();
                    }
                }
            }
            catch (ThreadInterruptedException)
            {
                // ignore, no big deal.
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MiteTiaEngine: Exception occurred during document processing");

                // Capture is certainly complete at this point.
                FireCaptureCompleteRequest();

                // Set so that finally does not wait the full CaptureTimeout for CaptureCompleted.
                m_CaptureCompletedSignal.Set();
                if (m_CurrentDocument != null)
                {
                    m_CurrentDocument.CancelAllWaits();

                    // The first error is kept, on both the document and the engine.
                    if (m_CurrentDocument.DocumentInfo.DocumentError == null)
                    {
                        m_CurrentDocument.DocumentInfo.DocumentError = ex;
                    }

                    if (m_LastPlatformError == null)
                    {
                        m_LastPlatformError = new MiteTiaException(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                    }
                }
            }
            finally
            {
                Log.Debug("MiteTiaEngine: Processing a document exit");
                // Restores the sensitivity that the device overrode.
                m_AuthenticationSensitivity = saveAuthenticationSensitivity;

                // Last second chance to get a document type.  This covers the Datalogic MP200 happenstance of being able to enable duplex
                // but not being able to honor it in scanning (it has a single sided scanner) and being able to scan without an explicit document
                // having been classified.
                if (m_CurrentDocument != null && m_CurrentDocument.DocumentInfo.Type == null)
                {
                    // A document still without a type falls back to the library root.
                    m_CurrentDocument.DocumentInfo.Type = RootLibraryDocument;
                }

                if (m_CurrentDocument.Document.DocumentInfo.CompletionStatus != DocumentCompletionStatus.DocumentCanceled)
                {
                    // Waits for the caller's CaptureCompleted unless the document was cancelled; a
                    // timeout is only logged.
                    if (!m_CaptureCompletedSignal.WaitOne(CaptureTimeout))
                    {
                        Log.Warning("MiteTiaEngine.ProcessDocument: timeout waiting for CaptureCompleted.");
                    }
                }

                // Document Processing complete - finish up and return back to ready state.
                CloseDocument();

                try
                {
                    GC.Collect();
                }
                catch
                {
                } 

                // Unless something else happened (such as cancellation), set platform state back to ready.  We're done.
                lock (this)
                {
                    // Only Processing returns to Ready; any other state, such as Error or
                    // Stopping, is left as is.
                    if (m_CurrentState == PlatformState.Processing)
                    {
                        ChangeState(PlatformState.Processing, PlatformState.Ready);
                    }
                }
            }
        }

        private IEnumerable<DocumentCaptureProfile> GetAdditionalDocumentCaptureProfilesForDocument(Document libraryDocument)
        {
            var captureProfiles = new List<DocumentCaptureProfile>();

            // Collects the active profiles of the document and of each referenced document,
            // filtered like the initial ones. Generic types add the unknown-type profiles, and
            // duplicates are removed by profile equality.
            captureProfiles.AddRange(libraryDocument.CaptureProfiles.Where(profile => profile.Active)
                .Select(profile => new DocumentCaptureProfile(profile.DocumentSide,
                    new DocumentLighting(profile.LightSpectrum, profile.LightAxis))).Where(profile => IsCaptureProfileAllowed(profile) && GetIsCaptureProfileActive(profile)));

            // Process all referenced documents
            foreach (var referencedDocument in libraryDocument.References)
            {
                captureProfiles.AddRange(referencedDocument.CaptureProfiles.Where(profile => profile.Active)
                    .Select(profile => new DocumentCaptureProfile(profile.DocumentSide,
                        new DocumentLighting(profile.LightSpectrum, profile.LightAxis))).Where(profile => IsCaptureProfileAllowed(profile) && GetIsCaptureProfileActive(profile)));
            }

            if (libraryDocument.IsGeneric)
            {
                Log.Info("MiteTia:  Classified as a generic document type");

                captureProfiles.AddRange(m_UnknownTypeCaptureProfiles.OfType<DocumentCaptureProfile>().Where(profile => IsCaptureProfileAllowed(profile) && GetIsCaptureProfileActive(profile)));
            }

            return captureProfiles.Distinct();
        }

        private class AuditTuple
        {
            public Audit Audit;
            public String Name;
        }

        /// <summary>
        /// Saves the document audit for this document to the configured audit directory
        /// </summary>
        private void SaveAudit()
        {
            // No audit is written for a missing or cancelled document. In production builds none
            // is written for IdentifyEmulator, MessageQueueReader and SampleReader devices either
            // (compared case-insensitively).
            if (m_CurrentDocument == null
                || m_CurrentDocument.DocumentInfo.CompletionStatus == DocumentCompletionStatus.DocumentCanceled
                ||
                 !(Log.IsProductionBuild
                  ? string.Compare(m_CurrentDocument.DeviceInfo.DeviceClass, "IdentifyEmulator", true) != 0 && string.Compare(m_CurrentDocument.DeviceInfo.DeviceClass, "MessageQueueReader", true) != 0 && string.Compare(m_CurrentDocument.DeviceInfo.DeviceClass, "SampleReader", true) != 0
                  : true))
                {
                    return;
                }
            var docInfoAudit = m_CurrentDocument.DocumentInfoAudit(m_CurrentDocument.DocumentInfo);
            m_CurrentDocument.Audit.Add(docInfoAudit);
            var txnInfoAudit = m_CurrentDocument.TransactionInfoAudit(m_CurrentDocument.Transaction.TransactionInfo);
            m_CurrentDocument.Audit.Add(txnInfoAudit);
            if (SystemSettings.Default.AuditBiographicsEnabled)
            {
                var bioAudit = m_CurrentDocument.BiographicsAudit();
                m_CurrentDocument.Audit.Add(bioAudit);
            }
            // The file name is "<type> (<issue>) {<id>}.audit". A missing name becomes "Unknown",
            // and the issue part is left out when empty.
            string docName = m_CurrentDocument.DocumentInfo.Type != null && !String.IsNullOrEmpty(m_CurrentDocument.DocumentInfo.Type.Name) ? m_CurrentDocument.DocumentInfo.Type.Name : "Unknown";
            docName = m_CurrentDocument.DocumentInfo.Type != null && !String.IsNullOrEmpty(m_CurrentDocument.DocumentInfo.Type.Issue) ? String.Format(CultureInfo.CurrentUICulture, "{0} ({1})", docName, m_CurrentDocument.DocumentInfo.Type.Issue) : docName;
            string auditFileNameWithExtension = string.Format(CultureInfo.CurrentUICulture, "{0} {{{1}}}.audit", docName, m_CurrentDocument.DocumentInfo.Id);

            AuditTuple tuple = new AuditTuple { Audit = m_CurrentDocument.Audit, Name = auditFileNameWithExtension };

            // The audit is saved on the thread pool, so closing does not wait for disk I/O.
            // Failures are only logged.
            ThreadPool.QueueUserWorkItem((state) =>
                {
                    var queuedAudit = state as AuditTuple;

                    try
                    {
                        queuedAudit.Audit.TrySave(queuedAudit.Name);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, String.Format("Exception thrown while trying to save audit - {0}", queuedAudit.Name));
                    }
                }, tuple);
        }

        /// <summary>
        /// Converts the Device AuthenticationSensitivity value to SDK
        /// </summary>
        /// <param name="readerAuthSensitivity">the Device AuthenticationSensitivity value</param>
        /// <returns>The corresponding SDK value of the received Device value</returns>
        private AuthenticationSensitivityType ConvertDeviceAuthenticationSensitivity(ReaderAuthenticationSensitivity readerAuthSensitivity)
        {
            // Any value not listed below maps to Normal and logs a warning.
            AuthenticationSensitivityType SdkAuthSensitivity = AuthenticationSensitivityType.Normal;
            switch (readerAuthSensitivity)
            {
                case ReaderAuthenticationSensitivity.VeryLow:
                    SdkAuthSensitivity = AuthenticationSensitivityType.VeryLow;
                    break;
                case ReaderAuthenticationSensitivity.Low:
                    SdkAuthSensitivity = AuthenticationSensitivityType.Low;
                    break;
                case ReaderAuthenticationSensitivity.Normal:
                    SdkAuthSensitivity = AuthenticationSensitivityType.Normal;
                    break;
                case ReaderAuthenticationSensitivity.High:
                    SdkAuthSensitivity = AuthenticationSensitivityType.High;
                    break;
                default:
                    Log.Warning("ConvertDeviceAuthenticationSensitivity , Convertion failed");
                    break;
            }

            return SdkAuthSensitivity;
        }
        #endregion
    }
}
