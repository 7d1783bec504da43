/*
 * Event data that pairs one document region with its owning engine document and the current
 * transaction.
 */
using System;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;

namespace CaldaVel.MiteTia.Platform.Engine
{
    public class DocumentRegionEventArgs : EventArgs
    {
        private DocumentRegion m_Region;
        private Document m_Document;
        private TransactionInfo m_TransactionInfo;

        public DocumentRegionEventArgs(DocumentRegion region, Document document, TransactionInfo transactionInfo)
        {
            m_Region = region;
            m_Document = document;
            m_TransactionInfo = transactionInfo;
        }

        /// <summary>
        /// Read-only accessors over the constructor arguments. Nothing is validated, so any of the
        /// three may be null if the raiser passed null.
        /// </summary>
        public DocumentRegion Region
        {
            get { return m_Region; }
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
