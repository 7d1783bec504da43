/*
 * Cross-checks the chip's COM data against its SOD. When both fields hold byte arrays it records a
 * raw result of 1 or 0 and cites both fields; otherwise it marks the result Unknown.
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
    internal sealed class OzoneCrossCheckComWithSodAuthenticator : Authenticator
    {
        public OzoneCrossCheckComWithSodAuthenticator(ISettingCollection settings)
            : base(settings)
        {
        }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, CaldaVel.MiteTia.DocumentAudit.IAuditEntry audit)
        {
            var fields = document.GetFields();
            var comField = fields.FirstOrDefault(f => f.LibraryField.Name == "Data_SmartCard_EF.COM");
            var sodField = fields.FirstOrDefault(f => f.LibraryField.Name == "Data_SmartCard_EF.SOD");

            // A missing field fails these tests too, because the null-conditional gives null and
            // null is never a byte[].
            if (comField?.Value is byte[] && sodField?.Value is byte[])
            {
                byte[] comData = comField.Value as byte[];
                var integrityChecks = new ChipIntegrityChecks(sodField.Value as byte[]) as IChipIntegrityChecks;
                var validateCom = integrityChecks.CrossCheckComWithSod(comData);
                // On this path only the raw result changes. Result, ZScore and the normalized
                // score keep whatever values they came in with.
                docAuth.RawResult = (validateCom == true) ? 1 : 0;
                docAuth.References.Add(comField);
                docAuth.References.Add(sodField);
            }
            else
            {
                docAuth.Result = TransactionDocument.AuthenticationResult.Unknown;
            }
        }
    }
}
