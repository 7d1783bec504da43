using System;
using System.Collections;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.TransactionDocument {
    /// <summary>
    /// Represents an alert associated with a document.
    /// </summary>
    [DataContractAttribute(Name = "c", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(AuthenticationResult))]
    public class DocumentAlert : DocumentObject, IDisposable {
        [DataMemberAttribute(Name = "a")]
        private string m_DisplayName;
        [DataMemberAttribute(Name = "b")]
        private string m_DisplayDescription;
        [DataMemberAttribute(Name = "c")]
        private string m_DisplayInformation;
        [DataMemberAttribute(Name = "d")]
        private string m_DisplayActions;
        [DataMemberAttribute(Name = "f")]
        private float m_RiskFactor;
        [DataMemberAttribute(Name = "g")]
        private string m_Disposition;
        /// <summary>
        /// Not serialized; rebuilt lazily from the references on first read of DocumentElement, so
        /// a deserialized alert computes it again.
        /// </summary>
        [IgnoreDataMember]
        private DocumentElement m_DocumentElement;
        /// <summary>
        /// The initializer applies only on construction, where the constructor overwrites it
        /// anyway. Data contract deserialization runs neither constructors nor field initializers,
        /// so a payload without member e leaves the enum's default value.
        /// </summary>
        [DataMemberAttribute(Name = "e")]
        private AuthenticationResult m_Result = AuthenticationResult.Skipped;

        /// <summary>
        /// Initializes a new instance of the DocumentAlert class.
        /// </summary>
        public DocumentAlert(
              string id,
              string name,
              string displayName,
              string displayDescription,
              string displayInformation,
              string displayActions,
              string disposition,
              AuthenticationResult result,
              float riskFactor,
              ArrayList references) :
            base(id, name, references) {

            m_DisplayName = displayName;
            m_DisplayDescription = displayDescription;
            m_DisplayInformation = displayInformation;
            m_DisplayActions = displayActions;
            m_Disposition = disposition;
            m_Result = result;
            m_RiskFactor = riskFactor;
        }

        /// <summary>
        /// Releases all resources that are being used by the document alert object.
        /// </summary>
        public void Dispose() {
            // Nothing is released here; the method only suppresses finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The constructor does not set the owning document, so it stays unset until this is
        /// called.
        /// </summary>
        internal void Initialize(Document document) {
            this.Document = document;
        }

        /// <summary>
        /// With error set to true, any use fails to compile; the property remains so callers get
        /// this message.
        /// </summary>
        [Obsolete("This property has been deprecated.  The Name property should be used in its place.", true)]
        public string Type {
            get {
                return Name;
            }
        }

        /// <summary>
        /// Gets the display name of the document alert.
        /// </summary>
        public string DisplayName {
            get {
                return m_DisplayName;
            }
        }

        /// <summary>
        /// Gets the display description of the document alert.
        /// </summary>
        public string Description {
            get {
                return m_DisplayDescription;
            }
        }

        /// <summary>
        /// Gets the display information of the document alert.
        /// </summary>
        public string Information {
            get {
                return m_DisplayInformation;
            }
        }

        /// <summary>
        /// Gets the display actions of the document alert.
        /// </summary>
        public string Actions {
            get {
                return m_DisplayActions;
            }
        }

        /// <summary>
        /// Gets the disposition of the document alert.
        /// </summary>
        public string Disposition {
            get {
                return m_Disposition;
            }
        }

        /// <summary>
        /// Any result other than Failed, including Skipped, counts as passed.
        /// </summary>
        [Obsolete("This property has been deprecated. The Result property should be used in its place.", true)]
        public bool Passed {
            get {
                return Result != AuthenticationResult.Failed;
            }
        }

        /// <summary>
        /// Gets the authentication result of the document alert.
        /// </summary>
        public AuthenticationResult Result {
            get {
                return m_Result;
            }
        }

        /// <summary>
        /// The value is still carried in data member f even though reading this property is a
        /// compile error.
        /// </summary>
        [Obsolete("This property has been deprecated and will be removed in a future version of MiteTia.", true)]
        public float RiskFactor {
            get {
                return m_RiskFactor;
            }
        }

        /// <summary>
        /// Gets the document element of the region referenced by the document alert.
        /// </summary>
        public DocumentElement DocumentElement {
            get {
                // Takes the element of the first referenced DocumentRegion and caches it. With no
                // region reference nothing is cached, the lookup repeats on every read, and null
                // is returned.
                if (m_DocumentElement == default(DocumentElement)) {
                    DocumentObjectCollection docObjs = this.GetReferences(typeof(DocumentRegion));
                    if (docObjs.Count > 0) {
                        DocumentRegion region = (DocumentRegion)docObjs[0];
                        m_DocumentElement = region.DocumentElement;
                    }
                }
                return m_DocumentElement;
            }
        }
    }
}
