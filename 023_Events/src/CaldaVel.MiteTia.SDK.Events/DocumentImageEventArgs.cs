using System.Runtime.Serialization;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.SDK.Events {
    /// <summary>
    /// Represents the event raised when an image is added to the images of the current document.
    /// </summary>
    [DataContractAttribute(Name = "am", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(DocumentInfo))]
    [KnownType(typeof(DocumentImage))]
    [KnownType(typeof(TransactionInfo))]
    public class DocumentImageEventArgs : MiteTiaSessionEventArgs {
        /// <summary>
        /// The short names "a", "b" and "c" are the wire names of these members. Renaming one
        /// changes the contract, and peers using the old names will no longer fill that field.
        /// </summary>
        [DataMemberAttribute(Name="a")]
        private DocumentInfo m_DocumentInfo;
        [DataMemberAttribute(Name="b")]
        private DocumentImage m_Image;
        [DataMemberAttribute(Name="c")]
        private TransactionInfo m_TransactionInfo;

        /// <summary>
        /// Arguments are stored as given with no null check, so each property may return null.
        /// </summary>
        public DocumentImageEventArgs(MiteTiaSessionEventType type, DocumentInfo documentInfo, DocumentImage image, TransactionInfo transactionInfo) : base(type) {
            m_DocumentInfo = documentInfo;
            m_Image = image;
            m_TransactionInfo = transactionInfo;
        }

        /// <summary>
        /// Gets the information of the document.
        /// </summary>
        public DocumentInfo DocumentInfo {
            get {
                return m_DocumentInfo;
            }
        }

        /// <summary>
        /// Gets the image of the event.
        /// </summary>
        public DocumentImage Image {
            get {
                return m_Image;
            }
        }

        /// <summary>
        /// Gets the transaction the document belongs to.
        /// </summary>
        public TransactionInfo TransactionInfo {
            get {
                return m_TransactionInfo;
            }
        }

        /// <summary>
        /// Returns the string representation of the object's properties.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString() {
            // A null image prints as an empty name instead of throwing.
            return string.Format("{0}, image = {1}", base.ToString(), m_Image == null ? string.Empty : m_Image.Name);
        }
    }
}
