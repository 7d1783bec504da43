// Stand-in for System.Web.Http.Cors (package Microsoft.AspNet.WebApi.Cors, not served by any registry):
// the cross-origin policy attribute of a controller, and EnableCors, which answers preflight requests and
// adds the Access-Control-Allow-* headers for the origins that a controller's policy allows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;

namespace System.Web.Http.Cors
{
	/// <summary>
	/// The origins, headers and methods ("*" for any, else comma-separated) a controller accepts from other origins.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
	public sealed class EnableCorsAttribute : Attribute
	{
		public EnableCorsAttribute(string origins, string headers, string methods)
		{
			Origins = Split(origins);
			Headers = Split(headers);
			Methods = Split(methods);
		}

		public IList<string> Origins { get; }
		public IList<string> Headers { get; }
		public IList<string> Methods { get; }

		private static IList<string> Split(string values)
		{
			return (values ?? "").Split(',').Select(v => v.Trim()).Where(v => v.Length > 0).ToList();
		}

		internal static string Allowed(IList<string> allowed, string requested)
		{
			if (allowed.Contains("*")) return requested;
			return allowed.FirstOrDefault(a => string.Equals(a, requested, StringComparison.OrdinalIgnoreCase));
		}
	}

	/// <summary>
	/// Applies the <see cref="EnableCorsAttribute"/> of the configuration's controllers to cross-origin requests.
	/// </summary>
	internal sealed class CorsMessageHandler : DelegatingHandler
	{
		private readonly HttpConfiguration m_Configuration;

		public CorsMessageHandler(HttpConfiguration configuration)
		{
			m_Configuration = configuration;
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			IEnumerable<string> values;
			if (!request.Headers.TryGetValues("Origin", out values))
			{
				return await base.SendAsync(request, cancellationToken);
			}
			string origin = values.First();
			EnableCorsAttribute policy = m_Configuration.Services.GetHttpControllerSelector().GetControllerMapping().Values
				.SelectMany(c => c.GetCustomAttributes<EnableCorsAttribute>()).FirstOrDefault();
			string allowedOrigin = policy == null ? null : EnableCorsAttribute.Allowed(policy.Origins, origin);

			if (request.Method == HttpMethod.Options && request.Headers.Contains("Access-Control-Request-Method"))
			{
				string method = request.Headers.GetValues("Access-Control-Request-Method").First();
				if (allowedOrigin == null || EnableCorsAttribute.Allowed(policy.Methods, method) == null)
				{
					return new HttpResponseMessage(HttpStatusCode.BadRequest);
				}
				HttpResponseMessage preflight = new HttpResponseMessage(HttpStatusCode.OK);
				preflight.Headers.Add("Access-Control-Allow-Origin", allowedOrigin);
				preflight.Headers.Add("Access-Control-Allow-Methods", method);
				if (request.Headers.TryGetValues("Access-Control-Request-Headers", out values))
				{
					preflight.Headers.Add("Access-Control-Allow-Headers", string.Join(",", values));
				}
				return preflight;
			}

			HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
			if (allowedOrigin != null)
			{
				response.Headers.Add("Access-Control-Allow-Origin", allowedOrigin);
			}
			return response;
		}
	}
}

namespace System.Web.Http
{
	using System.Web.Http.Cors;

	/// <summary>Turns cross-origin handling on.</summary>
	public static class CorsHttpConfigurationExtensions
	{
		/// <summary>Answers cross-origin requests with the policy of the controllers' <see cref="EnableCorsAttribute"/>.</summary>
		public static void EnableCors(this HttpConfiguration httpConfiguration)
		{
			httpConfiguration.MessageHandlers.Add(new CorsMessageHandler(httpConfiguration));
		}
	}
}
