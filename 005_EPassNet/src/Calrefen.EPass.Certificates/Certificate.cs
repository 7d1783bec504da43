using System;
using Calrefen.EPass.Types;

namespace Calrefen.EPass.Certificates
{
    /// <summary>
    /// This class represents a certificate
    /// </summary>
    public abstract class Certificate
    {
        /// <summary>
        /// Stays null when the object was built only from a native reference, so RawData can return
        /// null.
        /// </summary>
        private byte[] rawData;
        internal IntPtr reference;
        private CertificateType type;

        /// <summary>
        /// Additional information about the certificate
        /// </summary>
        protected CertificateInformation information;

        /// <summary>
        /// Wraps an existing native reference without raw bytes.
        /// </summary>
        internal Certificate(CertificateType type, IntPtr reference)
        {
            this.type = type;
            this.reference = reference;
        }

        internal Certificate(CertificateType type, IntPtr reference, byte[] rawData)
        {
            this.type = type;
            this.reference = reference;
            this.rawData = rawData;
        }

        /// <summary>
        /// Creates a new certificate from the supplied raw data
        /// </summary>
        /// <param name="rawData">raw certificate</param>
        /// <param name="type">certificate type</param>
        public Certificate(byte[] rawData, CertificateType type)
        {
            // No native reference is set here, so Reference stays IntPtr.Zero until the internal
            // setter assigns one.
            this.rawData = rawData;
            this.type = type;
        }

        /// <summary>
        /// Gets certificate data
        /// </summary>
        public byte[] RawData
        {
            get { return this.rawData; }
        }

        /// <summary>
        /// Gets certificate type
        /// </summary>
        public CertificateType CertificateType
        {
            get { return type; }
        }

        /// <summary>
        /// Gets certificate reference
        /// </summary>
        internal IntPtr Reference
        {
            get { return this.reference; }
            // Replacing the reference does not reset the cached information, which still describes
            // the earlier object.
            set
            {
                this.reference = value;
            }
        }

        /// <summary>
        /// Gets additional information about the certificate
        /// </summary>
        public abstract CertificateInformation CertificateInformation
        {
            get;
        }

        /// <summary>
        /// Returns all sub certificates
        /// </summary>
        /// <returns>sub certificates or <b>null</b> if none are available</returns>
        public abstract Certificate[] GetChildCertificates();

        /// <summary>
        /// Gets the private key from the certificate (only if available)
        /// </summary>
        /// <returns>the private key</returns>
        public byte[] GetPrivateKey()
        {
            // The whole object is passed, not only RawData, so either the reference or the bytes
            // are available to the call.
            return EPassFunctions.Instance.GetPrivateKey(this);
        }
    }
}
