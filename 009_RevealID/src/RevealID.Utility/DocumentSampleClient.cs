/*
 * Supplies fixed customer-experience settings for the RevealID application. It always reports
 * itself as enabled, always names the RevealID application as its type, and keeps its working
 * folder several levels under the machine-wide application data directory.
 */
using System;
using System.IO;

namespace RevealID.Utility
{
    class DocumentSampleClient : CaldaVel.EnterpriseServices.ICustomerExperienceClient
    {
        #region ICustomerExperienceClient Members

        public bool IsEnabled
        {
            get { return true; }
        }

        public CaldaVel.EnterpriseServices.CustomerExperienceType Type
        {
            get { return CaldaVel.EnterpriseServices.CustomerExperienceType.RevealIDApplication; }
        }

        public string WorkingDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CaldaVel", "Enterprise Services", "Customer Experience"); }
        }

        #endregion
    }
}
