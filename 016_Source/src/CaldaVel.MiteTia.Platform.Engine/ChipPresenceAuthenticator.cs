/*
 * Checks whether a contactless chip was detected on a document whose type expects one. Reliability
 * is set first. The check is then skipped when the device lacks contactless support or the
 * document type expects no chip. Otherwise RawResult is 1, and a missing chip is reported only
 * through an AlertsFound result.
 */
using System.Reflection;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;


namespace CaldaVel.MiteTia.Platform.Engine
{
    using Common = global::CaldaVel.Common;
    /// <summary>
    /// Contactless chip presence authentication.
    /// </summary>
    [System.Reflection.Obfuscation( Exclude = true )]
    internal sealed class ChipPresenceAuthenticator : Authenticator
    {
        public ChipPresenceAuthenticator( ISettingCollection settings )
            : base( settings )
        { }

        public override void Authenticate( IDocument document, DocumentAuthentication docAuth, IAuditEntry/*!*/ audit )
        {
            // Get chip info.
            ContactlessChipInfo chipInfo = ContactlessChipInfo.GetContactlessChipInfo( document );

            // Reliability.
            docAuth.Reliability = Reliability;

            // Skip if the device does not support a contactless chip.
            if ( !chipInfo.DeviceSupportsContactlessChip )
            {
                // Skipping returns before RawResult is set.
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

            // Both outcomes set RawResult to 1, so only Result tells a pass from an alert; a found
            // chip leaves Result as it was.
            if ( chipInfo.ContactlessChipFound )
            {
                // Chip found, sweet!
                docAuth.RawResult = 1;
                Common.Log.Debug( "{0}: Passed - Contactless chip is present.", GetType().Name );
            }
            else
            {
                // Chip not-found, bummer.
                docAuth.Result = AuthenticationResult.AlertsFound;
                docAuth.RawResult = 1;
                Common.Log.Debug( "{0}: Attention - Contactless chip expected but not found.", GetType().Name );
            }
        }
    }
}
