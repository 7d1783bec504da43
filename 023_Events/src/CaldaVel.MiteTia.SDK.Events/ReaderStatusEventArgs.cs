using System.Runtime.Serialization;
using System.ServiceModel;

namespace CaldaVel.MiteTia.SDK.Events {
    /// <summary>
    /// Represents the base class for all events that are raised from a reader communicator reader status change.
    /// </summary>	
    [DataContractAttribute(Name = "af", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(ReaderStatus))]
    public class ReaderStatusEventArgs : MiteTiaSessionEventArgs {
        [DataMemberAttribute(Name="a")]
        private ReaderStatus m_Status;
        [DataMemberAttribute(Name="b")]
        private ReaderInfo m_Info;

        /// <summary>
        /// Status and info are stored as given with no null checks; ToString copes with a null
        /// info.
        /// </summary>
        public ReaderStatusEventArgs(MiteTiaSessionEventType type,ReaderStatus status,ReaderInfo info) : base(type) {
            m_Status = status;
            m_Info = info;
        }

        public ReaderStatus ReaderStatus {
            get {
                return m_Status;
            }
        }

        public ReaderInfo ReaderInfo {
            get {
                return m_Info;
            }
        }

        /// <summary>
        /// Returns the string representation of the object's properties.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString() {
            // A null ReaderInfo prints as an empty device name instead of throwing, so the event
            // can still be logged.
            return string.Format("{0}, device = {1}, status = {2}", base.ToString(),
                this.ReaderInfo==null?string.Empty:this.ReaderInfo.DeviceName,this.ReaderStatus);
        }
    }
}
