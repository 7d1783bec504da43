using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.Events {
    /// <summary>
    /// Represents the event raised when the platform state changes.
    /// </summary>
    [DataContractAttribute(Name = "ah", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(PlatformState))]
    public class PlatformStatusEventArgs : MiteTiaSessionEventArgs {
        /// <summary>
        /// "a" and "b" are the wire names. Renaming one breaks exchange with peers using the old
        /// contract.
        /// </summary>
        [DataMemberAttribute(Name="a")]
        private PlatformState m_OldPlatformStatus;
        [DataMemberAttribute(Name="b")]
        private PlatformState m_NewPlatformStatus;

        /// <summary>
        /// Argument order is old, then new. Swapping them reverses the transition that ToString and
        /// the two properties report.
        /// </summary>
        public PlatformStatusEventArgs(MiteTiaSessionEventType type, PlatformState oldPlatformStatus, PlatformState newPlatformStatus) : base(type) {
            m_OldPlatformStatus = oldPlatformStatus;
            m_NewPlatformStatus = newPlatformStatus;
        }

        /// <summary>
        /// Gets the state the platform left.
        /// </summary>
        public PlatformState OldPlatformStatus {
            get {
                return m_OldPlatformStatus;
            }
        }

        /// <summary>
        /// Gets the state the platform entered.
        /// </summary>
        public PlatformState NewPlatformStatus {
            get {
                return m_NewPlatformStatus;
            }
        }

        /// <summary>
        /// Returns the string representation of the object's properties.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString() {
            // Example: "event = PlatformStatusChanged, status = <old> -> <new>". The arrow always
            // runs from OldPlatformStatus to NewPlatformStatus.
            return string.Format("{0}, status = {1} -> {2}", base.ToString(), m_OldPlatformStatus, m_NewPlatformStatus);
        }
    }
}
