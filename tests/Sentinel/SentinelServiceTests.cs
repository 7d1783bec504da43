using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web.Http;
using CaldaVel.MiteTia.SDK;
using SentinelWebService;
using Xunit;

namespace MiteTia.Tests.Sentinel
{
	/// <summary>
	/// The routes of the Sentinel REST API over HTTP, each through a session on the test-side platform.
	/// </summary>
	[Collection("Platform")]
	public class SentinelServiceTests : IClassFixture<SentinelFixture>
	{
		private readonly SentinelFixture m_Sentinel;

		public SentinelServiceTests(SentinelFixture sentinel)
		{
			m_Sentinel = sentinel;
		}

		private Guid OpenSession()
		{
			Guid guid = Guid.NewGuid();
			Assert.Equal(HttpStatusCode.Created, m_Sentinel.Post(guid.ToString()).StatusCode);
			return guid;
		}

		[Fact]
		public void SessionOpensByGuidRefusesASecondAndClosesOnlyByItsGuid()
		{
			Guid guid = OpenSession();
			try
			{
				Assert.True(m_Sentinel.Platform.WasCalled("OpenSession"));
				// One session at a time: the second waits for the first, then is refused.
				Assert.Equal(HttpStatusCode.MethodNotAllowed, m_Sentinel.Post(Guid.NewGuid().ToString()).StatusCode);
				// An unknown guid is not found and leaves the open session alone.
				Assert.Equal(HttpStatusCode.NotFound, m_Sentinel.Delete(Guid.NewGuid()).StatusCode);
			}
			finally
			{
				// In finally, because a session left open would make every later OpenSession be
				// refused.
				Assert.Equal(HttpStatusCode.OK, m_Sentinel.Delete(guid).StatusCode);
			}
			Assert.True(m_Sentinel.Platform.WasCalled("CloseSession"));
			// Once closed, the same guid is unknown.
			Assert.Equal(HttpStatusCode.NotFound, m_Sentinel.Delete(guid).StatusCode);
		}

		[Fact]
		public void ReadersReturnsTheNamedReaderAsJson()
		{
			Guid guid = OpenSession();
			try
			{
				HttpResponseMessage response = m_Sentinel.Get(guid + "/readers/?readerName=SampleReader");
				Assert.Equal(HttpStatusCode.OK, response.StatusCode);
				using (JsonDocument json = JsonDocument.Parse(response.Content.ReadAsStringAsync().Result))
				{
					Assert.Equal("SampleReader", json.RootElement.GetProperty("DeviceName").GetString());
				}
				// Readers are only given through an open session.
				Assert.Equal(HttpStatusCode.NotFound, m_Sentinel.Get(Guid.NewGuid() + "/readers/?readerName=SampleReader").StatusCode);
			}
			finally
			{
				m_Sentinel.Delete(guid);
			}
		}

		[Fact]
		public void DocumentTriggerStartsANewAnUnknownOrASampleDocument()
		{
			Guid guid = OpenSession();
			string sample = Path.GetTempFileName();
			try
			{
				Assert.Equal(HttpStatusCode.Created, m_Sentinel.Post(guid + "/document/trigger?unknown=false").StatusCode);
				// Without readerName the reader passed is null or empty; either way the recorded
				// call ends in the colon.
				Assert.True(m_Sentinel.Platform.WasCalled("TriggerNewDocument:"));

				Assert.Equal(HttpStatusCode.Created, m_Sentinel.Post(guid + "/document/trigger?unknown=true").StatusCode);
				Assert.True(m_Sentinel.Platform.WasCalled("ScanUnknownDocument:"));

				File.WriteAllBytes(sample, new byte[] { 1, 2, 3, 4 });
				// The file's bytes go to the platform as the sample; its path is escaped because
				// it holds slashes.
				Assert.Equal(HttpStatusCode.Created, m_Sentinel.Post(guid + "/document/trigger?unknown=false&fileName=" + Uri.EscapeDataString(sample)).StatusCode);
				Assert.Equal(new byte[] { 1, 2, 3, 4 }, m_Sentinel.Platform.Sample);

				// A file that does not exist is not found rather than sent as an empty sample.
				Assert.Equal(HttpStatusCode.NotFound, m_Sentinel.Post(guid + "/document/trigger?unknown=false&fileName=" + Uri.EscapeDataString(sample + ".missing")).StatusCode);
				Assert.Equal(HttpStatusCode.NotFound, m_Sentinel.Post(Guid.NewGuid() + "/document/trigger?unknown=false").StatusCode);
			}
			finally
			{
				File.Delete(sample);
				m_Sentinel.Delete(guid);
			}
		}

		[Fact]
		public void CurrentDocumentIsReturnedAsJsonOnceCompleteAndWaitingForRemoval()
		{
			Guid guid = OpenSession();
			try
			{
				HttpResponseMessage none = m_Sentinel.Get(guid + "/document");
				Assert.Equal(HttpStatusCode.OK, none.StatusCode);
				// With no document the answer is OK with an empty body, not NotFound.
				Assert.Equal("", none.Content.ReadAsStringAsync().Result);

				m_Sentinel.Post(guid + "/document/trigger?unknown=false");
				HttpResponseMessage response = m_Sentinel.Get(guid + "/document");
				Assert.Equal(HttpStatusCode.OK, response.StatusCode);
				string body = response.Content.ReadAsStringAsync().Result;
				using (JsonDocument json = JsonDocument.Parse(body))
				{
					// The body is the assertion message so a failure shows what came back.
					Assert.True(json.RootElement.TryGetProperty("Document", out _), body);
				}
				Assert.Contains("\"D1\"", body);
			}
			finally
			{
				m_Sentinel.Delete(guid);
			}
		}

		[Fact]
		public void CurrentDocumentWhileThePlatformIsBusyIsServiceUnavailable()
		{
			Guid guid = OpenSession();
			try
			{
				// Set after OpenSession, which would otherwise reset the state to Ready.
				m_Sentinel.Platform.Status = PlatformState.Busy;
				HttpResponseMessage response = m_Sentinel.Get(guid + "/document");
				Assert.Equal(HttpStatusCode.ServiceUnavailable, response.StatusCode);
				Assert.Equal("DAPService is currently busy. Try again later", response.ReasonPhrase);
			}
			finally
			{
				m_Sentinel.Delete(guid);
			}
		}

		[Fact]
		public void ReaderTriggerStartsADocumentOnTheNamedReader()
		{
			Guid guid = OpenSession();
			try
			{
				Assert.Equal(HttpStatusCode.Created, m_Sentinel.Post(guid + "/readers/trigger?readerName=SampleReader&unknown=false").StatusCode);
				Assert.True(m_Sentinel.Platform.WasCalled("TriggerNewDocument:SampleReader"));
				Assert.Equal(HttpStatusCode.Created, m_Sentinel.Post(guid + "/readers/trigger?readerName=SampleReader&unknown=true").StatusCode);
				Assert.True(m_Sentinel.Platform.WasCalled("ScanUnknownDocument:SampleReader"));
			}
			finally
			{
				m_Sentinel.Delete(guid);
			}
		}

		[Fact]
		public void StartAndStopServiceControlThePlatformServiceProcess()
		{
			// Where there is no service manager, the platform service runs under mono-service, whose lock file
			// names its process: a stand-in process plays the running service.
			string program = Path.Combine(Path.GetTempPath(), "SentinelTestPlatform" + Guid.NewGuid().ToString("N") + ".exe");
			string lockFile = program + ".lock";
			// sleep 60 plays the service process; its id in the lock file lets stopservice find
			// it.
			Process service = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false });
			File.WriteAllText(lockFile, service.Id.ToString());
			Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", program);
			Guid guid = OpenSession();
			try
			{
				Assert.Equal(HttpStatusCode.Created, m_Sentinel.Post(guid + "/startservice").StatusCode);
				Assert.False(service.HasExited);
				Assert.Equal(HttpStatusCode.Created, m_Sentinel.Post(guid + "/stopservice").StatusCode);
				// Stopping must end the process within 5 seconds.
				Assert.True(service.WaitForExit(5000));
			}
			finally
			{
				m_Sentinel.Delete(guid);
				Environment.SetEnvironmentVariable("MITETIA_PLATFORM_SERVICE", null);
				File.Delete(lockFile);
				if (!service.HasExited) service.Kill();
			}
		}

		[Fact]
		public void CorrectionSettingsArePutAndGot()
		{
			Guid guid = OpenSession();
			try
			{
				Assert.Equal(HttpStatusCode.OK, m_Sentinel.Put(guid + "/settings/orientation-correction/false").StatusCode);
				// The JSON text is compared as is, space after the colon included.
				Assert.Equal("{\"OrientationCorrection\": false}", m_Sentinel.Get(guid + "/settings/orientation-correction").Content.ReadAsStringAsync().Result);

				Assert.Equal(HttpStatusCode.OK, m_Sentinel.Put(guid + "/settings/presentation-correction/false").StatusCode);
				Assert.Contains("false", m_Sentinel.Get(guid + "/settings/presentation-correction").Content.ReadAsStringAsync().Result);
				// The setting must reach the platform, not only the service's answer.
				Assert.False(m_Sentinel.Platform.GetPresentationCorrection());
			}
			finally
			{
				m_Sentinel.Delete(guid);
			}
		}

		[Fact]
		public void RequestThatIsNotLocalIsForbidden()
		{
			RecordingAppBuilder app = new RecordingAppBuilder();
			// The startup fills the recording builder, so its HttpServer can be called without
			// opening a port.
			new Startup().Configuration(app);
			HttpServer server = app.Middleware.OfType<HttpServer>().Single();
			using (HttpMessageInvoker invoker = new HttpMessageInvoker(server, false))
			using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/sentinel/v1/session/" + Guid.NewGuid()))
			{
				// Web API decides whether a request is local from this property, so setting it
				// false makes a localhost request count as remote.
				request.Properties["MS_IsLocal"] = new Lazy<bool>(() => false);
				Assert.Equal(HttpStatusCode.Forbidden, invoker.SendAsync(request, CancellationToken.None).Result.StatusCode);
			}
		}

		[Fact]
		public void EventsOfADocumentArriveAsJsonOnTheWebSocket()
		{
			using (ClientWebSocket socket = new ClientWebSocket())
			{
				// Connected before the session opens, so no event of the document is missed.
				socket.ConnectAsync(m_Sentinel.WebSocketUri, CancellationToken.None).Wait(10000);
				Guid guid = OpenSession();
				try
				{
					m_Sentinel.Post(guid + "/document/trigger?unknown=false");
					string document = null;
					// 1 MiB, and each message must arrive in a single receive.
					byte[] buffer = new byte[1 << 20];
					// The receive is cancelled if no document event comes within 15 seconds.
					using (CancellationTokenSource timeout = new CancellationTokenSource(15000))
					{
						while (document == null)
						{
							WebSocketReceiveResult result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), timeout.Token).Result;
							Assert.True(result.EndOfMessage);
							string message = Encoding.UTF8.GetString(buffer, 0, result.Count);
							// Every message, status events included, must be valid JSON.
							JsonDocument.Parse(message).Dispose();
							if (message.Contains("DocumentEventArgs")) document = message;
						}
					}
					Assert.Contains("\"D1\"", document);
				}
				finally
				{
					m_Sentinel.Delete(guid);
				}
			}
		}
	}
}
