using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CaldaVel.MiteTia.Platform.Engine;
using Xunit;

namespace CaldaVel.Tests.Engine
{
	public class OzoneClientTests
	{
		/// <summary>
		/// A local Ozone service that answers one authentication request with the given reply and keeps the request body.
		/// </summary>
		private static Task<string> Serve(HttpListener listener, string reply)
		{
			return Task.Run(() =>
			{
				// Blocks until the one request arrives, so it runs on a worker while the test
				// calls the client.
				HttpListenerContext context = listener.GetContext();
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				byte[] answer = Encoding.UTF8.GetBytes(reply);
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
				// Path and body together, so one assertion checks both.
				return context.Request.Url.AbsolutePath + " " + body;
			});
		}

		private static int FreePort()
		{
			// Port 0 lets the system pick a free port. The probe is stopped so HttpListener can
			// bind the same port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		[Fact]
		public void SendsTheSecurityObjectToTheServiceAndKeepsItsVerdict()
		{
			int port = FreePort();
			using (HttpListener listener = new HttpListener())
			{
				listener.Prefixes.Add("http://localhost:" + port + "/");
				listener.Start();
				Task<string> request = Serve(listener, "{\"valid\":false,\"reason\":\"DSCNotAuthentic\"}");

				OzoneClient client = new OzoneClient(new OzoneClientSettings
				{
					Enabled = true, ApiEndpoint = "http://localhost:" + port, ApiVersion = 2, Timeout = TimeSpan.FromSeconds(10)
				});
				client.Authenticate(new DateTime(2034, 12, 31), "P<UTO", new byte[] { 0x77, 0x01, 0x02 });

				// ApiVersion 2 gives the "/v2" path. The date is sent as yyyy-MM-dd, and the bytes
				// 77 01 02 in base64 are "dwEC".
				Assert.Equal("/v2/authenticate {\"expirationDate\":\"2034-12-31\",\"mrz\":\"P<UTO\",\"sod\":\"dwEC\"}", request.Result);
				Assert.False(client.Result.Valid);
				Assert.Equal(OzoneResult.DSCNotAuthentic, client.Result.Reason);
			}
		}

		[Fact]
		public void DisabledClientSkipsWithoutCallingTheService()
		{
			// No listener is started here. The Skipped result has to come without any request
			// being made.
			OzoneClient client = new OzoneClient(new OzoneClientSettings { Enabled = false, ApiEndpoint = "http://localhost:9" });
			client.Authenticate(DateTime.Today, "P<UTO", new byte[] { 0x77 });
			Assert.Equal(OzoneResult.Skipped, client.Result.Reason);
		}
	}
}
