namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represents the certificate validation result
    /// </summary>
    public enum CertificateValidity
    {
        /// <summary>
        /// The certificate is valid
        /// </summary>
        Valid,

        /// <summary>
        /// The certificate is invalid
        /// </summary>
        Invalid,

        /// <summary>
        /// The certificate is not yet valid
        /// </summary>
        NotYetValid,

        /// <summary>
        /// The certificate validity is unknown
        /// </summary>
        Unknown
    }
}
