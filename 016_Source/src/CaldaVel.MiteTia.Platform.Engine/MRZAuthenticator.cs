/*
 * Turns one MRZ validity check into a raw result of 1 or 0. MRZAuthenticatorInfo reads which check
 * to run and which field holds the MRZ. Authenticate takes the MRZParser already stored on the
 * document under the internal key "MRZParser" and reads the matching validity flag from it. For
 * the country check, it instead looks the parsed state code up in the document library.
 */
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.DocumentLibrary;
using System.Reflection;

namespace CaldaVel.MiteTia.Platform.Engine
{
    using Common = global::CaldaVel.Common;
    [Obfuscation(Exclude = true)]
    internal sealed class MRZAuthenticator: Authenticator
    {
        public MRZAuthenticator(Common.ISettingCollection settings)
            : base(settings)
        {
        }

        public override void Authenticate(IDocument document, DocumentAuthentication docAuth, IAuditEntry audit)
        {
            MRZAuthenticatorInfo info = new MRZAuthenticatorInfo(docAuth.LibraryAuthentication.Processor.Settings);

            // The check type is audited first, so the audit shows it even when the authentication
            // is skipped.
            audit.SetPropertyValue(Audit.CheckType, info.MRZCheckType);

            float rawScore = 0.0f;

            // The parser is not created here; it must already be stored on the document, and if it
            // is absent the authentication ends.
            MRZParser parser = (MRZParser)document.GetInternalValue(@"MRZParser");
            if (parser == null)
            {
                docAuth.Skipped = true;
                Common.Log.Error("MRZAuthenticator: No parser found. Authentication skipped.");
                return;
            }

            DocumentField mrzField = document.GetField(info.MRZField);
            if (mrzField != null)
            {
                docAuth.References.Add(mrzField);
            }

            // Unlike a missing parser, a missing or unread field does not return. Skipped is set,
            // but the check below still runs on the parser, and RawResult and Reliability are
            // still written.
            if (mrzField == null || mrzField.Value == null)
            {
                docAuth.Skipped = true;
                Common.Log.Warning("MRZ Authenticator: Field is missing or cannot be read. Authentication skipped.");
            }

            bool result = false;

            // A check type with no case here leaves result false, which gives a raw score of 0.
            switch (info.MRZCheckType)
            {
                case MRZCheckType.CompositeCheckDigit:
                    result = parser.CompositeRowValid;
                    break;
                case MRZCheckType.BirthDateCheckDigit:
                    result = parser.BirthDateValid;
                    break;
                case MRZCheckType.CountryCheck:
                    // Passes only when the code resolves to an issuer of type IssuingState that is
                    // marked Valid. An unknown code or any other issuer type counts as a failure.
                    Issuer issuer = DocumentLibraryManager.GetIssuerByCode(parser.StateCode);
                    if (issuer != null && issuer.IssuerType == IssuerType.IssuingState)
                    {
                        result = issuer.Valid;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case MRZCheckType.DocumentNumberCheckDigit:
                    result = parser.DocumentNumberValid;
                    break;
                case MRZCheckType.ExpirationCheckDigit:
                    result = parser.ExpirationDateValid;
                    break;
                case MRZCheckType.PersonalDataCheckDigit:
                    result = parser.PersonalDataValid;
                    break;
            }

            if (result)
            {
                rawScore = 1.0f;
            }
            else
            {
                rawScore = 0.0f;
            }

            docAuth.Reliability = Reliability;
            docAuth.RawResult = rawScore;
        }
    }

    internal sealed class MRZAuthenticatorInfo
    {
        private DocumentLibrary.Field m_MRZField;
        private MRZCheckType m_MRZCheckType; 

        /// <summary>
        /// With null settings, the check type keeps its default value and the field stays null.
        /// checkType is read with that default as the fallback argument.
        /// </summary>
        public MRZAuthenticatorInfo(Common.ISettingCollection settings)
        {
            if (settings != null)
            {
                m_MRZCheckType = settings.Get<MRZCheckType>("checkType", m_MRZCheckType);
                m_MRZField = settings.Get<Field>("mrzFieldID");
            }
        }

        public MRZCheckType MRZCheckType
        {
            get
            {
                return m_MRZCheckType;
            }
        }

        public Field MRZField
        {
            get
            {
                return m_MRZField;
            }
        }
    }
}
