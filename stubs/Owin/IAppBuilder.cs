// Stand-in for the OWIN interface assembly (package Owin, not served by any registry): the application
// builder that a startup class fills with middleware. Only what the Sentinel REST service (004) and the
// hosting stand-ins call.
using System.Collections.Generic;

namespace Owin
{
	/// <summary>
	/// Builds the request pipeline of an OWIN application from middleware.
	/// </summary>
	public interface IAppBuilder
	{
		/// <summary>
		/// Settings shared by the startup code and the host.
		/// </summary>
		IDictionary<string, object> Properties { get; }

		/// <summary>
		/// Adds a middleware to the pipeline: a type created with the next middleware and <paramref name="args"/>.
		/// </summary>
		IAppBuilder Use(object middleware, params object[] args);
	}
}
