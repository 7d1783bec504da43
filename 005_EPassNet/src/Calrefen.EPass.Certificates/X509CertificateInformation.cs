/*
 * Carries the subject, issuer and country code of an X.509 certificate as strings set once by the
 * internal constructor; X509Certificate obtains it from
 * EPassFunctions.Instance.GetCertificateInformation, caches it and casts it to this type.
 */
namespace Calrefen.EPass.Certificates
{
    /// <summary>
    /// Extended information about the certificate
    /// </summary>
    public class X509CertificateInformation : CertificateInformation
    {
        private string subject;
        private string issuer;
        private string countryCode;

        internal X509CertificateInformation(string subject, string issuer, string countryCode)
        {
            this.subject = subject;
            this.issuer = issuer;
            this.countryCode = countryCode;
        }

        public string Subject
        {
            get { return this.subject; }
        }

        public string Issuer
        {
            get { return this.issuer; }
        }

        public string CountryCode
        {
            get { return this.countryCode; }
        }

        /// <summary>
        /// Returns the full certificate information
        /// </summary>
        public override string ToString()
        {
            // Null fields concatenate as empty text, so a null issuer yields "... /Issuer:
            // /Country code: ...".
            return "subject: " + this.subject + " /Issuer: " + this.issuer + " /Country code: " + this.countryCode;
        }
    }
}
