/*
 * Holds the fields of a card verifiable certificate as fixed values passed to an internal
 * constructor and read back through get-only properties. CvCertificate fills it lazily: its
 * CertificateInformation property calls EPassFunctions.Instance.GetCertificateInformation once,
 * keeps the result in the base class's information field and casts it to this type. No field is
 * checked, parsed or changed after construction, so dates and references stay as strings exactly
 * as received.
 */
using Calrefen.EPass.Types;

namespace Calrefen.EPass.Certificates
{
    /// <summary>
    /// Extended information about the certificate
    /// </summary>
    public class CvCertificateInformation : CertificateInformation
    {
        private string authorityReference;
        private string holderReference;
        private string countryCode;
        private string effectiveDate;
        private string expirationDate;
        private string hashAlgorithm;
        private TerminalType terminalType;
        private CertificateHolderRole holderRole;
        private int keyLength;

        /// <summary>
        /// Most arguments are positional strings, and hashAlgorithm comes after holderRole rather
        /// than beside the other strings, so a swapped string argument still compiles but fills the
        /// wrong property; the parameter expirationData is stored as expirationDate.
        /// </summary>
        internal CvCertificateInformation(string authorityReference, string holderReference, string countryCode, string effectiveDate, string expirationData, TerminalType terminalType, CertificateHolderRole holderRole, string hashAlgorithm, int keyLength)
        {
            this.authorityReference = authorityReference;
            this.holderReference = holderReference;
            this.countryCode = countryCode;
            this.effectiveDate = effectiveDate;
            this.expirationDate = expirationData;
            this.terminalType = terminalType;
            this.holderRole = holderRole;
            this.hashAlgorithm = hashAlgorithm;
            this.keyLength = keyLength;
        }

        public string AuthorityReference
        {
            get { return this.authorityReference; }
        }

        public string HolderReference
        {
            get { return this.holderReference; }
        }

        public string CountryCode
        {
            get { return this.countryCode; }
        }

        public string EffectiveDate
        {
            get { return this.effectiveDate; }
        }

        public string ExpirationDate
        {
            get { return this.expirationDate; }
        }

        public TerminalType TerminalType
        {
            get { return this.terminalType; }
        }

        public CertificateHolderRole HolderRole
        {
            get { return this.holderRole; }
        }

        public string HashAlgorithm
        {
            get { return this.hashAlgorithm; }
        }

        public int KeyLength
        {
            get { return this.keyLength; }
        }

        /// <summary>
        /// Returns the full certificate information
        /// </summary>
        public override string ToString()
        {
            // Null strings add nothing to the concatenation and enums print by name, so keyLength
            // 0 with a null hash algorithm and role Terminal ends with " /KeyLength: 0
            // /HashAlgorithm:  /HolderRole: Terminal"; the field order here differs from the
            // constructor's.
            return "AuthorityReference: " + this.authorityReference
                + " /HolderReference: " + this.holderReference
                + " /CountryCode: " + this.countryCode
                + " /EffectiveDate: " + this.effectiveDate
                + " /ExpirationDate: " + this.expirationDate
                + " /TerminalType: " + this.terminalType
                + " /KeyLength: " + this.keyLength
                + " /HashAlgorithm: " + this.hashAlgorithm
                + " /HolderRole: " + this.holderRole;
        }
    }
}
