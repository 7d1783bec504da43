namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represents the certificate type
    /// </summary>
    public enum CertificateType
    {
        /// <summary>
        /// Unknown certificate
        /// </summary>
        Unknown = 0x00,

        /// <summary>
        /// X509 certificate
        /// </summary>
        X509 = 0x01,

        /// <summary>
        /// card verifiable certificate
        /// </summary>
        CV = 0x02,

    }
}
