using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace CaldaVel.MiteTia.SDK
{
	/// <summary>
	/// <p>MiteTiaSession is a wrapper around the MiteTia Web Service
	/// for client applications. The MiteTiaSession component will allow
	/// applications to connect with the Platform service by way of proxy
	/// client objects.</p>
	/// </summary>
	public class MiteTiaSession : System.ComponentModel.Component, IMiteTiaSession
	{
		/// <summary>
		/// Used only as the designer default value shown for ThreadingModel.
		/// </summary>
		private const ThreadModel defaultThreadModel = ThreadModel.MultiThreaded;

		private System.ComponentModel.Container components;


		// Private controls
		private ThreadModel m_ThreadingModel;
		// Thread and Message Window
		private Thread m_EventThread;
		/// <summary>
		/// Created on the first Open in single-threaded mode and kept across Close. Released only
		/// by Dispose or the finalizer.
		/// </summary>
		private MiteTiaSessionMessageWindow m_EventWindow;
		/// <summary>
		/// Every call, property and event forwards to this base. It is set to null on dispose, so
		/// any member used after Dispose throws NullReferenceException.
		/// </summary>
		private MiteTiaSessionBase m_Base = new MiteTiaSessionBase();


		#region Constructors and Destructors
		/// <summary>
		/// MiteTiaSession Constructor
		/// </summary>
		/// <param name="container">Container object in which to add MiteTiaSession</param>
		public MiteTiaSession(System.ComponentModel.IContainer container)
		{
			// Being in the container means disposing the container also disposes this session.
			container.Add(this);
			InitializeComponent();

			// Hook Events
			m_Base.OnOpen += new EventHandler(OnOpen);
			// Open and Close start and stop event delivery for the chosen threading model. Enqueue
			// wakes the message window in single-threaded mode.
			m_Base.OnClose += new EventHandler(OnClose);
			m_Base.OnEnqueueEvent += new EventHandler(OnEnqueueEvent);
		}

		/// <summary>
		/// MiteTiaSession Constructor
		/// </summary>
		public MiteTiaSession() 
		{
			InitializeComponent();

			// Hook Events
			m_Base.OnOpen += new EventHandler(OnOpen);
			m_Base.OnClose += new EventHandler(OnClose);
			// Same hooks as the container constructor, but the session is not registered in any
			// container.
			m_Base.OnEnqueueEvent += new EventHandler(OnEnqueueEvent);
		}

        /// <summary>
        /// MiteTiaSession Destructor
        /// </summary>
		~MiteTiaSession()
		{
			if (m_Base != null)
			{
				m_Base.Dispose();
			}

			m_Base = null;
			if (m_EventWindow != null)
			{
				m_EventWindow.ReleaseHandle();
				m_EventWindow = null;
			}
		}

		/// <summary>
		/// <p>Initialize an MiteTiaSession instance.</p>
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// <p>Manual dispose of this object instance</p>
		/// </summary>
		/// <param name="disposing">If true, explicit destruction vs. garbage collection</param>
		protected override void Dispose(bool disposing)
		{
			// Only an explicit Dispose releases the base, the window and the components.
			// base.Dispose runs in both cases, so Component still raises its Disposed event.
			if (disposing)
			{
				// The null checks make a repeated Dispose harmless.
				if (m_Base != null)
				{
					m_Base.Dispose();
				}
				m_Base = null;
				if (m_EventWindow != null)
				{
					m_EventWindow.ReleaseHandle();
					m_EventWindow = null;
				}

				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Provides the threading model for the class
		/// </summary>
		[DefaultValue(defaultThreadModel)]
		public ThreadModel ThreadingModel
		{
			set 
			{ 
				// The threading model chooses the delivery path in both OnOpen and OnClose.
				// Switching it while connected would leave the thread or window started by Open
				// unmatched on Close.
				if(m_Base.IsConnected) 
				{
					throw new MiteTiaException("Cannot change ThreadingModel when connected");
				}
				m_ThreadingModel = value; 
			}
			get
			{
				return m_ThreadingModel; 
			}
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// <p>Starts the Platform Service in the background.  The service must be started 
		/// prior to connecting with the Platform Service for communication.</p>
		/// </summary>
		public void StartService()
		{
			m_Base.StartService();
		}

		/// <summary>
		/// <p>Stops the Platform Service that is running in the background.</p>
		/// </summary>
		public void StopService()
		{
			m_Base.StopService();
		}

		/// <summary>
		/// <p>Restarts the Platform Service that is running in the background.</p>
		/// </summary>
		public void RestartService()
		{
			m_Base.RestartService();
		}

		/// <summary>
		/// <p>Connects with the Platform Service which is executing in the background.  The service
		/// must be executing before the connection will occur.  If the service is not executing, clients
		/// should try StartService and Open.</p>
		/// </summary>
		/// <exception cref="MiteTiaException">when an service error has occurred</exception>
		public void Open()
		{
			m_Base.Open();
		}

		/// <summary>
		/// <p>Disconnects from the Platform Service.</p>
		/// </summary>
		/// <exception cref="MiteTiaException">when an service error has occurred</exception>
		public void Close()
		{
			m_Base.Close();
		}

		/// <summary>
		/// <p>Connects with the MiteTia Platform Web Service.</p>
		/// </summary>
		/// <exception cref="MiteTiaException">when connection fails or communication error has occurred</exception>
		[Obsolete("This method has been deprecated.  The Open method should be used in its place.", true) ]
		public void Connect()
		{
			// Obsolete with the error flag: calls fail to compile. The body only forwards to Open,
			// as Disconnect forwards to Close.
			Open();
		}

		/// <summary>
		/// <p>Disconnects with the MiteTia Platform Web Service.</p>
		/// </summary>
		/// <exception cref="MiteTiaException">when communication error has occurred</exception>
		[Obsolete("This method has been deprecated.  The Close method should be used in its place.", true) ]
		public void Disconnect()
		{
			Close();
		}

		/// <summary>
		/// If the object in question is currently connected or not.
		/// </summary>
		[Browsable(false)]
		public bool IsConnected
		{
			get { return m_Base.IsConnected; }
		}

		/// <summary>
		/// Whether or not the client object should perform automatic
		/// dispose operations on events.
		/// </summary>
		[DefaultValue(false)]
		public bool AutoDispose
		{
			set { m_Base.AutoDispose = value; }
			get { return m_Base.AutoDispose; }
		}

		/// <summary>
		/// Whether or not the client object should perform automatic
		/// orientation operations on reported document images.
		/// </summary>
		[DefaultValue(false)]
		public bool OrientationCorrection
		{
			set { m_Base.OrientationCorrection = value; }
			get { return m_Base.OrientationCorrection; }
		}
        
		/// <summary>
		/// Whether or not the client object should perform automatic
		/// presentation correction on reported document images.
		/// </summary>
		[DefaultValue(true)]
		public bool PresentationCorrection
		{
			set { m_Base.PresentationCorrection = value; }
			get { return m_Base.PresentationCorrection; }
		}

		[DefaultValue(8765),Browsable(false),Obsolete("This property has been deprecated.  This functionality is no longer supported.", true)]
		public int PlatformListenerPort 
		{
			set { m_Base.PlatformListenerPort = value; }
			get { return m_Base.PlatformListenerPort; }
		}
		#endregion

		#region V3 API
		/// <summary>
		/// <p>Triggers a new document to be processed. This method requires that the
		/// application indicate to the operator that they may present a document to the 
		/// platform and that the reader is monitoring for that precise moment to 
		/// trigger. If the trigger is done prematurely the processing could fail.  If the
		///  DocumentTriggerMode is set to AutomaticTrigger, this method is ignored.
		///  The platform SDK will invoke the TriggerNewDocumentOnDevice() method on
		///  an active reader.</p>
		/// </summary>
		public void TriggerNewDocument()
		{
			m_Base.TriggerNewDocument();
		}

		/// <summary>
		/// <p>Triggers a new document to be processed. This method requires that the
		/// application indicate to the operator that they may present a document to the 
		/// platform and that the reader is monitoring for that precise moment to 
		/// trigger. If the trigger is done prematurely the processing could fail. If the
		///  DocumentTriggerMode is set to AutomaticTrigger, this method is ignored.</p>
		/// </summary>
		/// <param name="deviceName">Name of an online reader device.</param>
		/// <exception cref="MiteTiaException">When an error has occurred</exception>
		public void TriggerNewDocumentOnDevice(string deviceName)
		{
			// Null is rejected here although the platform contract reads a null reader as every
			// active reader.
			if(deviceName == null)
			{
				throw new MiteTiaException("Null string reference.  'deviceName' can not be null.");
			}

			m_Base.TriggerNewDocumentOnDevice(deviceName);
		}

		/// <summary>
		/// <p>Triggers a new document to be processed from a JPEG stream. This method only applies when a remote image
		/// sample through a source supplier derived from APIImageSource is used.  This method processes
		/// a single image as a new document for transaction..</p>
		/// </summary>
		/// <param name="stream"></param>
		/// <exception cref="MiteTiaException">When an error has occurred</exception>
		public void TriggerNewDocumentFromSample(Stream stream)
		{
			m_Base.TriggerNewDocumentFromSample(stream);
		}

		/// <summary>
		/// <p>Triggers a new document to be processed from a JPEG stream. This method only applies when a remote image
		/// sample through a source supplier derived from APIImageSource is used.  Loads a portrait image as 
		/// a part of the sample.  No transactions nor notifications are generated.  This method is intended to load 
		/// portraits used in the sample projects.</p>
		/// </summary>
		/// <param name="stream"></param>
		/// <exception cref="MiteTiaException">When an error has occurred</exception>
		public TransactionDocument.Document LoadDocumentFromSample(Stream stream)
		{
			return m_Base.LoadDocumentFromSample(stream);
		}

		/// <summary>
		/// <p>Initializes a new transaction. Once this call has been made and the current 
		/// transaction has not been APPROVED as COMPLETE by the Reader
		/// the current transaction will be cancelled. When a transaction exists, readers will not
		/// scan for new documents until the current transaction is reset.</p>
		/// </summary>
		/// <exception cref="MiteTiaException">When an error has occurred</exception>
		public void NewTransaction()
		{
			m_Base.NewTransaction();
		}

		/// <summary>
		/// <p>Instructs the reader to end the current document scan.</p>
		/// 
		/// <p>If in DocumentManaged mode, the current document processed up to this point is 
		/// assumed COMPLETE. If this method is invoked in RetryFailedDocument mode, then the 
		/// current transaction processed up to this point is assumed to have FAILED. 
		/// If this methods is invoked in ManageTransaction mode, the current transaction
		/// processed up to this point is assumed COMPLETE. If this method is invoked in
		/// SingleDocumentTransactions mode, the current document and transaction
		/// processed up to this point is assumed to have FAILED.</p>
		/// </summary>
		/// <exception cref="MiteTiaException">When error has occurred</exception>
		public void CancelDocument()
		{
			m_Base.CancelDocument();
		}

		/// <summary>
		/// <p>Instructs the reader to cancel flipping of the current document scan(s).</p>
		///  
		/// <p>If in DocumentManaged mode, the current document processed up to this
		/// point is assumed COMPLETE. If this method is invoked in
		/// RetryFailedDocument mode, then the current transaction processed up
		/// to this point is assumed to have FAILED. 
		/// If this methods is invoked in ManageTransaction mode, the current transaction
		/// processed up to this point is assumed COMPLETE.  If this method is invoked in
		/// SingleDocumentTransactions mode, the current document and transaction
		/// processed up to this point is assumed to have FAILED. </p>
		/// </summary>
		/// <exception cref="MiteTiaException">When error has occurred</exception>
		public void CancelDocumentFlip()
		{
			m_Base.CancelDocumentFlip();
		}

		/// <summary>
		/// <p>Provides an option for the client to allow the SDK to continue from a cancel.</p>
		/// </summary>
		/// <exception cref="MiteTiaException">When error has occurred</exception>
		public void ContinueDocument()
		{
			m_Base.ContinueDocument();
		}

		/// <summary>
		/// <p>Resets the device to try scanning again.  This will typically fire a DocumentScanFailed 
		/// event if a reader is configured in RetryFailedDocument mode.</p>
		/// </summary>
		/// <param name="deviceName">String representing device to access</param>
		/// <exception cref="MiteTiaException">When error has occurred</exception>
		public void ResetDevice(string deviceName)
		{
			m_Base.ResetDevice(deviceName);
		}

		/// <summary>
		/// <p>Regardless of the DocumentTriggerMode setting, the platform will detect and scan
		/// the next document presented to it.  This method is typically used when a DocumentAccepted event fails
		/// due to AcquisitionFailed and the application wants the platform to attempt to identify the document
		/// and provide the information that is possible.</p>
		/// 
		/// <p>Once called, the application can expect several DocumentAccepted events to fire with the the processed document
		/// images.</p>
		/// </summary>
		/// <exception cref="MiteTiaException">When error has occurred</exception>
		public void ScanUnknownDocument()
		{
			m_Base.ScanUnknownDocument();
		}

		/// <summary>
		/// <p>Regardless of the DocumentTriggerMode setting, the platform will detect and scan
		/// the next document presented to it.</p>
		///
		/// <p>Once called, the application can expect several DocumentAccepted events to fire with the the processed document
		/// images.</p>
		/// </summary>
		/// <exception cref="MiteTiaException">When error has occurred</exception>
		public void ScanUnknownDocumentOnDevice(string deviceName)
		{
			if(deviceName == null)
			{
				throw new MiteTiaException("Null string reference.  'deviceName' can not be null.");
			}

			m_Base.ScanUnknownDocumentOnDevice(deviceName);
		}

		/// <summary>
		/// <p>Retrieves the associated document's information.</p>
		/// </summary>
		/// <returns>Information associated with a document or document(s).</returns>
		/// <exception cref="MiteTiaException">When an error has occurred</exception>
		public TransactionDocument.DocumentTypeCollection GetDocumentTypes()
		{
			return m_Base.GetDocumentTypes();
		}

		/// <summary>
		/// <p>Specifies how the reader is to be triggered for a new document.</p>
		/// </summary>
		[Browsable(false),DefaultValue(DocumentTriggerType.ManualTrigger)]
		public DocumentTriggerType DocumentTriggerMode
		{
			// This setting carries no reader; SetDocumentTriggerMode sets the mode for one named
			// reader.
			set { m_Base.DocumentTriggerMode = value; }
			get { return m_Base.DocumentTriggerMode; }
		}

		/// <summary>
		/// <p>Specifies if documents that do not have any signature (i.e. MRZ, Barcode, Template, etc)
		/// are available.</p>
		/// </summary>
		[Browsable(false),DefaultValue(false)]
		public bool DocumentDetectEnabled
		{
			set { m_Base.DocumentDetectEnabled = value; }
			get { return m_Base.DocumentDetectEnabled; }
		}

		/// <summary>
		/// <p>Specifies how the platform handles new documents.  Only Single Document Transactions is supported.</p>
		/// </summary>
		[Browsable(false),DefaultValue(TransactionModeType.SingleDocumentTransactions), Obsolete("This member is obsolete as only SingleDocumentTransactions mode type is supported.", true)]
		public TransactionModeType TransactionMode
		{
			// The setter ignores its value, because single-document transactions are the only
			// supported mode. The getter still reports what the base holds.
			set {}
			get { return m_Base.TransactionMode; }
		}

		/// <summary>
		/// <p>Specifies the authentication sensitivity.</p>
		/// </summary>
		[Browsable(false),DefaultValue(AuthenticationSensitivityType.Normal)]
		public AuthenticationSensitivityType AuthenticationSensitivity
		{
			set { m_Base.AuthenticationSensitivity = value; }
			get { return m_Base.AuthenticationSensitivity; }
		}

		/// <summary>
		/// <p>Specifies the preferred document scanning method (simplex vs. duplex)</p>
		/// </summary>
		[Browsable(false),DefaultValue(DuplexModeType.Simplex)]
		public DuplexModeType DuplexMode
		{
			set { m_Base.DuplexMode = value; }
			get { return m_Base.DuplexMode; }
		}

		/// <summary>
		/// <p>Obsolete.  This member is being deprecated.</p>
		/// </summary>
		[Browsable(false),Obsolete("This property has been deprecated.  Use GetActiveReaders() or GetReaderInfo(string reader).", true)]
		public ReaderStatus ReaderStatus
		{
            get { return m_Base.ReaderStatus; }
		}

		/// <summary>
		/// <p>Obsolete.  This member is being deprecated.</p>
		/// </summary>
		[Browsable(false),Obsolete("This property has been deprecated.  Use GetReaderInfo(string reader) or GetActiveReaders()", true)]
		public ReaderInfo ReaderInfo
		{
			get { return m_Base.ReaderInfo; }
		}

		/// <summary>
		/// <p>Retrieves the list of connected readers regardless of if they are authorized or not.  This list
		/// of available readers represents what is communicating with the system.  This is the master list
		/// from which other members will use.</p>
		/// </summary>
		/// <exception cref="MiteTiaException">When an error has occurred</exception>
		public ReaderInfoCollection GetActiveReaders()
		{
			return m_Base.GetActiveReaders();
		}

		/// <summary>
		/// <p>Ends the connection with the platform, which releases the readers that this session holds.</p>
		/// </summary>
		public void CloseReaders()
		{
			// This is the same call as Close: the whole platform connection ends, not only the
			// readers.
			m_Base.Close();
		}

		/// <summary>
		/// <p>Connects with the platform again so that it reports the readers it finds. This call is blocking;
		/// when the platform cannot be reached, the session stays closed.</p>
		/// </summary>
		public void ScanForReaders()
		{
			try
			{
				// Only MiteTiaException is traced and swallowed; other exceptions still propagate.
				// Callers have to check IsConnected afterwards to learn whether the connection
				// opened.
				m_Base.Open();
			}
			catch (MiteTiaException ex)
			{
				ApplicationTrace.WriteLine(System.Diagnostics.TraceLevel.Warning, "MiteTiaSession: no platform to scan for readers: {0}", ex.Message);
			}
		}

		/// <summary>
		/// <p>Returns the version of the platform software when connected, else the version of this SDK.</p>
		/// </summary>
		public string GetVersion()
		{
			// The result depends on the connection state at call time. Connected, it gives the
			// platform software version; disconnected, the version of this SDK assembly.
			return IsConnected ? SoftwareVersion.ToString() : typeof(MiteTiaSession).Assembly.GetName().Version.ToString();
		}

		/// <summary>
		/// The current status of the platform.
		/// </summary>
		[Browsable(false)]
		public PlatformState PlatformStatus
		{
			get { return m_Base.PlatformStatus; }
		}

		/// <summary>
		/// <p>Retrieves the current license information that pertains to the server.</p>
		/// </summary>
		[Browsable(false)]
		public LicenseInfo LicenseInfo
		{
			get { return m_Base.LicenseInfo; }
		}

		/// <summary>
		/// <p>Returns the current transaction available to the Reader(s). This information will be
		/// available once all structural tiers of document validation have completed.  That
		/// includes information not constrained to just a single document.</p>
		/// </summary>
		[Browsable(false)]
		public TransactionDocument.Transaction CurrentTransaction
		{
			get { return m_Base.CurrentTransaction; }
		}	

		/// <summary>
		/// <p>Returns the current document that is being worked on by the Reader(s). This information will be
		/// available once all of the document validation has taken place and classification has been determined.</p>
		/// </summary>
		[Browsable(false)]
		public TransactionDocument.Document CurrentDocument
		{
			get { return m_Base.CurrentDocument; }
		}		

		/// <summary>
		/// <p>Sets the document type to evaluate when in manual classification mode.</p>
		/// </summary>
		[DefaultValue((string)null), Browsable(false)]
		public TransactionDocument.DocumentType ManualDocumentType
		{
			set { m_Base.ManualDocumentType = value; }
			get { return m_Base.ManualDocumentType; }
		}

		/// <summary>
		/// <p>Sets the document type classification mode to AutoClass so that the readers will
		/// classify the document based upon the information that they find on the document.
		/// When the mode is set to ManualClass, the reader will attempt to validate the document
		/// against the document selected by the ManualDocumentType property.</p>
		/// </summary>
		[DefaultValue(ClassificationMode.Auto), Browsable(false)]
		public ClassificationMode ClassificationMode
		{
			set { m_Base.ClassificationMode = value; }
			get { return m_Base.ClassificationMode; }
		}

		/// <summary>
		/// <p>True if contact-less chip data is to be automatically retrieved by readers.  False if not.</p>
		/// </summary>
		[DefaultValue(true), Browsable(false)]
		public bool ContactlessChipReadEnabled
		{
			set { m_Base.ContactlessChipReadEnabled = value; }
			get { return m_Base.ContactlessChipReadEnabled; }
		}

		/// <summary>
		/// <p>Sets the device access key.</p>
		/// </summary>
		/// <param name="key">Application supplied unique key</param>
		/// <exception cref="MiteTiaException">When an error has occurred</exception>
		public void SetReaderAccessKey(string key)
		{
			m_Base.SetReaderAccessKey(key);
		}

		/// <summary>
		/// <p>Returns the current version of the assembly.</p>
		/// </summary>
		[Browsable(false)]
		public Version SoftwareVersion
		{
			get
			{
				return m_Base.SoftwareVersion;
			}
		}

		/// <summary>
		/// <p>Returns the current library version in use by the platform.</p>
		/// </summary>
		[Browsable(false)]
		public Version LibraryVersion
		{
			get
			{
				return m_Base.LibraryVersion;
			}
		}
		
		/// <summary>
		/// <p>Provides a device specific trigger mode.</p>
		/// </summary>
		/// <param name="reader">String representing reader name or serial number.</param>
		/// <param name="mode">Document Trigger Mode.</param>
		/// <exception cref="MiteTiaException">When an error has occurred.</exception>
		public void SetDocumentTriggerMode(string reader, DocumentTriggerType mode)
		{
			// The same null check guards every per-reader member of this class, so a null reader
			// never reaches the base from here.
			if(reader == null)
			{
				throw new MiteTiaException("Null string reference.  'reader' can not be null.");
			}

			m_Base.SetDocumentTriggerMode(reader, mode);
		}

		/// <summary>
		/// <p>Provides a device specific DetectEnable option.</p>
		/// </summary>
		/// <param name="reader">String representing reader name or serial number</param>
		/// <param name="enable">Boolean representing detect enabled status</param>
		/// <exception cref="MiteTiaException">If an error has occurred.</exception>
		public void SetDocumentDetectEnabled(string reader, bool enable)
		{
			if(reader == null)
			{
				throw new MiteTiaException("Null string reference.  'reader' can not be null.");
			}

			m_Base.SetDocumentDetectEnabled(reader, enable);
		}

		/// <summary>
		/// <p>Provides a device specific duplex mode.</p>
		/// </summary>
		/// <param name="reader">String representing a device.</param>
		/// <param name="mode">Duplexed or Simplex</param>
		public void SetDuplexMode(string reader, DuplexModeType mode)
		{
			if(reader == null)
			{
				throw new MiteTiaException("Null string reference.  'reader' can not be null.");
			}

			m_Base.SetDuplexMode(reader, mode);
		}

		/// <summary>
		/// <p>Retrieves Reader information for a specific device</p>
		/// </summary>
		/// <param name="reader">String representing reader name or serial number</param>
		public ReaderInfo GetReaderInfo(string reader)
		{
			if(reader == null)
			{
				throw new MiteTiaException("Null string reference.  'reader' can not be null.");
			}

			return m_Base.GetReaderInfo(reader);
		}
		#endregion
		/// <summary>
		/// <p>When the Platform is ready to process.</p>
		/// </summary>
		/// <exception cref="MiteTiaException">When an error has occurred</exception>
		[Obsolete("This event has been deprecated.  The PlatformStatusChanged event should be used in its place.", true)]
		public event CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventHandler PlatformReady 
		{
			add { m_Base.PlatformReady += value; }
			remove { m_Base.PlatformReady -= value; }
		}

		/// <summary>
		/// <p>The platform is busy or not available to accept a new document.</p>
		/// </summary>
		/// <exception cref="MiteTiaException">When an error has occurred</exception>
		[Obsolete("This event has been deprecated.  The PlatformStatusChanged event should be used in its place.", true)]
		public event CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventHandler PlatformBusy 
		{
			add { m_Base.PlatformBusy += value; }
			remove { m_Base.PlatformBusy -= value; }
		}
		/// <summary>
		/// <p>The platform status has changed.</p>
		/// </summary>
		/// <exception cref="MiteTiaException">When an error has occurred</exception>
		public event CaldaVel.MiteTia.SDK.Events.PlatformStatusEventHandler PlatformStatusChanged 
		{
			add { m_Base.PlatformStatusChanged += value; }
			remove { m_Base.PlatformStatusChanged -= value; }
		}
		/// <summary>
		///  <p>A platform error occurred.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from PlatformEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.PlatformErrorEventHandler PlatformError 
		{
			add { m_Base.PlatformError += value; }
			remove { m_Base.PlatformError -= value; }
		}
		#region V3 events
		/// <summary>
		/// <p>New document received.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from DocumentEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.DocumentEventHandler DocumentNew
		{
			add { m_Base.DocumentNew += value; }
			remove { m_Base.DocumentNew -= value; }
		}
		
		/// <summary>
		/// <p>The current document has been classified.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from DocumentEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.DocumentEventHandler DocumentClassified
		{
			add { m_Base.DocumentClassified += value; }
			remove { m_Base.DocumentClassified -= value; }
		}

		/// <summary>
		/// <p>The current document has completed it's classification of the first side of a document.  
		/// <p>The event is sent by the platform upon the processing of of the front of a document and the classification
		/// information has been sent to the aggregating service.</p></p>
		/// </summary>
		/// <exception cref="MiteTiaException">When an error has occurred</exception>
		/// <remarks>Note:  This event comes from DocumentEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.DocumentEventHandler DocumentFirstSideClassified
		{
			add { m_Base.DocumentFirstSideClassified += value; }
			remove { m_Base.DocumentFirstSideClassified -= value; }
		}
		
		/// <summary>
		/// <p>A new document image has been derived from the current document.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from DocumentEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.DocumentImageEventHandler DocumentImageAdded
		{
			add { m_Base.DocumentImageAdded += value; }
			remove { m_Base.DocumentImageAdded -= value; }
		}
		
		
		/// <summary>
		/// <p>A new document region has been derived from the current document.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from DocumentEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.DocumentRegionEventHandler DocumentRegionAdded
		{
			add { m_Base.DocumentRegionAdded += value; }
			remove { m_Base.DocumentRegionAdded -= value; }
		}
		
		
		/// <summary>
		/// <p>A new document field has been derived from the current document.</p>
		/// </summary>
		/// <exception cref="MiteTiaException">Set Document Field error has occurred</exception>
		/// <remarks>Note:  This event comes from DocumentEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.DocumentFieldEventHandler DocumentFieldChanged
		{
			add { m_Base.DocumentFieldChanged += value; }
			remove { m_Base.DocumentFieldChanged -= value; }
		}
		
		
		/// <summary>
		/// <p>A document alert is available regarding the current document.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from DocumentEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.DocumentAlertEventHandler DocumentAlertAdded
		{
			add { m_Base.DocumentAlertAdded += value; }
			remove { m_Base.DocumentAlertAdded -= value; }
		}
		
		
		/// <summary>
		/// <p>All available information has been derived from the document and the document is ready for archive.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from DocumentEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.DocumentEventHandler DocumentFinalize
		{
			add { m_Base.DocumentFinalize += value; }
			remove { m_Base.DocumentFinalize -= value; }
		}
		
		/// <summary>
		/// <p>All available information has been derived from the document and the transaction processing is complete if 
		/// that is the last document expected.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from DocumentEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.DocumentEventHandler DocumentComplete
		{
			add { m_Base.DocumentComplete += value; }
			remove { m_Base.DocumentComplete -= value; }
		}

		/// <summary>
		/// <p>The document has a problem.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from DocumentEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.DocumentEventHandler DocumentError
		{
			add { m_Base.DocumentError += value; }
			remove { m_Base.DocumentError -= value; }
		}

		/// <summary>
		/// <p>Firing when the reader provides a 'Manual Flip' instruction to the operator.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from DocumentEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventHandler DocumentFlip
		{
			add { m_Base.DocumentFlip += value; }
			remove { m_Base.DocumentFlip -= value; }
		}

		#endregion

		#region V3 events

        /// <summary>
        /// <p>A new transaction has started</p>
        /// </summary>
        /// <remarks>Note:  This event comes from TransactionEvents</remarks>
        public event CaldaVel.MiteTia.SDK.Events.TransactionEventHandler TransactionNew 
        {
            add { m_Base.TransactionNew += value; }
            remove { m_Base.TransactionNew -= value; }
        }
        /// <summary>
        /// <p>A transaction is done - all validation done.</p>
        /// </summary>
        /// <remarks>Note:  This event comes from TransactionEvents</remarks>
        public event CaldaVel.MiteTia.SDK.Events.TransactionEventHandler TransactionComplete 
        {
            add { m_Base.TransactionComplete += value; }
            remove { m_Base.TransactionComplete -= value; }
        }

		/// <summary>
		/// <p>Invoked whenever a document has been inserted into the reader.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from ReaderEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventHandler ReaderDocumentInserted 
		{
			add { m_Base.ReaderDocumentInserted += value; }
			remove { m_Base.ReaderDocumentInserted -= value; }
		}

		/// <summary>
		/// <p>Invoked whenever a document has been removed from the reader.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from ReaderEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventHandler ReaderDocumentRemoved 
		{
			add { m_Base.ReaderDocumentRemoved += value; }
			remove { m_Base.ReaderDocumentRemoved -= value; }
		}

		/// <summary>
		/// <p>Invoked whenever a document may be removed from the reader.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from ReaderEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventHandler ReaderDocumentMayBeRemoved 
		{
			add { m_Base.ReaderDocumentMayBeRemoved += value; }
			remove { m_Base.ReaderDocumentMayBeRemoved -= value; }
		}

        /// <summary>
        /// <p>Invoked whenever the reader light status changes.</p>
        /// </summary>
        /// <remarks>Use of this event has been deprecated in v3 of the SDK.</remarks>
        [Obsolete("This event has been deprecated.  This functionality is no longer supported.", true)]
		public event CaldaVel.MiteTia.SDK.Events.ReaderLightingChangedEventHandler ReaderLightingChanged 
        {
            add { m_Base.ReaderLightingChanged += value; }
            remove { m_Base.ReaderLightingChanged -= value; }
        }

		/// <summary>
		/// <p>Invoked whenever a reader is requesting a supplier key.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from ReaderEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.ReaderKeyRequestEventHandler ReaderKeyRequest 
		{
			add { m_Base.ReaderKeyRequest += value; }
			remove { m_Base.ReaderKeyRequest -= value; }
		}

		/// <summary>
		/// <p>Invoked whenever a reader has changed its status.</p>
		/// </summary>
		/// <remarks>Note:  This event comes from ReaderEvents</remarks>
		public event CaldaVel.MiteTia.SDK.Events.ReaderStatusEventHandler ReaderStatusChanged 
        {
            add { m_Base.ReaderStatusChanged += value; }
            remove { m_Base.ReaderStatusChanged -= value; }
        }

		#endregion 

		#region private or internal members
		/// <summary>
		/// Internal, so other components of this assembly share the same base, and with it the same
		/// queue, connection and settings.
		/// </summary>
		internal MiteTiaSessionBase Base
		{
			get { return m_Base; }
		}

		internal void OnOpen(object sender, EventArgs e)
		{
			// Runs on every Open, so each branch creates its thread or window only when absent. A
			// second Open never starts a second event thread.
			switch(m_ThreadingModel)
			{
				case ThreadModel.MultiThreaded :
				{
					// Start the Event thread (a session that opened while the platform's service was stopped has it already)
					if (m_EventThread == null)
					{
						// Events are dispatched on this dedicated thread, not the caller's. It is
						// a foreground thread, so the process keeps running until Close stops it.
						m_EventThread = new Thread(new ThreadStart(EventThreadEntry));
						m_EventThread.Name = "Platform SDK Event Thread";
						m_EventThread.Start();
					}
					break;
				}
				case ThreadModel.SingleThreaded :
				{
					// Create the message queue thread
					if(m_EventWindow == null)
					{
                        // Queued events reach OnServiceEventQueue through messages posted to this
                        // window. They are therefore dispatched on the thread that owns the
                        // window, and only while that thread handles its messages.
                        m_EventWindow = new MiteTiaSessionMessageWindow();
                        m_EventWindow.ServiceEventQueue += new MiteTiaSessionMessageWindow.ServiceEventQueueHandler(OnServiceEventQueue);
					}
					break;
				}
				default:
				{
					// Any value other than the two models fails here, before any delivery is set
					// up.
					throw new MiteTiaException("Invalid ThreadingModel {0} in MiteTiaSession.OnOpen", m_ThreadingModel);
				}
			}

		}

		internal void OnClose(object sender, EventArgs e)
		{
			switch(m_ThreadingModel)
			{
				case ThreadModel.MultiThreaded :
				{
					// Join throws on a thread that was never started, so such a thread is only
					// dropped.
					if(m_EventThread != null && m_EventThread.ThreadState != System.Threading.ThreadState.Unstarted)
					{
						// The interrupt surfaces as ThreadInterruptedException at the thread's
						// next blocking call, normally WaitOne, and the loop treats it as its
						// exit. If a handler is running at that moment, the exception lands at the
						// handler's next blocking call instead.
						m_EventThread.Interrupt();
						// The reference is cleared whether or not the thread ended within the
						// 10000 ms. A later Open then starts a fresh thread either way.
						m_EventThread.Join(10000); // Join 10 seconds
					}
					m_EventThread = null;
					break;
				}
				case ThreadModel.SingleThreaded :
				{
					// The window stays in place across Close and the next Open reuses it.
					break;
				}
				default:
				{
					throw new MiteTiaException("Invalid ThreadingModel {0} in MiteTiaSession.OnClose", m_ThreadingModel);
				}
			}
		}

		internal void OnEnqueueEvent(object sender, EventArgs e)
		{
			// Post the message to signal the client thread
			if(m_ThreadingModel == ThreadModel.SingleThreaded)
			{
				// An enqueue in single-threaded mode before any Open has no window to post to, and
				// is reported as an error.
				if(m_EventWindow == null)
				{
					throw new MiteTiaException("MiteTiaSession: No event window in OnEnqueue event");
				}
				// One message is posted per enqueued event, but each message drains everything
				// queued at that time. Later messages may therefore find the queue already empty,
				// which OnServiceEventQueue handles by doing nothing.
				m_EventWindow.PostEventMessage();
			}
		}

		// Thread entry proc for the Event thread
		void EventThreadEntry()
		{
			ApplicationTrace.WriteLine(TraceLevel.Info, "MiteTiaSession(Event thread): Thread started");
			try
			{
				// Loop on events as long as we can
				Queue eventQueue = m_Base.EventQueue;
				while(true)
				{
					try
					{
						// Wait for events until the thread is interrupted
						m_Base.EventSignal.WaitOne();
						object o;
						lock(eventQueue)
						{
							// The signal is reset only under the lock, after the last item is
							// taken. An item enqueued after that sets it again, so the next
							// WaitOne does not miss it.
							o = eventQueue.Dequeue();
							if(eventQueue.Count == 0)
							{
								m_Base.EventSignal.Reset();
							}
						}
						try
						{
							// Bail if it is not a MiteTia event
							if(o is CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventArgs)
							{
								CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventArgs e = (CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventArgs) o;
								// Dispatch the event
								m_Base.DispatchEvent(e);
							}
							else
							{
								ApplicationTrace.WriteLine(TraceLevel.Error, "MiteTiaSession(Event thread): Ignoring invalid object of type {0} in the event queue", o.GetType().ToString());
								// continue inside the try still runs the finally, so the empty
								// signal is raised even for a skipped item.
								continue;
							}
						}
						finally
						{
							// If the queue is empty after this event, signal to anyone waiting via MiteTiaSession.Flush()
							lock(eventQueue)
							{
								if(eventQueue.Count == 0)
								{
									// Set only after DispatchEvent has returned, so a waiter
									// learns that every queued event has been handled, not only
									// dequeued.
									m_Base.EventEmptySignal.Set();
								}
							}
						}
					}
					catch(ThreadInterruptedException)
					{
						// Graceful termination
						break;
					}
					catch(Exception ex)
					{
						// Any other failure, including one thrown by an application handler, is
						// traced and the loop moves on to the next event. One failing handler does
						// not stop delivery.
						ApplicationTrace.WriteLine(TraceLevel.Error, "MiteTiaSession(Event thread): {0}", ex.ToString());
					}
				}
			}
			finally
			{
				ApplicationTrace.WriteLine(TraceLevel.Info, "MiteTiaSession(Event thread): Thread terminating");
			}
		}

		// Called from MessageWindow when the session event queue is signaled
		internal void OnServiceEventQueue()
		{
			// See how many items are in the event queue 
			Queue eventQueue = m_Base.EventQueue;
			// count is read under the lock and refreshed after each event. Events enqueued during
			// dispatch are therefore delivered in the same pass.
			int count;
			lock(eventQueue)
			{
				count = eventQueue.Count;
			}
			// Deliver the contents of the queue
			while(count > 0)
			{
				try
				{
					object o;

					lock(eventQueue)
					{
						o = eventQueue.Dequeue();
						if(eventQueue.Count == 0)
						{
							m_Base.EventSignal.Reset();
						}
					}
					try
					{
						// Bail if it is not a MiteTia event
						if(o is CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventArgs)
						{
							CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventArgs e = (CaldaVel.MiteTia.SDK.Events.MiteTiaSessionEventArgs) o;
							// Dispatch the event
							m_Base.DispatchEvent(e);
						}
						else
						{
							ApplicationTrace.WriteLine(TraceLevel.Error, "MiteTiaSession: Ignoring invalid object of type {0} in the event queue", o.GetType().ToString());
							// continue passes through the finally, which refreshes count, so the
							// loop still ends once the queue is empty.
							continue;
						}
					}
					finally
					{
						// Update the count for any additional events
						lock(eventQueue)
						{
							count = eventQueue.Count;
							if(count == 0)
							{
								m_Base.EventEmptySignal.Set();
							}
						}
					}
				}
				catch(Exception e)
				{
					// Handler exceptions are traced and draining goes on; the count refreshed in
					// the finally decides whether another event follows.
					ApplicationTrace.WriteLine(TraceLevel.Error, e);
				}
			}
		}
		#endregion
	}
}
