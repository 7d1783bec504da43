using System;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Class that carries platform transaction event related data.
    /// </summary>
    public class TransactionEventArgs : EventArgs
    {
        /// <summary>
        /// The transaction info is stored as passed, with no null check, and is read-only through
        /// the property.
        /// </summary>
        private TransactionInfo m_TransactionInfo;

        /// <summary>
        /// Class that constructs platform transaction event instance.
        /// Initializes with TransactionInfo provided.
        /// </summary>
        public TransactionEventArgs(TransactionInfo transactionInfo)
        {
            m_TransactionInfo = transactionInfo;
        }

        /// <summary>
        /// Get on this property to retrieve the transaction info.
        /// </summary>
        public TransactionInfo TransactionInfo
        {
            get { return m_TransactionInfo; }
        }
    }
}
