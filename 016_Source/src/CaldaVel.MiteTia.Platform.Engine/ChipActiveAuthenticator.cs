namespace CaldaVel.MiteTia.Platform.Engine
{
    using System.Reflection;
    using CaldaVel.Common;
    using CaldaVel.MiteTia.DocumentAudit;
    #region ChipActiveAuthenticator

    /// <summary>
    /// This class determines whether the Chip contents have been "actively"
    /// authenticated and sets the Result accordingly.
    /// </summary>
    [Obfuscation(Exclude = true)]
    sealed class ChipActiveAuthenticator : Authenticator
    {
        public ChipActiveAuthenticator(ISettingCollection settings)
            : base(settings)
        { }

        /// <summary>
        /// This class determines whether the Chip contents have been "actively"
        /// authenticated and sets the Result accordingly.
        /// </summary>
        /// <param name="document">The document to authenticate.</param>
        /// <param name="docAuth">Instance to contain the results of the authentication.</param>
        /// <param name="audit">Audit into which to record the results of the test.</param>
        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
        {
            // Reliability is set before the skip checks, so a skipped result still carries this
            // authenticator's reliability.
            ContactlessChipInfo Info = ContactlessChipInfo.GetContactlessChipInfo(document);

            docAuth.Reliability = this.Reliability;

            // Skip if no device support chip
            if (Info.DeviceSupportsContactlessChip == false)
            {
                // Device support is checked before the document type. Each early return leaves
                // RawResult and Result untouched.
                docAuth.Skipped = true;
                Log.Debug("ChipActiveAuthenticator: Skipped - No contactless chip device support.");
                return;
            }

            // Skip if no encoded chip for document type
            if (Info.DocumentTypeContactlessChipPresent == false)
            {
                docAuth.Skipped = true;
                Log.Debug("ChipActiveAuthenticator: Skipped - Document type does not expect a contactless chip.");
                return;
            }

            // Only if the chip was read
            if (Info.ContactlessChipRead == true)
            {
                if (Info.ActiveAuthenticationAvailable == true)
                {
                    if (Info.ActiveAuthenticationSucceeded == true)
                    {
                        docAuth.RawResult = 1.0f;
                        Log.Debug("ChipActiveAuthenticator: Passed - Active authentication succeeded.");
                    }
                    else
                    {
                        // A failure sets only RawResult to 0. Unlike the access control check,
                        // Result is not changed to Attention here.
                        docAuth.RawResult = 0.0f;
                        Log.Debug("ChipActiveAuthenticator: Failed - Active authentication failed.");
                    }
                }
                else
                {
                    // A chip that was read but does not offer active authentication counts as
                    // skipped, not failed.
                    docAuth.Skipped = true;
                    Log.Debug("ChipActiveAuthenticator: Skipped - Active authentication not available.");
                }

            }
            else
            {
                // A chip expected by the document type but not read is skipped rather than scored.
                docAuth.Skipped = true;
                Log.Debug("ChipActiveAuthenticator: Skipped - Contactless chip expected but not read.");
            }
        }
    }

    #endregion
}
