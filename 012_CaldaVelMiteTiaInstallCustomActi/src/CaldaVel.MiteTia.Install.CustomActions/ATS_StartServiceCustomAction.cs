using System;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Deployment.WindowsInstaller;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    /// <summary>
    /// Defines a custom action to start a Win32 service
    /// </summary>
    public class ATS_StartServiceCustomAction
    {
        /// <summary>
        /// Custom action to start Win32 service.  Returns ActionResult.Success
        /// 
        /// </summary>
        [CustomAction]
        public static ActionResult ATS_StartService(Session session)
        {
            string data = null;

            // try to get the input expression from the legacy (non-immediate execution) property
            try
            {
                // Only CustomActionData is read, so the whole value is taken as the service name.
                data = session["CustomActionData"];
            }
            catch
            {
                // swallow any exception that could occur if the non-immediate execution property is not present
            }

            string serviceName = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(data))
                {
                    Log.Error(session, "ATS_StartService: Could not get input property {0}.", "CustomActionData");
                    return ActionResult.Failure;
                }

                serviceName = data;

                Log.Message(session, "ATS_StartService:  Starting the service {0}", serviceName);
                ServiceController sc = new ServiceController(serviceName);
                // Start throws if the service is already running or missing; the catch below logs
                // that and the install continues.
                sc.Start();

                // Waits at most 30 seconds. A timeout is only logged.
                sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                Log.Error(session, "ATS_StartService: A timeout occurred starting service {0}", serviceName);
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_StartService: Exception occurred starting service {0}: {1}", serviceName, ex.ToString());
                // swallow unhandled exceptions and allow the install to continue
            }

            // Always Success, so a service that fails to start never aborts the install.
            return ActionResult.Success;
        }
    }
}
