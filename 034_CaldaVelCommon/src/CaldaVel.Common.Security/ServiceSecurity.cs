using System;
using System.Linq;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Cryptography;
namespace CaldaVel.Common.Security
{
	/// <summary>
	/// Security descriptor of a Windows service, read by name for the requested sections when the
	/// object is constructed. Rule changes stay in memory until Persist writes them back to the
	/// service.
	/// </summary>
	public sealed class ServiceSecurity : NativeObjectSecurity
	{
		private string _serviceName;

		public ServiceSecurity(string serviceName, AccessControlSections includeSections)
			: base(true, ResourceType.Service, serviceName, includeSections, null, null)
		{
			// Kept because Persist writes the descriptor back to the service by this name.
			_serviceName = serviceName;
		}

		//
		// Summary:
		//     Creates a new access control rule for the specified user, with the specified
		//     access rights, access control, inheritance flags, and propagation flags.
		//
		// Parameters:
		//   identityReference:
		//     A System.Security.Principal.IdentityReference object that specifies the identity
		//     of the user to whom the rule applies.
		//
		//   accessMask:
		//     A bitwise combination of ServiceRights values
		//     that indicates the rights permitted or refused by the rule.
		//
		//   isInherited:
		//     true if the access rule is inherited; otherwise, false.
		//
		//   inheritanceFlags:
		//     A bitwise combination of the enumeration values that specifies the inheritance
		//     properties of the access rule.
		//
		//   propagationFlags:
		//     A bitwise combination of the enumeration values that specifies whether the
		//     access rule is inherited by child objects.
		//
		//   type:
		//     One of the enumeration values that specifies whether to allow or deny access.
		//
		// Returns:
		//     An instance of the ServiceAccessRule class.
		public override AccessRule AccessRuleFactory(IdentityReference identityReference, int accessMask, bool isInherited, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags, AccessControlType type)
		{
			// The base class calls this when it builds rules from the descriptor, so rules read
			// back are ServiceAccessRule instances.
			return new ServiceAccessRule(identityReference, accessMask, isInherited, inheritanceFlags, propagationFlags, type);
		}
		//
		// Summary:
		//     Adds an access control entry (ACE) with the specified access rights to this
		//     ServiceSecurity object for the specified user.
		//
		// Parameters:
		//   rule:
		//     The ServiceAccessRule object to add to the access control
		//     list (ACL). The user specified by the rule determines the ACL entry to modify.
		//     If there is no ACL entry for the specified user, a new entry is created.
		public void AddAccessRule(ServiceAccessRule rule)
		{
			// Only narrows the parameter to ServiceAccessRule. The base class does the work. The
			// same holds for the other typed wrappers below.
			base.AddAccessRule(rule);
		}
		//
		// Summary:
		//     Adds an audit control entry (ACE) to this ServiceSecurity
		//     object for the specified user with the specified access rights.
		//
		// Parameters:
		//   rule:
		//     The audit rule to add.
		public void AddAuditRule(ServiceAuditRule rule)
		{
			base.AddAuditRule(rule);
		}
		//
		// Summary:
		//     Creates a new audit rule for the specified user, with the specified
		//     access rights, audit flags, inheritance flags, and propagation flags.
		//
		// Parameters:
		//   identityReference:
		//     A System.Security.Principal.IdentityReference object that specifies the identity
		//     of the user to whom the rule applies.
		//
		//   accessMask:
		//     A bitwise combination of ServiceRights values
		//     that indicates the rights audited by the rule.
		//
		//   isInherited:
		//     true if the audit rule is inherited; otherwise, false.
		//
		//   inheritanceFlags:
		//     A bitwise combination of the enumeration values that specifies the inheritance
		//     properties of the audit rule.
		//
		//   propagationFlags:
		//     A bitwise combination of the enumeration values that specifies whether the
		//     audit rule is inherited by child objects.
		//
		//   flags:
		//     A bitwise combination of the enumeration values that specifies whether to audit
		//     successful or failed access attempts.
		//
		// Returns:
		//     An instance of the ServiceAuditRule class.
		public override AuditRule AuditRuleFactory(IdentityReference identityReference, int accessMask, bool isInherited, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags, AuditFlags flags)
		{
			return new ServiceAuditRule(identityReference, accessMask, isInherited, inheritanceFlags, propagationFlags, flags);
		}
		//
		// Summary:
		//     Writes the modified sections of this security descriptor to the service.
		public void Persist()
		{
			// The write lock is held from reading the modified flags until they are cleared, so
			// the set of sections written matches the set of flags reset.
			this.WriteLock();
			try
			{
				// Starts empty. Only sections whose modified flag is set are added.
				AccessControlSections includedSections = AccessControlSections.None;
				if (this.AccessRulesModified)
				{
					// Assigned rather than ORed, because this is the first section that can be
					// added.
					includedSections = AccessControlSections.Access;
				}
				if (this.AuditRulesModified)
				{
					includedSections |= AccessControlSections.Audit;
				}
				if (this.OwnerModified)
				{
					includedSections |= AccessControlSections.Owner;
				}
				if (this.GroupModified)
				{
					includedSections |= AccessControlSections.Group;
				}
				// When nothing has changed, Persist makes no native write.
				if (includedSections != AccessControlSections.None)
				{
					Persist(_serviceName, includedSections);
					// The flags are cleared only after the write returns. If the write throws,
					// they stay set, so a later Persist writes those sections again.
					this.AccessRulesModified = false;
					this.AuditRulesModified = false;
					this.OwnerModified = false;
					this.GroupModified = false;
				}
			}
			finally
			{
				// Released in finally so that a failed write cannot leave the descriptor locked.
				this.WriteUnlock();
			}
		}
		//
		// Summary:
		//     Removes the access control entries (ACEs) matching the specified rule from this
		//     ServiceSecurity object.
		//
		// Parameters:
		//   rule:
		//     The access rules to remove.
		//
		// Returns:
		//     Returns true, if the user specified in the rule was found and removed from
		//     the access control list (ACL) of the service; otherwise, false. If the ACL didn't
		//     have an entry for the specified user, the method returns false without modifying
		//     the ACL.
		public bool RemoveAccessRule(ServiceAccessRule rule)
		{
			// Returns false and leaves the ACL unchanged when no entry for the rule's identity
			// exists.
			return base.RemoveAccessRule(rule);
		}
		//
		// Summary:
		//     Removes all access control entries (ACEs) for the specified user from this
		//     ServiceSecurity object.
		//
		// Parameters:
		//   rule:
		//     The access rules to remove.
		public void RemoveAccessRuleAll(ServiceAccessRule rule)
		{
			base.RemoveAccessRuleAll(rule);
		}
		//
		// Summary:
		//     Removes only the access control entries (ACEs) for the specified user and
		//     with the same access level as the specified access rights. This method removes
		//     a single matching ACE from the access control list (ACL).
		//
		// Parameters:
		//   rule:
		//     The access rules to remove.
		public void RemoveAccessRuleSpecific(ServiceAccessRule rule)
		{
			base.RemoveAccessRuleSpecific(rule);
		}
		//
		// Summary:
		//     Removes the audit control entries (ACEs) for the specified user from the system
		//     access control list (SACL) of this ServiceSecurity
		//     object.
		//
		// Parameters:
		//   rule:
		//     The audit rules to remove.
		//
		// Returns:
		//     Returns true, if the user specified in the rule was found and removed from
		//     the system access control list (SACL) of the service; otherwise, false. If the
		//     SACL didn't have an entry for the specified user, the method returns false
		//     without modifying the SACL.
		public bool RemoveAuditRule(ServiceAuditRule rule)
		{
			return base.RemoveAuditRule(rule);
		}
		//
		// Summary:
		//     Removes all audit control entries (ACEs) for the specified user from the system
		//     access control list (SACL) of this ServiceSecurity
		//     object.
		//
		// Parameters:
		//   rule:
		//     The audit rules to remove.
		public void RemoveAuditRuleAll(ServiceAuditRule rule)
		{
			base.RemoveAuditRuleAll(rule);
		}
		//
		// Summary:
		//     Removes only the audit control entries (ACEs) for the specified user and with
		//     the same access level as the specified access rights. This method removes
		//     a single matching ACE from the system access control list (SACL).
		//
		// Parameters:
		//   rule:
		//     The audit rules to remove.
		public void RemoveAuditRuleSpecific(ServiceAuditRule rule)
		{
			base.RemoveAuditRuleSpecific(rule);
		}
		//
		// Summary:
		//     Removes all access control entries (ACEs) for the specified user from the
		//     access control list (ACL) associated with this ServiceSecurity
		//     object. Then adds the specified entry.
		//
		// Parameters:
		//   rule:
		//     The access rules to reset.
		public void ResetAccessRule(ServiceAccessRule rule)
		{
			base.ResetAccessRule(rule);
		}
		//
		// Summary:
		//     Removes all access control entries (ACEs) with the same user and access control
		//     type from the access control list (ACL) associated with this ServiceSecurity
		//     object. Then adds the specified entry.
		//
		// Parameters:
		//   rule:
		//     The access rules to set.
		public void SetAccessRule(ServiceAccessRule rule)
		{
			base.SetAccessRule(rule);
		}
		//
		// Summary:
		//     Removes all audit control entries (ACEs) for the specified user from the system
		//     access control list (SACL) associated with this ServiceSecurity
		//     object. Then adds the specified entry.
		//
		// Parameters:
		//   rule:
		//     The audit rules to set.
		public void SetAuditRule(ServiceAuditRule rule)
		{
			base.SetAuditRule(rule);
		}
		/// <summary>
		/// The base class uses these types to cast masks and to check rule types. They must stay
		/// consistent with the two rule classes and their factories.
		/// </summary>
		public override Type AccessRightType { get { return typeof(ServiceRights); } }
		public override Type AccessRuleType { get { return typeof(ServiceAccessRule); } }
		public override Type AuditRuleType { get { return typeof(ServiceAuditRule); } }
	}

}
