using System;
using Calrefen.EPass.Types;

namespace Calrefen.EPass.Certificates
{
    /// <summary>
    /// Represents a revocation list
    /// </summary>
    public class RevocationList
    {
        internal IntPtr reference;
        private byte[] rawData;

        /// <summary>
        /// rawData stays null here, so RawData returns null for lists known only by reference.
        /// </summary>
        internal RevocationList(IntPtr reference)
        {
            this.reference = reference;
        }

        internal RevocationList(IntPtr reference, byte[] rawData)
        {
            this.reference = reference;
            this.rawData = rawData;
        }

        /// <summary>
        /// Creates the reference of a new RevocationList from the given data
        /// </summary>
        public RevocationList(byte[] rawData)
        {
            // Reference stays IntPtr.Zero until the internal setter assigns one.
            this.rawData = rawData;
        }

        /// <summary>
        /// Gets data of the RevocationList
        /// </summary>
        public byte[] RawData
        {
            get { return this.rawData; }
        }

        internal IntPtr Reference
        {
            get { return this.reference; }
            // Lets the native side attach a reference after construction from raw data.
            set
            {
                this.reference = value;
            }
        }
    }
}
