using System;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// A transaction with the documents processed in it.
    /// </summary>
    [DataContract(Name = "t", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(TransactionInfo))]
    [KnownType(typeof(DocumentCollection))]
    public class Transaction : IDisposable
    {
        /// <summary>
        /// The one-letter member names are the serialized contract; renaming them stops existing
        /// payloads from mapping onto these fields.
        /// </summary>
        [DataMember(Name = "a")]
        private TransactionInfo m_TransactionInfo;
        [DataMember(Name = "b")]
        private DocumentCollection m_Documents = new DocumentCollection();

        public Transaction(TransactionInfo transactionInfo)
        {
            m_TransactionInfo = transactionInfo;
        }

        /// <summary>
        /// Gets the id and time of the transaction.
        /// </summary>
        public TransactionInfo TransactionInfo
        {
            get { return m_TransactionInfo; }
        }

        /// <summary>
        /// Gets the documents of the transaction.
        /// </summary>
        public DocumentCollection Documents
        {
            get { return m_Documents; }
        }

        /// <summary>
        /// A second Dispose does nothing, because the collection is released once and the field set
        /// to null. Documents returns null after that.
        /// </summary>
        public void Dispose()
        {
            if (m_Documents != null)
            {
                m_Documents.Dispose();
                m_Documents = null;
            }
            GC.SuppressFinalize(this);
        }

        internal void Initialize()
        {
            // Documents are initialized in collection order. This must not run after Dispose,
            // since the collection is null by then.
            foreach (Document document in m_Documents)
            {
                document.Initialize();
            }
        }
    }
}
