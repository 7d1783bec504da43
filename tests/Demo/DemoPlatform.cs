using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.Text;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace MiteTia.Tests.Demo
{
	/// <summary>The platform's sample builder contract, as the engine hosts it for each finished document (tests/Sdk).</summary>
	[ServiceContract(Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK", Name = "IDocumentSampleBuilder")]
	public interface IDemoSampleBuilder
	{
		[OperationContract]
		Stream Save(bool compressed);
	}

	/// <summary>Serves the sample of the read document: fixed bytes.</summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	internal sealed class DemoSampleBuilder : IDemoSampleBuilder, IDisposable
	{
		/// <summary>
		/// Save wraps this one array in a new MemoryStream on every call, so each caller reads from
		/// the start. Changing the array changes every later sample.
		/// </summary>
		public static readonly byte[] Sample = { 0x53, 0x41, 0x4D, 0x50, 0x4C, 0x45 };
		private readonly ServiceHost m_Host;
		public readonly string Address;

		public DemoSampleBuilder()
		{
			// FreePort is called on every construction, so several builders can be hosted at once,
			// each on its own port.
			Address = string.Format("net.tcp://localhost:{0}/CaldaVel/MiteTiaService/DocumentSampleBuilder/D1", DemoPlatform.FreePort());
			m_Host = new ServiceHost(this);
			// StreamedResponse lets Save return a Stream that is sent as the reply body.
			// SecurityMode.None matches the platform host's binding.
			m_Host.AddServiceEndpoint(typeof(IDemoSampleBuilder), new NetTcpBinding(SecurityMode.None) { TransferMode = TransferMode.StreamedResponse }, Address);
			// The host is opened before the constructor returns, so Address answers as soon as the
			// object exists.
			m_Host.Open();
		}

		public Stream Save(bool compressed)
		{
			return new MemoryStream(Sample);
		}

		public void Dispose()
		{
			// Abort ends open channels without waiting for them to finish, so disposing does not
			// block on a client that is still connected.
			m_Host.Abort();
		}
	}

	/// <summary>
	/// Test-side platform (the approach of tests/Sdk/FakePlatform.cs): implements the platform contract for one
	/// session, hosted like the platform service (NetTcpBinding on a free localhost port), with the state and the
	/// document reads that a test sets, recording each command it receives.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
	internal sealed class DemoPlatform : IDocumentAuthenticationPlatform, IDisposable
	{
		private readonly ServiceHost m_Host;
		/// <summary>
		/// OpenSession sets this. If Raise runs before any session has opened, its thread gets null
		/// and writes the resulting exception to the console.
		/// </summary>
		private IMiteTiaSessionEvents m_Callback;
		/// <summary>
		/// These are the names NewPassport wrote. Dispose deletes each one from /dev/shm.
		/// </summary>
		private readonly List<string> m_SharedMemory = new List<string>();

		public readonly int Port;
		/// <summary>
		/// ConcurrencyMode.Multiple lets service calls run at the same time, so Record and Called
		/// lock this list for every write and read.
		/// </summary>
		public readonly List<string> Calls = new List<string>();
		public PlatformState State = PlatformState.Ready;
		public DocumentTriggerType TriggerMode = DocumentTriggerType.Manual;
		public DuplexModeType Duplex = DuplexModeType.Simplex;
		public bool Contactless, Presentation, DocumentDetect;
		public AuthenticationSensitivityType Sensitivity = AuthenticationSensitivityType.Normal;
		public ClassificationMode Classification = ClassificationMode.Auto;
		public DocumentType ManualType;
		public Document Current;
		public string SampleAddress;

		public DemoPlatform()
		{
			Port = FreePort();
			NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
			// 64 * 1024 * 1024 = 67,108,864 bytes, well above the binding's default cap, so large
			// samples and documents fit in one message.
			binding.MaxReceivedMessageSize = 64 * 1024 * 1024;
			// The relative address "MiteTiaService" is appended to this base URI.
			m_Host = new ServiceHost(this, new Uri(string.Format("net.tcp://localhost:{0}/CaldaVel", Port)));
			m_Host.AddServiceEndpoint(typeof(IDocumentAuthenticationPlatform), binding, "MiteTiaService");
			m_Host.Open();
		}

		public static int FreePort()
		{
			// Port 0 makes the OS pick an unused port. The listener is stopped at once so the
			// caller can bind that port.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public void Dispose()
		{
			m_Host.Abort();
			foreach (string name in m_SharedMemory)
			{
				// File.Delete does not throw for a file that is already gone, so a name removed
				// elsewhere does not fail Dispose.
				File.Delete(Path.Combine("/dev/shm", name));
			}
		}

		public bool Called(string call)
		{
			lock (Calls) return Calls.Contains(call);
		}

		private void Record(string call)
		{
			lock (Calls) Calls.Add(call);
		}

		/// <summary>Raises events on the session from a platform thread, as the engine does.</summary>
		public void Raise(params MiteTiaSessionEventArgs[] events)
		{
			// The callback is copied before the thread starts, so a later OpenSession does not
			// redirect events already queued. The calling operation returns before any event is
			// delivered.
			IMiteTiaSessionEvents callback = m_Callback;
			new Thread(() =>
			{
				try
				{
					// Events go out one at a time, in array order, on this single thread. The
					// first failure stops the rest.
					foreach (MiteTiaSessionEventArgs e in events)
					{
						callback.OnSessionEvent(e);
					}
				}
				catch (Exception ex)
				{
					// The exception is caught because one escaping this thread would end the whole
					// test process.
					Console.Error.WriteLine("DemoPlatform: " + ex);
				}
			}).Start();
		}

		#region The document the readers read

		public static readonly ReaderInfo Reader = new ReaderInfo { DeviceName = "SampleReader", DeviceClass = "Sample", SerialNumber = "0001", ReaderStatus = ReaderStatus.Online };

		public static readonly DocumentType Passport = new DocumentType("T1", "6f1c2b1e-0000-4000-8000-000000000001", "Utopia Passport", DocumentClass.Passport,
			"P", "Passport", "UTO", "Utopia", "2019", "Regular", "UTO-P-2019", false, "UTO", IssuerType.Country);

		/// <summary>A read passport: one image, a photo region, six fields, three alerts.</summary>
		public Document NewPassport()
		{
			// The page is 125 x 88 pixels, the same size given to DocumentInfo. The photo region
			// (5, 10, 30 x 40) is exactly the dark red box.
			Bitmap page = new Bitmap(125, 88, PixelFormat.Format24bppRgb);
			using (Graphics g = Graphics.FromImage(page))
			{
				g.Clear(Color.LightBlue);
				g.FillRectangle(Brushes.DarkRed, 5, 10, 30, 40);
			}
			// A fresh 32-hex-digit name per passport. The whole string, prefix included, is used
			// as the /dev/shm file name and as the image's shared-memory name.
			string name = @"Global\Demo" + Guid.NewGuid().ToString("N");
			// bytes is the header length plus the pixel length; it goes to DocumentImage together
			// with the name.
			int bytes = WriteSharedBitmap(name, page);
			m_SharedMemory.Add(name);

			Document document = new Document();
			document.DocumentInfo = new DocumentInfo("D1", DateTime.Now, 1200, DocumentCompletionStatus.Success, string.Empty, 0.4f, true, Passport, "SampleReader",
				new SizeF(125, 88), "TD3", AuthenticationResult.Caution, Reader, 0, 0, 0, 0, false, false);
			document.ClassificationDetails = new ClassificationDetails(Passport, Passport);
			// "I1" is the image id that regions R1 and R2 and alert A2 list.
			document.Images.Add(new DocumentImage("I1", DocumentSide.Front, "White", string.Empty, null, name, bytes, 0));
			document.Regions.Add(new DocumentRegion("R1", "Photo", new Rectangle(5, 10, 30, 40), DocumentElement.Photo, new DocumentRegionText { Text = "" }, new ArrayList { "I1" }));
			document.Regions.Add(new DocumentRegion("R2", "MRZ", new Rectangle(0, 70, 125, 18), DocumentElement.Data, new DocumentRegionText { Text = "P<UTODOE<<JANE" }, new ArrayList { "I1" }));
			AddField(document, "F1", "Full Name", "DOE, JANE", "R2");
			AddField(document, "F2", "Sex", "F", "R2");
			AddField(document, "F3", "Birth Date", new DateTime(1980, 5, 17), "R2");
			// Today plus five years, so the passport is never expired, whatever the run date.
			AddField(document, "F4", "Expiration Date", DateTime.Today.AddYears(5), "R2");
			AddField(document, "F5", "Document Number", "X1234567", "R2");
			// A null value gets empty text and the type string (see AddField).
			AddField(document, "F6", "Photo", null, "R1");
			document.Alerts.Add(new DocumentAlert("A1", "Check Digits", "Check Digits", "The MRZ check digits are correct", "", "", "Passed", AuthenticationResult.Passed, 0, new ArrayList { "R2" }));
			document.Alerts.Add(new DocumentAlert("A2", "UV Dull", "UV Dull Paper", "The paper glows under UV, a test, too", "", "", "Review", AuthenticationResult.Caution, 0.4f, new ArrayList { "I1" }));
			// A3 has a null region list rather than an empty one.
			document.Alerts.Add(new DocumentAlert("A3", "Chip", "Chip Authentication", "No chip was read", "", "", "", AuthenticationResult.Unknown, 0, null));
			return document;
		}

		private static void AddField(Document document, string id, string name, object value, string region)
		{
			// ToString uses the current culture, so the text of the date fields differs by
			// machine, while the value stays a DateTime.
			DocumentRegionText text = new DocumentRegionText { Text = value == null ? "" : value.ToString(), Confidence = 0.9 };
			document.Fields.Add(new DocumentField(id, name, name, name + " of the holder", value, value == null ? typeof(string) : value.GetType(),
				Rectangle.Empty, 0.9, DocumentDataSource.MachineReadableZone, new ArrayList { region }, text));
		}

		/// <summary>Puts a bitmap in named shared memory the way the platform does (tests/Sdk/SharedBitmapTests.cs).</summary>
		private static int WriteSharedBitmap(string name, Bitmap bitmap)
		{
			// Locking in the bitmap's own format copies the rows as stored. For Format24bppRgb the
			// stride is the row size rounded up to 4 bytes: 125 * 3 = 375, so 376.
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
			try
			{
				SharedBitmapInfo info = new SharedBitmapInfo { Width = data.Width, Height = data.Height, PixelFormat = data.PixelFormat,
					Stride = data.Stride, HorizontalResolution = 300, VerticalResolution = 300 };
				// Block layout: a SharedBitmapInfo header of Marshal.SizeOf bytes, then Stride *
				// Height pixel bytes. For the page that is the header plus 376 * 88 = 33,088
				// bytes.
				int header = Marshal.SizeOf(info);
				byte[] block = new byte[header + data.Stride * data.Height];
				// StructureToPtr writes only to unmanaged memory, so the header's marshalled bytes
				// pass through a temporary buffer. false: the fresh buffer holds nothing to free.
				IntPtr buffer = Marshal.AllocHGlobal(header);
				Marshal.StructureToPtr(info, buffer, false);
				Marshal.Copy(buffer, block, 0, header);
				Marshal.FreeHGlobal(buffer);
				Marshal.Copy(data.Scan0, block, header, data.Stride * data.Height);
				File.WriteAllBytes(Path.Combine("/dev/shm", name), block);
				return block.Length;
			}
			finally
			{
				// This is in finally so the bitmap is unlocked even when writing the file fails.
				bitmap.UnlockBits(data);
			}
		}

		/// <summary>Reads a document as the engine reports it: transaction, document, image, fields, alerts, completion.</summary>
		public void Read(Document document)
		{
			if (SampleAddress != null)
			{
				// The property is non-public, so reflection sets it. While SampleAddress is null,
				// documents keep what they had.
				typeof(Document).GetProperty("SampleAddress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(document, SampleAddress);
			}
			// Current is set before any event goes out, so GetCurrentDocument called during the
			// events returns this document.
			Current = document;
			TransactionInfo transaction = new TransactionInfo("T1", DateTime.Now, 0, true);
			// Event order: TransactionNew, DocumentNew, one ImageAdded per image,
			// DocumentClassified, one FieldChanged per field, one AlertAdded per alert,
			// DocumentComplete, TransactionComplete. For the passport that is 2 + 1 + 1 + 6 + 3 +
			// 2 = 15 events.
			List<MiteTiaSessionEventArgs> events = new List<MiteTiaSessionEventArgs>
			{
				new TransactionEventArgs(MiteTiaSessionEventType.TransactionNew, transaction),
				new DocumentEventArgs(MiteTiaSessionEventType.DocumentNew, document, transaction),
			};
			foreach (DocumentImage image in document.Images)
			{
				events.Add(new DocumentImageEventArgs(MiteTiaSessionEventType.DocumentImageAdded, document.DocumentInfo, image, transaction));
			}
			events.Add(new DocumentEventArgs(MiteTiaSessionEventType.DocumentClassified, document, transaction));
			foreach (DocumentField field in document.Fields)
			{
				events.Add(new DocumentFieldEventArgs(MiteTiaSessionEventType.DocumentFieldChanged, document.DocumentInfo, field, transaction));
			}
			foreach (DocumentAlert alert in document.Alerts)
			{
				events.Add(new DocumentAlertEventArgs(MiteTiaSessionEventType.DocumentAlertAdded, document.DocumentInfo, alert, transaction));
			}
			events.Add(new DocumentEventArgs(MiteTiaSessionEventType.DocumentComplete, document, transaction));
			events.Add(new TransactionEventArgs(MiteTiaSessionEventType.TransactionComplete, transaction));
			Raise(events.ToArray());
		}

		#endregion

		public void OpenSession(string application, int processId, MiteTiaSessionEventType eventTypes)
		{
			// Only the last session to open receives events; an earlier one stops getting them.
			m_Callback = OperationContext.Current.GetCallbackChannel<IMiteTiaSessionEvents>();
			Record("OpenSession");
		}

		public void CloseSession() { Record("CloseSession"); }
		public void SetEventTypes(MiteTiaSessionEventType eventTypes) { }
		public PlatformState GetPlatformStatus() { return State; }
		public string GetSoftwareVersion() { return "6.0.8.48"; }
		public string GetLibraryVersion() { return "2024.1"; }
		public ReaderInfoCollection GetActiveReaders() { return new ReaderInfoCollection { Reader }; }
		public ReaderInfo GetReaderInfo(string reader) { return Reader; }
		public DocumentTypeCollection GetDocumentTypes() { return new DocumentTypeCollection { Passport }; }
		public void SetReaderAccessKey(string key) { Record("SetReaderAccessKey " + key); }
		public void ResetDevice(string reader) { Record("ResetDevice " + reader); }
		/// <summary>
		/// The reader name is only recorded. Events arrive on another thread after this call
		/// returns.
		/// </summary>
		public void TriggerNewDocument(string reader) { Record("TriggerNewDocument " + reader); Read(NewPassport()); }
		public void TriggerNewDocumentFromSample(byte[] sample) { Record("TriggerNewDocumentFromSample " + sample.Length); Read(NewPassport()); }
		/// <summary>
		/// Returns a new passport without raising any events.
		/// </summary>
		public Document LoadDocumentFromSample(byte[] sample) { Record("LoadDocumentFromSample " + sample.Length); return NewPassport(); }
		public void ScanUnknownDocument(string reader) { Record("ScanUnknownDocument " + reader); }
		public void NewTransaction() { Record("NewTransaction"); }
		public void CancelDocument() { Record("CancelDocument"); }
		public void CancelDocumentFlip() { Record("CancelDocumentFlip"); }
		public void ContinueDocument() { Record("ContinueDocument"); }
		public Document GetCurrentDocument() { return Current; }
		public Transaction GetCurrentTransaction() { return null; }
		public DocumentTriggerType GetDocumentTriggerMode() { return TriggerMode; }
		public void SetDocumentTriggerMode(string reader, DocumentTriggerType mode) { TriggerMode = mode; }
		public bool GetDocumentDetectEnabled() { return DocumentDetect; }
		public void SetDocumentDetectEnabled(string reader, bool enabled) { DocumentDetect = enabled; }
		public DuplexModeType GetDuplexMode() { return Duplex; }
		public void SetDuplexMode(string reader, DuplexModeType mode) { Duplex = mode; }
		public AuthenticationSensitivityType GetAuthenticationSensitivity() { return Sensitivity; }
		public void SetAuthenticationSensitivity(AuthenticationSensitivityType sensitivity) { Sensitivity = sensitivity; }
		public ClassificationMode GetClassificationMode() { return Classification; }
		public void SetClassificationMode(ClassificationMode mode) { Classification = mode; }
		public DocumentType GetManualDocumentType() { return ManualType; }
		public void SetManualDocumentType(DocumentType documentType) { ManualType = documentType; }
		public bool GetContactlessChipReadEnabled() { return Contactless; }
		public void SetContactlessChipReadEnabled(bool enabled) { Contactless = enabled; }
		public bool GetPresentationCorrection() { return Presentation; }
		public void SetPresentationCorrection(bool enabled) { Presentation = enabled; }
		public LicenseInfo GetLicenseInfo() { return new LicenseInfo(); }
	}
}
