/*
 * Tells Audit whether audits should be written and where. The enabled flag comes from
 * SystemSettings and the folder from a resource path made absolute, and both are read again on
 * every access.
 */
using CaldaVel.MiteTia.DocumentAudit.Properties;
using CaldaVel.MiteTia.Platform;
using CaldaVel.Common;
using CaldaVel.EnterpriseServices;
using System;

namespace CaldaVel.MiteTia.DocumentAudit
{
    internal class DocumentAuditClient : ICustomerExperienceClient
    {
        public DocumentAuditClient()
        {
            // The folder is created only when auditing is enabled. A creation failure is logged
            // rather than thrown, so constructing an Audit does not fail here; a later save would
            // then fail inside Save's own catch.
            if (this.IsEnabled)
            {
                // Ensure that the working directory exists, if not attempt to create it
                if (!System.IO.Directory.Exists(this.WorkingDirectory))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(this.WorkingDirectory);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Format("Exception while trying to create DocumentAuditClient WorkingDirectory: {0}", this.WorkingDirectory));
                    }
                }
            }
        }

        #region ICustomerExperienceClient
        public bool IsEnabled
        {
            get { return SystemSettings.Default.CustomerExperienceEnabled; }
        }

        public CustomerExperienceType Type
        {
            // A constant that identifies this client as the document-audit kind.
            get { return CustomerExperienceType.DocumentAudit; }
        }

        public string WorkingDirectory
        {
            get { return CaldaVel.Common.AbsolutePath.GetAbsolutePath(Resources.WorkingDirectory); }
        }
        #endregion //ICustomerExperienceClient
    }
}
