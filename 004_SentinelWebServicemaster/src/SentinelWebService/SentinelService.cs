using System.ServiceProcess;

namespace SentinelWebService
{
    /// <summary>
    /// The Windows service hosting the MiteTia Sentinel REST API (run with mono-service where there is no
    /// Windows service manager)
    /// </summary>
    public class SentinelService : ServiceBase
    {
        /// <summary>
        /// Name of the Windows service
        /// </summary>
        public const string Name = "SentinelWebService";

        /// <summary>
        /// Constructor
        /// </summary>
        public SentinelService()
        {
            // ServiceName has to match the name the service is installed under, or the service
            // manager cannot start it.
            ServiceName = Name;
            // Without CanStop, the service manager would never call OnStop.
            CanStop = true;
        }

        /// <summary>
        /// Starts the REST API and the web socket
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // The service manager reports the service as running only after OnStart returns.
            ApplicationManagement.Instance.Start();
        }

        /// <summary>
        /// Stops the web socket and the REST API
        /// </summary>
        protected override void OnStop()
        {
            ApplicationManagement.Instance.Stop();
        }

        /// <summary>
        /// Entry point of the service process
        /// </summary>
        public static void Main()
        {
            // ServiceBase.Run blocks until the service stops.
            ServiceBase.Run(new SentinelService());
        }
    }
}
