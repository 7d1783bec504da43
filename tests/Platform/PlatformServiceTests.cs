using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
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
		/// Starts the service in this process and waits until its platform settled; stopping it is the caller's. Its reader is
		/// the sample reader unless a class with its settings (and licence features) is given.
		/// </summary>
		private static IDisposable StartService(bool licensed, int port, string readerClass = null, string readerSettings = null, params string[] readerFeatures)
		{
			PlatformTestSupport.PassAccessCheck();
			if (licensed)
			{
				PlatformTestSupport.ActivateLicence(readerFeatures);
				PlatformTestSupport.LoadLibraryBehindAccessCheck();
			}
			else
			{
				PlatformTestSupport.DeactivateLicence();
			}
			PlatformTestSupport.WriteServiceConfiguration(port, typeof(SampleReader).Assembly.Location, readerClass, readerSettings);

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

				session.Close();
				Assert.False(session.IsConnected);
				Assert.Equal(PlatformState.Disconnected, session.PlatformStatus);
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
				using (StartService(true, port, "CaldaVel.MiteTia.Devices2.ARHReader", "<settings href=\"" + settings + "\" />", "Device_ARH_ComboScan"))
				using (MiteTiaSession session = OpenSession(port))
				{
					Assert.True(PlatformTestSupport.WaitFor(() => session.GetActiveReaders().Count == 1), "ARH reader not opened");
					Assert.True(session.DocumentDetectEnabled);
					Assert.True(session.GetActiveReaders()[0].DocumentDetectEnabled);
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
