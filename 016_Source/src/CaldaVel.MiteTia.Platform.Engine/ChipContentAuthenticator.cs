namespace CaldaVel.MiteTia.Platform.Engine
{
    using System.Reflection;
    using CaldaVel.Common;
    using CaldaVel.MiteTia.DocumentAudit;
    #region ChipContentAuthenticator

    /// <summary>
    /// This class determines whether the Chip contents were valid and sets the Result accordingly.
    /// </summary>
    [Obfuscation(Exclude = true)]
    sealed class ChipContentAuthenticator : Authenticator
    {
        public ChipContentAuthenticator(ISettingCollection settings)
            : base(settings)
        { }

        /// <summary>
        /// This class determines whether the Chip contents were valid and sets the Result accordingly.
        /// </summary>
        /// <param name="document">The document to authenticate.</param>
        /// <param name="docAuth">Instance to contain the results of the authentication.</param>
        /// <param name="audit">Audit into which to record the results of the test.</param>
        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
        {

            // All decisions below come from this single snapshot of chip state.
            ContactlessChipInfo Info = ContactlessChipInfo.GetContactlessChipInfo(document);

            docAuth.Reliability = this.Reliability;

            // Skip if no device support chip
            if (Info.DeviceSupportsContactlessChip == false)
            {
                // Device support is checked before the document type. Each early return leaves
                // RawResult and Result untouched.
                docAuth.Skipped = true;
                Log.Debug("ChipContentAuthenticator: Skipped - No contactless chip device support.");
                return;
            }

            // Skip if no encoded chip for document type
            if (Info.DocumentTypeContactlessChipPresent == false)
            {
                docAuth.Skipped = true;
                Log.Debug("ChipContentAuthenticator: Skipped - Document type does not expect a contactless chip.");
                return;
            }

            // Only if the chip was read
            if (Info.ContactlessChipRead == true)
            {
                // ICAO is checked before EUDL, so when both flags are set the ICAO branch decides.
                // Both branches give the same outcome: decoded gives 1.0, otherwise 0.0.
                if (Info.ContactlessChipICAOStandard == true)
                {
                    if (Info.ContactlessChipDecoded == true)
                    {
                        docAuth.RawResult = 1.0f;
                        Log.Debug("ChipContentAuthenticator: Passed - Contactless chip content was decoded.");
                    }
                    else
                    {
                        docAuth.RawResult = 0.0f;
                        Log.Debug("ChipContentAuthenticator: Failed - Contactless chip content could not be decoded.");
                    }
                }
                else if (Info.ContactlessChipEUDLStandard == true)
                {
                    if (Info.ContactlessChipDecoded == true)
                    {
                        docAuth.RawResult = 1.0f;
                        Log.Debug("ChipContentAuthenticator: Passed - Contactless chip content was decoded.");
                    }
                    else
                    {
                        docAuth.RawResult = 0.0f;
                        Log.Debug("ChipContentAuthenticator: Failed - Contactless chip content could not be decoded.");
                    }
                }
                else
                {
                    // A chip that was read but matches neither standard gets RawResult 1.0, so the
                    // raw score does not count against it. Only Result flags it as Attention.
                    docAuth.Result = CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult.Attention;
                    docAuth.RawResult = 1.0f;
                    Log.Debug("ChipContentAuthenticator: Attention - Contactless chip not encoded to the ICAO LDS 1.7 specification.");
                }
            }
            else
            {
                // A chip expected by the document type but not read is skipped rather than failed.
                docAuth.Skipped = true;
                Log.Debug("ChipContentAuthenticator: Skipped - Contactless chip expected but not read.");
            }
        }
    }

    #endregion

}
