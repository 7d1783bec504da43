using System;
using Calrefen.EPass.Types;

namespace Calrefen.EPass.Certificates
{
    /// <summary>
    /// Represents a x.509 certificate
    /// </summary>
    public class X509Certificate : Certificate
    {
        /// <summary>
        /// Wraps an existing native reference without raw bytes.
        /// </summary>
        internal X509Certificate(IntPtr reference)
            : base(CertificateType.X509, reference)
        {
        }

        internal X509Certificate(IntPtr reference, byte[] rawData)
            : base(CertificateType.X509, reference, rawData)
        {
        }

        /// <summary>
        /// Gets additional information about the certificate
        /// </summary>
        public override CertificateInformation CertificateInformation
        {
            get
            {
                // Fetched on first read and cached in the base field. Changing Reference later
                // does not refresh it.
                if (this.information == null)
                {
                    this.information = EPassFunctions.Instance.GetCertificateInformation(this);
                }
                // Throws InvalidCastException if the cached object is not X.509 information.
                return (X509CertificateInformation)this.information;
            }
        }

        /// <summary>
        /// Returns all sub certificates
        /// </summary>
        /// <returns>sub certificates or <b>null</b> if none are available</returns>
        public override Certificate[] GetChildCertificates()
        {
            int certificateCount = EPassFunctions.Instance.GetX509CertificateCount(this);
            // Zero children gives null, not an empty array, matching the base class contract.
            if (certificateCount == 0)
            {
                return null;
            }
            X509Certificate[] subCerts = new X509Certificate[certificateCount];
            for (int i = 0; i < certificateCount; i++)
            {
                // Child index runs from 0 up to the count minus one.
                subCerts[i] = EPassFunctions.Instance.GetX509Certificate(this, i);
            }
            return subCerts;
        }

        /// <summary>
        /// Loads a certificate from a byte array
        /// </summary>
        public X509Certificate(byte[] rawData)
            : base(rawData, CertificateType.X509)
        {

        }
    }
}
