using System;
using Calrefen.EPass.Types;

namespace Calrefen.EPass.Certificates
{
    /// <summary>
    /// represents a CV certificate
    /// </summary>
    public class CvCertificate : Certificate
    {
        internal CvCertificate(IntPtr reference)
            : base(CertificateType.CV, reference)
        {
        }

        internal CvCertificate(IntPtr reference, byte[] rawData)
            : base(CertificateType.CV, reference, rawData)
        {
        }

        /// <summary>
        /// Gets additional information about the certificate
        /// </summary>
        public override CertificateInformation CertificateInformation
        {
            get
            {
                // Fetched on first read and kept in the base field. Later reads never call the
                // native side again.
                if (this.information == null)
                {
                    this.information = EPassFunctions.Instance.GetCertificateInformation(this);
                }
                // Throws InvalidCastException if the cached object is not CV information.
                return (CvCertificateInformation)this.information;
            }
        }

        /// <summary>
        /// Sets the private key for the certificate
        /// </summary>
        public void SetCertificateKey(byte[] keyData)
        {
            EPassFunctions.Instance.SetCVCertificateKey(this, keyData);
        }

        /// <summary>
        /// Returns all sub certificates
        /// </summary>
        /// <returns>sub certificates or <b>null</b> if none are available</returns>
        public override Certificate[] GetChildCertificates()
        {
            int certificateCount = EPassFunctions.Instance.GetCvCertificateCount(this);
            // A count of zero gives null rather than an empty array, so callers must check for
            // null before iterating.
            if (certificateCount == 0)
            {
                return null;
            }
            CvCertificate[] subCerts = new CvCertificate[certificateCount];
            for (int i = 0; i < certificateCount; i++)
            {
                // Children are fetched one at a time by zero-based index, from 0 up to the count
                // minus one.
                subCerts[i] = EPassFunctions.Instance.GetCvCertificate(this, i);
            }
            return subCerts;
        }

        /// <summary>
        /// Create a CV certificate from raw data
        /// </summary>
        public CvCertificate(byte[] rawData)
            : base(rawData, CertificateType.CV)
        {

        }
    }
}
