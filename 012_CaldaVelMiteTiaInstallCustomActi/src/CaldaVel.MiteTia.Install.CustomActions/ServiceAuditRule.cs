/*
 * Adapts the framework's AuditRule so service audit entries use ServiceRights flags; the short
 * constructor fixes the rule as not inherited with no inheritance or propagation, and the property
 * casts the stored mask back to the enum.
 */
using System.Security.AccessControl;
using System.Security.Principal;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    /// <summary>
    /// Describes an AuditRule for services rights
    /// </summary>
    internal sealed class ServiceAuditRule : AuditRule
    {
        /// <summary>
        /// The enum's int value is passed through as the access mask.
        /// </summary>
        public ServiceAuditRule(IdentityReference identity, ServiceRights serviceRights, AuditFlags flags) : this(identity, (int)serviceRights, false, InheritanceFlags.None, PropagationFlags.None, flags)
        {
        }

        public ServiceAuditRule(IdentityReference identity, int accessMask, bool isInherited, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags, AuditFlags flags) : base(identity, accessMask, isInherited, inheritanceFlags, propagationFlags, flags)
        {
        }

        public ServiceRights ServiceRights
        {
            get
            {
                // Same mask the constructor stored.
                return (ServiceRights)base.AccessMask;
            }
        }
    }
}
