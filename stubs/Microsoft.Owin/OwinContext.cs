// Stand-in for Katana's Microsoft.Owin (not served by any registry): the context of one HTTP request as
// middleware sees it, and the middleware base class. Only the members that the Sentinel REST service (004)
// and the hosting stand-ins call; the host fills the request and reads the response.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Owin
{
	/// <summary>The request and response of one HTTP exchange.</summary>
	public interface IOwinContext
	{
		IOwinRequest Request { get; }
		IOwinResponse Response { get; }
	}

	/// <summary>The HTTP request as received by the host.</summary>
	public interface IOwinRequest
	{
		string Method { get; }
		Uri Uri { get; }
		IDictionary<string, string[]> Headers { get; }
		Stream Body { get; }
		string RemoteIpAddress { get; }
		int? RemotePort { get; }
		int? LocalPort { get; }
		bool IsLocal { get; }
		CancellationToken CallCancelled { get; }
	}

	/// <summary>The HTTP response that the host sends back.</summary>
	public interface IOwinResponse
	{
		int StatusCode { get; set; }
		string ReasonPhrase { get; set; }
		IDictionary<string, string[]> Headers { get; }
		Stream Body { get; }
	}

	/// <summary>A request filled in by the host.</summary>
	public class OwinRequest : IOwinRequest
	{
		public string Method { get; set; }
		public Uri Uri { get; set; }
		public IDictionary<string, string[]> Headers { get; } = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
		public Stream Body { get; set; } = Stream.Null;
		public string RemoteIpAddress { get; set; }
		public int? RemotePort { get; set; }
		public int? LocalPort { get; set; }
		public bool IsLocal { get; set; }
		public CancellationToken CallCancelled { get; set; }
	}

	/// <summary>A response written by the middleware and sent by the host.</summary>
	public class OwinResponse : IOwinResponse
	{
		public int StatusCode { get; set; } = 200;
		public string ReasonPhrase { get; set; }
		public IDictionary<string, string[]> Headers { get; } = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
		public Stream Body { get; set; } = new MemoryStream();
	}

	/// <summary>The context of one exchange.</summary>
	public class OwinContext : IOwinContext
	{
		public OwinContext(OwinRequest request, OwinResponse response)
		{
			Request = request;
			Response = response;
		}

		public IOwinRequest Request { get; }
		public IOwinResponse Response { get; }
	}

	/// <summary>A link of the request pipeline, handing on to <see cref="Next"/>.</summary>
	public abstract class OwinMiddleware
	{
		protected OwinMiddleware(OwinMiddleware next)
		{
			Next = next;
		}

		protected OwinMiddleware Next { get; set; }

		public abstract Task Invoke(IOwinContext context);
	}
}

namespace Owin
{
	using Microsoft.Owin;

	/// <summary>Typed <see cref="IAppBuilder.Use"/>.</summary>
	public static class AppBuilderUseExtensions
	{
		/// <summary>Adds the middleware type <typeparamref name="T"/>, created with the next middleware and <paramref name="args"/>.</summary>
		public static IAppBuilder Use<T>(this IAppBuilder app, params object[] args) where T : OwinMiddleware
		{
			return app.Use(typeof(T), args);
		}
	}
}
