using System;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// A document type of the document library: what a document was classified as.
    /// </summary>
    [DataContract(Name = "u", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK")]
    [KnownType(typeof(DocumentClass))]
    [KnownType(typeof(IssuerType))]
    public class DocumentType : DocumentObject
    {
        /// <summary>
        /// Member names "a" to "l" are the serialized form; keep them stable.
        /// </summary>
        [DataMember(Name = "a")]
        private string m_Guid;
        [DataMember(Name = "b")]
        private DocumentClass m_Class;
        [DataMember(Name = "c")]
        private string m_ClassCode;
        [DataMember(Name = "d")]
        private string m_ClassName;
        [DataMember(Name = "e")]
        private string m_IssuerCode;
        [DataMember(Name = "f")]
        private string m_IssuerName;
        [DataMember(Name = "g")]
        private string m_Issue;
        [DataMember(Name = "h")]
        private string m_TypeOfIssue;
        [DataMember(Name = "i")]
        private string m_KeesingCode;
        [DataMember(Name = "j")]
        private bool m_IsGenericType;
        [DataMember(Name = "k")]
        private string m_CountryCode;
        [DataMember(Name = "l")]
        private IssuerType m_IssuerType;

        /// <summary>
        /// Passes null references, so GetReferences on a document type always returns an empty
        /// collection. A reference walk that reaches a type stops there.
        /// </summary>
        public DocumentType(string id, string guid, string name, DocumentClass documentClass, string classCode, string className,
            string issuerCode, string issuerName, string issue, string typeOfIssue, string keesingCode, bool isGenericType,
            string countryCode, IssuerType issuerType)
            : base(id, name, null)
        {
            // Stored as given; no value is checked or converted here.
            m_Guid = guid;
            m_Class = documentClass;
            m_ClassCode = classCode;
            m_ClassName = className;
            m_IssuerCode = issuerCode;
            m_IssuerName = issuerName;
            m_Issue = issue;
            m_TypeOfIssue = typeOfIssue;
            m_KeesingCode = keesingCode;
            m_IsGenericType = isGenericType;
            m_CountryCode = countryCode;
            m_IssuerType = issuerType;
        }

        /// <summary>
        /// Gets the library id (a GUID in registry format) of the document type.
        /// </summary>
        public string Guid
        {
            get { return m_Guid; }
        }

        public DocumentClass Class
        {
            get { return m_Class; }
        }

        public string ClassCode
        {
            get { return m_ClassCode; }
        }

        public string ClassName
        {
            get { return m_ClassName; }
        }

        public string IssuerCode
        {
            get { return m_IssuerCode; }
        }

        public string IssuerName
        {
            get { return m_IssuerName; }
        }

        public string Issue
        {
            get { return m_Issue; }
        }

        public string TypeOfIssue
        {
            get { return m_TypeOfIssue; }
        }

        public string KeesingCode
        {
            get { return m_KeesingCode; }
        }

        public bool IsGenericType
        {
            get { return m_IsGenericType; }
        }

        public string CountryCode
        {
            get { return m_CountryCode; }
        }

        public IssuerType IssuerType
        {
            get { return m_IssuerType; }
        }

        /// <summary>
        /// Returns the name given to the constructor, which may be null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
