/*
 * Access rule for a Windows service security descriptor whose access mask is read back as
 * ServiceRights; ServiceSecurity.AccessRuleFactory builds it through the full constructor.
 */
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Cryptography;
namespace CaldaVel.Common.Security
{
	public sealed class ServiceAccessRule : AccessRule
	{
		/// <summary>
		/// Casts the rights to an int mask and fixes the rule as not inherited, with no inheritance
		/// or propagation.
		/// </summary>
		public ServiceAccessRule(IdentityReference identity, ServiceRights serviceRights, AccessControlType type) :
		this(identity, (int)serviceRights, false, InheritanceFlags.None, PropagationFlags.None, type) { }

		public ServiceAccessRule(IdentityReference identity, int accessMask, bool isInherited, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags, AccessControlType type) :
		base(identity, accessMask, isInherited, inheritanceFlags, propagationFlags, type) { }

		//
		// Summary:
		//     Gets the ServiceRights associated with this ServiceAccessRule.
		//
		// Returns:
		//     A bitwise combination of ServiceRights values.
		public ServiceRights ServiceRights { get { return (ServiceRights)AccessMask; } }
	}
}
