// Stand-in for the vendor's licence service (ILicenseService) and for a licence server (ILicenseServer) of
// CaldaVel.EnterpriseServices: a small HTTP server (HttpListener) that speaks their REST contracts in the XML form
// the WCF WebHttp clients read, and refuses every activation, deactivation, licence update and product update.
// It replaces the vendor's online services, which cannot be had. Run: mono LicenseServer.exe [port] (default 8700);
// the licence service is at http://localhost:<port>/LicenseService/, the licence server at .../LicenseServer/.
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace CaldaVel.EnterpriseServices.StandIn
{
	/// <summary>
	/// Serves the licence service and licence server contracts on http://localhost:port/, refusing every grant.
	/// </summary>
	public sealed class LicenseServerHost : IDisposable
	{
		/// <summary>The answer to an activation or licence update.</summary>
		public const string ActivationRefusal = "Activation refused: this license server grants no licenses.";

		/// <summary>The answer to a deactivation.</summary>
		public const string DeactivationRefusal = "Deactivation refused: no license is activated with this license server.";

		private const string ServiceNamespace = "http://licensing.example/services/2010/04";
		private const string ServerNamespace = "http://www.vendor.example/services/2015/09";
		private const string SerializationNamespace = "http://schemas.microsoft.com/2003/10/Serialization/";
		private const string DataNamespace = "http://services.idvendor.example/2012/03";
		private const string InstanceNamespace = "http://www.w3.org/2001/XMLSchema-instance";

		private readonly HttpListener m_Listener = new HttpListener();
		private readonly Thread m_Thread;

		/// <summary>
		/// Starts serving on http://localhost:port/.
		/// </summary>
		public LicenseServerHost(int port)
		{
			Port = port;
			m_Listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
			m_Listener.Start();
			m_Thread = new Thread(Serve) { IsBackground = true, Name = "LicenseServer" };
			m_Thread.Start();
		}

		/// <summary>The port served.</summary>
		public int Port { get; private set; }

		/// <summary>The address of the licence service.</summary>
		public string LicenseServiceAddress { get { return string.Format("http://localhost:{0}/LicenseService/", Port); } }

		/// <summary>The address of the licence server.</summary>
		public string LicenseServerAddress { get { return string.Format("http://localhost:{0}/LicenseServer/", Port); } }

		/// <summary>Stops serving.</summary>
		public void Dispose()
		{
			try { m_Listener.Close(); }
			catch (ObjectDisposedException) { }
		}

		private void Serve()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = m_Listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Answer(context);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("LicenseServer: {0}", ex.Message);
					try { context.Response.Abort(); }
					catch { }
				}
			}
		}

		private static void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
			string contract = path.Length == 2 ? path[0] : string.Empty;
			string operation = path.Length == 2 ? path[1] : string.Empty;
			string method = request.HttpMethod;
			Console.WriteLine("LicenseServer: {0} {1}", method, request.Url.AbsolutePath);

			// Read (and drop) any request body: nothing it holds is granted.
			using (StreamReader reader = new StreamReader(request.InputStream))
			{
				reader.ReadToEnd();
			}

			if (contract == "LicenseServer" && method == "GET")
			{
				switch (operation)
				{
					case "Ping": Reply(context, Value("boolean", "true")); return;
					case "ActivateLicense":
					case "UpdateLicense": Reply(context, Value("string", ActivationRefusal)); return;
					case "DeactivateLicense": Refuse(context, DeactivationRefusal); return;
					case "Activities": Reply(context, string.Format("<ArrayOfLicenseActivity xmlns=\"{0}\" xmlns:i=\"{1}\"/>", DataNamespace, InstanceNamespace)); return;
					case "ProductUpdate": Reply(context, NoUpdate(ServerNamespace, "GetProductUpdate")); return;
					case "ProductUpdateLibrary": Reply(context, NoUpdate(ServerNamespace, "GetProductUpdateLibrary")); return;
				}
			}
			else if (contract == "LicenseService")
			{
				switch (method + " " + operation)
				{
					case "GET Ping": Reply(context, Value("boolean", "true")); return;
					case "GET Version": Reply(context, Value("string", "1.0")); return;
					case "GET CurrentTime": Reply(context, Value("dateTime", DateTime.UtcNow.ToString("o"))); return;
					case "GET ProductUpdate": Reply(context, NoUpdate(ServiceNamespace, "GetProductUpdate")); return;
					case "GET ProductUpdateLibrary": Reply(context, NoUpdate(ServiceNamespace, "GetProductUpdateLibrary")); return;
					case "POST Activation": Reply(context, ActivationRefused("PostActivation")); return;
					case "PUT Activation": Reply(context, ActivationRefused("PutActivation")); return;
					case "DELETE Activation": Refuse(context, DeactivationRefusal); return;
				}
			}

			context.Response.StatusCode = (int)HttpStatusCode.NotFound;
			context.Response.Close();
		}

		private static string Value(string type, string value)
		{
			return string.Format("<{0} xmlns=\"{1}\">{2}</{0}>", type, SerializationNamespace, SecurityElement.Escape(value));
		}

		private static string NoUpdate(string ns, string operation)
		{
			return string.Format("<{0}Response xmlns=\"{1}\"><{0}Result>false</{0}Result><productUpdate i:nil=\"true\" xmlns:i=\"{2}\"/></{0}Response>",
				operation, ns, InstanceNamespace);
		}

		private static string ActivationRefused(string operation)
		{
			return string.Format("<{0}Response xmlns=\"{1}\"><{0}Result i:nil=\"true\" xmlns:i=\"{2}\"/><result>{3}</result></{0}Response>",
				operation, ServiceNamespace, InstanceNamespace, SecurityElement.Escape(ActivationRefusal));
		}

		private static void Reply(HttpListenerContext context, string xml)
		{
			byte[] body = Encoding.UTF8.GetBytes(xml);
			context.Response.StatusCode = (int)HttpStatusCode.OK;
			context.Response.ContentType = "application/xml; charset=utf-8";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		private static void Refuse(HttpListenerContext context, string message)
		{
			byte[] body = Encoding.UTF8.GetBytes(message);
			context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
			context.Response.StatusDescription = message;
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	internal static class Program
	{
		private static int Main(string[] args)
		{
			int port = 8700;
			if (args.Length > 0 && !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: LicenseServer.exe [port]");
				return 1;
			}

			using (LicenseServerHost host = new LicenseServerHost(port))
			{
				Console.WriteLine("LicenseServer: serving {0} and {1}; every grant is refused.", host.LicenseServiceAddress, host.LicenseServerAddress);
				new ManualResetEvent(false).WaitOne();
			}
			return 0;
		}
	}
}
