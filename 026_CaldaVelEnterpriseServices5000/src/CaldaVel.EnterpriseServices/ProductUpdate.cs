namespace CaldaVel.EnterpriseServices {

    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Type that represents product update information
    /// </summary>
    [DataContract(Namespace = "http://services.idvendor.example/2012/03")]
    public class ProductUpdate : IExtensibleDataObject {
        
        /// <summary>
        /// Initializes a new instance of this class
        /// </summary>
        internal ProductUpdate() { }
        
        /// <summary>
        /// Extension data
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ExtensionDataObject ExtensionData {
            // Holds members unknown to this contract so they are not lost on a round trip.
            get;
            set;
        }

        /// <summary>
        /// Description of the update
        /// </summary>
        [DataMember]
        public string Description {
            get;
            internal set;
        }

        /// <summary>
        /// Value indicating whether or not the version is considered beta
        /// </summary>
        [DataMember]
        public bool IsBeta {
            get;
            internal set;
        }

        /// <summary>
        /// Date when the version was released
        /// </summary>
        [DataMember]
        public DateTime ReleaseDate {
            get;
            internal set;
        }

        /// <summary>
        /// The version number
        /// </summary>
        [DataMember]
        public Version Version {
            // Null when the message carries no version, and also when no update was found.
            get;
            internal set;
        }
    }
}
