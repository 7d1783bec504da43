/*
 * Validates one chip data group, chosen by the processor's dataGroup setting, against the SOD. The
 * group's bytes come from the field named Data_SmartCard_EF. followed by that group. The encoding
 * is picked from the chip info, and the result is Valid or Invalid with matching z-scores. Without
 * both byte arrays the authentication is marked skipped.
 */
using System.Linq;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using Ozone.MRTD.ChipData;
using TransactionDocument = CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.Platform.Engine
{
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class OzoneValidateDataGroupAuthenticator : Authenticator
    {
        public OzoneValidateDataGroupAuthenticator(ISettingCollection settings)
            : base(settings)
        {
        }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, CaldaVel.MiteTia.DocumentAudit.IAuditEntry audit)
        {
            // Settings are read from the library authentication's processor on each call, so the
            // group can differ from one processor to the next.
            var info = new OzoneValidateDataGroupAuthenticatorInfo(
                docAuth.LibraryAuthentication.Processor.Settings);
            // The group is written to the audit before any field lookup, so it is logged even when
            // the check is skipped.
            audit.SetPropertyValue(CaldaVel.MiteTia.DocumentAudit.Audit.DataIdentifier, info.DataGroup);
            var chipInfo = ContactlessChipInfo.GetContactlessChipInfo(document);

            var fields = document.GetFields();
            // The group's string form is appended to the prefix, so the field name follows
            // whatever the enum value prints as.
            string fieldName = string.Format("Data_SmartCard_EF.{0}", info.DataGroup);
            var dataField = fields.FirstOrDefault(f => f.LibraryField.Name == fieldName);

            var sodField = fields.FirstOrDefault(f => f.LibraryField.Name == "Data_SmartCard_EF.SOD");

            if (dataField?.Value is byte[] && sodField?.Value is byte[])
            {
                byte[] dataGroup = dataField.Value as byte[];
                var integrityChecks = new ChipIntegrityChecks(sodField.Value as byte[]) as IChipIntegrityChecks;
                // ICAO is the default; EUDL is used only when the chip info reports that standard
                // as exactly true.
                ChipEncodingStandard chipEncoding = ChipEncodingStandard.ICAO;
                if (chipInfo.ContactlessChipEUDLStandard == true)
                {
                    chipEncoding = ChipEncodingStandard.EUDL;
                }
                var validateDataGroup = integrityChecks.ValidateDataGroup(dataGroup, chipEncoding);
                // A failed validation sets both z-scores to 20. A pass sets ZScore to 0 and clears
                // the normalized score.
                docAuth.Result = (validateDataGroup == true) ? TransactionDocument.AuthenticationResult.Valid : TransactionDocument.AuthenticationResult.Invalid;
                if (validateDataGroup == false)
                {
                    docAuth.ZScore = 20;
                    docAuth.NormalizedZScore = 20;
                }
                else
                {
                    docAuth.ZScore = 0;
                    docAuth.NormalizedZScore = null;
                }

                docAuth.References.Add(dataField);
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
