using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace MiteTia.Tests.Sentinel
{
	/// <summary>
	/// Test-side platform (as tests/Sdk/FakePlatform.cs), hosted with NetTcpBinding on the port that a new
	/// MiteTiaSession connects to; it records the calls of the Sentinel's session and raises document events.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
	internal sealed class SentinelPlatform : IDocumentAuthenticationPlatform, IDisposable
	{
		private ServiceHost m_Host;
		private IMiteTiaSessionEvents m_Callback;
		/// <summary>
		/// Ready until a test sets another state.
		/// </summary>
		private PlatformState m_Status = PlatformState.Ready;
		private Document m_Document;
		private bool m_PresentationCorrection = true;

		public readonly List<string> Calls = new List<string>();
		/// <summary>The state that the platform reports from now on (an opened session sets it to Ready).</summary>
		public PlatformState Status { set { m_Status = value; } }
		public byte[] Sample;

		public SentinelPlatform()
		{
			// A session created without a port setting connects to the platform's default port.
			int port = (int)typeof(MiteTiaSession).Assembly.GetType("CaldaVel.MiteTia.SDK.MiteTiaSessionBase")
				.GetField("DefaultPlatformListenerPort", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetRawConstantValue();
			NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
			// 64 MiB, so that large messages such as document samples are not rejected at the
			// binding's default limit.
			binding.MaxReceivedMessageSize = 64 * 1024 * 1024;
			// Other test runs may hold that port for a while: wait for it.
			for (int attempt = 1; ; attempt++)
			{
				// A ServiceHost whose Open failed cannot be opened again, so each attempt builds a
				// new one.
				m_Host = new ServiceHost(this, new Uri(string.Format("net.tcp://localhost:{0}/CaldaVel", port)));
				m_Host.AddServiceEndpoint(typeof(IDocumentAuthenticationPlatform), binding, "MiteTiaService");
				try
				{
					m_Host.Open();
					return;
				}
				catch (CommunicationException) when (attempt < 120)
				{
					m_Host.Abort();
					Thread.Sleep(1000);
				}
			}
		}

		public void Dispose()
		{
			// Abort rather than Close, so disposing does not wait for open channels.
			m_Host.Abort();
		}

		public bool WasCalled(string call)
		{
			lock (Calls) return Calls.Contains(call);
		}

		private void Record(string call)
		{
			lock (Calls) Calls.Add(call);
		}

		public void OpenSession(string application, int processId, MiteTiaSessionEventType eventTypes)
		{
			// The callback channel belongs to the session that opened; it is kept for raising
			// events later from other threads.
			m_Callback = OperationContext.Current.GetCallbackChannel<IMiteTiaSessionEvents>();
			m_Status = PlatformState.Ready;
			// A new session starts without a current document.
			m_Document = null;
			Record("OpenSession");
		}

		public void CloseSession() { Record("CloseSession"); }

		public void SetEventTypes(MiteTiaSessionEventType eventTypes) { }

		public PlatformState GetPlatformStatus() { return m_Status; }

		public string GetSoftwareVersion() { return "6.0.8.48"; }

		public string GetLibraryVersion() { return "2024.1"; }

		public ReaderInfoCollection GetActiveReaders()
		{
			return new ReaderInfoCollection { GetReaderInfo("SampleReader") };
		}

		public ReaderInfo GetReaderInfo(string reader)
		{
			// Only SampleReader is known; any other name gives null.
			return reader == "SampleReader" ? new ReaderInfo { DeviceName = "SampleReader", SerialNumber = "0001", ReaderStatus = ReaderStatus.Online } : null;
		}

		/// <summary>Captures a document: it is new, then complete, and waits to be removed.</summary>
		public void TriggerNewDocument(string reader)
		{
			Record("TriggerNewDocument:" + reader);
			TransactionInfo transaction = new TransactionInfo("T1", DateTime.Now, 0, true);
			Document document = new Document();
			document.DocumentInfo = new DocumentInfo("D1", DateTime.Now, 0, DocumentCompletionStatus.Complete, null, 0, true,
				new DocumentType("P1", Guid.NewGuid().ToString(), "Test passport", DocumentClass.Passport, "P", "Passport", "UTO", "Utopia", "1", "A", "", false, "UTO", IssuerType.Unknown), reader, System.Drawing.SizeF.Empty, null, AuthenticationResult.Unknown, null, 0, 0, 0, 0, false, false);
			// Set before the call returns, so a GET of the current document right after the
			// trigger already sees it.
			m_Document = document;
			// The engine is ready again once the document is complete.
			m_Status = PlatformState.Ready;
			// Copied to a local so the events go to this session's channel even if another session
			// opens meanwhile.
			IMiteTiaSessionEvents callback = m_Callback;
			// The events are raised on their own thread, so the trigger call returns without
			// waiting for them; they go in the order status change, DocumentNew, DocumentComplete.
			new Thread(() =>
			{
				callback.OnSessionEvent(new PlatformStatusEventArgs(MiteTiaSessionEventType.PlatformStatusChanged, PlatformState.Ready, PlatformState.Busy));
				callback.OnSessionEvent(new DocumentEventArgs(MiteTiaSessionEventType.DocumentNew, document, transaction));
				callback.OnSessionEvent(new DocumentEventArgs(MiteTiaSessionEventType.DocumentComplete, document, transaction));
			}).Start();
		}

		/// <summary>
		/// The sample is only kept for the tests to compare; no document events follow.
		/// </summary>
		public void TriggerNewDocumentFromSample(byte[] sample) { Sample = sample; Record("TriggerNewDocumentFromSample"); }

		public void ScanUnknownDocument(string reader) { Record("ScanUnknownDocument:" + reader); }

		public Document GetCurrentDocument() { return m_Document; }

		public bool GetPresentationCorrection() { return m_PresentationCorrection; }

		public void SetPresentationCorrection(bool enabled) { m_PresentationCorrection = enabled; }

		#region Not used by the tests
		/// <summary>
		/// Tests that reach any of these get NotSupportedException.
		/// </summary>
		public LicenseInfo GetLicenseInfo() { throw new NotSupportedException(); }
		public DocumentTypeCollection GetDocumentTypes() { throw new NotSupportedException(); }
		public void SetReaderAccessKey(string key) { throw new NotSupportedException(); }
		public void ResetDevice(string reader) { throw new NotSupportedException(); }
		public Document LoadDocumentFromSample(byte[] sample) { throw new NotSupportedException(); }
		public void NewTransaction() { throw new NotSupportedException(); }
		public void CancelDocument() { throw new NotSupportedException(); }
		public void CancelDocumentFlip() { throw new NotSupportedException(); }
		public void ContinueDocument() { throw new NotSupportedException(); }
		public Transaction GetCurrentTransaction() { throw new NotSupportedException(); }
		public DocumentTriggerType GetDocumentTriggerMode() { throw new NotSupportedException(); }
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
		#endregion
	}
}
