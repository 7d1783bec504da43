using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

using CaldaVel.Common;
using CaldaVel.Common.Devices2;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices2;
using CaldaVel.MiteTia.Platform.Engine;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;

using Document = CaldaVel.MiteTia.SDK.TransactionDocument.Document;
using Transaction = CaldaVel.MiteTia.SDK.TransactionDocument.Transaction;
using TransactionInfo = CaldaVel.MiteTia.SDK.TransactionDocument.TransactionInfo;
using SdkEvents = CaldaVel.MiteTia.SDK.Events;
using EngineEvents = CaldaVel.MiteTia.Platform.Engine;

namespace CaldaVel.MiteTia.Platform.Service
{
	/// <summary>
	/// The MiteTia Document Authentication Platform: one instance serves every session (<see cref="IDocumentAuthenticationPlatform"/>).
	/// It opens the document readers through a <see cref="DeviceManager"/> and the <see cref="MiteTiaEngine"/>, hands each reader's
	/// captures to the engine and the engine's capture requests to the reader, and raises the engine and reader events on the sessions
	/// that asked for them.
	/// </summary>
	/// <remarks>
	/// The platform configuration node holds <c>readers</c> (the device manager settings and devices) and <c>engine</c> (the engine settings).
	/// </remarks>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
	public class MiteTiaService : IDocumentAuthenticationPlatform, IDisposable
	{
		#region Member Fields
		private const string readersNodeName = "readers";
		private const string engineNodeName = "engine";

		private readonly XmlElement m_ReadersSettings;
		private readonly XmlElement m_EngineSettings;
		private readonly MiteTiaEngine m_Engine;
		private readonly DeviceManager m_DeviceManager;

		private readonly Dictionary<string, SessionInfo> m_Sessions = new Dictionary<string, SessionInfo>();
		private readonly List<IDocumentReaderDevice> m_Readers = new List<IDocumentReaderDevice>();
		private readonly HashSet<IDocumentReaderDevice> m_TriggeredReaders = new HashSet<IDocumentReaderDevice>();
		private readonly object m_DocumentLock = new object();
		private IDocumentReaderDevice m_ActiveReader;
		private Document m_LastDocument;
		private Transaction m_CurrentTransaction;

		private readonly BlockingCollection<MiteTiaSessionEventArgs> m_Events = new BlockingCollection<MiteTiaSessionEventArgs>();
		private readonly Thread m_EventThread;

		private DocumentTriggerType m_DocumentTriggerMode = DocumentTriggerType.AutomaticTrigger;
		private bool m_DocumentDetectEnabled = true;
		private DuplexModeType m_DuplexMode;
		private bool m_ContactlessChipReadEnabled = true;
		private bool m_Disposed;
		#endregion

		#region Construction
		/// <summary>
		/// Creates the platform from its configuration node.
		/// </summary>
		/// <param name="configuration">The <c>documentAuthenticationPlatform</c> node of the service configuration.</param>
		public MiteTiaService(ConfigurationNode configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			}

			m_ReadersSettings = configuration[readersNodeName, false] == null ? null : configuration[readersNodeName, false].Xml;
			m_EngineSettings = configuration[engineNodeName].Xml;
			m_DuplexMode = SystemSettings.Default.DuplexMode;

			m_Engine = new MiteTiaEngine();
			m_Engine.AuthenticationSensitivity = SystemSettings.Default.AuthenticationSensitivity;
			m_Engine.PlatformStatusChanged += Engine_PlatformStatusChanged;
			m_Engine.PlatformError += Engine_PlatformError;
			m_Engine.TransactionNew += Engine_TransactionNew;
			m_Engine.TransactionComplete += (sender, e) => Raise(new SdkEvents.TransactionEventArgs(MiteTiaSessionEventType.TransactionComplete, e.TransactionInfo.CloneForSDK()));
			m_Engine.DocumentNew += (sender, e) => RaiseDocument(MiteTiaSessionEventType.DocumentNew, e);
			m_Engine.DocumentFirstSideClassified += (sender, e) => RaiseDocument(MiteTiaSessionEventType.DocumentFirstSideClassified, e);
			m_Engine.DocumentClassified += (sender, e) => RaiseDocument(MiteTiaSessionEventType.DocumentClassified, e);
			m_Engine.DocumentFinalize += (sender, e) => RaiseDocument(MiteTiaSessionEventType.DocumentFinalize, e);
			m_Engine.DocumentComplete += (sender, e) => EndDocument(MiteTiaSessionEventType.DocumentComplete, e);
			m_Engine.DocumentError += (sender, e) => EndDocument(MiteTiaSessionEventType.DocumentError, e);
			m_Engine.DocumentImageAdded += (sender, e) => Raise(new SdkEvents.DocumentImageEventArgs(MiteTiaSessionEventType.DocumentImageAdded,
				e.Document.DocumentInfo.CloneForSDK(), e.Image.CloneForSDK(), e.TransactionInfo.CloneForSDK()));
			m_Engine.DocumentRegionAdded += (sender, e) => Raise(new SdkEvents.DocumentRegionEventArgs(MiteTiaSessionEventType.DocumentRegionAdded,
				e.Document.DocumentInfo.CloneForSDK(), e.Region.CloneForSDK(), e.TransactionInfo.CloneForSDK()));
			m_Engine.DocumentFieldChanged += (sender, e) => Raise(new SdkEvents.DocumentFieldEventArgs(MiteTiaSessionEventType.DocumentFieldChanged,
				e.Document.DocumentInfo.CloneForSDK(), e.Field.CloneForSDK(), e.TransactionInfo.CloneForSDK()));
			m_Engine.DocumentAuthenticationAdded += (sender, e) => Raise(new SdkEvents.DocumentAlertEventArgs(MiteTiaSessionEventType.DocumentAlertAdded,
				e.Document.DocumentInfo.CloneForSDK(), e.Authentication.CloneForSDK(), e.TransactionInfo.CloneForSDK()));
			m_Engine.DocumentFlip += Engine_DocumentFlip;
			m_Engine.RequestCaptures += Engine_RequestCaptures;
			m_Engine.ImageRequest += (sender, e) => ActiveReader(r => r.CaptureImageAsync(e.Side, e.Lighting, e.Settings));
			m_Engine.DataRequest += (sender, e) => ActiveReader(r => r.CaptureDataAsync(GetReaderDataType(e.DataIdentifier), e.DataIdentifier));
			m_Engine.CaptureCompleteRequest += Engine_CaptureCompleteRequest;
			// A document without a key leaves the reader's request to the sessions (ReaderKeyRequest).
			m_Engine.DataAccessKeyAvailable += (sender, e) => { if (!string.IsNullOrEmpty(e.Value)) ActiveReader(r => r.SetDataAccessKey(e.Value)); };

			m_DeviceManager = new DeviceManager();
			m_DeviceManager.DeviceOpened += DeviceManager_DeviceOpened;
			m_DeviceManager.DeviceClosed += DeviceManager_DeviceClosed;
			m_DeviceManager.DeviceJammed += (sender, e) => RaiseReaderStatus(e.Device.Device, ReaderStatus.Jammed);
			m_DeviceManager.DeviceCleared += (sender, e) => RaiseReaderStatus(e.Device.Device, ReaderStatus.Online);
			m_DeviceManager.DeviceOffline += (sender, e) => RaiseReaderStatus(e.Device.Device, ReaderStatus.Offline);
			m_DeviceManager.DeviceSignal += DeviceManager_DeviceSignal;
			m_DeviceManager.DeviceError += (sender, e) => Raise(new SdkEvents.PlatformErrorEventArgs(MiteTiaSessionEventType.PlatformError,
				string.Format("Reader {0}: {1}", e.Device.DeviceName, e.Error.Message), e.Error.ToString()));

			m_EventThread = new Thread(SendEvents) { Name = "MiteTiaService Session Events", IsBackground = true };
			m_EventThread.Start();
		}

		/// <summary>
		/// Opens the readers and starts the engine; without an activated licence the engine halts (<see cref="PlatformState.ActivationRequired"/>).
		/// </summary>
		public void Start()
		{
			Log.Info("MiteTiaService: Starting");
			m_DeviceManager.Open(m_ReadersSettings);
			if (!m_Engine.Start(m_EngineSettings))
			{
				Log.Warning("MiteTiaService: Engine halted, state = {0}", m_Engine.PlatformState);
			}
			Log.Info("MiteTiaService: Started, state = {0}", m_Engine.PlatformState);
		}

		/// <summary>
		/// Suspends the readers (the computer is going to sleep).
		/// </summary>
		public void Suspend()
		{
			Log.Info("MiteTiaService: Suspending");
			if (m_DeviceManager.IsOpen)
			{
				m_DeviceManager.Suspend();
			}
		}

		/// <summary>
		/// Resumes the readers after a <see cref="Suspend"/>.
		/// </summary>
		public void Resume()
		{
			Log.Info("MiteTiaService: Resuming");
			if (m_DeviceManager.IsOpen)
			{
				m_DeviceManager.Resume();
			}
		}

		/// <summary>
		/// Closes the readers, stops the engine and ends every session.
		/// </summary>
		public void Dispose()
		{
			if (m_Disposed)
			{
				return;
			}
			m_Disposed = true;
			Log.Info("MiteTiaService: Stopping");

			m_DeviceManager.Dispose();
			m_Engine.Dispose();

			m_Events.CompleteAdding();
			m_EventThread.Join(TimeSpan.FromSeconds(10));

			SessionInfo[] sessions;
			lock (m_Sessions)
			{
				sessions = m_Sessions.Values.ToArray();
				m_Sessions.Clear();
			}
			foreach (SessionInfo session in sessions)
			{
				((ICommunicationObject)session.CallbackChannel).Abort();
			}
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Sessions
		public void OpenSession(string application, int processId, MiteTiaSessionEventType eventTypes)
		{
			OperationContext context = OperationContext.Current;
			string id = context.SessionId;
			Process process;
			try
			{
				process = Process.GetProcessById(processId);
			}
			catch (ArgumentException)
			{
				throw new FaultException(string.Format("No process {0} on this machine", processId));
			}

			SessionInfo session = new SessionInfo(application, process, context.GetCallbackChannel<IMiteTiaSessionEvents>());
			session.Types = eventTypes;
			context.Channel.Closed += (sender, e) => RemoveSession(id);
			context.Channel.Faulted += (sender, e) => RemoveSession(id);
			lock (m_Sessions)
			{
				m_Sessions[id] = session;
			}
			Log.Info("MiteTiaService: Session opened, application = {0}, process = {1}, events = {2}", application, processId, eventTypes);
		}

		public void CloseSession()
		{
			RemoveSession(OperationContext.Current.SessionId);
		}

		public void SetEventTypes(MiteTiaSessionEventType eventTypes)
		{
			lock (m_Sessions)
			{
				SessionInfo session;
				if (m_Sessions.TryGetValue(OperationContext.Current.SessionId, out session))
				{
					session.Types = eventTypes;
				}
			}
		}

		private void RemoveSession(string id)
		{
			SessionInfo session;
			lock (m_Sessions)
			{
				if (id == null || !m_Sessions.TryGetValue(id, out session))
				{
					return;
				}
				m_Sessions.Remove(id);
			}
			Log.Info("MiteTiaService: Session closed, application = {0}", session.Application);
		}

		/// <summary>
		/// Queues an event for the sessions whose event types include it.
		/// </summary>
		private void Raise(MiteTiaSessionEventArgs e)
		{
			if (!m_Events.IsAddingCompleted)
			{
				try
				{
					m_Events.Add(e);
				}
				catch (InvalidOperationException)
				{
					// The platform is stopping.
				}
			}
		}

		/// <summary>
		/// Sends the queued events in order, each to the sessions that asked for its type.
		/// </summary>
		private void SendEvents()
		{
			foreach (MiteTiaSessionEventArgs e in m_Events.GetConsumingEnumerable())
			{
				KeyValuePair<string, SessionInfo>[] sessions;
				lock (m_Sessions)
				{
					sessions = m_Sessions.Where(s => (s.Value.Types & e.EventType) == e.EventType).ToArray();
				}
				foreach (KeyValuePair<string, SessionInfo> session in sessions)
				{
					try
					{
						session.Value.CallbackChannel.OnSessionEvent(e);
					}
					catch (Exception ex)
					{
						Log.Warning("MiteTiaService: Cannot send {0} to {1}: {2}", e.EventType, session.Value.Application, ex.Message);
						RemoveSession(session.Key);
					}
				}
			}
		}
		#endregion

		#region Platform information
		public PlatformState GetPlatformStatus()
		{
			return m_Engine.PlatformState;
		}

		public LicenseInfo GetLicenseInfo()
		{
			return m_Engine.LicenseInfo;
		}

		public string GetSoftwareVersion()
		{
			return m_Engine.SoftwareVersion.ToString();
		}

		public string GetLibraryVersion()
		{
			return m_Engine.LibraryVersion.ToString();
		}

		public DocumentTypeCollection GetDocumentTypes()
		{
			DocumentTypeCollection types = new DocumentTypeCollection();
			foreach (DocumentLibrary.Document document in m_Engine.LibraryDocuments)
			{
				string id = document.DocumentId.ToString("B");
				string issuerCode = document.Issuer == null ? string.Empty : document.Issuer.Code;
				types.Add(new DocumentType(id, id, document.Name, (DocumentClass)(int)document.Class, document.ClassCode, document.ClassName,
					issuerCode, document.Issuer == null ? string.Empty : document.Issuer.Name, document.Issue, document.IssueType,
					document.KeesingCode, document.IsGeneric, issuerCode, IssuerType.Unknown));
			}
			return types;
		}
		#endregion

		#region Readers
		public ReaderInfoCollection GetActiveReaders()
		{
			ReaderInfoCollection result = new ReaderInfoCollection();
			foreach (IDocumentReaderDevice reader in GetReaders(null))
			{
				result.Add(GetReaderInfo(reader, GetReaderStatus(reader)));
			}
			return result;
		}

		public ReaderInfo GetReaderInfo(string reader)
		{
			IDocumentReaderDevice device = GetReaders(reader).FirstOrDefault();
			return device == null ? null : GetReaderInfo(device, GetReaderStatus(device));
		}

		public void SetReaderAccessKey(string key)
		{
			IDocumentReaderDevice reader = m_ActiveReader;
			foreach (IDocumentReaderDevice device in reader == null ? GetReaders(null) : new[] { reader })
			{
				device.SetDataAccessKey(key);
			}
		}

		public void ResetDevice(string reader)
		{
			foreach (IDocumentReaderDevice device in GetReaders(reader))
			{
				// The device manager finds the device again and reopens it.
				ManagedDevice managed = m_DeviceManager.GetDevice(device.DeviceName);
				if (managed != null)
				{
					m_DeviceManager.CloseDevice(managed);
				}
			}
		}

		/// <summary>
		/// The open readers whose name or serial number matches <paramref name="reader"/>, with the wildcards
		/// * (any run of characters) and ? (one character), or all of them for null.
		/// </summary>
		private IDocumentReaderDevice[] GetReaders(string reader)
		{
			Regex pattern = new Regex("^" + Regex.Escape(reader ?? "*").Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
			lock (m_Readers)
			{
				return m_Readers.Where(r => pattern.IsMatch(r.DeviceName) || pattern.IsMatch(r.DeviceSerialNumber ?? string.Empty)).ToArray();
			}
		}

		private ReaderInfo GetReaderInfo(IDevice device, ReaderStatus status)
		{
			IDocumentReaderDevice reader = device as IDocumentReaderDevice;
			ReaderInfo info = new ReaderInfo();
			info.DeviceClass = device.GetType().Name;
			info.DeviceName = device.DeviceName;
			info.DeviceVersion = device.DeviceVersion;
			info.SerialNumber = device.DeviceSerialNumber;
			info.ReaderStatus = status;
			info.DocumentTriggerMode = m_DocumentTriggerMode;
			info.DuplexMode = m_DuplexMode;
			if (reader != null && status != ReaderStatus.Offline)
			{
				try
				{
					info.Calibrated = !reader.CalibrationRequired;
					info.CalibrationDate = reader.DocumentReaderInfo.CalibrationDate;
					info.DocumentDetectEnabled = reader.AutoDocumentDetect;
					info.DocumentPresent = reader.DocumentInReader;
				}
				catch (Exception ex)
				{
					Log.Warning("MiteTiaService: Reader {0} information: {1}", device.DeviceName, ex.Message);
				}
			}
			return info;
		}

		private static ReaderStatus GetReaderStatus(IDevice device)
		{
			switch (device.DeviceStatus)
			{
				case DeviceStatus.Online:
					return ReaderStatus.Online;
				case DeviceStatus.Busy:
					return ReaderStatus.Capturing;
				case DeviceStatus.Jammed:
					return ReaderStatus.Jammed;
				default:
					return ReaderStatus.Offline;
			}
		}

		private void RaiseReaderStatus(IDevice device, ReaderStatus status)
		{
			Raise(new ReaderStatusEventArgs(MiteTiaSessionEventType.ReaderStatusChanged, status, GetReaderInfo(device, status)));
		}

		private void DeviceManager_DeviceOpened(object sender, DeviceManagerEventArgs e)
		{
			IDocumentReaderDevice reader = e.Device.Device as IDocumentReaderDevice;
			if (reader != null)
			{
				reader.AutoTriggerMode = m_DocumentTriggerMode == DocumentTriggerType.AutomaticTrigger;
				reader.ContactlessChipReadEnabled = m_ContactlessChipReadEnabled;
				reader.AutoDocumentDetect = m_DocumentDetectEnabled;
				reader.DocumentInserted += Reader_DocumentInserted;
				reader.DocumentRemoved += Reader_DocumentRemoved;
				reader.DocumentMayBeRemoved += Reader_DocumentMayBeRemoved;
				reader.ImageCaptured += Reader_ImageCaptured;
				reader.LocationImageCaptured += Reader_LocationImageCaptured;
				reader.DataCaptured += Reader_DataCaptured;
				reader.CaptureCompleted += Reader_CaptureCompleted;
				reader.ExternalInputRequired += Reader_ExternalInputRequired;
				lock (m_Readers)
				{
					m_Readers.Add(reader);
				}
			}
			RaiseReaderStatus(e.Device.Device, GetReaderStatus(e.Device.Device));
		}

		private void DeviceManager_DeviceClosed(object sender, DeviceManagerEventArgs e)
		{
			IDocumentReaderDevice reader = e.Device.Device as IDocumentReaderDevice;
			if (reader != null)
			{
				reader.DocumentInserted -= Reader_DocumentInserted;
				reader.DocumentRemoved -= Reader_DocumentRemoved;
				reader.DocumentMayBeRemoved -= Reader_DocumentMayBeRemoved;
				reader.ImageCaptured -= Reader_ImageCaptured;
				reader.LocationImageCaptured -= Reader_LocationImageCaptured;
				reader.DataCaptured -= Reader_DataCaptured;
				reader.CaptureCompleted -= Reader_CaptureCompleted;
				reader.ExternalInputRequired -= Reader_ExternalInputRequired;
				lock (m_Readers)
				{
					m_Readers.Remove(reader);
					m_TriggeredReaders.Remove(reader);
				}
				if (m_ActiveReader == reader)
				{
					m_Engine.CancelDocument();
				}
			}
			RaiseReaderStatus(e.Device.Device, ReaderStatus.Offline);
		}
		#endregion

		#region Reader events
		/// <summary>
		/// A reader detected a document outside a document transaction: the document is processed when a session triggered
		/// it, or at once in the automatic trigger mode.
		/// </summary>
		private void DeviceManager_DeviceSignal(object sender, DeviceManagerEventArgs e)
		{
			IDocumentReaderDevice reader = e.Device.Device as IDocumentReaderDevice;
			Raise(new MiteTiaSessionEventArgs(MiteTiaSessionEventType.ReaderDocumentInserted));
			if (reader == null)
			{
				return;
			}

			bool triggered;
			lock (m_Readers)
			{
				triggered = m_TriggeredReaders.Remove(reader);
			}
			if (triggered || m_DocumentTriggerMode == DocumentTriggerType.AutomaticTrigger)
			{
				BeginDocument(reader);
			}
		}

		/// <summary>
		/// A document was inserted again during its transaction (its other side).
		/// </summary>
		private void Reader_DocumentInserted(object sender, DeviceEventArgs e)
		{
			Raise(new MiteTiaSessionEventArgs(MiteTiaSessionEventType.ReaderDocumentInserted));
		}

		private void Reader_DocumentRemoved(object sender, DeviceEventArgs e)
		{
			Raise(new MiteTiaSessionEventArgs(MiteTiaSessionEventType.ReaderDocumentRemoved));
		}

		private void Reader_DocumentMayBeRemoved(object sender, DeviceEventArgs e)
		{
			Raise(new MiteTiaSessionEventArgs(MiteTiaSessionEventType.ReaderDocumentMayBeRemoved));
		}

		private void Reader_ImageCaptured(object sender, ImageCapturedEventArgs e)
		{
			if (IsActiveReader(e.Device))
			{
				m_Engine.AddImage(e.Side, e.Lighting, e.Settings, e.Image, e.Source, e.LacksFrequencyFeatures);
			}
		}

		private void Reader_LocationImageCaptured(object sender, LocationImageCapturedEventArgs e)
		{
			if (IsActiveReader(e.Device))
			{
				m_Engine.AddLocationImage(e.Side, e.Image);
			}
		}

		private void Reader_DataCaptured(object sender, DataCapturedEventArgs e)
		{
			if (IsActiveReader(e.Device))
			{
				m_Engine.AddData(e.DataIdentifier, e.Data, e.Source);
			}
		}

		private void Reader_CaptureCompleted(object sender, DeviceEventArgs e)
		{
			if (IsActiveReader(e.Device))
			{
				m_Engine.CaptureCompleted();
			}
		}

		private void Reader_ExternalInputRequired(object sender, ExternalInputRequiredEventArgs e)
		{
			IDocumentReaderDevice reader = (IDocumentReaderDevice)e.Device;
			if (e.ExternalInputType == ExternalInputType.DataAccessKeyRequired && IsActiveReader(reader))
			{
				// The key comes from the document (its MRZ); a session answers with SetReaderAccessKey when there is none.
				ThreadPool.QueueUserWorkItem(state =>
				{
					string key = m_Engine.CurrentDocument == null ? null : m_Engine.GetDataAccessKey(false);
					if (string.IsNullOrEmpty(key))
					{
						Raise(new ReaderKeyRequestEventArgs(MiteTiaSessionEventType.ReaderKeyRequest, key));
					}
					else
					{
						reader.SetDataAccessKey(key);
					}
				});
			}
		}

		private bool IsActiveReader(IDevice device)
		{
			return device != null && device == m_ActiveReader;
		}
		#endregion

		#region Engine events
		private void Engine_PlatformStatusChanged(object sender, EngineEvents.PlatformStatusEventArgs e)
		{
			Raise(new SdkEvents.PlatformStatusEventArgs(MiteTiaSessionEventType.PlatformStatusChanged, e.OldPlatformStatus, e.NewPlatformStatus));
		}

		private void Engine_PlatformError(object sender, EngineEvents.PlatformErrorEventArgs e)
		{
			Raise(new SdkEvents.PlatformErrorEventArgs(MiteTiaSessionEventType.PlatformError, e.Error == null ? null : e.Error.Message, e.Error == null ? null : e.Error.ToString()));
		}

		private void Engine_TransactionNew(object sender, EngineEvents.TransactionEventArgs e)
		{
			TransactionInfo transactionInfo = e.TransactionInfo.CloneForSDK();
			m_CurrentTransaction = new Transaction(transactionInfo);
			Raise(new SdkEvents.TransactionEventArgs(MiteTiaSessionEventType.TransactionNew, transactionInfo));
		}

		private Document RaiseDocument(MiteTiaSessionEventType type, EngineEvents.DocumentEventArgs e)
		{
			Document document = e.Document.CloneForSDK();
			if (type == MiteTiaSessionEventType.DocumentComplete)
			{
				// the document's sample builder, which Document.SaveSample of the sessions reaches
				e.Document.InitializeDocumentSample(document);
			}
			Raise(new SdkEvents.DocumentEventArgs(type, document, e.TransactionInfo.CloneForSDK()));
			return document;
		}

		private void Engine_DocumentFlip(object sender, EventArgs e)
		{
			ActiveReader(r => r.FlipDocumentRequested());
			Raise(new MiteTiaSessionEventArgs(MiteTiaSessionEventType.DocumentFlip));
		}

		private void Engine_RequestCaptures(object sender, RequestCapturesEventArgs e)
		{
			ActiveReader(reader =>
			{
				foreach (DocumentCaptureProfile profile in e.ImageCaptures)
				{
					reader.CaptureImageAsync(profile.Side, profile.Lighting, profile.Settings);
				}
				foreach (DataCaptureProfile profile in e.DataCaptures)
				{
					reader.CaptureDataAsync(GetReaderDataType(profile.Name), profile.Name);
				}
			});
		}

		private void Engine_CaptureCompleteRequest(object sender, EventArgs e)
		{
			IDocumentReaderDevice reader = m_ActiveReader;
			try
			{
				// The reader answers with CaptureCompleted once it delivered the captures asked for.
				reader.EndCapture();
			}
			catch (Exception ex)
			{
				Log.Warning("MiteTiaService: Reader {0} cannot end the capture: {1}", reader == null ? "<none>" : reader.DeviceName, ex.Message);
				m_Engine.CaptureCompleted();
			}
		}

		/// <summary>
		/// Publishes the completed document and hands the reader back to document detection.
		/// </summary>
		private void EndDocument(MiteTiaSessionEventType type, EngineEvents.DocumentEventArgs e)
		{
			Document document = RaiseDocument(type, e);
			IDocumentReaderDevice reader;
			lock (m_DocumentLock)
			{
				m_LastDocument = document;
				if (m_CurrentTransaction != null)
				{
					m_CurrentTransaction.Documents.Add(document);
				}
				reader = m_ActiveReader;
				m_ActiveReader = null;
			}
			if (reader != null)
			{
				try
				{
					reader.AuthResult = document.DocumentInfo == null ? AuthenticationResult.Unknown : document.DocumentInfo.Result;
					reader.EndDocument();
				}
				catch (Exception ex)
				{
					Log.Warning("MiteTiaService: Reader {0} cannot end the document: {1}", reader.DeviceName, ex.Message);
				}
			}
		}

		/// <summary>
		/// Hands a request of the engine to the reader of the current document.
		/// </summary>
		private void ActiveReader(Action<IDocumentReaderDevice> request)
		{
			IDocumentReaderDevice reader = m_ActiveReader;
			if (reader == null)
			{
				Log.Warning("MiteTiaService: Engine request without a reader");
				return;
			}
			request(reader);
		}

		/// <summary>
		/// The kind of data an engine data identifier (MRZ, BARCODE, MAGSTRIPE, ContactlessChip_...) names.
		/// </summary>
		private static ReaderDataType GetReaderDataType(string dataIdentifier)
		{
			switch (dataIdentifier)
			{
				case "MRZ":
					return ReaderDataType.MRZ;
				case "BARCODE":
					return ReaderDataType.Barcode;
				case "MAGSTRIPE":
					return ReaderDataType.Magstripe;
				default:
					return dataIdentifier.StartsWith("ContactlessChip", StringComparison.OrdinalIgnoreCase) ? ReaderDataType.ContactlessCard : ReaderDataType.None;
			}
		}
		#endregion

		#region Documents and transactions
		/// <summary>
		/// Starts processing the document in a reader: the engine asks the reader for its captures.
		/// </summary>
		private void BeginDocument(IDocumentReaderDevice reader)
		{
			lock (m_DocumentLock)
			{
				if (m_Engine.PlatformState != PlatformState.Ready)
				{
					Log.Warning("MiteTiaService: Document in {0} not processed, platform state = {1}", reader.DeviceName, m_Engine.PlatformState);
					return;
				}
				if (m_ActiveReader != null)
				{
					Log.Warning("MiteTiaService: Document in {0} not processed, {1} is processing one", reader.DeviceName, m_ActiveReader.DeviceName);
					return;
				}
				m_ActiveReader = reader;
			}

			try
			{
				reader.BeginDocument();
				m_Engine.BeginDocument(reader.DocumentReaderInfo);
				reader.BeginCapture();
				m_Engine.BeginCapture();
			}
			catch (Exception ex)
			{
				Log.Error(ex, "MiteTiaService: Cannot process the document in {0}", reader.DeviceName);
				lock (m_DocumentLock)
				{
					m_ActiveReader = null;
				}
				Raise(new SdkEvents.PlatformErrorEventArgs(MiteTiaSessionEventType.PlatformError, ex.Message, ex.ToString()));
			}
		}

		/// <summary>
		/// Refuses document requests unless the platform can process documents.
		/// </summary>
		private void VerifyReady()
		{
			PlatformState state = m_Engine.PlatformState;
			if (state != PlatformState.Ready)
			{
				throw new FaultException(string.Format("The platform cannot process documents, platform state = {0}", state));
			}
		}

		public void TriggerNewDocument(string reader)
		{
			VerifyReady();
			IDocumentReaderDevice[] readers = GetReaders(reader);
			if (readers.Length == 0)
			{
				throw new FaultException(string.Format("No reader {0}", reader ?? string.Empty).Trim());
			}
			IDocumentReaderDevice device = readers.FirstOrDefault(r => r.DocumentInReader) ?? readers[0];
			if (device.DocumentInReader)
			{
				BeginDocument(device);
			}
			else
			{
				// Processed when the reader detects the document.
				lock (m_Readers)
				{
					m_TriggeredReaders.Add(device);
				}
			}
		}

		public void TriggerNewDocumentFromSample(byte[] sample)
		{
			VerifyReady();
			SampleReader reader = GetReaders(null).OfType<SampleReader>().FirstOrDefault();
			if (reader == null)
			{
				throw new FaultException("No sample reader is configured");
			}
			IDocumentSample documentSample = DocumentSampleManager.Load(new MemoryStream(sample));
			if (documentSample == null)
			{
				throw new FaultException("Not a document sample");
			}
			lock (m_Readers)
			{
				m_TriggeredReaders.Add(reader);
			}
			// The reader reports the sample as an inserted document.
			reader.TriggerNewDocumentFromSample(documentSample);
		}

		public Document LoadDocumentFromSample(byte[] sample)
		{
			return m_Engine.LoadDocumentFromSample(new MemoryStream(sample));
		}

		public void ScanUnknownDocument(string reader)
		{
			TriggerNewDocument(reader);
		}

		public void NewTransaction()
		{
			VerifyReady();
			m_Engine.BeginTransaction();
		}

		public void CancelDocument()
		{
			m_Engine.CancelDocument();
			ActiveReader(r => r.CancelDocument());
		}

		public void CancelDocumentFlip()
		{
			m_Engine.CancelDocumentFlip();
			ActiveReader(r => r.CancelDocumentFlip());
		}

		public void ContinueDocument()
		{
			m_Engine.ContinueDocument();
			ActiveReader(r => r.ContinueDocument());
		}

		public Document GetCurrentDocument()
		{
			DocumentContext current = m_Engine.CurrentDocument;
			return current != null ? current.Document.CloneForSDK() : m_LastDocument;
		}

		public Transaction GetCurrentTransaction()
		{
			return m_CurrentTransaction;
		}
		#endregion

		#region Settings
		public DocumentTriggerType GetDocumentTriggerMode()
		{
			return m_DocumentTriggerMode;
		}

		public void SetDocumentTriggerMode(string reader, DocumentTriggerType mode)
		{
			m_DocumentTriggerMode = mode;
			foreach (IDocumentReaderDevice device in GetReaders(reader))
			{
				device.AutoTriggerMode = mode == DocumentTriggerType.AutomaticTrigger;
			}
		}

		public bool GetDocumentDetectEnabled()
		{
			return m_DocumentDetectEnabled;
		}

		public void SetDocumentDetectEnabled(string reader, bool enabled)
		{
			m_DocumentDetectEnabled = enabled;
			foreach (IDocumentReaderDevice device in GetReaders(reader))
			{
				device.AutoDocumentDetect = enabled;
			}
		}

		public DuplexModeType GetDuplexMode()
		{
			return m_DuplexMode;
		}

		public void SetDuplexMode(string reader, DuplexModeType mode)
		{
			m_DuplexMode = mode;
			foreach (IDocumentReaderDevice device in GetReaders(reader).Where(r => r.DuplexSupported))
			{
				device.DuplexEnabled = mode != DuplexModeType.Simplex;
			}
		}

		public AuthenticationSensitivityType GetAuthenticationSensitivity()
		{
			return m_Engine.AuthenticationSensitivity;
		}

		public void SetAuthenticationSensitivity(AuthenticationSensitivityType sensitivity)
		{
			m_Engine.AuthenticationSensitivity = sensitivity;
		}

		public ClassificationMode GetClassificationMode()
		{
			return m_Engine.ClassificationMode;
		}

		public void SetClassificationMode(ClassificationMode mode)
		{
			m_Engine.ClassificationMode = mode;
		}

		public DocumentType GetManualDocumentType()
		{
			return m_Engine.ManualDocumentType;
		}

		public void SetManualDocumentType(DocumentType documentType)
		{
			m_Engine.ManualDocumentType = documentType;
		}

		public bool GetContactlessChipReadEnabled()
		{
			return m_ContactlessChipReadEnabled;
		}

		public void SetContactlessChipReadEnabled(bool enabled)
		{
			m_ContactlessChipReadEnabled = enabled;
			foreach (IDocumentReaderDevice device in GetReaders(null))
			{
				device.ContactlessChipReadEnabled = enabled;
			}
		}

		public bool GetPresentationCorrection()
		{
			return m_Engine.PresentationCorrection;
		}

		public void SetPresentationCorrection(bool enabled)
		{
			m_Engine.PresentationCorrection = enabled;
		}
		#endregion
	}
}
