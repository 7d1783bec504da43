using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace MiteTia.Tests.Palidin
{
	/// <summary>
	/// Test-side platform for PALIDIN: one reader, hosted like the platform service (NetTcpBinding on localhost);
	/// the test decides which document events it raises.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
	internal sealed class PalidinPlatform : IDocumentAuthenticationPlatform, IDisposable
	{
		private readonly ServiceHost m_Host;
		private IMiteTiaSessionEvents m_Callback;

		public readonly int Port;
		public readonly ManualResetEvent SessionOpened = new ManualResetEvent(false);
		/// <summary>
		/// Counted with Interlocked, since calls may arrive on several threads at once.
		/// </summary>
		public int ContinueCalls;
		public int CancelFlipCalls;
		/// <summary>
		/// Null until the client sets a value; holds the last value set.
		/// </summary>
		public DuplexModeType? DuplexMode;
		public bool? ContactlessChipReadEnabled;

		public PalidinPlatform()
		{
			Port = FreePort();
			// No transport security; the client's binding must use the same mode.
			NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
			// The NetTcpBinding default of 65536 bytes is too small for documents carrying images.
			binding.MaxReceivedMessageSize = 64 * 1024 * 1024;
			// The endpoint is this base address plus "MiteTiaService".
			m_Host = new ServiceHost(this, new Uri(string.Format("net.tcp://localhost:{0}/CaldaVel", Port)));
			m_Host.AddServiceEndpoint(typeof(IDocumentAuthenticationPlatform), binding, "MiteTiaService");
			m_Host.Open();
		}

		public static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public void Dispose()
		{
			// Abort does not wait for open sessions to close.
			m_Host.Abort();
		}

		/// <summary>Raises events on the session from a platform thread, as the engine does.</summary>
		public void Raise(params MiteTiaSessionEventArgs[] events)
		{
			// Copied before the thread starts. If no session has opened yet, it is null and the
			// failure is only logged.
			IMiteTiaSessionEvents callback = m_Callback;
			// Events run in order on a new thread, so the caller is not blocked.
			new Thread(() =>
			{
				try
				{
					foreach (MiteTiaSessionEventArgs e in events) callback.OnSessionEvent(e);
				}
				catch (Exception ex)
				{
					// Logged, not rethrown: an exception left unhandled on this thread would end
					// the process.
					Console.Error.WriteLine("PalidinPlatform: " + ex);
				}
			}).Start();
		}

		public void Complete(Document document)
		{
			// The transaction id is "T-" plus the document id, with the document's own timestamp.
			Raise(new DocumentEventArgs(MiteTiaSessionEventType.DocumentComplete, document, new TransactionInfo("T-" + document.DocumentInfo.Id, document.DocumentInfo.Timestamp, 0, true)));
		}

		/// <summary>A completed passport read: its result, fields and alerts.</summary>
		public static Document NewDocument(string id, AuthenticationResult result, DateTime expiration, DateTime birth, params DocumentAlert[] alerts)
		{
			// A new GUID in "B" form gives each call its own type id.
			DocumentType type = new DocumentType("1", Guid.NewGuid().ToString("B"), "Utopia Passport", DocumentClass.Passport, "P", "Passport",
				"UTO", "Utopia", "2020", "Regular", null, false, "UTO", IssuerType.Country);
			Document document = new Document();
			document.DocumentInfo = new DocumentInfo(id, DateTime.Now, 0, DocumentCompletionStatus.Success, null, 0, result == AuthenticationResult.Passed,
				type, "SampleReader", SizeF.Empty, null, result, null, 0, 0, 0, 0, false, false);
			Field(document, "Document Class Name", "Passport", DocumentDataSource.VisualInspectionZone);
			// The document number is added from both the MRZ and the VIZ.
			Field(document, "Document Number", "X1234567", DocumentDataSource.MachineReadableZone);
			Field(document, "Document Number", "X1234567", DocumentDataSource.VisualInspectionZone);
			Field(document, "Surname", "JEFFERSON", DocumentDataSource.MachineReadableZone);
			Field(document, "Given Name", "LISA", DocumentDataSource.MachineReadableZone);
			Field(document, "Issuing State Name", "Utopia", DocumentDataSource.MachineReadableZone);
			// Dates are stored as yyyy-MM-dd text.
			Field(document, "Expiration Date", expiration.ToString("yyyy-MM-dd"), DocumentDataSource.MachineReadableZone);
			Field(document, "Birth Date", birth.ToString("yyyy-MM-dd"), DocumentDataSource.MachineReadableZone);
			Field(document, "DG1 MRZ", "P<UTOJEFFERSON<<LISA", DocumentDataSource.ContactlessChip);
			document.Properties.Add(new DocumentProperty("RFIDChipPresent", typeof(bool), true));
			foreach (DocumentAlert alert in alerts) document.Alerts.Add(alert);
			return document;
		}

		internal static void Field(Document document, string name, string value, DocumentDataSource source)
		{
			// Each field gets a new GUID, so adding the same name twice gives two fields.
			document.Fields.Add(new DocumentField(Guid.NewGuid().ToString(), name, name, name, value, typeof(string), Rectangle.Empty, 1, source, new ArrayList(), null));
		}

		public static DocumentAlert Alert(string name, AuthenticationResult result)
		{
			return new DocumentAlert(Guid.NewGuid().ToString(), name, name, name + " test", string.Empty, string.Empty, name + " disposition", result, 0, new ArrayList());
		}

		public void OpenSession(string application, int processId, MiteTiaSessionEventType eventTypes)
		{
			// Keeps the callback of the latest session only; SessionOpened lets tests wait for the
			// connection.
			m_Callback = OperationContext.Current.GetCallbackChannel<IMiteTiaSessionEvents>();
			SessionOpened.Set();
		}

		public void CloseSession() { }
		public void SetEventTypes(MiteTiaSessionEventType eventTypes) { }
		public PlatformState GetPlatformStatus() { return PlatformState.Ready; }
		public string GetSoftwareVersion() { return "6.0.8.48"; }
		public string GetLibraryVersion() { return "2024.1"; }

		public ReaderInfoCollection GetActiveReaders()
		{
			ReaderInfoCollection readers = new ReaderInfoCollection();
			readers.Add(GetReaderInfo("SampleReader"));
			return readers;
		}

		public ReaderInfo GetReaderInfo(string reader)
		{
			return new ReaderInfo { DeviceName = "SampleReader", SerialNumber = "0001", ReaderStatus = ReaderStatus.Online };
		}

		/// <summary>
		/// Interlocked, since ConcurrencyMode.Multiple allows overlapping calls.
		/// </summary>
		public void ContinueDocument() { Interlocked.Increment(ref ContinueCalls); }
		public void CancelDocumentFlip() { Interlocked.Increment(ref CancelFlipCalls); }
		public DocumentTriggerType GetDocumentTriggerMode() { return DocumentTriggerType.Automatic; }
		public void SetDuplexMode(string reader, DuplexModeType mode) { DuplexMode = mode; }
		public void SetContactlessChipReadEnabled(bool enabled) { ContactlessChipReadEnabled = enabled; }

		#region Not used by the tests
		/// <summary>
		/// These throw, and IncludeExceptionDetailInFaults sends the details to the client, so any
		/// unexpected use shows in the test.
		/// </summary>
		public LicenseInfo GetLicenseInfo() { throw new NotSupportedException(); }
		public DocumentTypeCollection GetDocumentTypes() { throw new NotSupportedException(); }
		public void SetReaderAccessKey(string key) { throw new NotSupportedException(); }
		public void ResetDevice(string reader) { throw new NotSupportedException(); }
		public void TriggerNewDocument(string reader) { throw new NotSupportedException(); }
		public void TriggerNewDocumentFromSample(byte[] sample) { throw new NotSupportedException(); }
		public Document LoadDocumentFromSample(byte[] sample) { throw new NotSupportedException(); }
		public void ScanUnknownDocument(string reader) { throw new NotSupportedException(); }
		public void NewTransaction() { throw new NotSupportedException(); }
		public void CancelDocument() { throw new NotSupportedException(); }
		public Document GetCurrentDocument() { throw new NotSupportedException(); }
		public Transaction GetCurrentTransaction() { throw new NotSupportedException(); }
		public void SetDocumentTriggerMode(string reader, DocumentTriggerType mode) { throw new NotSupportedException(); }
		public bool GetDocumentDetectEnabled() { throw new NotSupportedException(); }
		public void SetDocumentDetectEnabled(string reader, bool enabled) { throw new NotSupportedException(); }
		public DuplexModeType GetDuplexMode() { throw new NotSupportedException(); }
		public AuthenticationSensitivityType GetAuthenticationSensitivity() { throw new NotSupportedException(); }
		public void SetAuthenticationSensitivity(AuthenticationSensitivityType sensitivity) { throw new NotSupportedException(); }
		public ClassificationMode GetClassificationMode() { throw new NotSupportedException(); }
		public void SetClassificationMode(ClassificationMode mode) { throw new NotSupportedException(); }
		public DocumentType GetManualDocumentType() { throw new NotSupportedException(); }
		public void SetManualDocumentType(DocumentType documentType) { throw new NotSupportedException(); }
		public bool GetContactlessChipReadEnabled() { throw new NotSupportedException(); }
		public bool GetPresentationCorrection() { throw new NotSupportedException(); }
		public void SetPresentationCorrection(bool enabled) { throw new NotSupportedException(); }
		#endregion
	}

	/// <summary>The document sample builder contract of the platform (as the SDK calls it).</summary>
	[ServiceContract(Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK", Name = "IDocumentSampleBuilder")]
	public interface ITestSampleBuilder
	{
		/// <summary>
		/// The contract Namespace and Name and this operation must match what the SDK calls.
		/// </summary>
		[OperationContract]
		Stream Save(bool compressed);
	}

	/// <summary>Serves one sample's bytes, like the platform's sample builder.</summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	internal sealed class TestSampleBuilder : ITestSampleBuilder, IDisposable
	{
		private readonly ServiceHost m_Host;
		private readonly byte[] m_Sample;

		public readonly string Address;

		public TestSampleBuilder(byte[] sample)
		{
			// The array is held, not copied, so later changes to it show in later calls.
			m_Sample = sample;
			// An absolute address, since the host has no base address.
			Address = string.Format("net.tcp://localhost:{0}/CaldaVel/Sample", PalidinPlatform.FreePort());
			// Streamed transfer to match Save returning a Stream.
			NetTcpBinding binding = new NetTcpBinding(SecurityMode.None) { TransferMode = TransferMode.Streamed, MaxReceivedMessageSize = 64 * 1024 * 1024 };
			m_Host = new ServiceHost(this);
			m_Host.AddServiceEndpoint(typeof(ITestSampleBuilder), binding, Address);
			m_Host.Open();
		}

		/// <summary>
		/// A new stream per call, so every call reads from the start.
		/// </summary>
		public Stream Save(bool compressed) { return new MemoryStream(m_Sample); }

		public void Dispose() { m_Host.Abort(); }
	}
}
