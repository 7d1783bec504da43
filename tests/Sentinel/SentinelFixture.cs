using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Owin;
using SentinelWebService;

namespace MiteTia.Tests.Sentinel
{
	/// <summary>
	/// The Sentinel service started as its host starts it, on free local ports (written to the settings file it
	/// reads from the working folder), against a test-side platform.
	/// </summary>
	public sealed class SentinelFixture : IDisposable
	{
		internal readonly SentinelPlatform Platform;
		public readonly HttpClient Client;
		public readonly Uri WebSocketUri;

		public SentinelFixture()
		{
			int hostPort = FreePort(), webSocketPort = FreePort();
			// The service reads this file from the working folder when it starts, so it has to be
			// written before Start.
			File.WriteAllText("SentinelWebService.config", string.Format(
				"<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings><add key=\"Host-Port\" value=\"{0}\" />" +
				"<add key=\"WebSocket-Port\" value=\"{1}\" /></appSettings></configuration>", hostPort, webSocketPort));
			Platform = new SentinelPlatform();
			ApplicationManagement.Instance.Start();
			// The host listens on every interface, so the configured URI has the * host; any other
			// value means the file was not read.
			if (Config.Instance.HostUri != string.Format("http://*:{0}/", hostPort))
			{
				throw new InvalidOperationException("The settings file was not read: " + Config.Instance.HostUri);
			}
			// The trailing slash makes relative paths such as a session guid append to the base
			// address instead of replacing its last segment.
			Client = new HttpClient { BaseAddress = new Uri(string.Format("http://localhost:{0}/sentinel/v1/session/", hostPort)) };
			WebSocketUri = new Uri(string.Format("ws://localhost:{0}/", webSocketPort));
		}

		private static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			// Port 0 lets the system pick a free port, which is read back and released for the
			// service to use.
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public HttpResponseMessage Post(string path)
		{
			return Client.PostAsync(path, new StringContent("")).Result;
		}

		public HttpResponseMessage Put(string path)
		{
			return Client.PutAsync(path, new StringContent("")).Result;
		}

		public HttpResponseMessage Get(string path)
		{
			return Client.GetAsync(path).Result;
		}

		public HttpResponseMessage Delete(Guid guid)
		{
			return Client.DeleteAsync(guid.ToString()).Result;
		}

		/// <summary>
		/// The client goes first, then the service stops while the platform it talks to is still
		/// up.
		/// </summary>
		public void Dispose()
		{
			Client.Dispose();
			ApplicationManagement.Instance.Stop();
			Platform.Dispose();
		}
	}

	/// <summary>
	/// Keeps what a startup class puts into the pipeline.
	/// </summary>
	internal sealed class RecordingAppBuilder : IAppBuilder
	{
		public readonly List<object> Middleware = new List<object>();

		public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

		/// <summary>
		/// Keeps both the middleware and its arguments, and returns itself so calls can be chained.
		/// </summary>
		public IAppBuilder Use(object middleware, params object[] args)
		{
			Middleware.Add(middleware);
			Middleware.AddRange(args);
			return this;
		}
	}
}
