/*
 * Event data that ties one authentication to the engine document it belongs to and to the current
 * transaction. All three are set once in the constructor and exposed read-only.
 */
using System;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;

namespace CaldaVel.MiteTia.Platform.Engine
{
    public class DocumentAuthenticationEventArgs : EventArgs
    {
        private DocumentAuthentication m_Authentication;
        private Document m_Document;
        private TransactionInfo m_TransactionInfo;

        public DocumentAuthenticationEventArgs(DocumentAuthentication authentication, Document document, TransactionInfo transactionInfo)
        {
            m_Authentication = authentication;
            m_Document = document;
            m_TransactionInfo = transactionInfo;
        }

        public DocumentAuthentication Authentication
        {
            get { return m_Authentication; }
        }

        /// <summary>
        /// Through the alias above, this is the engine-side Data.Document, not the SDK transaction
        /// document.
        /// </summary>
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
