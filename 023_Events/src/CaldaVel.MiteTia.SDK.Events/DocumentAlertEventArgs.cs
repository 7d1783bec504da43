using System.Runtime.Serialization;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.SDK.Events {
    /// <summary>
    /// Represents the event raised when an alert is added to the alerts of the current document.
    /// </summary>
    [DataContractAttribute(Name = "ak", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(DocumentInfo))]
    [KnownType(typeof(DocumentAlert))]
    [KnownType(typeof(TransactionInfo))]
    public class DocumentAlertEventArgs : MiteTiaSessionEventArgs {
        /// <summary>
        /// The data-member names a, b and c and the contract name ak are what go on the wire.
        /// Renaming them breaks exchange with peers that use this contract.
        /// </summary>
        [DataMemberAttribute(Name="a")]
        private DocumentInfo m_DocumentInfo;
        [DataMemberAttribute(Name="b")]
        private DocumentAlert m_Alert;
        [DataMemberAttribute(Name="c")]
        private TransactionInfo m_TransactionInfo;

        /// <summary>
        /// The values are stored as given, and any of them may be null.
        /// </summary>
        public DocumentAlertEventArgs(MiteTiaSessionEventType type, DocumentInfo documentInfo, DocumentAlert alert, TransactionInfo transactionInfo) : base(type) {
            m_DocumentInfo = documentInfo;
            m_Alert = alert;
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
        /// Gets the alert of the event.
        /// </summary>
        public DocumentAlert Alert {
            get {
                return m_Alert;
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
            // A null alert prints an empty name instead of throwing.
            return string.Format("{0}, alert = {1}", base.ToString(), m_Alert == null ? string.Empty : m_Alert.Name);
        }
    }
}
