namespace CaldaVel.EnterpriseServices {

    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a license action event
    /// </summary>
    [DataContract(Namespace = "http://services.idvendor.example/2012/03")]
    public sealed class LicenseActivity : IExtensibleDataObject {

        /// <summary>
        /// Initializes a new instance of this class
        /// </summary>
        public LicenseActivity() {
            // Defaults to the local time at construction. The DataContractSerializer does not run
            // constructors, so a deserialized instance takes its Date from the message instead.
            this.Date = DateTime.Now;
        }

        /// <summary>
        /// A value representing extended data
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ExtensionDataObject ExtensionData {
            // Keeps members this contract does not know, so they survive a deserialize and
            // serialize round trip.
            get;
            set;
        }

        /// <summary>
        /// The date in which the event occurred
        /// </summary>
        [DataMember]
        public DateTime Date {
            get;
            // Only this class or the serializer can set it; callers read it only.
            private set;
        }

        /// <summary>
        /// Description of what occurred
        /// </summary>
        [DataMember]
        public string Description {
            get;
            set;
        }

        /// <summary>
        /// IP that initiated the activity
        /// </summary>
        [DataMember]
        public string IpAddress {
            get;
            set;
        }

    } // LicenseActivity
} // CaldaVel.EnterpriseServices
