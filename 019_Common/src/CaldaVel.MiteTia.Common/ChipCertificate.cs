namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the certificate kinds used when reading a document chip.
    /// </summary>
    public enum ChipCertificate
    {
        /// <summary>
        /// Certificate revocation list.
        /// </summary>
        CertificateRevocationList,

        /// <summary>
        /// Country signer certificate.
        /// </summary>
        CountrySigner,

        /// <summary>
        /// Country verifying certification authority certificate.
        /// </summary>
        CountryVerifyingCertificationAuthority,

        /// <summary>
        /// Document signer certificate.
        /// </summary>
        DocumentSigner,

        /// <summary>
        /// Document verifier certificate.
        /// </summary>
        DocumentVerifier,

        /// <summary>
        /// Inspection system certificate.
        /// </summary>
        InspectionSystem,

        /// <summary>
        /// Inspection system private key.
        /// </summary>
        InspectionSystemPrivateKey
    }
}
