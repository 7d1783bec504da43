/*
 * Audit rule for a Windows service security descriptor whose access mask is read back as
 * ServiceRights; ServiceSecurity.AuditRuleFactory builds it through the full constructor.
 */
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Cryptography;
namespace CaldaVel.Common.Security
{
	public sealed class ServiceAuditRule : AuditRule
	{
		/// <summary>
		/// Casts the rights to an int mask and fixes the rule as not inherited, with no inheritance
		/// or propagation.
		/// </summary>
		public ServiceAuditRule(IdentityReference identity, ServiceRights serviceRights, AuditFlags flags) :
		this(identity, (int)serviceRights, false, InheritanceFlags.None, PropagationFlags.None, flags) { }

		public ServiceAuditRule(IdentityReference identity, int accessMask, bool isInherited, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags, AuditFlags flags) :
		base(identity, accessMask, isInherited, inheritanceFlags, propagationFlags, flags) { }

		//
		// Summary:
		//     Gets the ServiceRights associated with this ServiceAuditRule.
		//
		// Returns:
		//     A bitwise combination of ServiceRights values.
		public ServiceRights ServiceRights { get { return (ServiceRights)AccessMask; } }
	}
}
