// Stand-in for System.Web.Http.Owin (package Microsoft.AspNet.WebApi.Owin, not served by any registry):
// the OWIN middleware that hands each request to ASP.NET Web API (served package), UseWebApi that adds it,
// and GetOwinContext that gives a controller the OWIN context of its request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Owin;

namespace System.Web.Http.Owin
{
	/// <summary>
	/// Runs Web API for the OWIN requests that reach it.
	/// </summary>
	public class HttpMessageHandlerAdapter : OwinMiddleware
	{
		internal const string OwinContextKey = "MS_OwinContext";
		private const string IsLocalKey = "MS_IsLocal";

		private readonly HttpMessageInvoker m_Invoker;

		public HttpMessageHandlerAdapter(OwinMiddleware next, HttpServer server) : base(next)
		{
			m_Invoker = new HttpMessageInvoker(server, false);
		}

		public override async Task Invoke(IOwinContext context)
		{
			IOwinRequest owinRequest = context.Request;
			using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(owinRequest.Method), owinRequest.Uri))
			{
				MemoryStream body = new MemoryStream();
				await owinRequest.Body.CopyToAsync(body);
				body.Position = 0;
				request.Content = new StreamContent(body);
				foreach (KeyValuePair<string, string[]> header in owinRequest.Headers)
				{
					if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
					{
						request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}
				request.Properties[OwinContextKey] = context;
				bool isLocal = owinRequest.IsLocal;
				request.Properties[IsLocalKey] = new Lazy<bool>(() => isLocal);

				using (HttpResponseMessage response = await m_Invoker.SendAsync(request, owinRequest.CallCancelled))
				{
					IOwinResponse owinResponse = context.Response;
					owinResponse.StatusCode = (int)response.StatusCode;
					owinResponse.ReasonPhrase = response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
					{
						owinResponse.Headers[header.Key] = header.Value.ToArray();
					}
					if (response.Content != null)
					{
						foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
						{
							owinResponse.Headers[header.Key] = header.Value.ToArray();
						}
						await response.Content.CopyToAsync(owinResponse.Body);
					}
				}
			}
		}
	}
}

namespace Owin
{
	using System.Web.Http.Owin;

	/// <summary>Adds Web API to an OWIN pipeline.</summary>
	public static class WebApiAppBuilderExtensions
	{
		/// <summary>Serves <paramref name="configuration"/> at this point of the pipeline.</summary>
		public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
		{
			return builder.Use(typeof(HttpMessageHandlerAdapter), new HttpServer(configuration));
		}
	}
}

namespace System.Net.Http
{
	using System.Web.Http.Owin;

	/// <summary>The OWIN context of a Web API request.</summary>
	public static class OwinHttpRequestMessageExtensions
	{
		/// <summary>The OWIN context the request came in with, or null when it did not come through OWIN.</summary>
		public static IOwinContext GetOwinContext(this HttpRequestMessage request)
		{
			object context;
			return request.Properties.TryGetValue(HttpMessageHandlerAdapter.OwinContextKey, out context) ? context as IOwinContext : null;
		}
	}
}
