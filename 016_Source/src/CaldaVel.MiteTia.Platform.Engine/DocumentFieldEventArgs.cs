/*
 * Event data that pairs one document field with its owning engine document and the current
 * transaction, all set once in the constructor.
 */
using System;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;

namespace CaldaVel.MiteTia.Platform.Engine
{
    public class DocumentFieldEventArgs : EventArgs
    {
        private DocumentField m_Field;
        private Document m_Document;
        private TransactionInfo m_TransactionInfo;

        public DocumentFieldEventArgs(DocumentField field, Document document, TransactionInfo transactionInfo)
        {
            m_Field = field;
            m_Document = document;
            m_TransactionInfo = transactionInfo;
        }

        /// <summary>
        /// Getters only, so the three references cannot be replaced after construction.
        /// </summary>
        public DocumentField Field
        {
            get { return m_Field; }
        }

        public Document Document
        {
            get { return m_Document; }
        }

        public TransactionInfo TransactionInfo
        {
            get { return m_TransactionInfo; }
        }
    }
}
