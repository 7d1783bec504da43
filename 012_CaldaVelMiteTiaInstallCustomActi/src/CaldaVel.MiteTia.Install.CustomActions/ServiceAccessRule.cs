/*
 * Adapts the framework's AccessRule so service access entries can be built from and read back as
 * ServiceRights flags; the short constructor chains to the full one with the rule not inherited
 * and no inheritance or propagation flags.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    /// <summary>
    /// AccessRule for services to assign service rights to a user
    /// </summary>
    internal sealed class ServiceAccessRule : AccessRule
    {
        /// <summary>
        /// The enum is cast to its Int32 value, which becomes the access mask unchanged.
        /// </summary>
        public ServiceAccessRule(IdentityReference identity, ServiceRights serviceRights, AccessControlType type) : this(identity, (Int32)serviceRights, false, InheritanceFlags.None, PropagationFlags.None, type)
        {
        }

        public ServiceAccessRule(IdentityReference identity, Int32 accessMask, Boolean isInherited, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags, AccessControlType type): base(identity, accessMask, isInherited, inheritanceFlags, propagationFlags, type)
        {
        }

        public ServiceRights ServiceRights
        {
            get
            {
                // Casts the stored mask back to the enum.
                return (ServiceRights)base.AccessMask;
            }
        }
    }
}
