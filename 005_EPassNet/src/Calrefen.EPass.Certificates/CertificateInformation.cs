namespace Calrefen.EPass.Certificates
{
    /// <summary>
    /// Basic class of extended certificate information
    /// </summary>
    public abstract class CertificateInformation
    {
        /// <summary>
        /// Returns all information about the certificate
        /// </summary>
        public abstract override string ToString();
    }
}
