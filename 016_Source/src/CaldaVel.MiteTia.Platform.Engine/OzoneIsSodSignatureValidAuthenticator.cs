/*
 * Verifies the signature on the chip's SOD. It records Valid with a z-score of 0, or Invalid with
 * both z-scores set to 20; with no SOD bytes it marks itself skipped.
 */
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
    internal sealed class OzoneIsSodSignatureValidAuthenticator : Authenticator
    {
        public OzoneIsSodSignatureValidAuthenticator(ISettingCollection settings)
            : base(settings)
        {
        }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, CaldaVel.MiteTia.DocumentAudit.IAuditEntry audit)
        {
            // The SOD is found by its library field name, and the first matching field is used.
            var sodField = document.GetFields().FirstOrDefault(f => f.LibraryField.Name == "Data_SmartCard_EF.SOD");

            if (sodField?.Value is byte[])
            {
                // A new checker is built over the SOD bytes on every call, and nothing is kept
                // between documents.
                var integrityChecks = new ChipIntegrityChecks(sodField.Value as byte[]) as IChipIntegrityChecks;
                var validSodSignature = integrityChecks.IsSodSignatureValid();
                // Only a result equal to true counts as Valid; any other value gives Invalid.
                docAuth.Result = (validSodSignature == true) ? TransactionDocument.AuthenticationResult.Valid : TransactionDocument.AuthenticationResult.Invalid;
                if (validSodSignature == false)
                {
                    docAuth.ZScore = 20;
                    docAuth.NormalizedZScore = 20;
                }
                else
                {
                    docAuth.ZScore = 0;
                    docAuth.NormalizedZScore = null;
                }
                // The SOD field is cited as evidence on both the Valid and the Invalid path.
                docAuth.References.Add(sodField);
            }
            else
            {
                // no chip read: skipped (Unknown is the engine's undetermined result, which a raw result of 0 fails)
                docAuth.Skipped = true;
            }
        }
    }
}
