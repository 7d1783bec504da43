// Stand-in for Katana's Microsoft.Owin.Hosting and its HttpListener server (not served by any registry):
// WebApp.Start creates the startup class, lets its Configuration(IAppBuilder) build the middleware pipeline
// and serves that pipeline on an HttpListener until the returned object is disposed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Owin;

namespace Microsoft.Owin.Hosting
{
	/// <summary>
	/// Starts OWIN applications.
	/// </summary>
	public static class WebApp
	{
		/// <summary>
		/// Starts the application configured by <typeparamref name="TStartup"/> on <paramref name="url"/>
		/// (an HttpListener prefix such as <c>http://*:10300/</c>). Dispose the result to stop it. A listener that
		/// cannot start is reported as the inner exception, as Katana does.
		/// </summary>
		public static IDisposable Start<TStartup>(string url)
		{
			AppBuilder app = new AppBuilder();
			object startup = Activator.CreateInstance(typeof(TStartup));
			typeof(TStartup).GetMethod("Configuration", new[] { typeof(IAppBuilder) }).Invoke(startup, new object[] { app });
			ListenerServer server = new ListenerServer(app.Build(), url.EndsWith("/") ? url : url + "/");
			try
			{
				server.Start();
			}
			catch (HttpListenerException e)
			{
				server.Dispose();
				throw new System.Reflection.TargetInvocationException(e.Message, e);
			}
			return server;
		}
	}

	/// <summary>
	/// The pipeline under construction: middleware types with their extra constructor arguments.
	/// </summary>
	internal sealed class AppBuilder : IAppBuilder
	{
		private readonly List<KeyValuePair<Type, object[]>> m_Middleware = new List<KeyValuePair<Type, object[]>>();

		public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

		public IAppBuilder Use(object middleware, params object[] args)
		{
			Type type = middleware as Type;
			if (type == null || !typeof(OwinMiddleware).IsAssignableFrom(type))
			{
				throw new ArgumentException("Only OwinMiddleware types are supported", nameof(middleware));
			}
			m_Middleware.Add(new KeyValuePair<Type, object[]>(type, args ?? new object[0]));
			return this;
		}

		/// <summary>Creates the middleware from the last to the first, each handed the one after it.</summary>
		public OwinMiddleware Build()
		{
			OwinMiddleware next = new NotFound();
			for (int i = m_Middleware.Count - 1; i >= 0; i--)
			{
				object[] args = new object[] { next }.Concat(m_Middleware[i].Value).ToArray();
				next = (OwinMiddleware)Activator.CreateInstance(m_Middleware[i].Key, args);
			}
			return next;
		}

		/// <summary>The end of the pipeline: nothing handled the request.</summary>
		private sealed class NotFound : OwinMiddleware
		{
			public NotFound() : base(null) { }

			public override Task Invoke(IOwinContext context)
			{
				context.Response.StatusCode = 404;
				return Task.FromResult(0);
			}
		}
	}

	/// <summary>
	/// Serves a pipeline on an HttpListener, one task per request.
	/// </summary>
	internal sealed class ListenerServer : IDisposable
	{
		private readonly OwinMiddleware m_Pipeline;
		private readonly HttpListener m_Listener = new HttpListener();
		private readonly CancellationTokenSource m_Stopping = new CancellationTokenSource();

		public ListenerServer(OwinMiddleware pipeline, string prefix)
		{
			m_Pipeline = pipeline;
			m_Listener.Prefixes.Add(prefix);
		}

		public void Start()
		{
			m_Listener.Start();
			new Thread(Accept) { IsBackground = true, Name = "OWIN HttpListener" }.Start();
		}

		private void Accept()
		{
			while (!m_Stopping.IsCancellationRequested)
			{
				HttpListenerContext context;
				try
				{
					context = m_Listener.GetContext();
				}
				catch (Exception) when (m_Stopping.IsCancellationRequested)
				{
					return;
				}
				catch (HttpListenerException)
				{
					continue;
				}
				Task.Run(() => Serve(context));
			}
		}

		private async Task Serve(HttpListenerContext listenerContext)
		{
			HttpListenerRequest request = listenerContext.Request;
			HttpListenerResponse response = listenerContext.Response;
			OwinRequest owinRequest = new OwinRequest
			{
				Method = request.HttpMethod,
				Uri = request.Url,
				Body = request.InputStream,
				RemoteIpAddress = request.RemoteEndPoint.Address.ToString(),
				RemotePort = request.RemoteEndPoint.Port,
				LocalPort = request.LocalEndPoint.Port,
				IsLocal = request.IsLocal,
				CallCancelled = m_Stopping.Token,
			};
			foreach (string name in request.Headers.AllKeys)
			{
				owinRequest.Headers[name] = request.Headers.GetValues(name);
			}
			OwinResponse owinResponse = new OwinResponse();
			try
			{
				await m_Pipeline.Invoke(new OwinContext(owinRequest, owinResponse));
			}
			catch (Exception)
			{
				owinResponse = new OwinResponse { StatusCode = 500 };
			}
			try
			{
				response.StatusCode = owinResponse.StatusCode;
				if (!string.IsNullOrEmpty(owinResponse.ReasonPhrase))
				{
					response.StatusDescription = owinResponse.ReasonPhrase;
				}
				foreach (KeyValuePair<string, string[]> header in owinResponse.Headers)
				{
					if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
						response.ContentType = header.Value.FirstOrDefault();
					else if (!string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
						foreach (string value in header.Value) response.Headers.Add(header.Key, value);
				}
				Stream body = owinResponse.Body;
				body.Position = 0;
				response.ContentLength64 = body.Length;
				body.CopyTo(response.OutputStream);
				response.Close();
			}
			catch (Exception)
			{
				response.Abort();
			}
		}

		public void Dispose()
		{
			m_Stopping.Cancel();
			try
			{
				m_Listener.Close();
			}
			catch (ObjectDisposedException)
			{
			}
		}
	}
}
