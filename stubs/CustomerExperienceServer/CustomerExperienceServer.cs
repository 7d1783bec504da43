// Stand-in for the vendor's customer-experience server: a small HTTP server (HttpListener) that answers 026's
// ICustomerExperienceService REST contract (Version, Ping, UploadAddress, WorkingDirectory) in the XML form the WCF
// WebHttp client reads, and receives the uploaded files (HTTP PUT to its upload address) into a folder, one
// subfolder for the sandbox. The folder it receives into is also its working directory, as for a server installed
// on this machine as an intermediary. It replaces the vendor's online service, which cannot be had.
// Run: mono CustomerExperienceServer.exe [port] [folder] (defaults 8731 and ./Received);
// the service is at http://localhost:<port>/services/2010/04/CustomerExperienceService.svc/.
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace CaldaVel.EnterpriseServices.StandIn
{
	/// <summary>
	/// Serves the customer-experience contract on http://localhost:port/services/2010/04/ and stores the uploads.
	/// </summary>
	public sealed class CustomerExperienceServer : IDisposable
	{
		private const string ServiceName = "CustomerExperienceService.svc";
		private const string SerializationNamespace = "http://schemas.microsoft.com/2003/10/Serialization/";
		private readonly HttpListener m_Listener = new HttpListener();
		private readonly Thread m_Thread;

		/// <summary>Starts the server.</summary>
		/// <param name="port">The port on localhost.</param>
		/// <param name="folder">The folder that receives the uploads.</param>
		public CustomerExperienceServer(int port, string folder)
		{
			Address = string.Format("http://localhost:{0}/services/2010/04/", port);
			Folder = Path.GetFullPath(folder);
			m_Listener.Prefixes.Add(Address);
			m_Listener.Start();
			m_Thread = new Thread(Run) { IsBackground = true, Name = "Customer experience server" };
			m_Thread.Start();
		}

		/// <summary>The server address, under which the service and the uploads are.</summary>
		public string Address { get; private set; }

		/// <summary>The folder that receives the uploads (the working directory).</summary>
		public string Folder { get; private set; }

		/// <summary>The folder that receives the uploads of the production or of the sandbox instance.</summary>
		public string GetWorkingDirectory(bool sandbox)
		{
			return sandbox ? Path.Combine(Folder, "Sandbox") : Folder;
		}

		public void Dispose()
		{
			m_Listener.Close();
		}

		private void Run()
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
					return;	// closed
				}
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			try
			{
				string path = context.Request.Url.AbsolutePath;
				string root = new Uri(Address).AbsolutePath;
				string relative = path.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? path.Substring(root.Length) : path;
				bool sandbox = string.Equals(context.Request.QueryString["sandbox"], "true", StringComparison.OrdinalIgnoreCase);
				if (context.Request.HttpMethod == "GET" && relative.StartsWith(ServiceName + "/", StringComparison.Ordinal))
				{
					switch (relative.Substring(ServiceName.Length + 1))
					{
						case "Version":
							Write(response, "string", typeof(CustomerExperienceServer).Assembly.GetName().Version.ToString());
							return;
						case "Ping":
							Write(response, "boolean", "true");
							return;
						case "UploadAddress":
							Write(response, "string", Address + (sandbox ? "Uploads/Sandbox" : "Uploads"));
							return;
						case "WorkingDirectory":
							Write(response, "string", GetWorkingDirectory(sandbox));
							return;
					}
				}
				else if (context.Request.HttpMethod == "PUT" && relative.StartsWith("Uploads/", StringComparison.Ordinal))
				{
					string name = relative.Substring("Uploads/".Length);
					bool toSandbox = name.StartsWith("Sandbox/", StringComparison.Ordinal);
					name = Uri.UnescapeDataString(toSandbox ? name.Substring("Sandbox/".Length) : name);
					if (name.Length > 0 && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name.IndexOf('\\') < 0)
					{
						string folder = GetWorkingDirectory(toSandbox);
						Directory.CreateDirectory(folder);
						string temporary = Path.Combine(folder, "." + name + ".part");
						using (var file = File.Create(temporary))
						{
							context.Request.InputStream.CopyTo(file);
						}
						File.Copy(temporary, Path.Combine(folder, name), true);
						File.Delete(temporary);
						response.StatusCode = (int)HttpStatusCode.Created;
						response.Close();
						return;
					}
					response.StatusCode = (int)HttpStatusCode.BadRequest;
					response.Close();
					return;
				}
				response.StatusCode = (int)HttpStatusCode.NotFound;
				response.Close();
			}
			catch (Exception error)
			{
				Console.Error.WriteLine("Customer experience server: {0}", error.Message);
				try
				{
					response.StatusCode = (int)HttpStatusCode.InternalServerError;
					response.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		private static void Write(HttpListenerResponse response, string element, string value)
		{
			byte[] body = Encoding.UTF8.GetBytes(string.Format("<{0} xmlns=\"{1}\">{2}</{0}>", element, SerializationNamespace, SecurityElement.Escape(value)));
			response.ContentType = "application/xml; charset=utf-8";
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		private static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8731;
			string folder = args.Length > 1 ? args[1] : "Received";
			using (var server = new CustomerExperienceServer(port, folder))
			{
				Console.WriteLine("Customer experience server at {0}, receiving into {1}; Enter stops it.", server.Address, server.Folder);
				if (Console.ReadLine() == null)
				{
					Thread.Sleep(Timeout.Infinite);	// no console: runs until killed
				}
			}
		}
	}
}
