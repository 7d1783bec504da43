using System;
using CaldaVel.MiteTia.Common;
using Document = CaldaVel.MiteTia.Platform.Engine.Data.Document;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Class that carries platform document event related data.
    /// </summary>
    public class DocumentEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are stored as given, null included; the class offers no way to change them
        /// after construction.
        /// </summary>
        private Document m_Document;
        private TransactionInfo m_TransactionInfo;

        /// <summary>
        /// Class that constructs Platform document event instance.
        /// Initializes Document and TransactionInfo with values provided.
        /// </summary>
        public DocumentEventArgs(Document document, TransactionInfo transactionInfo)
        {
            m_Document = document;
            m_TransactionInfo = transactionInfo;
        }

        /// <summary>
        /// Get on this property to retrieve document.
        /// </summary>
        public Document Document
        {
            // Returns the same instance that was passed in, not a copy.
            get { return m_Document; }
        }

        /// <summary>
        /// Get on this property to retrieve document transaction info.
        /// </summary>
        public TransactionInfo TransactionInfo
        {
            get { return m_TransactionInfo; }
        }
    }
}
