using System.Runtime.Serialization;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.SDK.Events {
    /// <summary>
    /// Represents the event raised when a field changes in the fields of the current document.
    /// </summary>
    [DataContractAttribute(Name = "al", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(DocumentInfo))]
    [KnownType(typeof(DocumentField))]
    [KnownType(typeof(TransactionInfo))]
    public class DocumentFieldEventArgs : MiteTiaSessionEventArgs {
        /// <summary>
        /// The data-member names a, b and c and the contract name al are what go on the wire.
        /// Renaming them breaks exchange with peers that use this contract.
        /// </summary>
        [DataMemberAttribute(Name="a")]
        private DocumentInfo m_DocumentInfo;
        [DataMemberAttribute(Name="b")]
        private DocumentField m_Field;
        [DataMemberAttribute(Name="c")]
        private TransactionInfo m_TransactionInfo;

        /// <summary>
        /// The values are stored as given, and any of them may be null.
        /// </summary>
        public DocumentFieldEventArgs(MiteTiaSessionEventType type, DocumentInfo documentInfo, DocumentField field, TransactionInfo transactionInfo) : base(type) {
            m_DocumentInfo = documentInfo;
            m_Field = field;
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
        /// Gets the field of the event.
        /// </summary>
        public DocumentField Field {
            get {
                return m_Field;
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
            // A null field prints an empty name instead of throwing.
            return string.Format("{0}, field = {1}", base.ToString(), m_Field == null ? string.Empty : m_Field.Name);
        }
    }
}
