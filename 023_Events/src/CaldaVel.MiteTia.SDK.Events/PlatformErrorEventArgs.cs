using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.Events {
    /// <summary>
    /// Represents the event raised when the platform reports an error.
    /// </summary>
    [DataContractAttribute(Name = "ai", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    public class PlatformErrorEventArgs : MiteTiaSessionEventArgs {
        [DataMemberAttribute(Name="a")]
        private string m_Message;
        [DataMemberAttribute(Name="b")]
        private string m_Details;
        /// <summary>
        /// Not sent on the wire. It is rebuilt from the message and details on first read.
        /// </summary>
        [IgnoreDataMember]
        private MiteTiaException m_ErrorInfo;

        public PlatformErrorEventArgs(MiteTiaSessionEventType type, string message, string details) : base(type) {
            // Null becomes empty here. Deserialization skips this constructor, so data from a peer
            // may still leave these null.
            m_Message = message ?? string.Empty;
            m_Details = details ?? string.Empty;
        }

        /// <summary>
        /// Gets the platform error; its <c>Data["Details"]</c> holds the platform's description of the cause.
        /// </summary>
        public MiteTiaException ErrorInfo {
            get {
                // Built once and cached. Every read returns the same exception, so entries added
                // to its Data stay.
                if (m_ErrorInfo == null) {
                    m_ErrorInfo = new MiteTiaException(m_Message);
                    m_ErrorInfo.Data["Details"] = m_Details;
                }
                return m_ErrorInfo;
            }
        }

        /// <summary>
        /// Returns the string representation of the object's properties.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString() {
            return string.Format("{0}, error = {1}", base.ToString(), m_Message);
        }
    }
}
