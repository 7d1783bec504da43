namespace CaldaVel.MiteTia.Platform.Engine
{
    using System.Reflection;
    using CaldaVel.Common;

    /// <summary>
    /// This class determines whether the Chip contents were "passively" authenticated and
    /// sets the Result accordingly.
    /// </summary>
    [Obfuscation(Exclude = true)]
    sealed class ChipPassiveAuthenticator : Authenticator
    {
        /// <summary>
        /// Creates a new authenticator using the specified settings.
        /// </summary>
        public ChipPassiveAuthenticator(ISettingCollection settings)
            : base(settings)
        { }

        /// <summary>
        /// Passes when the reader's passive authentication of the chip (the data groups against the signed
        /// EF.SOD) succeeded, fails when it failed, and is skipped when no chip was expected, read or checked.
        /// </summary>
        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, CaldaVel.MiteTia.DocumentAudit.IAuditEntry audit)
        {
            ContactlessChipInfo Info = ContactlessChipInfo.GetContactlessChipInfo(document);

            // Reliability is assigned before the early return, so a skipped result still carries
            // the configured value.
            docAuth.Reliability = this.Reliability;

            if (Info.DeviceSupportsContactlessChip == false || Info.DocumentTypeContactlessChipPresent == false)
            {
                docAuth.Skipped = true;
                Log.Debug("ChipPassiveAuthenticator: Skipped - No contactless chip expected or supported.");
                return;
            }

            // Both flags must hold. Otherwise a false PassiveAuthenticationSucceeded would turn a
            // check that never ran into a failure.
            if (Info.ContactlessChipRead == true && Info.PassiveAuthenticationAvailable == true)
            {
                // Maps straight to 1.0 for a pass and 0.0 for a failure, with no partial scores.
                docAuth.RawResult = Info.PassiveAuthenticationSucceeded ? 1.0f : 0.0f;
                Log.Debug("ChipPassiveAuthenticator: Passive authentication succeeded={0}.", Info.PassiveAuthenticationSucceeded);
            }
            else
            {
                docAuth.Skipped = true;
                Log.Debug("ChipPassiveAuthenticator: Skipped - Chip not read or passive authentication not available.");
            }
        }
    }
}
