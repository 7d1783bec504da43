using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using CaldaVel.MiteTia.Devices2;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Xunit;

namespace MiteTia.Tests.Platform
{
	/// <summary>
	/// The platform service started as the service controller starts it (DAPService.OnStart), behind the access check, and
	/// sessions of the SDK talking to it over TCP on this machine.
	/// </summary>
	[Collection("Platform")]
	public class PlatformServiceTests
	{
		private static readonly string[] Mrz = { "P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<", "L898902C36UTO7408122F3412314ZE184226B<<<<<10" };

		/// <summary>
		/// Starts the service (its sample reader and further readers) in this process and waits until its platform settled; stopping it
		/// is the caller's.
		/// </summary>
		private static IDisposable StartService(bool licensed, int port, params XElement[] devices)
		{
			PlatformTestSupport.PassAccessCheck();
			if (licensed)
			{
				PlatformTestSupport.ActivateLicence("Device_Gemalto_AT10K", "Device_ARH_ComboScan", "Device_Calrefen_PentaScanner");
				PlatformTestSupport.LoadLibraryBehindAccessCheck();
			}
			else
			{
				PlatformTestSupport.DeactivateLicence();
			}
			PlatformTestSupport.WriteServiceConfiguration(port, typeof(SampleReader).Assembly.Location, devices);

			Type serviceType = Assembly.Load("CaldaVel.MiteTia.Platform.Service").GetType("CaldaVel.MiteTia.Platform.Service.DAPService");
			System.ServiceProcess.ServiceBase service = (System.ServiceProcess.ServiceBase)Activator.CreateInstance(serviceType, true);
			Invoke(service, "OnStart", new object[] { new string[0] });
			Thread startUp = (Thread)serviceType.GetField("m_StartUpThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
			Assert.True(startUp.Join(TimeSpan.FromSeconds(120)), "platform not started");
			return new Stopper(() =>
			{
				Invoke(service, "OnStop", new object[0]);
				// One service start per process, as the service controller does it: the log is the next start's.
				CaldaVel.Common.Log.Close();
			});
		}

		private static void Invoke(object target, string method, object[] arguments)
		{
			try
			{
				target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException;
			}
		}

		private static MiteTiaSession OpenSession(int port)
		{
			MiteTiaSession session = PlatformTestSupport.NewSession(port);
			session.Open();
			return session;
		}

		[Fact]
		public void SessionReadsThePlatformStatusReadersAndVersions()
		{
			int port = PlatformTestSupport.FreePort();
			using (StartService(true, port))
			using (MiteTiaSession session = OpenSession(port))
			{
				Assert.True(session.IsConnected);
				Assert.Equal(PlatformState.Ready, session.PlatformStatus);
				Assert.True(PlatformTestSupport.WaitFor(() => session.GetActiveReaders().Count == 1), "sample reader not opened");
				ReaderInfo reader = session.GetActiveReaders()[0];
				Assert.Equal("SampleReader", reader.DeviceName);
				Assert.Equal(ReaderStatus.Online, reader.ReaderStatus);
				Assert.Equal(DocumentLibraryManager.GetProductInfo().Version, session.LibraryVersion);
				Assert.NotNull(session.SoftwareVersion);

				// Past the ten sessions of Mono's default throttle, where an opening session waited for good
				MiteTiaSession[] more = Enumerable.Range(0, 10).Select(i => PlatformTestSupport.NewSession(port)).ToArray();
				Assert.True(System.Threading.Tasks.Task.Run(() => Array.ForEach(more, it => it.Open())).Wait(30000), "The platform took no more sessions");
				Array.ForEach(more, it => it.Dispose());

				session.Close();
				Assert.False(session.IsConnected);
				Assert.Equal(PlatformState.Disconnected, session.PlatformStatus);
			}
		}

		/// <summary>The platform takes connections on this machine only.</summary>
		[Fact]
		public void PlatformListensOnThisMachineOnly()
		{
			int port = PlatformTestSupport.FreePort();
			using (StartService(false, port))
			{
				IPEndPoint[] listeners = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Where(e => e.Port == port).ToArray();
				Assert.NotEmpty(listeners);
				Assert.DoesNotContain(listeners, e => e.Address.Equals(IPAddress.Any) || e.Address.Equals(IPAddress.IPv6Any));
			}
		}

		/// <summary>A session names a reader by its name or its serial number, with the wildcards * and ?.</summary>
		[Fact]
		public void SessionFindsAReaderByItsNameOrSerialNumberWithWildcards()
		{
			int port = PlatformTestSupport.FreePort();
			using (StartService(true, port))
			using (MiteTiaSession session = OpenSession(port))
			{
				Assert.True(PlatformTestSupport.WaitFor(() => session.GetActiveReaders().Count == 1), "sample reader not opened");
				Assert.All(new[] { "SampleReader", "*", "Sample*", "?ampleReade?", "0" }, name => Assert.Equal("SampleReader", session.GetReaderInfo(name).DeviceName));
				Assert.Null(session.GetReaderInfo("Sample"));
			}
		}

		[Fact]
		public void DocumentFromSampleIsProcessedAndPublishedToTheSession()
		{
			int port = PlatformTestSupport.FreePort();
			using (StartService(true, port))
			using (MiteTiaSession session = OpenSession(port))
			{
				ConcurrentQueue<MiteTiaSessionEventType> events = new ConcurrentQueue<MiteTiaSessionEventType>();
				ManualResetEvent complete = new ManualResetEvent(false);
				session.DocumentNew += e => events.Enqueue(e.EventType);
				session.DocumentClassified += e => events.Enqueue(e.EventType);
				session.DocumentImageAdded += e => events.Enqueue(e.EventType);
				session.DocumentFieldChanged += e => events.Enqueue(e.EventType);
				session.DocumentAlertAdded += e => events.Enqueue(e.EventType);
				session.DocumentComplete += e => { events.Enqueue(e.EventType); complete.Set(); };
				session.DocumentError += e => { events.Enqueue(e.EventType); complete.Set(); };
				Assert.True(PlatformTestSupport.WaitFor(() => session.GetActiveReaders().Count == 1), "sample reader not opened");

				// A second session that asked only for the completion of documents.
				EventRecorder recorder = new EventRecorder();
				NetTcpBinding binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = 64 * 1024 * 1024 };
				DuplexChannelFactory<IDocumentAuthenticationPlatform> factory = new DuplexChannelFactory<IDocumentAuthenticationPlatform>(new InstanceContext(recorder), binding,
					new EndpointAddress(string.Format("net.tcp://localhost:{0}/CaldaVel/MiteTiaService", port)));
				IDocumentAuthenticationPlatform completionSession = factory.CreateChannel();
				completionSession.OpenSession("completion", System.Diagnostics.Process.GetCurrentProcess().Id, MiteTiaSessionEventType.DocumentComplete);

				byte[] sample = PlatformTestSupport.PassportSample(new[] { "White", "NearInfrared", "UltravioletA" }, Mrz);
				session.TriggerNewDocumentFromSample(new MemoryStream(sample));

				Assert.True(complete.WaitOne(TimeSpan.FromSeconds(120)), "document not completed");
				Assert.Equal(MiteTiaSessionEventType.DocumentNew, events.First());
				Assert.Equal(MiteTiaSessionEventType.DocumentComplete, events.Last());
				Assert.Equal(3, events.Count(e => e == MiteTiaSessionEventType.DocumentImageAdded));
				Assert.Contains(MiteTiaSessionEventType.DocumentClassified, events);
				Assert.Contains(MiteTiaSessionEventType.DocumentFieldChanged, events);
				Assert.True(PlatformTestSupport.WaitFor(() => recorder.Events.Count == 1));
				Assert.Equal(new[] { MiteTiaSessionEventType.DocumentComplete }, recorder.Events.ToArray());
				factory.Abort();

				// The document the platform completed, as the session reads it back.
				CaldaVel.MiteTia.SDK.TransactionDocument.Document document = session.CurrentDocument;
				Assert.Contains(DocumentLibraryManager.GetDocuments(), d => d.DocumentId.ToString("B") == document.DocumentInfo.DocumentType.Id);
				Assert.Equal(3, document.Images.Count);
				Assert.All(document.Images.Cast<DocumentImage>(), i => Assert.Equal(DocumentSide.Front, i.Side));
				Assert.NotEmpty(document.Fields);
				Assert.Equal(events.Count(e => e == MiteTiaSessionEventType.DocumentAlertAdded), document.Alerts.Count);
			}
		}

		/// <summary>What a session receives of the own passport, among others: its type (not the generic one), MRZ fields, the side and resolution of its images.</summary>
		private static readonly System.Collections.Generic.HashSet<string> OwnPassportReceived = new System.Collections.Generic.HashSet<string>
			{ "Passport (2020)", "Document Number=UK4729315", "Surname=ERIKSSON", "Given Name=ANNA MARIA", "White Front 254 dpi" };

		/// <summary>A passport of one's own design in a sample whose images are PNG (read with GDI+ where WPF is absent) or JPEG 2000 files.</summary>
		[Theory]
		[InlineData("png")]
		[InlineData("jp2")]
		public void OwnPassportFromSampleIsClassifiedByItsMrzAtItsImagesResolution(string format)
		{
			int port = PlatformTestSupport.FreePort();
			using (StartService(true, port))
			using (MiteTiaSession session = OpenSession(port))
			{
				Assert.True(PlatformTestSupport.WaitFor(() => session.GetActiveReaders().Count == 1), "sample reader not opened");
				string[] mrz = CaldaVel.Tests.Engine.PassportTests.Td3Mrz("UK4729315", "850314", "310922");
				byte[] sample;
				using (System.Drawing.Bitmap page = CaldaVel.Tests.Engine.PassportTests.OwnPassportImage(mrz))
				{
					sample = PlatformTestSupport.PassportSample(new[] { "White", "NearInfrared", "UltravioletA" }, mrz, page, format);
				}

				string[] received = new DocumentRecorder(session).Read(() => session.TriggerNewDocumentFromSample(new MemoryStream(sample)));
				Assert.Superset(OwnPassportReceived, new System.Collections.Generic.HashSet<string>(received));
			}
		}

		/// <summary>
		/// A passport of one's own design on the window of the TORRADOR reader (images at their files' 254 dpi, 32-bit RGBA PNG files as image
		/// programs often write them, which the reader takes in its 24-bit colour; the MRZ from its OCR), read as it is laid there with no
		/// trigger mode set (the platform's automatic trigger mode): the session receives its type and fields and the side of its images, saves its image and its sample, and the sample triggered
		/// again gives the same.
		/// </summary>
		[Fact]
		public void OwnPassportOnTheTorradorReaderIsClassifiedByItsMrzAndItsSampleGivesTheSame()
		{
			int port = PlatformTestSupport.FreePort();
			string window = PlatformTestSupport.NewFolder("torrador");
			Environment.SetEnvironmentVariable("TORRADOR_READER_DIR", window);
			XElement torrador = new XElement("device", new XElement("assembly", typeof(SampleReader).Assembly.Location), new XElement("class", "CaldaVel.MiteTia.Devices2.TORRADORReader"),
				new XElement("settings", new XElement("readMrz", true), new XElement("devices", new XElement("device", new XAttribute("readerType", "AT10K")))));
			try
			{
				using (StartService(true, port, torrador))
				using (MiteTiaSession session = OpenSession(port))
				{
					Assert.True(PlatformTestSupport.WaitFor(() => session.GetActiveReaders().Count == 2), "readers not opened");
					session.DocumentDetectEnabled = true;
					string[] mrz = CaldaVel.Tests.Engine.PassportTests.Td3Mrz("UK4729315", "850314", "310922");
					DocumentRecorder recorder = new DocumentRecorder(session);

					string[] read = recorder.Read(() =>
					{
						File.WriteAllText(Path.Combine(window, "mrz.txt"), string.Join("\n", mrz));
						using (System.Drawing.Bitmap page = CaldaVel.Tests.Engine.PassportTests.OwnPassportImage(mrz))
						using (System.Drawing.Bitmap rgba = new System.Drawing.Bitmap(page.Width, page.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
						{
							using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(rgba))
							{
								g.DrawImage(page, new System.Drawing.Rectangle(System.Drawing.Point.Empty, page.Size));
							}
							rgba.SetResolution(page.HorizontalResolution, page.VerticalResolution);
							foreach (string file in new[] { "front-ir.png", "front-uv.png", "front-white.png" })
							{
								File.WriteAllBytes(Path.Combine(window, file), PlatformTestSupport.ImageFile(rgba, "png"));
							}
						}
					});
					Assert.Superset(OwnPassportReceived, new System.Collections.Generic.HashSet<string>(read));
					string saved = Path.Combine(window, "saved.png");
					session.CurrentDocument.Images["White"].SaveBitmap(saved);
					using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(saved))
					{
						Assert.Equal(session.CurrentDocument.Images["White"].Bitmap.Size, image.Size);
					}
					MemoryStream sample = new MemoryStream();
					session.CurrentDocument.SaveSample(sample, false);
					File.Delete(Path.Combine(window, "front-white.png"));

					Assert.Equal(read, recorder.Read(() => session.TriggerNewDocumentFromSample(new MemoryStream(sample.ToArray()))));
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("TORRADOR_READER_DIR", null);
			}
		}

		/// <summary>
		/// A passport on the Calrefen full page reader whose chip (ICAO data groups and a security object signed by a document signer
		/// of the test's) lies on the ePass reader: the platform opens the chip with the key of its MRZ (no session is asked), and the
		/// session receives the chip's fields and the passive authentication of its data groups.
		/// </summary>
		[Fact]
		public void PassportChipOnTheCalrefenReaderGivesItsFieldsAndPassiveAuthenticationToTheSession()
		{
			int port = PlatformTestSupport.FreePort();
			string scanner = PlatformTestSupport.NewFolder("calrefen");
			string chip = PlatformTestSupport.NewFolder("chip");
			string[] mrz = CaldaVel.Tests.Engine.PassportTests.Td3Mrz("L898902C3", "740812", "341231");
			byte[] dg1 = MiteTia.Tests.Readers.ReaderTestSupport.IcaoDG1(string.Join("\n", mrz));
			byte[] dg2 = { 0x75, 0x03, 0x01, 0x02, 0x03 };
			File.WriteAllBytes(Path.Combine(chip, "COM.bin"), new byte[] { 0x60, 0x04, 0x5C, 0x02, 0x61, 0x75 });
			File.WriteAllBytes(Path.Combine(chip, "DG1.bin"), dg1);
			File.WriteAllBytes(Path.Combine(chip, "DG2.bin"), dg2);
			File.WriteAllBytes(Path.Combine(chip, "SOD.bin"), CaldaVel.Tests.Engine.ChipIntegrityTests.SecurityObject(dg1, dg2));
			Environment.SetEnvironmentVariable("CALREFEN_FULLPAGE_DIR", scanner);
			Environment.SetEnvironmentVariable("EPASS_CHIP_FOLDER", chip);
			XElement calrefen = new XElement("device", new XElement("assembly", typeof(SampleReader).Assembly.Location), new XElement("class", "CaldaVel.MiteTia.Devices2.CalrefenReader"),
				new XElement("settings", new XElement("readMrz", true)));
			try
			{
				using (StartService(true, port, calrefen, new XElement("captureProfile", new XElement("name", "ContactlessChip"))))
				using (MiteTiaSession session = OpenSession(port))
				{
					Assert.True(PlatformTestSupport.WaitFor(() => session.GetActiveReaders().Count == 2), "readers not opened");
					session.DocumentTriggerMode = DocumentTriggerType.AutomaticTrigger;
					session.DocumentDetectEnabled = true;
					int keyRequests = 0;
					session.ReaderKeyRequest += e => Interlocked.Increment(ref keyRequests);

					string[] read = new DocumentRecorder(session).Read(() =>
					{
						File.WriteAllText(Path.Combine(scanner, "mrz.txt"), string.Join("\n", mrz));
						using (System.Drawing.Bitmap page = CaldaVel.Tests.Engine.PassportTests.PassportImage(mrz))
						{
							foreach (string file in new[] { "front-ir.png", "front-white.png" })
							{
								File.WriteAllBytes(Path.Combine(scanner, file), PlatformTestSupport.ImageFile(page, "png"));
							}
						}
					});
					Assert.Superset(new System.Collections.Generic.HashSet<string> { "Passport (2020)", "SC Document Number=L898902C3", "SC Surname=ERIKSSON",
						"SC Given Name=ANNA MARIA", "Chip Signature passed", "Chip DG1 Hash passed", "Chip DG2 Hash passed" }, new System.Collections.Generic.HashSet<string>(read));
					Assert.Equal(0, keyRequests);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("CALREFEN_FULLPAGE_DIR", null);
				Environment.SetEnvironmentVariable("EPASS_CHIP_FOLDER", null);
			}
		}

		[Fact]
		public void ReadersTheDriversStartWithoutDetectionDetectDocumentsAsThePlatformSays()
		{
			int port = PlatformTestSupport.FreePort();
			string folder = PlatformTestSupport.NewFolder("arh");
			File.WriteAllText(Path.Combine(folder, "device.txt"), "ComboScan000042");
			string settings = Path.Combine(folder, "ARHReader.xml");
			File.WriteAllText(settings, "<settings><devices><device readerType=\"ComboScan\" /></devices></settings>");
			Environment.SetEnvironmentVariable("PR22_DEVICE_DIR", folder);
			try
			{
				// the ARH driver opens with its document detection off
				XElement arh = new XElement("device", new XElement("assembly", typeof(SampleReader).Assembly.Location), new XElement("class", "CaldaVel.MiteTia.Devices2.ARHReader"),
					new XElement("settings", new XAttribute("href", settings)));
				using (StartService(true, port, arh))
				using (MiteTiaSession session = OpenSession(port))
				{
					Assert.True(PlatformTestSupport.WaitFor(() => session.GetActiveReaders().Count == 2), "ARH reader not opened");
					Assert.True(session.DocumentDetectEnabled);
					Assert.All(session.GetActiveReaders().Cast<ReaderInfo>(), reader => Assert.True(reader.DocumentDetectEnabled));
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("PR22_DEVICE_DIR", null);
			}
		}

		[Fact]
		public void WithoutLicenceThePlatformRequiresActivationAndProcessesNothing()
		{
			int port = PlatformTestSupport.FreePort();
			using (StartService(false, port))
			using (MiteTiaSession session = OpenSession(port))
			{
				int documents = 0;
				session.DocumentNew += e => Interlocked.Increment(ref documents);
				Assert.Equal(PlatformState.ActivationRequired, session.PlatformStatus);
				Assert.False(session.LicenseInfo.Activated);

				byte[] sample = PlatformTestSupport.PassportSample(new[] { "White" }, Mrz);
				MiteTiaException refused = Assert.Throws<MiteTiaException>(() => session.TriggerNewDocumentFromSample(new MemoryStream(sample)));
				Assert.Contains("ActivationRequired", refused.Message);
				Thread.Sleep(1000);
				Assert.Equal(0, documents);
			}
		}

		/// <summary>
		/// The service runs under mono-service in its own process (the test host passes the checks there); a session in this
		/// process starts, restarts and stops it and talks to it over TCP.
		/// </summary>
		[Fact]
		public void SessionStartsRestartsAndStopsTheServiceRunningUnderMonoService()
		{
			int port = PlatformTestSupport.FreePort();
			PlatformTestSupport.WriteServiceConfiguration(port, typeof(SampleReader).Assembly.Location);
			string host = Path.Combine(Path.GetDirectoryName(typeof(PlatformServiceTests).Assembly.Location), "PlatformServiceHost.exe");
			Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", host);
			string lockFile = Path.Combine(Path.GetTempPath(), "PlatformServiceHost.exe.lock");
			// the lock file of a service process that ended without removing it does not keep the service from starting
			using (var ended = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("true") { UseShellExecute = false }))
			{
				ended.WaitForExit();
				File.WriteAllText(lockFile, ended.Id.ToString());
			}
			using (MiteTiaSession session = PlatformTestSupport.NewSession(port))
			{
				try
				{
					session.StartService();
					Assert.True(PlatformTestSupport.WaitFor(() => TryOpen(session) && session.PlatformStatus == PlatformState.Ready, 120000), "service not started");
					int serviceProcess = int.Parse(File.ReadAllText(lockFile).Trim());
					Assert.NotEqual(System.Diagnostics.Process.GetCurrentProcess().Id, serviceProcess);
					session.Close();

					session.RestartService();
					Assert.True(PlatformTestSupport.WaitFor(() => TryOpen(session) && session.PlatformStatus == PlatformState.Ready, 120000), "service not restarted");
					Assert.NotEqual(serviceProcess, int.Parse(File.ReadAllText(lockFile).Trim()));
					session.Close();
				}
				finally
				{
					session.StopService();
				}
				Assert.False(TryOpen(session));
			}
		}

		/// <summary>
		/// Programs that waited for the platform open their sessions at the same moment as its service has started under mono-service:
		/// the service answers each first request.
		/// </summary>
		[Fact]
		public void SessionsOpenedTogetherAsTheServiceStartsAreAllAnswered()
		{
			int port = PlatformTestSupport.FreePort();
			PlatformTestSupport.WriteServiceConfiguration(port, typeof(SampleReader).Assembly.Location);
			Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", Path.Combine(Path.GetDirectoryName(typeof(PlatformServiceTests).Assembly.Location), "PlatformServiceHost.exe"));
			MiteTiaSession[] sessions = Enumerable.Range(0, 4).Select(i => PlatformTestSupport.NewSession(port)).ToArray();
			try
			{
				sessions[0].StartService();
				ManualResetEvent start = new ManualResetEvent(false);
				Thread[] opening = sessions.Select(session => new Thread(() => { start.WaitOne(); TryOpen(session); })).ToArray();
				Array.ForEach(opening, thread => thread.Start());

				start.Set();
				Assert.True(opening.All(thread => thread.Join(20000)), "A session waits for the platform's answer");
				Assert.All(sessions, session => Assert.True(session.IsConnected));
			}
			finally
			{
				// Ended before their platform goes away, whose end Mono's channel notices only at the request's timeout
				Array.ForEach(sessions, session => session.Close());
				sessions[0].StopService();
				Array.ForEach(sessions, session => session.Dispose());
				Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", null);
			}
		}

		[Fact]
		public void SessionThatStopsItsServiceDoesNotConnectAgainToThePlatformAsItGoesAway()
		{
			int port = PlatformTestSupport.FreePort();
			PlatformTestSupport.WriteServiceConfiguration(port, typeof(SampleReader).Assembly.Location);
			Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", Path.Combine(Path.GetDirectoryName(typeof(PlatformServiceTests).Assembly.Location), "PlatformServiceHost.exe"));
			using (MiteTiaSession session = PlatformTestSupport.NewSession(port))
			{
				try
				{
					session.StartService();
					session.Open();
					// As the tray's window timer asks while its menu's thread stops the service
					bool stopped = false;
					Thread asking = new Thread(() => { while (!Volatile.Read(ref stopped)) session.PlatformStatus.ToString(); });
					asking.Start();
					session.StopService();
					Volatile.Write(ref stopped, true);

					Assert.True(asking.Join(10000), "The session waits for the platform that ended");
					Assert.False(session.IsConnected);
				}
				finally
				{
					session.StopService();
					Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", null);
				}
			}
		}

		/// <summary>Our unsigned service program stops at the access check as mono-service starts it: starting it fails.</summary>
		[Fact]
		public void StartingAServiceThatEndsAsItStartsFails()
		{
			Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", Assembly.Load("CaldaVel.MiteTia.Platform.Service").Location);
			using (MiteTiaSession session = PlatformTestSupport.NewSession(PlatformTestSupport.FreePort()))
			{
				Assert.Contains("ended as it started", Assert.Throws<MiteTiaException>(() => session.StartService()).Message);
			}
		}

		/// <summary>Opens the session unless it is connected; false when no platform listens.</summary>
		private static bool TryOpen(MiteTiaSession session)
		{
			try
			{
				session.Open();
				return session.IsConnected;
			}
			catch (MiteTiaException)
			{
				return false;
			}
		}

		/// <summary>What a session receives of a document: its type, its fields (name=value), its images (lighting, side, resolution), its alerts (passed or not).</summary>
		private sealed class DocumentRecorder
		{
			private readonly ConcurrentQueue<string> m_Received = new ConcurrentQueue<string>();
			private readonly AutoResetEvent m_Complete = new AutoResetEvent(false);

			public DocumentRecorder(MiteTiaSession session)
			{
				session.DocumentClassified += e => m_Received.Enqueue(e.Document.DocumentInfo.Name + (e.Document.DocumentInfo.IsGenericType ? string.Empty : " (" + e.Document.DocumentInfo.Issue + ")"));
				session.DocumentFieldChanged += e => m_Received.Enqueue(e.Field.Name + "=" + e.Field.Value);
				session.DocumentImageAdded += e => m_Received.Enqueue(string.Format("{0} {1} {2:0} dpi", e.Image.Lighting, e.Image.Side, e.Image.Bitmap.HorizontalResolution));
				session.DocumentAlertAdded += e => m_Received.Enqueue(e.Alert.Name + (e.Alert.Result == AuthenticationResult.Passed ? " passed" : " not passed"));
				session.DocumentComplete += e => m_Complete.Set();
				session.DocumentError += e => m_Complete.Set();
			}

			/// <summary>Presents a document and returns, in order, what the session received until it completed or failed.</summary>
			public string[] Read(Action present)
			{
				while (m_Received.TryDequeue(out string _))
				{
				}
				present();
				Assert.True(m_Complete.WaitOne(TimeSpan.FromSeconds(120)), "document not completed");
				return m_Received.OrderBy(it => it).ToArray();
			}
		}

		[CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
		private sealed class EventRecorder : IMiteTiaSessionEvents
		{
			public readonly ConcurrentQueue<MiteTiaSessionEventType> Events = new ConcurrentQueue<MiteTiaSessionEventType>();

			public void OnSessionEvent(MiteTiaSessionEventArgs e)
			{
				Events.Enqueue(e.EventType);
			}
		}

		private sealed class Stopper : IDisposable
		{
			private readonly Action m_Stop;

			public Stopper(Action stop)
			{
				m_Stop = stop;
			}

			public void Dispose()
			{
				m_Stop();
			}
		}
	}
}
