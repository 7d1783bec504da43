using System;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// Identifies a transaction: the documents processed together since the last NewTransaction.
    /// </summary>
    [DataContract(Name = "s", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK")]
    public class TransactionInfo
    {
        /// <summary>
        /// Names a to d form the serialized contract, and the obsolete risk factor and passed flag
        /// still travel with it. Keep all four names as they are.
        /// </summary>
        [DataMember(Name = "a")]
        private string m_Id;
        [DataMember(Name = "b")]
        private DateTime m_Timestamp;
        [DataMember(Name = "c")]
        private float m_RiskFactor;
        [DataMember(Name = "d")]
        private bool m_Passed;

        public TransactionInfo(string id, DateTime timestamp, float riskFactor, bool passed)
        {
            m_Id = id;
            m_Timestamp = timestamp;
            m_RiskFactor = riskFactor;
            m_Passed = passed;
        }

        /// <summary>
        /// Gets the id of the transaction.
        /// </summary>
        public string Id
        {
            get { return m_Id; }
        }

        /// <summary>
        /// Gets the time the transaction began.
        /// </summary>
        public DateTime Timestamp
        {
            get { return m_Timestamp; }
        }

        /// <summary>
        /// Obsolete with the error flag, so any code that reads it fails to compile. The field
        /// behind it is still serialized.
        /// </summary>
        [Obsolete("This property has been deprecated and will be removed in a future version of MiteTia.", true)]
        public float RiskFactor
        {
            get { return m_RiskFactor; }
        }

        [Obsolete("This property has been deprecated. The Result property of DocumentInfo should be used in its place.", true)]
        public bool Passed
        {
            get { return m_Passed; }
        }

        /// <summary>
        /// Returns the id of the transaction.
        /// </summary>
        public override string ToString()
        {
            // Never returns null: a transaction without an id prints as an empty string.
            return m_Id ?? string.Empty;
        }
    }
}
