/*
 * Stores a named value along with its type, kept as an assembly-qualified name string so that the
 * type can be serialized. The Type property resolves that string again on each read, and equality
 * and hashing use the name only.
 */
using System;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// A key/value pair of data specific to this document.
    /// </summary>
    [DataContract(Name = "q", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK")]
    public class DocumentProperty
    {
        [DataMember(Name = "a")]
        private string m_Name;

        [DataMember(Name = "b")]
        private string m_Type;

        [DataMember(Name = "c")]
        private object m_Value;

        public DocumentProperty(string name, System.Type type, object val)
        {
            m_Name = name;
            // The value's runtime type takes precedence. The type argument is used only when the
            // value is null.
            m_Type = (val != null) ? val.GetType().AssemblyQualifiedName : type.AssemblyQualifiedName;
            m_Value = val;
            m_Type = m_Type.Replace("4.0.0.0", "0.0.0.0");
        }

        public bool Equals(DocumentProperty o)
        {
            return Name == o.Name;
        }

        public override bool Equals(object o)
        {
            return o != null && o is DocumentProperty && Equals((DocumentProperty)o);
        }

        public override int GetHashCode()
        {
            return m_Name.GetHashCode();
        }

        public string Name
        {
            get { return m_Name; }
        }

        public System.Type Type
        {
            // Type.GetType returns null when the stored name can't be loaded.
            get { return System.Type.GetType(m_Type); }
        }

        public object Value
        {
            get { return m_Value; }
        }
    }

}
