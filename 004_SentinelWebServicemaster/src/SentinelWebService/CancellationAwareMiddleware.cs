using System.Threading.Tasks;
using Owin;
using Microsoft.Owin;

namespace SentinelWebService
{
    /// <summary>
    /// Extension method for handling middleware
    /// </summary>
    internal static class TeapotMiddlewareHandler        
    {
        /// <summary>
        /// Extension method for use middleware.
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public static IAppBuilder UseCancellationAwareMiddleware(this IAppBuilder app)
        {
            // Adds CancellationAwareMiddleware to the OWIN pipeline here. It only sees exceptions
            // from middleware registered after this call.
            app.Use<CancellationAwareMiddleware>();
            return app;
        }
    }

    /// <summary>
    /// Implements a derived class of OWIN middleware
    /// </summary>
    public class CancellationAwareMiddleware : OwinMiddleware
    {
        /// <summary>
        /// Constructor with the next object
        /// </summary>
        /// <param name="next"></param>
        public CancellationAwareMiddleware(OwinMiddleware next):base(next)
        {
        }
        /// <summary>
        /// OWIN invocation of the next middleware
        /// </summary>
        /// <param name="owinContext">OWIN context ex. HTTP request</param>
        /// <returns></returns>
        public override async Task Invoke(IOwinContext owinContext)
        {
            // A failure stops the session only when the client cancelled the request and the
            // request came from SessionManager.RequestRemotePort. Any other failure on a cancelled
            // request is swallowed.
            try
            {
                await Next.Invoke(owinContext);
            }
            catch(System.Threading.Tasks.TaskCanceledException)
            {
                // TaskCanceledException never leaves this method. It stops the session only when
                // the port matches.
                if (owinContext.Request.CallCancelled.IsCancellationRequested && owinContext.Request.RemotePort == SessionManager.RequestRemotePort)
                {
                    Log.Debug("CancellationAwareMiddleware::Invoke() - Session for port {0} should be stopped ", owinContext.Request.RemotePort);
                    SessionManager.Stop(false);
                }
            }
            catch (System.Exception)
            {
                if (owinContext.Request.CallCancelled.IsCancellationRequested && owinContext.Request.RemotePort == SessionManager.RequestRemotePort)
                {
                    Log.Debug("CancellationAwareMiddleware::Invoke() - Session for port {0} should be stopped ", owinContext.Request.RemotePort);
                    SessionManager.Stop(false);
                }
                else if (!owinContext.Request.CallCancelled.IsCancellationRequested)
                {
                    throw;
                }
            }
        }
    }
}
