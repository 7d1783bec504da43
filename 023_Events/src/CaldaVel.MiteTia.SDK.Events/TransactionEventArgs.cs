using System.Runtime.Serialization;
using System.ServiceModel;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.SDK.Events {
    /// <summary>
    /// Represents the base class for transaction events.
    /// </summary>	
    [DataContractAttribute(Name = "ao", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(TransactionInfo))]
    public class TransactionEventArgs : MiteTiaSessionEventArgs {
        [DataMemberAttribute(Name="a")]
        private TransactionInfo m_TransactionInfo;

        /// <summary>
        /// Stored as given; TransactionInfo may be null, which ToString tolerates.
        /// </summary>
        public TransactionEventArgs(MiteTiaSessionEventType type,TransactionInfo transactionInfo) : base(type) {
            m_TransactionInfo = transactionInfo;
        }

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
            // A null TransactionInfo prints as an empty transaction id, so logging an event
            // without a transaction does not throw.
            return string.Format("{0}, transaction = {1}", base.ToString(), 
                TransactionInfo==null?string.Empty:TransactionInfo.Id);
        }
    }
}
