using System.Reflection;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;


namespace CaldaVel.MiteTia.Platform.Engine
{
    using Common = global::CaldaVel.Common;
    /// <summary>
    /// Contactless chip read authentication.
    /// </summary>
    [System.Reflection.Obfuscation( Exclude = true )]
    internal sealed class ChipReadAuthenticator : Authenticator
    {
        public ChipReadAuthenticator( ISettingCollection settings )
            : base( settings )
        { }

        /// <summary>
        /// Uses the same skip rules as ChipPresenceAuthenticator. Passes when the found chip was
        /// read, and raises an alert when it was found but could not be read.
        /// </summary>
        public override void Authenticate( IDocument document, DocumentAuthentication docAuth, IAuditEntry audit )
        {
            // Get chip info.
            ContactlessChipInfo chipInfo = ContactlessChipInfo.GetContactlessChipInfo( document );

            // Reliability.
            docAuth.Reliability = Reliability;

            // Skip if the device does not support a contactless chip.
            if ( !chipInfo.DeviceSupportsContactlessChip )
            {
                docAuth.Skipped = true;
                Common.Log.Debug( "{0}: Skipped - No contactless chip device support.", GetType().Name );
                return;
            }

            // Skip if the device's current contactless-chip configuration/elaboration does not encompass the current document's chip.
            if ( !chipInfo.DocumentTypeContactlessChipPresent )
            {
                docAuth.Skipped = true;
                Common.Log.Debug( "{0}: Skipped - Document type does not expect a contactless chip.", GetType().Name );
                return;
            }

            if ( chipInfo.ContactlessChipFound )
            {
                if ( chipInfo.ContactlessChipRead )
                {
                    // Chip read, awesome!
                    docAuth.RawResult = 1;
                    Common.Log.Debug( "{0}: Passed - Contactless chip was read.", GetType().Name );
                }
                else
                {
                    // Chip read unsuccessful, doesn't look so good.
                    docAuth.Result = AuthenticationResult.AlertsFound;
                    // As in the presence check, the raw result stays 1 and the failed read is
                    // carried by Result = AlertsFound.
                    docAuth.RawResult = 1;
                    Common.Log.Debug( "{0}: Attention - Contactless chip is present and did not read successfully.", GetType().Name );
                }
            }
            else
            {
                // Chip not-found, not much we can say.
                docAuth.Skipped = true;
                // A chip that was never found is skipped here rather than alerted, so a missing
                // chip yields one alert from the presence check instead of two.
                Common.Log.Debug( "{0}: Skipped - Contactless chip expected but not found.", GetType().Name );
            }
        }
    }
}
