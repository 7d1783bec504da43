namespace Calrefen.EPass.Certificates
{
    /// <summary>
    /// Represents a non certificate file. For most functions requiring a certificate a certificate chain can be used
    /// aswell.
    /// </summary>
    public class RawCertificate
    {
        /// <summary>
        /// Unlike the other certificate types, this holds no native reference. It keeps only the
        /// caller's arrays as they are.
        /// </summary>
        private byte[] rawData;
        private byte[] signerID;

        /// <summary>
        /// Creates a RawCertificate object with the given data
        /// </summary>
        /// <param name="binaryData">data in binary or DER format</param>
        public RawCertificate(byte[] binaryData)
        {
            // signerID stays null with this constructor.
            this.rawData = binaryData;
        }

        /// <summary>
        /// Creates a RawCertificate object with the given data
        /// </summary>
        /// <param name="binaryData">data in binary or DER format</param>
        /// <param name="signerID">signer id</param>
        public RawCertificate(byte[] binaryData, byte[] signerID)
        {
            // Both arrays are stored by reference, so later changes by the caller show through the
            // properties.
            this.rawData = binaryData;
            this.signerID = signerID;
        }

        /// <summary>
        /// Gets the raw data of the object
        /// </summary>
        public byte[] RawData
        {
            get { return this.rawData; }
        }

        /// <summary>
        /// Gets the signer id of the object
        /// </summary>
        public byte[] SignerID
        {
            get { return this.signerID; }
        }
    }
}
