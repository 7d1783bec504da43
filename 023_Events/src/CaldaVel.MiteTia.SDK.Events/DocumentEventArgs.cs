using System.Runtime.Serialization;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.SDK.Events {
    /// <summary>
    /// Represents the events raised for a whole document (new, classified, complete, error ...).
    /// </summary>
    [DataContractAttribute(Name = "aj", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(Document))]
    [KnownType(typeof(TransactionInfo))]
    public class DocumentEventArgs : MiteTiaSessionEventArgs {
        /// <summary>
        /// The data-member names a and b and the contract name aj are what go on the wire. Renaming
        /// them breaks exchange with peers that use this contract.
        /// </summary>
        [DataMemberAttribute(Name="a")]
        private Document m_Document;
        [DataMemberAttribute(Name="b")]
        private TransactionInfo m_TransactionInfo;

        public DocumentEventArgs(MiteTiaSessionEventType type, Document document, TransactionInfo transactionInfo) : base(type) {
            m_Document = document;
            m_TransactionInfo = transactionInfo;
        }

        /// <summary>
        /// Gets the document.
        /// </summary>
        public Document Document {
            get {
                return m_Document;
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
            // Prints empty text when either the document or its DocumentInfo is null.
            return string.Format("{0}, document = {1}", base.ToString(),
                (m_Document == null || m_Document.DocumentInfo == null) ? string.Empty : m_Document.DocumentInfo.Id);
        }
    }
}
