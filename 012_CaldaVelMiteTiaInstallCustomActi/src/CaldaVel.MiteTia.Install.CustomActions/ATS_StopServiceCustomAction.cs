using System;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Deployment.WindowsInstaller;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    /// <summary>
    /// Defines a custom action to stop a Win32 service
    /// </summary>
    public class ATS_StopServiceCustomAction
    {
        // Custom action input/output properties
        private const string property_Input = "ATS_STOPSERVICE_INPUT";         // input property containg necessary input to complete the operation

        /// <summary>
        /// Custom action to stop Win32 service.  Returns ActionResult.Success
        /// 
        /// </summary>
        [CustomAction]
        public static ActionResult ATS_StopService(Session session)
        {
            string data = null;

            // try to get the input expression from the legacy (non-immediate execution) property
            try
            {
                // The whole input value is taken as the service name.
                data = session[property_Input];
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
                    Log.Error(session, "ATS_StopService: Could not get input property {0}.", "CustomActionData");
                    return ActionResult.Failure;
                }

                serviceName = data;

                Log.Message(session, "ATS_StopService:  Stopping the service {0}", serviceName);
                ServiceController sc = new ServiceController(serviceName);
                // Stop is skipped for an already stopped service, so the wait below returns at
                // once.
                if (sc.Status != ServiceControllerStatus.Stopped)
                {
                    sc.Stop();
                }

                // Also covers a service already in StopPending. Waits at most 60 seconds, and a
                // timeout is only logged.
                sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                Log.Error(session, "ATS_StopService: A timeout occurred stopping service {0}", serviceName);
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_StopService: Exception occurred stopping service {0}: {1}", serviceName, ex.ToString());
                // swallow unhandled exceptions and allow the install to continue
            }

            // Always Success, so a service that fails to stop never aborts the install.
            return ActionResult.Success;
        }
    }
}
