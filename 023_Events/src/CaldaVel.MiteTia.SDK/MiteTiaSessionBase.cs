using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.SDK
{
	/// <summary>
	/// The client of the platform service behind the session components: a duplex WCF channel to the
	/// platform (<see cref="IDocumentAuthenticationPlatform"/>) whose callbacks (<see cref="IMiteTiaSessionEvents"/>)
	/// are queued in <see cref="EventQueue"/>; the owning component dispatches them on the thread of its
	/// <see cref="ThreadModel"/> through <see cref="DispatchEvent"/>.
	/// </summary>
	[CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
	internal class MiteTiaSessionBase : IMiteTiaSessionEvents, IDisposable
	{
		/// <summary>
		/// TCP port the platform service listens on, on this machine.
		/// </summary>
		internal const int DefaultPlatformListenerPort = 8765;

		/// <summary>
		/// Name of the platform's Windows service.
		/// </summary>
		internal const string PlatformServiceName = "MiteTia DAP Service";

		/// <summary>
		/// Each wait for a service status change gets this many seconds.
		/// </summary>
		private const int ServiceTimeoutSeconds = 60;

		/// <summary>
		/// How often an open session calls the platform: Mono's service host ends a session channel that received nothing for
		/// ten minutes (its dispatcher keeps WCF's default receive timeout, whatever ReceiveTimeout the binding sets). An open
		/// session whose platform went away, or that opened while its service was stopped, tries as often to connect.
		/// </summary>
		private static readonly TimeSpan KeepAliveInterval = TimeSpan.FromSeconds(30);

		/// <summary>
		/// How long a channel waits for the platform to take it. Mono's net.tcp listener leaves some connections unanswered: one
		/// that arrives as it starts to wait for the next (taken only once another connects), one that arrives while another
		/// session's channel closes (dropped), and Mono's channel waits for good for the answer. The session then opens another.
		/// </summary>
		private static readonly TimeSpan ChannelTakenTimeout = TimeSpan.FromSeconds(5);

		/// <summary>
		/// How long a status request waits for its answer: Mono's channel does not notice that the platform ended, and the
		/// keep-alive's request to a platform that went away connects again after it, not after the binding's minute.
		/// </summary>
		private static readonly TimeSpan StatusTimeout = TimeSpan.FromSeconds(15);

		/// <summary>
		/// Lock order is m_Lock, then m_CallLock, as in Open and ControlService. Call takes only
		/// m_CallLock, so nothing may take m_Lock while it holds m_CallLock.
		/// </summary>
		private readonly object m_Lock = new object();
		private readonly Dictionary<MiteTiaSessionEventType, Delegate> m_Handlers = new Dictionary<MiteTiaSessionEventType, Delegate>();
		private MiteTiaSessionEventHandler m_PlatformReady;
		private MiteTiaSessionEventHandler m_PlatformBusy;
		/// <summary>
		/// Objects handed out by events while AutoDispose is on. They are disposed when the next
		/// transaction begins or on Dispose.
		/// </summary>
		private readonly List<IDisposable> m_EventObjects = new List<IDisposable>();
		private DuplexChannelFactory<IDocumentAuthenticationPlatform> m_Factory;
		private IDocumentAuthenticationPlatform m_Platform;
		private int m_PlatformListenerPort = DefaultPlatformListenerPort;
		private bool m_Opened;
		private Timer m_KeepAlive;
		private int m_KeepingAlive;

		// Values kept while no platform is connected
		private DocumentTriggerType m_DocumentTriggerMode = DocumentTriggerType.ManualTrigger;
		/// <summary>
		/// Values reported and replayed while no platform is connected. Their defaults apply until
		/// a setter runs.
		/// </summary>
		private bool m_DocumentDetectEnabled;
		private AuthenticationSensitivityType m_AuthenticationSensitivity = AuthenticationSensitivityType.Normal;
		private DuplexModeType m_DuplexMode = DuplexModeType.Simplex;
		private ClassificationMode m_ClassificationMode = ClassificationMode.Auto;
		private DocumentType m_ManualDocumentType;
		private bool m_ContactlessChipReadEnabled = true;
		private bool m_PresentationCorrection = true;
		/// <summary>
		/// Multicast list of setter calls kept while disconnected, replayed in order on the next
		/// Open.
		/// </summary>
		private Action<IDocumentAuthenticationPlatform> m_KeptSettings;

		#region Event queue
		/// <summary>
		/// Events received from the platform and not yet dispatched.
		/// </summary>
		internal readonly Queue EventQueue = new Queue();

		/// <summary>
		/// Set while <see cref="EventQueue"/> holds events.
		/// </summary>
		internal readonly ManualResetEvent EventSignal = new ManualResetEvent(false);

		/// <summary>
		/// Set once every queued event has been dispatched.
		/// </summary>
		internal readonly ManualResetEvent EventEmptySignal = new ManualResetEvent(true);

		/// <summary>
		/// Raised after the session connected, on the thread that called <see cref="Open"/>.
		/// </summary>
		internal event EventHandler OnOpen;

		/// <summary>
		/// Raised after the session disconnected.
		/// </summary>
		internal event EventHandler OnClose;

		/// <summary>
		/// Raised on the receiving thread after an event was queued.
		/// </summary>
		internal event EventHandler OnEnqueueEvent;
		#endregion

		#region Connection
		/// <summary>
		/// The address of the platform service listening on a port of this machine.
		/// </summary>
		internal static EndpointAddress GetPlatformAddress(int port)
		{
			return new EndpointAddress(string.Format("net.tcp://localhost:{0}/CaldaVel/MiteTiaService", port));
		}

		/// <summary>
		/// The binding of the platform service and its sessions (64 MB messages, sessions without idle timeout).
		/// </summary>
		internal static NetTcpBinding CreatePlatformBinding()
		{
			NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
			// 64 MB is 67,108,864 bytes. In WCF's default buffered transfer, MaxBufferSize must
			// equal MaxReceivedMessageSize.
			binding.MaxReceivedMessageSize = 64 * 1024 * 1024;
			binding.MaxBufferSize = 64 * 1024 * 1024;
			binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
			// Ends no session for idleness. The keep-alive covers hosts that ignore this value.
			binding.ReceiveTimeout = TimeSpan.MaxValue;
			return binding;
		}

		public int PlatformListenerPort
		{
			get { return m_PlatformListenerPort; }
			set
			{
				// The port is used only by the next Open.
				if (IsConnected)
				{
					throw new MiteTiaException("Cannot change PlatformListenerPort when connected");
				}
				m_PlatformListenerPort = value;
			}
		}

		public bool IsConnected
		{
			get
			{
				ICommunicationObject channel = m_Platform as ICommunicationObject;
				return channel != null && channel.State == CommunicationState.Opened;
			}
		}

		public void Open()
		{
			lock (m_Lock)
			{
				if (IsConnected)
				{
					return;
				}
				if (m_Platform != null)
				{
					// The platform went away from the previous session: end it first, keeping the objects its client holds.
					Close(false);
				}
				// Set before connecting, so that a session opened while the service is stopped
				// still counts as open and connects later.
				m_Opened = true;
				EndpointAddress address = GetPlatformAddress(m_PlatformListenerPort);
				try
				{
					OpenChannel(address);
					// The entry assembly is null in some hosts, and the app domain's name is used
					// instead.
					Assembly entry = Assembly.GetEntryAssembly();
					// Other threads see the channel open from here on, and call the platform (the keep-alive, a window's timer).
					lock (m_CallLock)
					{
						try
						{
							// The handled event types go with the session's opening, so changes to
							// handlers made while disconnected reach the platform here.
							m_Platform.OpenSession(entry != null ? entry.GetName().Name : AppDomain.CurrentDomain.FriendlyName,
								Process.GetCurrentProcess().Id, EventTypes);
							// The values set while no platform was connected become the platform's.
							if (m_KeptSettings != null)
							{
								m_KeptSettings(m_Platform);
								// Cleared after the replay, so the kept values go out once per
								// connection. If the replay throws, the channel is aborted and the
								// kept values stay for the next Open.
								m_KeptSettings = null;
							}
						}
						catch
						{
							// Before the calls that waited for the session take their turn: none goes out on the channel given up.
							AbortChannel();
							throw;
						}
					}
				}
				catch (Exception ex)
				{
					// Also covers failures in OpenChannel itself, such as its timeout.
					AbortChannel();
					// While the service manager reports the service stopped, the failure is
					// swallowed. The session stays open (m_Opened is already set) and connects
					// later through PlatformStatus or the keep-alive. Any other failure throws,
					// and the session still counts as open.
					if (!IsServiceStopped())
					{
						throw new MiteTiaException(ex, "Cannot connect to the platform service at {0}: {1}", address.Uri, ex.Message);
					}
				}
				if (m_KeepAlive == null)
				{
					// Created once per opening. A reconnecting Close(false) keeps it, and only
					// Close(true) disposes it.
					m_KeepAlive = new Timer(state => KeepAlive(), null, KeepAliveInterval, KeepAliveInterval);
				}
			}
			// Also while the service is stopped (the session connects once it runs: PlatformStatus, the keep-alive), so that its
			// events are dispatched on the thread of the client that opened it.
			OnOpen?.Invoke(this, EventArgs.Empty);
			if (m_Platform != null)
			{
				// The session's status changed from Disconnected to the platform's: its handlers learn it as they learn the platform's changes.
				OnSessionEvent(new PlatformStatusEventArgs(MiteTiaSessionEventType.PlatformStatusChanged, PlatformState.Disconnected, PlatformStatus));
			}
		}

		public void Close()
		{
			Close(true);
		}

		/// <param name="forGood">Whether the session ends; else it connects again, and stays open meanwhile (other threads read
		/// its status then).</param>
		private void Close(bool forGood)
		{
			lock (m_Lock)
			{
				// Clears the open flag only when closing for good. A reconnecting close keeps it
				// set, so that PlatformStatus and the keep-alive connect again.
				m_Opened &= !forGood;
				// Already closed: OnClose is not raised again.
				if (m_Platform == null && m_KeepAlive == null)
				{
					return;
				}
				try
				{
					if (IsConnected)
					{
						m_Platform.CloseSession();
					}
				}
				catch (Exception ex)
				{
					ApplicationTrace.WriteLine(TraceLevel.Warning, "MiteTiaSessionBase: closing the session: {0}", ex.Message);
				}
				// The platform ended the session; the channel itself is dropped.
				AbortChannel();
				if (forGood)
				{
					// Its queued events and its keep-alive (which connects again otherwise) end too; the objects its client holds end with
					// the session (a window may still show them). A session that connects again, maybe on the keep-alive's thread while
					// its client's thread dispatches the queue, keeps them.
					lock (EventQueue)
					{
						EventQueue.Clear();
						EventSignal.Reset();
						EventEmptySignal.Set();
					}
					if (m_KeepAlive != null)
					{
						m_KeepAlive.Dispose();
						m_KeepAlive = null;
					}
				}
			}
			OnClose?.Invoke(this, EventArgs.Empty);
		}

		private void KeepAlive()
		{
			// One tick at a time: while a tick waited for a platform that did not answer, each later tick took a pool thread to
			// wait behind it, and the channel that connected again found no thread for its reply.
			if (Interlocked.Exchange(ref m_KeepingAlive, 1) == 1)
			{
				return;
			}
			try
			{
				// Calls the platform, or connects again to a platform that went away: its client then learns the platform's
				// status (PlatformStatusChanged) as after Open.
				PlatformState status = PlatformStatus;
				// The first read may have found the channel gone only at its timeout. The second
				// read connects again at once rather than at the next tick.
				if (m_Opened && !IsConnected)
				{
					// The platform went away during this call (Mono's channel may notice it only at the request's timeout): connect again now.
					status = PlatformStatus;
				}
			}
			catch (MiteTiaException ex)
			{
				ApplicationTrace.WriteLine(TraceLevel.Warning, "MiteTiaSessionBase: keeping the session open: {0}", ex.Message);
			}
			finally
			{
				// Reset in finally, so a tick that throws does not block the later ones.
				m_KeepingAlive = 0;
			}
		}

		/// <summary>
		/// Opens the channel to the platform within the binding's open timeout, opening another while the platform does not take it.
		/// </summary>
		private void OpenChannel(EndpointAddress address)
		{
			NetTcpBinding binding = CreatePlatformBinding();
			// The deadline comes from the binding's open timeout. Each attempt waits
			// ChannelTakenTimeout, and the check follows a failed attempt. With a 60 s open
			// timeout and 5 s attempts that is about 12 attempts, with the last one ending up to 5
			// s past the deadline.
			DateTime end = DateTime.UtcNow + binding.OpenTimeout;
			while (true)
			{
				// Starts with a new factory and channel each time, because AbortChannel aborts
				// both and sets them to null.
				m_Factory = new DuplexChannelFactory<IDocumentAuthenticationPlatform>(new InstanceContext(this), binding, address);
				m_Platform = m_Factory.CreateChannel();
				IAsyncResult opening = ((ICommunicationObject)m_Platform).BeginOpen(null, null);
				if (opening.AsyncWaitHandle.WaitOne(ChannelTakenTimeout))
				{
					((ICommunicationObject)m_Platform).EndOpen(opening);
					return;
				}
				AbortChannel();
				if (DateTime.UtcNow > end)
				{
					throw new System.TimeoutException("The platform did not take the session's channel");
				}
			}
		}

		private void AbortChannel()
		{
			if (m_Platform != null)
			{
				((ICommunicationObject)m_Platform).Abort();
				// Set to null so IsConnected is false and Call rejects requests. AbortChannel can
				// run twice, as in Open's nested catches.
				m_Platform = null;
			}
			if (m_Factory != null)
			{
				m_Factory.Abort();
				m_Factory = null;
			}
		}

		public void Dispose()
		{
			// Close keeps the objects kept by AutoDispose, since a window may still show them.
			// Only Dispose ends them.
			Close();
			DisposeEventObjects();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Calls the platform, turning communication failures into <see cref="MiteTiaException"/>s.
		/// </summary>
		private readonly object m_CallLock = new object();

		private T Call<T>(Func<IDocumentAuthenticationPlatform, T> operation)
		{
			// Reads the channel once. A concurrent AbortChannel sets m_Platform to null, and the
			// request must compare and abort the channel it started with.
			IDocumentAuthenticationPlatform platform = m_Platform;
			if (platform == null || !IsConnected)
			{
				throw new MiteTiaException("The session is not connected to the platform");
			}
			try
			{
				// One request at a time on the channel: Mono's net.tcp duplex channel mixes up concurrent replies.
				lock (m_CallLock)
				{
					// The session gave up this channel while the request waited its turn (Mono's request on a channel aborted as
					// it went out waits for its answer until the request's timeout).
					if (platform != m_Platform)
					{
						throw new MiteTiaException("The session is not connected to the platform");
					}
					return operation(platform);
				}
			}
			catch (FaultException ex)
			{
				throw new MiteTiaException(ex, "The platform refused the request: {0}", ex.Message);
			}
			catch (Exception ex) when (ex is CommunicationException || ex is ObjectDisposedException || ex is IOException ||
				ex is System.Xml.XmlException || ex is NullReferenceException)
			{
				// The session is over: the platform went away (Mono answers with an IOException when the platform shut the
				// connection, and with an ObjectDisposedException when the channel ended while this request waited its turn), or
				// the channel can no longer be read: Mono's host may write a reply with the dictionary of another session's
				// channel, which the proxy cannot read (XmlException) or reads without a result (NullReferenceException).
				((ICommunicationObject)platform).Abort();
				throw new MiteTiaException(ex, "Lost the connection with the platform: {0}", ex.Message);
			}
			catch (System.TimeoutException ex)
			{
				((ICommunicationObject)platform).Abort();
				throw new MiteTiaException(ex, "The platform did not answer: {0}", ex.Message);
			}
		}

		private void Call(Action<IDocumentAuthenticationPlatform> operation)
		{
			Call<object>(p => { operation(p); return null; });
		}
		#endregion

		#region Platform service
		public void StartService()
		{
			ControlService(true, false);
		}

		public void StopService()
		{
			ControlService(false, true);
		}

		public void RestartService()
		{
			ControlService(true, true);
		}

		private void ControlService(bool start, bool stop)
		{
			TimeSpan timeout = TimeSpan.FromSeconds(ServiceTimeoutSeconds);
			bool stopping = false;
			try
			{
				if (stop)
				{
					// No thread of the session connects again meanwhile to the platform that goes away (the tray's window timer did,
					// and its next request waited a minute for the platform that had ended).
					Monitor.Enter(m_Lock, ref stopping);
				}
				IDocumentAuthenticationPlatform platform = m_Platform;
				if (stop && platform != null)
				{
					// The platform goes away with its service (Mono's channel would wait for the reply of a platform that ended): the
					// session connects again afterwards. After the request under way, which Mono's abort would not wake.
					lock (m_CallLock)
					{
						((ICommunicationObject)platform).Abort();
					}
				}
				// Outside Windows the service is controlled by MonoServiceControl. m_Lock is still
				// released by the finally.
				if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				{
					MonoServiceControl.Control(start, stop, timeout);
					return;
				}
				using (ServiceController service = new ServiceController(PlatformServiceName))
				{
					// Stops only a service that is not already stopped and starts only one that is
					// not running. A restart does both, each waiting up to ServiceTimeoutSeconds,
					// so up to 120 s in all.
					if (stop && service.Status != ServiceControllerStatus.Stopped)
					{
						service.Stop();
						service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
					}
					if (start && service.Status != ServiceControllerStatus.Running)
					{
						service.Start();
						service.WaitForStatus(ServiceControllerStatus.Running, timeout);
					}
				}
			}
			catch (Exception ex) when (!(ex is MiteTiaException))
			{
				throw new MiteTiaException(ex, "Cannot control the service '{0}': {1}", PlatformServiceName, ex.Message);
			}
			finally
			{
				if (stopping)
				{
					Monitor.Exit(m_Lock);
				}
			}
		}

		/// <summary>
		/// Whether the service manager knows the platform's service stopped.
		/// </summary>
		private static bool IsServiceStopped()
		{
			try
			{
				if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				{
					return MonoServiceControl.IsStopped();
				}
				using (ServiceController service = new ServiceController(PlatformServiceName))
				{
					return service.Status == ServiceControllerStatus.Stopped;
				}
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}
		#endregion

		#region Platform information
		/// <summary>
		/// The platform's state; an open session that lost the platform, or opened while its service was stopped, connects
		/// again here and reports <see cref="PlatformState.Stopped"/> while the service is stopped.
		/// </summary>
		public PlatformState PlatformStatus
		{
			get
			{
				try
				{
					if (m_Opened && !IsConnected)
					{
						Open();
					}
					if (IsConnected)
					{
						return Call(p =>
						{
							IContextChannel channel = (IContextChannel)p;
							TimeSpan timeout = channel.OperationTimeout;
							// Caps this request at StatusTimeout without lengthening a shorter
							// timeout. With WCF's one-minute default the request waits 15 s. The
							// channel's own timeout is restored for later calls.
							channel.OperationTimeout = timeout < StatusTimeout ? timeout : StatusTimeout;
							try
							{
								return p.GetPlatformStatus();
							}
							finally
							{
								channel.OperationTimeout = timeout;
							}
						});
					}
				}
				catch (MiteTiaException) when (m_Opened && !IsConnected)
				{
					// The platform went away: the next call connects again.
				}
				// Only an open session asks the service manager. A closed one reports
				// Disconnected.
				return m_Opened && IsServiceStopped() ? PlatformState.Stopped : PlatformState.Disconnected;
			}
		}

		public LicenseInfo LicenseInfo
		{
			get { return Call(p => p.GetLicenseInfo()); }
		}

		public Version SoftwareVersion
		{
			get { return ParseVersion(Call(p => p.GetSoftwareVersion())); }
		}

		public Version LibraryVersion
		{
			get { return ParseVersion(Call(p => p.GetLibraryVersion())); }
		}

		private static Version ParseVersion(string version)
		{
			Version result;
			// A null or unparsable version gives 0.0.
			return Version.TryParse(version, out result) ? result : new Version(0, 0);
		}

		public DocumentTypeCollection GetDocumentTypes()
		{
			return Call(p => p.GetDocumentTypes());
		}

		/// <summary>
		/// Only single document transactions are supported: setting another mode has no effect.
		/// </summary>
		public TransactionModeType TransactionMode
		{
			get { return TransactionModeType.SingleDocumentTransactions; }
			set { }
		}
		#endregion

		#region Readers
		public ReaderInfoCollection GetActiveReaders()
		{
			return Call(p => p.GetActiveReaders());
		}

		public ReaderInfo GetReaderInfo(string reader)
		{
			return Call(p => p.GetReaderInfo(reader));
		}

		/// <summary>
		/// The first active reader, or null.
		/// </summary>
		public ReaderInfo ReaderInfo
		{
			get
			{
				// Returns the first reader the collection yields, or null when it is empty.
				foreach (ReaderInfo info in GetActiveReaders())
				{
					return info;
				}
				return null;
			}
		}

		/// <summary>
		/// The status of the first active reader; offline without one.
		/// </summary>
		public ReaderStatus ReaderStatus
		{
			get
			{
				ReaderInfo info = ReaderInfo;
				// With no active reader the status is Offline.
				return info == null ? ReaderStatus.Offline : info.ReaderStatus;
			}
		}

		public void SetReaderAccessKey(string key)
		{
			Call(p => p.SetReaderAccessKey(key));
		}

		public void ResetDevice(string deviceName)
		{
			Call(p => p.ResetDevice(deviceName));
		}

		public void SetDocumentTriggerMode(string reader, DocumentTriggerType mode)
		{
			Call(p => p.SetDocumentTriggerMode(reader, mode));
		}

		public void SetDocumentDetectEnabled(string reader, bool enable)
		{
			Call(p => p.SetDocumentDetectEnabled(reader, enable));
		}

		public void SetDuplexMode(string reader, DuplexModeType mode)
		{
			Call(p => p.SetDuplexMode(reader, mode));
		}
		#endregion

		#region Documents and transactions
		public void TriggerNewDocument()
		{
			Call(p => p.TriggerNewDocument(null));
		}

		public void TriggerNewDocumentOnDevice(string deviceName)
		{
			Call(p => p.TriggerNewDocument(deviceName));
		}

		public void TriggerNewDocumentFromSample(Stream stream)
		{
			byte[] sample = ReadSample(stream);
			Call(p => p.TriggerNewDocumentFromSample(sample));
		}

		public Document LoadDocumentFromSample(Stream stream)
		{
			byte[] sample = ReadSample(stream);
			return PrepareDocument(Call(p => p.LoadDocumentFromSample(sample)));
		}

		private static byte[] ReadSample(Stream stream)
		{
			if (stream == null)
			{
				throw new MiteTiaException("Null stream reference.  'stream' can not be null.");
			}
			using (MemoryStream buffer = new MemoryStream())
			{
				stream.CopyTo(buffer);
				return buffer.ToArray();
			}
		}

		public void ScanUnknownDocument()
		{
			Call(p => p.ScanUnknownDocument(null));
		}

		public void ScanUnknownDocumentOnDevice(string deviceName)
		{
			Call(p => p.ScanUnknownDocument(deviceName));
		}

		public void NewTransaction()
		{
			Call(p => p.NewTransaction());
		}

		public void CancelDocument()
		{
			Call(p => p.CancelDocument());
		}

		public void CancelDocumentFlip()
		{
			Call(p => p.CancelDocumentFlip());
		}

		public void ContinueDocument()
		{
			Call(p => p.ContinueDocument());
		}

		public Document CurrentDocument
		{
			// Returns null while disconnected, whereas CurrentTransaction throws through Call.
			get { return IsConnected ? PrepareDocument(Call(p => p.GetCurrentDocument())) : null; }
		}

		public Transaction CurrentTransaction
		{
			get
			{
				Transaction transaction = Call(p => p.GetCurrentTransaction());
				if (transaction != null)
				{
					foreach (Document document in transaction.Documents)
					{
						PrepareDocument(document);
					}
				}
				return transaction;
			}
		}

		/// <summary>
		/// Joins a received document's objects to it and applies the session's orientation correction.
		/// </summary>
		private Document PrepareDocument(Document document)
		{
			if (document == null)
			{
				return null;
			}
			// Copies the library reference corrections into the overall ones, and gives each image
			// the correction of its side.
			if (OrientationCorrection && document.DocumentInfo != null)
			{
				DocumentInfo info = document.DocumentInfo;
				info.OverallCorrection = info.LibraryReferenceOrientationCorrection;
				info.OverallCorrectionBack = info.LibraryReferenceOrientationCorrectionBack;
				foreach (DocumentImage image in document.Images)
				{
					image.RotationCorrection = image.Side == DocumentSide.Back ? info.OrientationCorrectionBack : info.OrientationCorrection;
				}
			}
			// Runs whether or not the corrections apply.
			document.Initialize();
			return document;
		}
		#endregion

		#region Settings
		/// <summary>
		/// A setting of the platform, or the value kept for it while no platform is connected, also when the platform went away
		/// during the call (programs read the settings from their timers).
		/// </summary>
		private T Setting<T>(Func<IDocumentAuthenticationPlatform, T> operation, T kept)
		{
			try
			{
				if (IsConnected)
				{
					return Call(operation);
				}
			}
			catch (MiteTiaException ex) when (!(ex.InnerException is FaultException))
			{
				// Not refused: the platform went away (another thread may have connected again since).
			}
			return kept;
		}

		public bool AutoDispose { get; set; }

		public bool OrientationCorrection { get; set; }

		public bool PresentationCorrection
		{
			get { return Setting(p => p.GetPresentationCorrection(), m_PresentationCorrection); }
			// The local value is always updated first, so it is what a reading returns while
			// disconnected. While disconnected each assignment appends a replay, and Open replays
			// them in order, so the last one wins.
			set { m_PresentationCorrection = value; if (IsConnected) Call(p => p.SetPresentationCorrection(value)); else m_KeptSettings += p => p.SetPresentationCorrection(value); }
		}

		public DocumentTriggerType DocumentTriggerMode
		{
			get { return Setting(p => p.GetDocumentTriggerMode(), m_DocumentTriggerMode); }
			set { m_DocumentTriggerMode = value; if (IsConnected) Call(p => p.SetDocumentTriggerMode(null, value)); else m_KeptSettings += p => p.SetDocumentTriggerMode(null, value); }
		}

		public bool DocumentDetectEnabled
		{
			get { return Setting(p => p.GetDocumentDetectEnabled(), m_DocumentDetectEnabled); }
			set { m_DocumentDetectEnabled = value; if (IsConnected) Call(p => p.SetDocumentDetectEnabled(null, value)); else m_KeptSettings += p => p.SetDocumentDetectEnabled(null, value); }
		}

		public AuthenticationSensitivityType AuthenticationSensitivity
		{
			get { return Setting(p => p.GetAuthenticationSensitivity(), m_AuthenticationSensitivity); }
			set { m_AuthenticationSensitivity = value; if (IsConnected) Call(p => p.SetAuthenticationSensitivity(value)); else m_KeptSettings += p => p.SetAuthenticationSensitivity(value); }
		}

		public DuplexModeType DuplexMode
		{
			get { return Setting(p => p.GetDuplexMode(), m_DuplexMode); }
			set { m_DuplexMode = value; if (IsConnected) Call(p => p.SetDuplexMode(null, value)); else m_KeptSettings += p => p.SetDuplexMode(null, value); }
		}

		public ClassificationMode ClassificationMode
		{
			get { return Setting(p => p.GetClassificationMode(), m_ClassificationMode); }
			set { m_ClassificationMode = value; if (IsConnected) Call(p => p.SetClassificationMode(value)); else m_KeptSettings += p => p.SetClassificationMode(value); }
		}

		public DocumentType ManualDocumentType
		{
			get { return Setting(p => p.GetManualDocumentType(), m_ManualDocumentType); }
			set { m_ManualDocumentType = value; if (IsConnected) Call(p => p.SetManualDocumentType(value)); else m_KeptSettings += p => p.SetManualDocumentType(value); }
		}

		public bool ContactlessChipReadEnabled
		{
			get { return Setting(p => p.GetContactlessChipReadEnabled(), m_ContactlessChipReadEnabled); }
			set { m_ContactlessChipReadEnabled = value; if (IsConnected) Call(p => p.SetContactlessChipReadEnabled(value)); else m_KeptSettings += p => p.SetContactlessChipReadEnabled(value); }
		}
		#endregion

		#region Events
		/// <summary>
		/// The event types that have handlers: what the platform is asked to send to this session.
		/// </summary>
		internal MiteTiaSessionEventType EventTypes
		{
			get
			{
				MiteTiaSessionEventType types = MiteTiaSessionEventType.None;
				lock (m_Handlers)
				{
					foreach (KeyValuePair<MiteTiaSessionEventType, Delegate> handler in m_Handlers)
					{
						if (handler.Value != null)
						{
							types |= handler.Key;
						}
					}
					// PlatformReady and PlatformBusy have no event type of their own. They are
					// raised from PlatformStatusChanged.
					if (m_PlatformReady != null || m_PlatformBusy != null)
					{
						types |= MiteTiaSessionEventType.PlatformStatusChanged;
					}
					// Asks for TransactionNew even without a handler, so that KeepEventObjects
					// learns when a transaction begins.
					if (AutoDispose)
					{
						// The next transaction's beginning ends the objects kept from the previous one.
						types |= MiteTiaSessionEventType.TransactionNew;
					}
				}
				return types;
			}
		}

		private void AddHandler(MiteTiaSessionEventType type, Delegate handler)
		{
			lock (m_Handlers)
			{
				Delegate current;
				m_Handlers.TryGetValue(type, out current);
				// With no handler yet, current is null and Combine returns the new handler.
				m_Handlers[type] = Delegate.Combine(current, handler);
			}
			// Sent outside the handler lock. While disconnected nothing is sent, and the next
			// OpenSession carries the types.
			SendEventTypes();
		}

		private void RemoveHandler(MiteTiaSessionEventType type, Delegate handler)
		{
			lock (m_Handlers)
			{
				Delegate current;
				if (m_Handlers.TryGetValue(type, out current))
				{
					m_Handlers[type] = Delegate.Remove(current, handler);
				}
			}
			SendEventTypes();
		}

		private T GetHandler<T>(MiteTiaSessionEventType type) where T : class
		{
			lock (m_Handlers)
			{
				Delegate handler;
				m_Handlers.TryGetValue(type, out handler);
				return handler as T;
			}
		}

		private void SendEventTypes()
		{
			if (IsConnected)
			{
				MiteTiaSessionEventType types = EventTypes;
				Call(p => p.SetEventTypes(types));
			}
		}

		/// <summary>
		/// Callback of the platform: queues the event for the dispatching thread.
		/// </summary>
		public void OnSessionEvent(MiteTiaSessionEventArgs e)
		{
			// A null event is dropped without raising OnEnqueueEvent.
			if (e == null)
			{
				return;
			}
			// Queue, signals and Close's clearing share this lock, so EventSignal and
			// EventEmptySignal always agree with the queue's contents.
			lock (EventQueue)
			{
				EventQueue.Enqueue(e);
				EventEmptySignal.Reset();
				EventSignal.Set();
			}
			// Raised outside the lock, on the callback thread.
			OnEnqueueEvent?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the session event that matches a queued platform event, on the calling thread.
		/// </summary>
		internal void DispatchEvent(MiteTiaSessionEventArgs e)
		{
			MiteTiaSessionEventType type = e.EventType;
			try
			{
				// Documents are prepared before any handler sees them.
				if (e is DocumentEventArgs)
				{
					PrepareDocument(((DocumentEventArgs)e).Document);
				}
				switch (type)
				{
					case MiteTiaSessionEventType.PlatformStatusChanged:
						PlatformStatusEventArgs status = (PlatformStatusEventArgs)e;
						GetHandler<PlatformStatusEventHandler>(type)?.Invoke(status);
						if (status.NewPlatformStatus == PlatformState.Ready)
						{
							m_PlatformReady?.Invoke(e);
						}
						else if (status.NewPlatformStatus == PlatformState.Busy)
						{
							m_PlatformBusy?.Invoke(e);
						}
						break;
					case MiteTiaSessionEventType.PlatformError:
						GetHandler<PlatformErrorEventHandler>(type)?.Invoke((PlatformErrorEventArgs)e);
						break;
					case MiteTiaSessionEventType.DocumentNew:
					case MiteTiaSessionEventType.DocumentClassified:
					case MiteTiaSessionEventType.DocumentFirstSideClassified:
					case MiteTiaSessionEventType.DocumentFinalize:
					case MiteTiaSessionEventType.DocumentComplete:
					case MiteTiaSessionEventType.DocumentError:
						// GetHandler uses "as", so a missing handler or one of another delegate
						// type is not invoked.
						GetHandler<DocumentEventHandler>(type)?.Invoke((DocumentEventArgs)e);
						break;
					case MiteTiaSessionEventType.DocumentImageAdded:
						GetHandler<DocumentImageEventHandler>(type)?.Invoke((DocumentImageEventArgs)e);
						break;
					case MiteTiaSessionEventType.DocumentRegionAdded:
						GetHandler<DocumentRegionEventHandler>(type)?.Invoke((DocumentRegionEventArgs)e);
						break;
					case MiteTiaSessionEventType.DocumentFieldChanged:
						GetHandler<DocumentFieldEventHandler>(type)?.Invoke((DocumentFieldEventArgs)e);
						break;
					case MiteTiaSessionEventType.DocumentAlertAdded:
						GetHandler<DocumentAlertEventHandler>(type)?.Invoke((DocumentAlertEventArgs)e);
						break;
					case MiteTiaSessionEventType.TransactionNew:
					case MiteTiaSessionEventType.TransactionComplete:
						GetHandler<TransactionEventHandler>(type)?.Invoke((TransactionEventArgs)e);
						break;
					case MiteTiaSessionEventType.ReaderLightingChanged:
						GetHandler<ReaderLightingChangedEventHandler>(type)?.Invoke((ReaderLightingChangedEventArgs)e);
						break;
					case MiteTiaSessionEventType.ReaderKeyRequest:
						GetHandler<ReaderKeyRequestEventHandler>(type)?.Invoke((ReaderKeyRequestEventArgs)e);
						break;
					case MiteTiaSessionEventType.ReaderStatusChanged:
						GetHandler<ReaderStatusEventHandler>(type)?.Invoke((ReaderStatusEventArgs)e);
						break;
					default:
						// Events with no args type of their own, such as DocumentFlip and the
						// reader document events, use the base handler type.
						GetHandler<MiteTiaSessionEventHandler>(type)?.Invoke(e);
						break;
				}
			}
			finally
			{
				// Objects are kept even when a handler throws, so AutoDispose still disposes them
				// later.
				if (AutoDispose)
				{
					KeepEventObjects(e);
				}
			}
		}

		/// <summary>
		/// Keeps the object an event hands to the client usable while its transaction is the current one: the
		/// previous transaction's objects are disposed when the next one begins or the session is disposed.
		/// </summary>
		private void KeepEventObjects(MiteTiaSessionEventArgs e)
		{
			// The previous transaction's objects are disposed before the new event's objects are
			// kept. TransactionEventArgs itself holds nothing to keep.
			if (e.EventType == MiteTiaSessionEventType.TransactionNew)
			{
				DisposeEventObjects();
			}
			IDisposable disposable = null;
			if (e is DocumentEventArgs) disposable = ((DocumentEventArgs)e).Document;
			else if (e is DocumentImageEventArgs) disposable = ((DocumentImageEventArgs)e).Image;
			else if (e is DocumentRegionEventArgs) disposable = ((DocumentRegionEventArgs)e).Region;
			else if (e is DocumentFieldEventArgs) disposable = ((DocumentFieldEventArgs)e).Field;
			else if (e is DocumentAlertEventArgs) disposable = ((DocumentAlertEventArgs)e).Alert;
			if (disposable != null)
			{
				lock (m_EventObjects) m_EventObjects.Add(disposable);
			}
		}

		private void DisposeEventObjects()
		{
			lock (m_EventObjects)
			{
				m_EventObjects.ForEach(o => o.Dispose());
				m_EventObjects.Clear();
			}
		}

		public event MiteTiaSessionEventHandler PlatformReady
		{
			// The field changes under the handler lock, then the new types go to the platform.
			add { lock (m_Handlers) m_PlatformReady += value; SendEventTypes(); }
			remove { lock (m_Handlers) m_PlatformReady -= value; SendEventTypes(); }
		}

		public event MiteTiaSessionEventHandler PlatformBusy
		{
			add { lock (m_Handlers) m_PlatformBusy += value; SendEventTypes(); }
			remove { lock (m_Handlers) m_PlatformBusy -= value; SendEventTypes(); }
		}

		public event PlatformStatusEventHandler PlatformStatusChanged
		{
			add { AddHandler(MiteTiaSessionEventType.PlatformStatusChanged, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.PlatformStatusChanged, value); }
		}

		public event PlatformErrorEventHandler PlatformError
		{
			add { AddHandler(MiteTiaSessionEventType.PlatformError, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.PlatformError, value); }
		}

		public event DocumentEventHandler DocumentNew
		{
			add { AddHandler(MiteTiaSessionEventType.DocumentNew, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.DocumentNew, value); }
		}

		public event DocumentEventHandler DocumentClassified
		{
			add { AddHandler(MiteTiaSessionEventType.DocumentClassified, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.DocumentClassified, value); }
		}

		public event DocumentEventHandler DocumentFirstSideClassified
		{
			add { AddHandler(MiteTiaSessionEventType.DocumentFirstSideClassified, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.DocumentFirstSideClassified, value); }
		}

		public event DocumentImageEventHandler DocumentImageAdded
		{
			add { AddHandler(MiteTiaSessionEventType.DocumentImageAdded, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.DocumentImageAdded, value); }
		}

		public event DocumentRegionEventHandler DocumentRegionAdded
		{
			add { AddHandler(MiteTiaSessionEventType.DocumentRegionAdded, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.DocumentRegionAdded, value); }
		}

		public event DocumentFieldEventHandler DocumentFieldChanged
		{
			add { AddHandler(MiteTiaSessionEventType.DocumentFieldChanged, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.DocumentFieldChanged, value); }
		}

		public event DocumentAlertEventHandler DocumentAlertAdded
		{
			add { AddHandler(MiteTiaSessionEventType.DocumentAlertAdded, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.DocumentAlertAdded, value); }
		}

		public event DocumentEventHandler DocumentFinalize
		{
			add { AddHandler(MiteTiaSessionEventType.DocumentFinalize, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.DocumentFinalize, value); }
		}

		public event DocumentEventHandler DocumentComplete
		{
			add { AddHandler(MiteTiaSessionEventType.DocumentComplete, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.DocumentComplete, value); }
		}

		public event DocumentEventHandler DocumentError
		{
			add { AddHandler(MiteTiaSessionEventType.DocumentError, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.DocumentError, value); }
		}

		public event MiteTiaSessionEventHandler DocumentFlip
		{
			add { AddHandler(MiteTiaSessionEventType.DocumentFlip, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.DocumentFlip, value); }
		}

		public event TransactionEventHandler TransactionNew
		{
			add { AddHandler(MiteTiaSessionEventType.TransactionNew, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.TransactionNew, value); }
		}

		public event TransactionEventHandler TransactionComplete
		{
			add { AddHandler(MiteTiaSessionEventType.TransactionComplete, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.TransactionComplete, value); }
		}

		public event MiteTiaSessionEventHandler ReaderDocumentInserted
		{
			add { AddHandler(MiteTiaSessionEventType.ReaderDocumentInserted, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.ReaderDocumentInserted, value); }
		}

		public event MiteTiaSessionEventHandler ReaderDocumentRemoved
		{
			add { AddHandler(MiteTiaSessionEventType.ReaderDocumentRemoved, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.ReaderDocumentRemoved, value); }
		}

		public event MiteTiaSessionEventHandler ReaderDocumentMayBeRemoved
		{
			add { AddHandler(MiteTiaSessionEventType.ReaderDocumentMayBeRemoved, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.ReaderDocumentMayBeRemoved, value); }
		}

		public event ReaderLightingChangedEventHandler ReaderLightingChanged
		{
			add { AddHandler(MiteTiaSessionEventType.ReaderLightingChanged, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.ReaderLightingChanged, value); }
		}

		public event ReaderKeyRequestEventHandler ReaderKeyRequest
		{
			add { AddHandler(MiteTiaSessionEventType.ReaderKeyRequest, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.ReaderKeyRequest, value); }
		}

		public event ReaderStatusEventHandler ReaderStatusChanged
		{
			add { AddHandler(MiteTiaSessionEventType.ReaderStatusChanged, value); }
			remove { RemoveHandler(MiteTiaSessionEventType.ReaderStatusChanged, value); }
		}
		#endregion
	}
}
