using System;
using Calrefen.EPass.Types;

namespace Calrefen.EPass.Certificates
{
    /// <summary>
    /// Represents a MasterList in DER format
    /// </summary>
    public class MasterList
    {
        /// <summary>
        /// Stays IntPtr.Zero when the list was created from raw data only.
        /// </summary>
        internal IntPtr reference;
        private byte[] rawData;

        internal MasterList(IntPtr reference)
        {
            this.reference = reference;
        }

        /// <summary>
        /// Keeps both the native reference and its bytes, so RawData is not null here unless null
        /// was passed.
        /// </summary>
        internal MasterList(IntPtr reference, byte[] rawData)
        {
            this.reference = reference;
            this.rawData = rawData;
        }

        /// <summary>
        /// Creates a new MasterList from the given data
        /// </summary>
        /// <param name="rawData">MasterList in DER format</param>
        public MasterList(byte[] rawData)
        {
            this.rawData = rawData;
        }

        /// <summary>
        /// Returns the version and size of the DER encoded MasterList
        /// </summary>
        /// <returns>information about the DER encoded MasterList</returns>
        public string GetMasterListInfo()
        {
            // Not cached, so every call goes to the native side again.
            return EPassFunctions.Instance.GetMasterListInfo(this);
        }

        /// <summary>
        /// Returns the version and size of the DER encoded MasterList
        /// </summary>
        /// <returns>information about the DER encoded MasterList</returns>
        public override string ToString()
        {
            // Makes the same call as GetMasterListInfo, so printing or inspecting the object
            // triggers it too.
            return this.GetMasterListInfo();
        }

        /// <summary>
        /// Gets data of the MasterList
        /// </summary>
        public byte[] RawData
        {
            get { return this.rawData; }
        }

        internal IntPtr Reference
        {
            get { return this.reference; }
            set
            {
                this.reference = value;
            }
        }
    }
}
