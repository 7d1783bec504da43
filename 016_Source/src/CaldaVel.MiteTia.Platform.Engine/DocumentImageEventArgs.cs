/*
 * Event data that pairs one document image with its owning engine document and the current
 * transaction, all set once in the constructor.
 */
using System;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;

namespace CaldaVel.MiteTia.Platform.Engine
{
    public class DocumentImageEventArgs : EventArgs
    {
        private DocumentImage m_Image;
        /// <summary>
        /// Written out in full, this is the same type as the Document alias that the constructor
        /// and property use.
        /// </summary>
        private CaldaVel.MiteTia.Platform.Engine.Data.Document m_Document;
        private TransactionInfo m_TransactionInfo;

        public DocumentImageEventArgs(DocumentImage image, Document document, TransactionInfo transactionInfo)
        {
            m_Image = image;
            m_Document = document;
            m_TransactionInfo = transactionInfo;
        }

        public DocumentImage Image
        {
            get { return m_Image; }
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
