using System;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.Events {
    /// <summary>
    /// Represents the base class for all events that are raised from a reader key entry object.
    /// </summary>
    [DataContractAttribute(Name = "ad", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    public class ReaderKeyRequestEventArgs : MiteTiaSessionEventArgs {
        [DataMemberAttribute(Name="a")] private string m_UncorrectedKey;

        public ReaderKeyRequestEventArgs(MiteTiaSessionEventType type,string uncorrectedKey) : base(type) {
            // A null key is stored as an empty string, so UncorrectedKey never returns null for
            // instances built by this constructor.
            m_UncorrectedKey = (uncorrectedKey!=null)?uncorrectedKey:String.Empty;
        }

        public string UncorrectedKey {
            get {
                return m_UncorrectedKey;
            }
        }

        /// <summary>
        /// Returns the string representation of the object's properties.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString() {
            // Only the base text is formatted; the key itself is never included in the string.
            return String.Format("{0}",base.ToString());
        }
    }
}
