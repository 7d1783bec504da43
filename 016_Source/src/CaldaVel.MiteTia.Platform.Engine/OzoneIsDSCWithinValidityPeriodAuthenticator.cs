/*
 * Checks whether the DSC in the chip's SOD is valid at the present moment and records Valid or
 * Expired, or Unknown when no SOD bytes were read.
 */
using System;
using System.Linq;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using Ozone.MRTD.ChipData;
using TransactionDocument = CaldaVel.MiteTia.SDK.TransactionDocument;
namespace CaldaVel.MiteTia.Platform.Engine
{
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class OzoneIsDSCWithinValidityPeriodAuthenticator : Authenticator
    {
        public OzoneIsDSCWithinValidityPeriodAuthenticator(ISettingCollection settings) : base(settings)
        {
        }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, CaldaVel.MiteTia.DocumentAudit.IAuditEntry audit)
        {
            var sodField = document.GetFields().FirstOrDefault(f => f.LibraryField.Name == "Data_SmartCard_EF.SOD");

            // A missing SOD field and a non-byte value both fall to the Unknown branch.
            if (sodField?.Value is byte[])
            {
                var integrityChecks = new ChipIntegrityChecks(sodField.Value as byte[]) as IChipIntegrityChecks;
                // The check uses the local clock, so the same SOD can give a different outcome on
                // a later run.
                var validDscValidityPeriod = integrityChecks.IsDSCWithinValidityPeriod(DateTime.Now);
                docAuth.Result = (validDscValidityPeriod == true) ? TransactionDocument.AuthenticationResult.Valid : TransactionDocument.AuthenticationResult.Expired;
                // Whichever way the date check goes, the raw result is 1 and the z-score 0, so
                // only Result carries the outcome.
                docAuth.RawResult = 1;
                docAuth.ZScore = 0;
                docAuth.NormalizedZScore = null;
                docAuth.References.Add(sodField);
            }
            else
            {
                docAuth.Result = TransactionDocument.AuthenticationResult.Unknown;
            }
        }
    }
}
