/*
 * Abstract base for document reader devices that wraps device-specific hooks (the abstract Get*,
 * Set* and On* members) with open and online checks, reader-state checks, error recording and
 * event raising. A document typically goes through BeginDocument, then reaches the Active state,
 * then BeginCapture, capture calls, EndCapture and EndDocument. Subclasses report progress through
 * the protected Fire* methods, which call subscribers and mostly log and swallow their exceptions.
 * Reader state is a flags value guarded by lock(this), and SetReaderState changes it only when the
 * current state matches a mask and the device status allows it. Hook failures are stored as the
 * last device error, put the device in Error status and are rethrown wrapped in CaldaVelException.
 */
using CaldaVel.MiteTia.DocumentReader;
using System;
using System.Collections.Generic;
using CaldaVel.Common;
using CaldaVel.Common.Devices2;
using System.Linq;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using DocumentSide = CaldaVel.MiteTia.Common.DocumentSide;

namespace CaldaVel.MiteTia.Devices2
{
	/// <summary>
	/// Document reader device implementation base class.
	/// </summary>
	abstract public class DocumentReaderImpl : DeviceImpl, IDocumentReaderDevice
	{
		#region --- Members ---

		/// <summary>
		/// Current reader state, starting at Idle; ReaderState, IsReaderState and SetReaderState
		/// read and write it under lock(this).
		/// </summary>
		private DocumentReaderState m_ReaderState = DocumentReaderState.Idle;
		/// <summary>
		/// The most recent exception passed to SetLastDeviceError, which GetLastDeviceError
		/// returns; passing null clears it.
		/// </summary>
		private Exception m_LastDeviceError;
		/// <summary>
		/// Starts as the integer -1 cast to the enum; in this class only the AuthResult setter
		/// changes it.
		/// </summary>
		protected AuthenticationResult m_AuthResult = (AuthenticationResult)(-1);
		protected ReaderAuthenticationSensitivity m_AuthSensitivity = ReaderAuthenticationSensitivity.HIGH1;
		/// <summary>
		/// CancelDocument sets this and BeginDocument clears it; while it is true, the image,
		/// location image and data capture events are not raised.
		/// </summary>
		private bool m_IsDocumentCanceled = false;
		private object m_IsDocumentCanceledLock = new object();
		private bool m_ContactlessChipReadEnabled = true;
		/// <summary>
		/// Holds the last value written through DuplexEnabled; the getter ORs it with what the
		/// device reports.
		/// </summary>
		private bool m_DuplexEnabled;
		/// <summary>
		/// Stored only; it is read back by the property and copied into DocumentReaderInfo.
		/// </summary>
		private bool m_DuplexEngaged;
		/// <summary>
		/// Whether a document is physically in the reader: FireDocumentInsertedEvent sets it true
		/// and FireDocumentRemovedEvent sets it false, and EndDocument and
		/// FireCaptureCompletedEvent use it to choose the next state.
		/// </summary>
		private bool m_DocumentInReader = false;
		private readonly Object m_DocumentInReaderLock = new Object();

		#endregion

		#region --- Abstract Methods ---

		/// <summary>
		/// Device-specific hooks for subclasses; the public members call them after their checks.
		/// </summary>
		abstract protected ReaderDataType GetSupportedDataTypes();
		abstract protected bool GetCalibrationRequired();
		abstract protected bool GetAutoDocumentDetect();
		abstract protected void SetAutoDocumentDetect(bool autoDocumentDetect);
		abstract protected bool GetAlertIndicator();
		abstract protected void SetAlertIndicator(bool value);
		abstract protected bool GetDuplexEnabled();
		abstract protected bool GetDuplexSupported();
		abstract protected void SetDuplexEnabled(bool duplexEnabled);
		abstract protected void OnCancelDocument();
		abstract protected void OnBeginDocument();
		abstract protected void OnEndDocument();
		abstract protected void OnBeginCapture();
		abstract protected void OnEndCapture();
		abstract protected bool OnCompareLighting(DocumentLighting lighting1, DocumentLighting lighting2);
		abstract protected FastBitmap OnCaptureImage(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings);
		abstract protected void OnCaptureImageAsync(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings);
		abstract protected Object OnCaptureData(ReaderDataType dataType, string dataIdentifier);
		abstract protected void OnCaptureDataAsync(ReaderDataType dataType, string dataIdentifier);
		abstract protected void OnSetDataAccessKey(string key);
		/// <summary>
		/// Called by SetReaderState after the new state is stored, with the instance lock still
		/// held and only when the state actually changed.
		/// </summary>
		abstract protected void OnReaderStateChanged(DocumentReaderState oldState, DocumentReaderState newState);

		#endregion

		#region --- Properties ---

		/// <summary>
		/// Uses its own lock rather than lock(this), so the Fire* methods can test the flag without
		/// taking the instance lock.
		/// </summary>
		protected bool IsDocumentCanceled
		{
			get
			{
				lock (m_IsDocumentCanceledLock)
					return m_IsDocumentCanceled;
			}

			set
			{
				lock (m_IsDocumentCanceledLock)
					m_IsDocumentCanceled = value;
			}
		}

		/// <summary>
		/// True between BeginDocument and EndDocument; it decides whether an insertion raises
		/// DocumentInserted or a device signal event.
		/// </summary>
		protected bool IsDocumentTx { get; private set; }

		/// <summary>
		/// BeginDocument resets this to 0; otherwise only subclasses set it.
		/// </summary>
		protected DocumentSide CurrentSide { get; set; }

		#endregion

		#region --- Interface MiteTia.Devices.IDocumentReaderDevice ---

		/// <summary>
		/// See base interface for documentation.
		/// </summary>
		public ReaderDataType SupportedDataTypes
		{
			get
			{
				ValidateOpen();
				return GetSupportedDataTypes();
			}
		}

		/// <summary>
		/// See base interface for documentation.
		/// </summary>
		public bool CalibrationRequired
		{
			get
			{
				ValidateOpen();
				return GetCalibrationRequired();
			}
		}

		/// <summary>
		/// See base interface for documentation.
		/// </summary>
		public void CancelDocument()
		{
			// The state test and setting the cancel flag happen under the same lock SetReaderState
			// uses. Only an Active reader is canceled; in any other state the call does nothing.
			// The flag is set before the hook runs, so capture events raised during or after
			// cancellation are suppressed.
			lock (this)
			{
				if (IsReaderState(DocumentReaderState.Active))
				{

					IsDocumentCanceled = true;
					try
					{
						OnCancelDocument();
					}
					catch (Exception e)
					{
						SetLastDeviceError(e);
						throw new CaldaVelException(string.Format("DocumentReaderImpl:  Error occurred in CancelDocument for device {0}", DeviceName), e);
					}
				}
			}
		}

		/// <summary>
		/// See base interface for documentation.
		/// </summary>
		public void CancelDocumentFlip()
		{
			// Moves the reader to Active when the state includes Idle, InsertDetect or
			// RemoveDetect; an Active reader is left as it is. SetReaderState still throws if the
			// device status is not Online, Busy or Transition.
			if (IsReaderState(DocumentReaderState.Idle | DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
			{
				SetReaderState(DocumentReaderState.Idle | DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Active);
			}
		}

		/// <summary>
		/// Performs the same transition as CancelDocumentFlip: Idle, InsertDetect or RemoveDetect
		/// becomes Active.
		/// </summary>
		public void ContinueDocument()
		{
			if (IsReaderState(DocumentReaderState.Idle | DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect))
			{
				SetReaderState(DocumentReaderState.Idle | DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect, DocumentReaderState.Active);
			}
		}

		/// <summary>
		/// Does nothing by default; subclasses may override it.
		/// </summary>
		virtual public void FlipDocumentRequested() { }

		/// <summary>
		/// See base interface for documentation.
		/// </summary>
		public bool AutoDocumentDetect
		{
			// The getter calls the hook without ValidateOpen, but the setter requires it.
			get { return GetAutoDocumentDetect(); }

			set
			{
				ValidateOpen();
				SetAutoDocumentDetect(value);
			}
		}

		/// <summary>
		/// Kept here and exposed through AutoTriggerMode; the setter requires the device to be
		/// open.
		/// </summary>
		protected bool m_AutoTriggerMode = false;
		public bool AutoTriggerMode
		{
			get
			{
				return m_AutoTriggerMode;
			}
			set
			{
				ValidateOpen();
				m_AutoTriggerMode = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the Alert Indicator.
		/// </summary>
		/// <value><c>true</c> if alert indicator enabled; otherwise, <c>false</c>.</value>
		public bool AlertIndicator
		{
			get
			{
				ValidateOpen();
				return GetAlertIndicator();
			}

			set
			{
				ValidateOpen();
				SetAlertIndicator(value);
			}
		}

		/// <summary>
		/// Write-only; it stores the value in m_AuthResult for subclasses to read.
		/// </summary>
		public virtual AuthenticationResult AuthResult
		{
			set { m_AuthResult = value; }
		}

		/// <summary>
		/// True under the same state condition that BeginDocument verifies.
		/// </summary>
		public virtual bool CanBeTriggered
		{
			get
			{
				return IsReaderState(DocumentReaderState.Idle | DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect);
			}
		}

		public bool ContactlessChipReadEnabled
		{
			get { return m_ContactlessChipReadEnabled; }
			set { m_ContactlessChipReadEnabled = value; }
		}

		public virtual ReaderAuthenticationSensitivity ReaderAuthSensitivity
		{
			get { return m_AuthSensitivity; }
			set { m_AuthSensitivity = value; }
		}

		public bool DuplexEnabled
		{
			get
			{
				ValidateOpen();
				// Reports duplex as enabled if either the last value set here or the device says
				// so. Setting false therefore still reads true while the device reports duplex as
				// enabled.
				return m_DuplexEnabled || GetDuplexEnabled();
			}
			set
			{
				ValidateOpen();
				// The hook runs first, so if it throws, m_DuplexEnabled keeps its old value.
				SetDuplexEnabled(value);
				m_DuplexEnabled = value;
			}
		}

		public bool DuplexEngaged
		{
			get { return m_DuplexEngaged; }
			set { m_DuplexEngaged = value; }
		}

		public bool DuplexSupported
		{
			get
			{
				ValidateOpen();
				return GetDuplexSupported();
			}
		}

		public bool DocumentInReader
		{
			get
			{
				lock (m_DocumentInReaderLock)
					return m_DocumentInReader;
			}

			protected set
			{
				lock (m_DocumentInReaderLock)
					m_DocumentInReader = value;
			}
		}
		#endregion

		#region --- Interface Common.IDocumentReader ---

		/// <summary>
		/// See base interface for documentation.
		/// </summary>
		public void BeginDocument()
		{
			// Requires the device to be online with a state of Idle, InsertDetect or RemoveDetect;
			// this method does not change the state itself. The cancel flag, the side and the
			// transaction flag are reset before the hook, so events the hook raises already see
			// the new values.
			VerifyReaderState(DocumentReaderState.Idle | DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect);

			IsDocumentCanceled = false;
			CurrentSide = 0;
			IsDocumentTx = true;

			try
			{
				OnBeginDocument();
			}
			catch (Exception e)
			{
				SetLastDeviceError(e);
				throw new CaldaVelException(string.Format("DocumentReaderImpl:  Error occurred in BeginDocument for device {0}", DeviceName), e);
			}

		}

		/// <summary>
		/// See base interface for documentation.
		/// </summary>
		public void EndDocument()
		{
			// Accepted from Idle, Active, InsertDetect or RemoveDetect. The transaction flag is
			// cleared before the hook, so any insertion from then on raises the device signal
			// instead of DocumentInserted.
			VerifyReaderState(DocumentReaderState.Idle | DocumentReaderState.Active | DocumentReaderState.InsertDetect | DocumentReaderState.RemoveDetect);

			IsDocumentTx = false;

			try
			{
				OnEndDocument();
			}
			catch (Exception e)
			{
				SetLastDeviceError(e);
				throw new CaldaVelException(string.Format("DocumentReaderImpl:  Error occurred in EndDocument for device {0}", DeviceName), e);
			}

			// After the hook, the state is forced from whatever it was. With auto detect on, it
			// becomes RemoveDetect if a document is still in the reader and InsertDetect
			// otherwise; with auto detect off, it becomes Idle. If the hook throws, this step is
			// skipped and the state stays as it was.
			if (AutoDocumentDetect)
				SetReaderState(DocumentReaderState.Any, DocumentInReader ? DocumentReaderState.RemoveDetect : DocumentReaderState.InsertDetect);
			else
				SetReaderState(DocumentReaderState.Any, DocumentReaderState.Idle);

		}

		/// <summary>
		/// See base interface for documentation.
		/// </summary>
		public void BeginCapture()
		{
			// Capture calls require the Active state; a failing hook is recorded by
			// SetLastDeviceError and rethrown wrapped, with the device name in the message.
			VerifyReaderState(DocumentReaderState.Active);

			try
			{
				OnBeginCapture();
			}
			catch (Exception e)
			{
				SetLastDeviceError(e);
				throw new CaldaVelException(string.Format("DocumentReaderImpl:  Error occurred in BeginCapture for device {0}", DeviceName), e);
			}
		}

		/// <summary>
		/// See base interface for documentation.
		/// </summary>
		public void EndCapture()
		{
			VerifyReaderState(DocumentReaderState.Active);

			try
			{
				OnEndCapture();
			}
			catch (Exception e)
			{
				SetLastDeviceError(e);
				throw new CaldaVelException(string.Format("DocumentReaderImpl:  Error occurred in EndCapture for device {0}", DeviceName), e);
			}
		}

		/// <summary>
		/// See base interface for documentation.
		/// </summary>
		public bool CompareLighting(DocumentLighting lighting1, DocumentLighting lighting2)
		{
			// Goes straight to the hook with no open or state check.
			return OnCompareLighting(lighting1, lighting2);
		}

		/// <summary>
		/// See base interface for documentation.
		/// </summary>
		public FastBitmap CaptureImage(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
		{
			VerifyReaderState(DocumentReaderState.Active);

			try
			{
				return OnCaptureImage(side, lighting, settings);
			}
			catch (Exception e)
			{
				SetLastDeviceError(e);
				throw new CaldaVelException(string.Format("DocumentReaderImpl:  Error occurred in CaptureImage for device {0}", DeviceName), e);
			}
		}

		/// <param name="side"></param>
		/// <param name="lighting"></param>
		/// <param name="settings"></param>
		virtual public void CaptureImageAsync(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings)
		{
			VerifyReaderState(DocumentReaderState.Active);

			try
			{
				OnCaptureImageAsync(side, lighting, settings);
			}
			catch (Exception e)
			{
				SetLastDeviceError(e);
				throw new CaldaVelException(string.Format("DocumentReaderImpl:  Error occurred in CaptureImageAsync for device {0}", DeviceName), e);
			}
		}

		/// <param name="dataType"></param>
		/// <param name="dataIdentifier"></param>
		public Object CaptureData(ReaderDataType dataType, string dataIdentifier)
		{
			VerifyReaderState(DocumentReaderState.Active);

			try
			{
				return OnCaptureData(dataType, dataIdentifier);
			}
			catch (Exception e)
			{
				SetLastDeviceError(e);
				throw new CaldaVelException(string.Format("DocumentReaderImpl:  Error occurred in CaptureData for device {0}", DeviceName), e);
			}
		}

		/// <param name="dataType"></param>
		/// <param name="dataIdentifier"></param>
		virtual public void CaptureDataAsync(ReaderDataType dataType, string dataIdentifier)
		{
			VerifyReaderState(DocumentReaderState.Active);

			try
			{
				OnCaptureDataAsync(dataType, dataIdentifier);
			}
			catch (Exception e)
			{
				SetLastDeviceError(e);
				throw new CaldaVelException(string.Format("DocumentReaderImpl:  Error occurred in CaptureDataAsync for device {0}", DeviceName), e);
			}
		}

		/// <param name="sources"></param>
		public void RequestCaptures(IList<DocumentSource> sources)
		{
			// All binary sources are queued before any image source. A contactless chip source
			// expands into one asynchronous data request per ChipDataGroup value, whose identifier
			// is "ContactlessChip_" followed by that value's name.
			foreach (BinarySource source in sources.Where(s => s is BinarySource))
			{
				// Registry, Backbone, REST, Database and any unlisted source leave these defaults,
				// so a request with the default data type and an empty identifier is still issued
				// for them.
				var dataType = default(ReaderDataType);
				var dataIdentifier = string.Empty;

				if (source.Source == BinaryDataSource.ContactlessChip)
				{
					foreach (ChipDataGroup g in Enum.GetValues(typeof(ChipDataGroup)))
					{
						dataType = ReaderDataType.ContactlessCard;
						dataIdentifier = string.Format("ContactlessChip_{0}", g);
						CaptureDataAsync(dataType, dataIdentifier);
					}
				}
				else
				{
					switch (source.Source)
					{
						case BinaryDataSource.None:
							dataType = 0;
							dataIdentifier = "NONE";
							break;
						case BinaryDataSource.Barcode:
							dataType = ReaderDataType.Barcode;
							dataIdentifier = "BARCODE";
							break;
						case BinaryDataSource.ContactCard:
							dataType = ReaderDataType.ContactCard;
							dataIdentifier = "ContactChip";
							break;
						case BinaryDataSource.MagneticStripe:
							dataType = ReaderDataType.Magstripe;
							dataIdentifier = "MAGSTRIPE";
							break;
						case BinaryDataSource.MRZ:
							dataType = ReaderDataType.MRZ;
							dataIdentifier = "MRZ";
							break;
						case BinaryDataSource.AllBinary:
							dataType = ReaderDataType.All;
							dataIdentifier = "ALL";
							break;
						case BinaryDataSource.Registry: break;
						case BinaryDataSource.Backbone: break;
						case BinaryDataSource.REST: break;
						case BinaryDataSource.Database: break;
					}
						
					CaptureDataAsync(dataType, dataIdentifier);
				}
			}

			// Each image source becomes one CaptureImageAsync call. Back maps to the back side and
			// every other side to the front, and the lighting combines a spectrum with an axis.
			foreach (ImageSource source in sources.Where(s => s is ImageSource))
			{
				var documentSide = (source.Side == CaldaVel.MiteTia.DocumentReader.DocumentSide.Back) ? CaldaVel.MiteTia.Common.DocumentSide.Back : CaldaVel.MiteTia.Common.DocumentSide.Front;
				var spectrum = default(DocumentLighting.LightSpectrum);
				// A light source not listed here keeps the default spectrum.
				switch (source.Light)
				{
					case CaldaVel.MiteTia.DocumentReader.LightSource.DualWhite:
					case CaldaVel.MiteTia.DocumentReader.LightSource.Contoured:
						spectrum = DocumentLighting.LightSpectrum.WhiteDual; break;
					case DocumentReader.LightSource.MonoWhite:
					case DocumentReader.LightSource.TrueSingle:
						spectrum = DocumentLighting.LightSpectrum.WhiteMono; break;
					case DocumentReader.LightSource.Infrared850:
						spectrum = DocumentLighting.LightSpectrum.InfraredLow; break;
					case DocumentReader.LightSource.Ultraviolet390:
						spectrum = DocumentLighting.LightSpectrum.Ultraviolet; break;
				}
				// Contoured and TrueSingle use the Form axis and every other source uses
				// Reflective. For example, Contoured gives WhiteDual on Form, and Infrared850
				// gives InfraredLow on Reflective.
				var axis = (source.Light == DocumentReader.LightSource.Contoured || source.Light == DocumentReader.LightSource.TrueSingle) ? DocumentLighting.LightAxis.Form : DocumentLighting.LightAxis.Reflective;
				DocumentLighting lighting = new DocumentLighting(spectrum, axis);
				// Each request gets a new settings object with default values.
				DocumentCaptureSettings settings = new DocumentCaptureSettings();
				CaptureImageAsync(documentSide, lighting, settings);
			}
		}

		/// <summary>
		/// Passed to the hook with no open or state check.
		/// </summary>
		public void SetDataAccessKey(string key)
		{
			OnSetDataAccessKey(key);
		}

		#region --- Events ---

		/// <summary>
		/// The protected Fire* methods below raise these events.
		/// </summary>
		public event DeviceEventHandler DocumentInserted;

		public event DeviceEventHandler DocumentMayBeRemoved;

		public event DeviceEventHandler DocumentRemoved;

		public event ImageCapturedHandler ImageCaptured;

		public event LocationImageCapturedHandler LocationImageCaptured;

		public event DataCapturedHandler DataCaptured;

		public event DeviceEventHandler CaptureCompleted;

		public event ExternalInputRequiredHandler ExternalInputRequired;

		#endregion

		#region --- Properties ---

		public virtual DocumentReaderInfo DocumentReaderInfo
		{
			get
			{
				// Builds a new snapshot on each read. The DuplexEnabled, DuplexSupported and
				// SupportedDataTypes reads go through ValidateOpen.
				DocumentReaderInfo info = new DocumentReaderInfo();
				info.Calibrated = !GetCalibrationRequired();
				// No calibration date is kept here, so MinValue is reported.
				info.CalibrationDate = DateTime.MinValue;
				info.DeviceClass = GetType().Name;
				info.DeviceModel = DeviceModel;
				info.DeviceName = DeviceName;
				info.DeviceVersion = DeviceVersion;
				info.DocumentSource = GetDocumentSource();
				info.DuplexEnabled = DuplexEnabled;
				info.DuplexEngaged = DuplexEngaged;
				info.DuplexSupported = DuplexSupported;
				// Flag tests on the supported-types mask: a reader that reports only Magstripe
				// gives HasMagstripeReader true and HasContactlessChipReader false.
				info.HasContactlessChipReader = (SupportedDataTypes & ReaderDataType.ContactlessCard) != 0;
				info.HasMagstripeReader = (SupportedDataTypes & ReaderDataType.Magstripe) != 0;
				info.SensorType = SensorType;
				info.MeasuredResolution = MeasuredResolution;
				info.SerialNumber = DeviceSerialNumber;
				info.ReaderAuthSensitivity = ReaderAuthSensitivity;
				return info;
			}
		}

		public virtual string GetDeviceName()
		{
			return DeviceName;
		}

		/// <summary>
		/// Returns the device name; subclasses may override it to report another source.
		/// </summary>
		public virtual string GetDocumentSource()
		{
			return DeviceName;
		}

		#endregion

		#endregion

		#region --- Methods ---

		protected void FireDocumentInsertedEvent()
		{
			Log.Debug("DocumentReaderImpl.FireDocumentInsertedEvent");

			// Marks the document as present before notifying. Inside a document transaction,
			// subscribers get DocumentInserted, and exceptions from those handlers are not caught
			// here. Outside a transaction a device signal is raised instead, and its exceptions
			// are logged.
			DocumentInReader = true;

			if (IsDocumentTx)
			{
				if (DocumentInserted != null)
					DocumentInserted(this, new DeviceEventArgs(this));
			}
			else
			{
				try { FireDeviceSignalEvent(); }
				catch (Exception e) { Log.Error(e, "Exception occurred while firing DocumentSignal event"); }
			}
		}

		protected virtual void FireDocumentMayBeRemovedEvent()
		{
			Log.Debug("DocumentReaderImpl.FireDocumentMayBeRemovedEvent");

			if (DocumentMayBeRemoved != null)
				DocumentMayBeRemoved(this, new DeviceEventArgs(this));
		}

		protected void FireDocumentRemovedEvent()
		{
			Log.Debug("DocumentReaderImpl.FireDocumentRemovedEvent");

			// Cleared before the handlers run; handler exceptions are logged and not rethrown.
			DocumentInReader = false;

			try
			{
				if (DocumentRemoved != null)
					DocumentRemoved(this, new DeviceEventArgs(this));
			}
			catch (Exception e)
			{
				Log.Error(e, "Exception occurred in DocumentRemoved event handler");
			}
		}

		protected void FireImageCapturedEvent(ImageCapturedEventArgs e)
		{
			try
			{ 
				// Suppressed after CancelDocument until the next BeginDocument. Handler exceptions
				// are logged and swallowed, as they are for the location image and data events
				// below.
				if (!IsDocumentCanceled && ImageCaptured != null)
				{
					ImageCaptured(this, e); 
				}
			}
			catch (Exception ex)
			{ 
				Log.Error(ex, "Exception occurred in ImageCaptured event handler"); 
			}
		}

		protected void FireLocationImageCapturedEvent(LocationImageCapturedEventArgs e)
		{
			try { if (!IsDocumentCanceled && LocationImageCaptured != null) LocationImageCaptured(this, e); }
			catch (Exception ex) { Log.Error(ex, "Exception occurred in LocationImageCaptured event handler"); }
		}

		protected void FireDataCapturedEvent(DataCapturedEventArgs e)
		{
			try { if (!IsDocumentCanceled && DataCaptured != null) DataCaptured(this, e); }
			catch (Exception ex) { Log.Error(ex, "Exception occurred in DataCaptured event handler"); }
		}

		/// <summary>
		/// Raises CaptureCompleted, then DocumentMayBeRemoved unless auto detect is on with no
		/// document present, then sets the state to RemoveDetect with auto detect or Active without
		/// it. The whole sequence shares one catch block. A throwing CaptureCompleted handler, or
		/// SetReaderState refusing because of the device status, skips the later steps and is only
		/// logged.
		/// </summary>
		protected void FireCaptureCompletedEvent()
		{
			try
			{
				if (CaptureCompleted != null)
					CaptureCompleted(this, new DeviceEventArgs(this));

				// Equivalent to !AutoDocumentDetect || DocumentInReader.
				if (!AutoDocumentDetect || AutoDocumentDetect && DocumentInReader)
					FireDocumentMayBeRemovedEvent();

				SetReaderState(DocumentReaderState.Any, AutoDocumentDetect ? DocumentReaderState.RemoveDetect : DocumentReaderState.Active);
			}
			catch (Exception e)
			{
				Log.Error(e, "Exception occurred in CaptureCompleted event handler");
			}
		}

		protected void FireExternalInputRequiredEvent(ExternalInputRequiredEventArgs e)
		{
			try { if (ExternalInputRequired != null) ExternalInputRequired(this, e); }
			catch (Exception ex) { Log.Error(ex, "Exception occurred in ExternalInputRequired event handler"); }
		}

		override protected Exception GetLastDeviceError()
		{
			return m_LastDeviceError;
		}

		/// <summary>
		/// Classifies a sample's sensor. A device class equal, ignoring case, to one of three
		/// reader type names gives Lumidigm. TwainReader, by full type name or bare name, gives
		/// Twain. With no device class, the model string is checked instead. A null sample or any
		/// unmatched value gives Unknown.
		/// </summary>
		protected SensorType GetSensorType(IDocumentSample sample)
		{
			var sensorType = SensorType.Unknown;

			if (sample != null)
			{
				var deviceClass = sample.DeviceClass;

				if (!string.IsNullOrWhiteSpace(deviceClass))
				{
					
					if (deviceClass.Equals(typeof(ARHReader).ToString(), StringComparison.InvariantCultureIgnoreCase) ||
						deviceClass.Equals(typeof(CalrefenReader).ToString(), StringComparison.InvariantCultureIgnoreCase) ||
						deviceClass.Equals(typeof(TORRADORReader).ToString(), StringComparison.InvariantCultureIgnoreCase))
						sensorType = SensorType.Lumidigm;
					else if (deviceClass.Equals(typeof(TwainReader).ToString(), StringComparison.InvariantCultureIgnoreCase) ||
						deviceClass.Equals("TwainReader", StringComparison.InvariantCultureIgnoreCase))
						sensorType = SensorType.Twain;
				}
				else
				{
					// Only reached when DeviceClass is null or whitespace; a non-empty class that
					// matches nothing does not fall back to the model.
					if (sample.DeviceModel == "ID-150" || sample.DeviceModel == "ID-1501" || sample.DeviceModel == "TwainScanner")
						sensorType = SensorType.Twain;
				}
			}

			return sensorType;
		}

		/// <summary>
		/// Under the instance lock, a null argument only clears the stored error, without changing
		/// the status or raising events. A non-null one sets the status to Error, logs it and
		/// raises the device error event.
		/// </summary>
		protected void SetLastDeviceError(Exception e)
		{
			lock (this)
			{
				m_LastDeviceError = e;

				if (e != null)
				{
					DeviceStatus = DeviceStatus.Error;
					Log.Error(e, "DocumentReaderImpl:  A device error has occurred");
					FireDeviceErrorEvent(e);
				}
			}
		}

		/// <summary>
		/// Calls ValidateOpen, then throws unless the status is Online or Busy.
		/// </summary>
		protected void ValidateOnline()
		{
			ValidateOpen();

			if (DeviceStatus != DeviceStatus.Online && DeviceStatus != DeviceStatus.Busy)
				throw new CaldaVelException("Device {0} is not online (status is {1})", DeviceName, DeviceStatus);
		}

		protected DocumentReaderState ReaderState
		{
			get
			{
				lock (this)
				{
					return m_ReaderState;
				}
			}
		}

		/// <summary>
		/// True when the current state shares any flag with the argument, so passing several states
		/// means "any of these"; for example, Active tested against Idle | Active gives true.
		/// </summary>
		protected bool IsReaderState(DocumentReaderState prerequisiteStates)
		{
			lock (this)
			{
				return (m_ReaderState & prerequisiteStates) != 0;
			}
		}

		/// <summary>
		/// Throws CaldaVelException unless the device is open, its status is Online or Busy, and
		/// the current state matches one of the given flags.
		/// </summary>
		protected void VerifyReaderState(DocumentReaderState prerequisiteStates)
		{
			ValidateOnline();

			if (DeviceStatus != DeviceStatus.Online && DeviceStatus != DeviceStatus.Busy)
				throw new CaldaVelException("Document reader is not online (actual device status is {0})", DeviceStatus);

			if (!IsReaderState(prerequisiteStates))
				throw new CaldaVelException("Expected document reader to be in the {0} state, reader is actually in the {1} state", prerequisiteStates, m_ReaderState);
		}

		/// <summary>
		/// prerequisiteStates is a mask that the current state must match. If the new state equals
		/// the current one, the method returns before any check and the hook is not called.
		/// Otherwise, a status other than Online, Busy or Transition, or a state that does not
		/// match, throws. On success the state is stored and OnReaderStateChanged runs with the old
		/// and new values.
		/// </summary>
		protected void SetReaderState(DocumentReaderState prerequisiteStates, DocumentReaderState newState)
		{
			Log.Debug("DocumentReaderImpl.SetReaderState, reader = {0}, from = {1}, to = {2}", DeviceName, prerequisiteStates, newState);

			lock (this)
			{
				if (m_ReaderState == newState)
					return; // Ignore...

				var deviceStatus = DeviceStatus;

				switch (deviceStatus)
				{
					case DeviceStatus.Online:
					case DeviceStatus.Busy:
						break; // Ignore...

					default:
						if (deviceStatus != DeviceStatus.Transition)
							throw new CaldaVelException("Cannot change document reader state for {0} from {1} to {2}; device status is {3}",
								DeviceName, m_ReaderState, newState, deviceStatus);
						break;
				}

				if (!IsReaderState(prerequisiteStates))
					throw new CaldaVelException("Cannot change document reader state for {0} from {1} to {2}; expected state to be {3}",
						DeviceName, m_ReaderState, newState, prerequisiteStates);

				var oldState = m_ReaderState;

				m_ReaderState = newState;

				OnReaderStateChanged(oldState, newState);
			}
		}

		#endregion
	}
}
