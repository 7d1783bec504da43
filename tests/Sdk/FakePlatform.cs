using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.Threading;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace MiteTia.Tests.Sdk
{
	/// <summary>
	/// Test-side platform: implements the platform contract for one session, hosted like the platform
	/// service (NetTcpBinding on localhost), so that a real session talks to it over TCP.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
	internal sealed class FakePlatform : IDocumentAuthenticationPlatform, IDispatchMessageInspector, IDisposable
	{
		private readonly ServiceHost m_Host;
		/// <summary>
		/// Replaced by each OpenSession; Raise copies it before starting its thread.
		/// </summary>
		private IMiteTiaSessionEvents m_Callback;

		public readonly int Port;
		/// <summary>
		/// Calls run concurrently (ConcurrencyMode.Multiple), so every add locks the list. Tests
		/// read it only after the session has closed.
		/// </summary>
		public readonly List<MiteTiaSessionEventType> EventTypesReceived = new List<MiteTiaSessionEventType>();
		public readonly ManualResetEvent SessionClosed = new ManualResetEvent(false);
		public string Application;
		/// <summary>Reset while the platform answers no status request.</summary>
		public readonly ManualResetEvent Answering = new ManualResetEvent(true);
		/// <summary>When given, OpenSession waits until it is set and then refuses the session.</summary>
		public ManualResetEvent RefuseSession;
		public readonly ManualResetEvent SessionRequested = new ManualResetEvent(false);
		/// <summary>
		/// Incremented with Interlocked because calls run concurrently. A test expects 0 when no
		/// call may reach the platform.
		/// </summary>
		public int SoftwareVersionRequests;
		/// <summary>Set to 1: the next reply reaches the session without its result, as Mono's host may write one.</summary>
		public int NextReplyUnreadable;

		/// <summary>
		/// Port 0 picks a free port. Passing a port lets a new platform take over the port of a
		/// disposed one, as the reconnect tests do.
		/// </summary>
		public FakePlatform(int port = 0)
		{
			Port = port != 0 ? port : FreePort();
			NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
			binding.MaxReceivedMessageSize = 64 * 1024 * 1024;
			m_Host = new ServiceHost(this, new Uri(string.Format("net.tcp://localhost:{0}/CaldaVel", Port)));
			m_Host.AddServiceEndpoint(typeof(IDocumentAuthenticationPlatform), binding, "MiteTiaService");
			// Channel dispatchers exist only after Open, so the inspector is added after it.
			m_Host.Open();
			((ChannelDispatcher)m_Host.ChannelDispatchers[0]).Endpoints[0].DispatchRuntime.MessageInspectors.Add(this);
		}

		public object AfterReceiveRequest(ref System.ServiceModel.Channels.Message request, IClientChannel channel, InstanceContext context)
		{
			// No correlation state is needed; BeforeSendReply ignores it.
			return null;
		}

		public void BeforeSendReply(ref System.ServiceModel.Channels.Message reply, object correlationState)
		{
			// Exchange resets the flag atomically, so exactly one reply is replaced even with
			// concurrent calls.
			if (Interlocked.Exchange(ref NextReplyUnreadable, 0) == 1)
			{
				// A message with the same action but no body, so the session finds no result in
				// it.
				System.ServiceModel.Channels.Message unreadable = System.ServiceModel.Channels.Message.CreateMessage(reply.Version, reply.Headers.Action);
				// RelatesTo is copied so the client still matches this reply to its request.
				unreadable.Headers.RelatesTo = reply.Headers.RelatesTo;
				reply = unreadable;
			}
		}

		public static int FreePort()
		{
			// Port 0 lets the OS choose a port. The listener is stopped so the caller can bind
			// that port itself.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public void Dispose()
		{
			// Abort drops connections without telling the session, which is how tests make the
			// platform go away.
			m_Host.Abort();
		}

		/// <summary>
		/// Sets the time after which Mono's service host ends a session channel that received nothing: its dispatcher's
		/// receive timeout (WCF's default ten minutes, which the binding does not reach).
		/// </summary>
		public void SetReceiveTimeout(TimeSpan timeout)
		{
			foreach (ChannelDispatcher dispatcher in m_Host.ChannelDispatchers)
			{
				// The private field holds the dispatcher's timeouts. A NetTcpBinding serves as the
				// holder because bindings implement IDefaultCommunicationTimeouts. If the field
				// name changes, GetField returns null and this throws.
				typeof(ChannelDispatcher).GetField("timeouts", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dispatcher, new NetTcpBinding { ReceiveTimeout = timeout });
			}
		}

		/// <summary>Raises an event on the session from a platform thread, as the engine does.</summary>
		private void Raise(params MiteTiaSessionEventArgs[] events)
		{
			// Copied before the thread starts, so a later OpenSession cannot change the target
			// mid-sequence.
			IMiteTiaSessionEvents callback = m_Callback;
			// A separate thread lets the calling operation return before the callbacks run. One
			// thread per Raise keeps its events in order.
			new Thread(() =>
			{
				try
				{
					foreach (MiteTiaSessionEventArgs e in events)
					{
						callback.OnSessionEvent(e);
					}
				}
				catch (Exception ex)
				{
					// An unhandled exception on this thread would end the test process, so it is
					// only written out.
					Console.Error.WriteLine("FakePlatform: " + ex);
				}
			}).Start();
		}

		public void OpenSession(string application, int processId, MiteTiaSessionEventType eventTypes)
		{
			// Set before any wait, so a test knows the request arrived while the refusal is still
			// held.
			SessionRequested.Set();
			// WaitOne has no timeout, so a session given RefuseSession is always refused once the
			// event is set.
			if (RefuseSession != null && RefuseSession.WaitOne())
			{
				throw new FaultException("The session is refused");
			}
			Application = application;
			// Captured per session; Raise uses the latest one.
			m_Callback = OperationContext.Current.GetCallbackChannel<IMiteTiaSessionEvents>();
			lock (EventTypesReceived) EventTypesReceived.Add(eventTypes);
		}

		public void CloseSession()
		{
			SessionClosed.Set();
		}

		public void SetEventTypes(MiteTiaSessionEventType eventTypes)
		{
			lock (EventTypesReceived) EventTypesReceived.Add(eventTypes);
		}

		/// <summary>
		/// Only status requests are held; every other call answers while Answering is reset.
		/// </summary>
		public PlatformState GetPlatformStatus() { Answering.WaitOne(); return PlatformState.Ready; }

		/// <summary>
		/// The session turns this string into Version(6, 0, 8, 48).
		/// </summary>
		public string GetSoftwareVersion() { Interlocked.Increment(ref SoftwareVersionRequests); return "6.0.8.48"; }

		public string GetLibraryVersion() { return "2024.1"; }

		public DocumentTriggerType GetDocumentTriggerMode() { return DocumentTriggerType.AutomaticTrigger; }

		public ReaderInfoCollection GetActiveReaders()
		{
			ReaderInfoCollection readers = new ReaderInfoCollection();
			readers.Add(new ReaderInfo { DeviceName = "SampleReader", SerialNumber = "0001", ReaderStatus = ReaderStatus.Online });
			return readers;
		}

		public void TriggerNewDocument(string reader)
		{
			TransactionInfo transaction = new TransactionInfo("T1", DateTime.Now, 0, true);
			Document document = new Document();
			document.DocumentInfo = new DocumentInfo("D1", DateTime.Now, 0, DocumentCompletionStatus.None, null, 0, true, null, reader, System.Drawing.SizeF.Empty, null, AuthenticationResult.Unknown, null, 0, 0, 0, 0, false, false);
			// Ready to Busy is raised before DocumentNew on one thread. The single-threaded test
			// relies on this order to see Busy.
			Raise(new PlatformStatusEventArgs(MiteTiaSessionEventType.PlatformStatusChanged, PlatformState.Ready, PlatformState.Busy),
				new DocumentEventArgs(MiteTiaSessionEventType.DocumentNew, document, transaction));
		}

		#region Not used by the tests
		public LicenseInfo GetLicenseInfo() { throw new NotSupportedException(); }
		public DocumentTypeCollection GetDocumentTypes() { throw new NotSupportedException(); }
		public ReaderInfo GetReaderInfo(string reader) { throw new NotSupportedException(); }
		public void SetReaderAccessKey(string key) { throw new NotSupportedException(); }
		public void ResetDevice(string reader) { throw new NotSupportedException(); }
		public void TriggerNewDocumentFromSample(byte[] sample) { throw new NotSupportedException(); }
		public Document LoadDocumentFromSample(byte[] sample) { throw new NotSupportedException(); }
		public void ScanUnknownDocument(string reader) { throw new NotSupportedException(); }
		public void NewTransaction() { throw new NotSupportedException(); }
		public void CancelDocument() { throw new NotSupportedException(); }
		public void CancelDocumentFlip() { throw new NotSupportedException(); }
		public void ContinueDocument() { throw new NotSupportedException(); }
		public Document GetCurrentDocument() { throw new NotSupportedException(); }
		public Transaction GetCurrentTransaction() { throw new NotSupportedException(); }
		public void SetDocumentTriggerMode(string reader, DocumentTriggerType mode) { throw new NotSupportedException(); }
		public bool GetDocumentDetectEnabled() { throw new NotSupportedException(); }
		public void SetDocumentDetectEnabled(string reader, bool enabled) { throw new NotSupportedException(); }
		public DuplexModeType GetDuplexMode() { throw new NotSupportedException(); }
		public void SetDuplexMode(string reader, DuplexModeType mode) { throw new NotSupportedException(); }
		public AuthenticationSensitivityType GetAuthenticationSensitivity() { throw new NotSupportedException(); }
		public void SetAuthenticationSensitivity(AuthenticationSensitivityType sensitivity) { throw new NotSupportedException(); }
		public ClassificationMode GetClassificationMode() { throw new NotSupportedException(); }
		public void SetClassificationMode(ClassificationMode mode) { throw new NotSupportedException(); }
		public DocumentType GetManualDocumentType() { throw new NotSupportedException(); }
		public void SetManualDocumentType(DocumentType documentType) { throw new NotSupportedException(); }
		public bool GetContactlessChipReadEnabled() { throw new NotSupportedException(); }
		public void SetContactlessChipReadEnabled(bool enabled) { throw new NotSupportedException(); }
		public bool GetPresentationCorrection() { throw new NotSupportedException(); }
		public void SetPresentationCorrection(bool enabled) { throw new NotSupportedException(); }
		#endregion
	}
}
