using System;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// Represents the classification details of a transaction document.
    /// </summary>
    [DataContractAttribute(Name = "n", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    public class ClassificationDetails : IDisposable
    {
        [DataMemberAttribute(Name = "a")]
        private DocumentType m_DocumentTypeFront;
        [DataMemberAttribute(Name = "b")]
        private DocumentType m_DocumentTypeBack;

        /// <summary>
        /// Both sides stay null until set, so callers must check each document type before use.
        /// </summary>
        public ClassificationDetails()
        {
            // Initialize to null;
            m_DocumentTypeFront = null;
            m_DocumentTypeBack = null;
        }

        public ClassificationDetails(DocumentType front, DocumentType back)
        {
            m_DocumentTypeFront = front;
            m_DocumentTypeBack = back;
        }

        /// <summary>
        /// Gets the details for the front of the document.
        /// </summary>
        public DocumentType FrontDocumentType
        {
            get
            {
                return m_DocumentTypeFront;
            }
            set
            {
                m_DocumentTypeFront = value;
            }
        }

        /// <summary>
        /// Gets the details for the back of the document.
        /// </summary>
        public DocumentType BackDocumentType
        {
            get
            {
                return m_DocumentTypeBack;
            }
            set
            {
                m_DocumentTypeBack = value;
            }
        }

        /// <summary>
        /// Only the references are dropped; the DocumentType objects are not disposed, and the
        /// setters still work afterwards.
        /// </summary>
        public void Dispose()
        {
            // Set to null;
            m_DocumentTypeFront = null;
            m_DocumentTypeBack = null;

            // This class declares no finalizer, so the call has no effect unless a derived class
            // adds one.
            GC.SuppressFinalize(this);
        }
    }

}
