using System.Web.Http;
using Owin;

namespace SentinelWebService
{
    /// <summary>
    /// OWIN startup class of the MiteTia Sentinel REST API: configures ASP.NET Web API
    /// </summary>
    public class Startup
    {
        /// <summary>
        /// Builds the request pipeline: the cancellation aware middleware, then Web API with the
        /// attribute routes of the controllers and their CORS policy.
        /// </summary>
        /// <param name="appBuilder">OWIN application builder of the host</param>
        public void Configuration(IAppBuilder appBuilder)
        {
            HttpConfiguration config = new HttpConfiguration();
            config.MapHttpAttributeRoutes();
            config.EnableCors();

            // OWIN runs middleware in the order it is registered, so this middleware sees each
            // request before Web API handles it.
            appBuilder.UseCancellationAwareMiddleware();
            appBuilder.UseWebApi(config);
        }
    }
}
