/*
 * Grants the built-in Users group the rights to query, start and stop a service. The
 * CustomActionData value is handed unchanged to ServiceSecurity along with the Access section. An
 * allow rule is then added and Persist is called. Empty input or any exception is logged and fails
 * the action.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using CaldaVel.Common.Security;
using Microsoft.Deployment.WindowsInstaller;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    public class ATS_ModifyServiceAclCustomAction
    {
        [CustomAction]
        public static ActionResult ATS_ModifyServiceAcl(Session session)
        {
            string data = null;
            try
            {
                data = session["CustomActionData"];
            }
            catch { }
            try
            {
                if (string.IsNullOrEmpty(data))
                {
                    Log.Error(session, "ATS_ModifyServiceAcl: Could not get input property {0}.", "CustomActionData");
                    return ActionResult.Failure;
                }

                // Open the service security
                ServiceSecurity serviceSecurity = new ServiceSecurity(data, AccessControlSections.Access);

                // Add the access rule
                ServiceAccessRule accessRule = new ServiceAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                                                                       ServiceRights.QueryStatus | ServiceRights.Start | ServiceRights.Stop,
                                                                       AccessControlType.Allow);
                // The rule's SID comes from the well-known BuiltinUsersSid type; the domain
                // argument is null because builtin groups are not tied to a domain.
                serviceSecurity.AddAccessRule(accessRule);

                serviceSecurity.Persist();
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_ModifyServiceAcl: Exception occurred: {0}", ex.ToString());
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }
    }
}
