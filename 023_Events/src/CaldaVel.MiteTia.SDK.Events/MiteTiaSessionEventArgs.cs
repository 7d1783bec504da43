using System;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.Events {
    /// <summary>
    /// Represents the base class for all events that the platform raises on a session.
    /// </summary>
    [DataContractAttribute(Name = "aa", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(MiteTiaSessionEventType))]
    [KnownType(typeof(PlatformStatusEventArgs))]
    [KnownType(typeof(PlatformErrorEventArgs))]
    [KnownType(typeof(DocumentEventArgs))]
    [KnownType(typeof(DocumentAlertEventArgs))]
    [KnownType(typeof(DocumentFieldEventArgs))]
    [KnownType(typeof(DocumentImageEventArgs))]
    [KnownType(typeof(DocumentRegionEventArgs))]
    [KnownType(typeof(TransactionEventArgs))]
    [KnownType(typeof(ReaderStatusEventArgs))]
    [KnownType(typeof(ReaderKeyRequestEventArgs))]
    [KnownType(typeof(ReaderLightingChangedEventArgs))]
    public class MiteTiaSessionEventArgs {
        /// <summary>
        /// Every event args subclass must be listed as a KnownType on this class, or a serializer
        /// expecting the base type rejects it.
        /// </summary>
        [DataMemberAttribute(Name="a")]
        private MiteTiaSessionEventType m_EventType;

        public MiteTiaSessionEventArgs(MiteTiaSessionEventType type) {
            m_EventType = type;
        }

        /// <summary>
        /// Gets the type of the event.
        /// </summary>
        public MiteTiaSessionEventType EventType {
            get {
                return m_EventType;
            }
        }

        /// <summary>
        /// Returns the string representation of the object's properties.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString() {
            // Subclasses append their own parts after this text. EventType is a Flags enum, so a
            // combined value prints as a comma list. A value that has alias names may print under
            // any of them.
            return string.Format("event = {0}", m_EventType);
        }
    }
}
