/*
 * Defines the base for items inside a document: each has an id, a name and a list of referenced
 * ids. A reference is resolved by asking the attached Document for the object with that id, so
 * references resolve to nothing until Document is set. GetReferences returns the direct references
 * that resolve, and the typed overloads walk the reference graph depth-first to collect objects of
 * one exact type. Equality and hashing use only the Id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// An object associated with the document.  A document can have child objects that resolve
    /// who its parent is.
    /// </summary>
    [DataContract(Name = "o", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK")]
    public abstract class DocumentObject
    {
        [DataMember(Name = "a")]
        private string m_Id;
        [DataMember(Name = "b")]
        private string m_Name;
        [DataMember(Name = "c")]
        private List<string> m_References;
        [IgnoreDataMember]
        private Document m_Document;

        public DocumentObject(string id, string name, ArrayList references)
        {
            m_Id = id;
            m_Name = name;

            // A null list leaves m_References null, so every lookup returns empty. The foreach
            // casts each element to string.
            if (references != null)
            {
                m_References = new List<string>();

                foreach (string reference in references)
                {
                    m_References.Add(reference);
                }
            }
        }

        /// <summary>
        /// Find a document object associated with this object.  For a full API reference see
        /// TransactionDocument/DocumentObject/GetReferences()
        /// </summary>
        /// <returns></returns>
        public DocumentObjectCollection GetReferences()
        {
            DocumentObjectCollection references = new DocumentObjectCollection();

            if (m_References != null)
            {
                for (int i = 0; i < m_References.Count; i++)
                {
                    // Ids that don't resolve are skipped. The collection's Add replaces an entry
                    // with the same Id, so repeated ids give one result.
                    DocumentObject o = ResolveReference(i);
                    if (o != null)
                    {
                        references.Add(o);
                    }
                }
            }

            return references;
        }

        /// <summary>
        /// Find a document object associated with this object.  For a full API reference see
        /// TransactionDocument/DocumentObject/GetReferences(Type)
        /// </summary>
        /// <param name="type">The type of object you are looking for</param>
        /// <returns></returns>
        public DocumentObjectCollection GetReferences(System.Type type)
        {
            DocumentObjectCollection references = new DocumentObjectCollection();

            // A null type, including a type name that Type.GetType can't find, yields an empty
            // collection.
            if (type == null)
            {
                return references;
            }

            FindReferences(references, type);

            return references;
        }

        /// <summary>
        /// Find a document object associated with this object.  For a full API reference see
        /// TransactionDocument/DocumentObject/GetReferences(string)
        /// </summary>
        /// <param name="typeName">The type of object you are looking for</param>
        /// <returns></returns>
        public DocumentObjectCollection GetReferencesByTypeName(string typeName)
        {
            System.Type type = System.Type.GetType(typeName);

            return GetReferences(type);
        }

        /// <summary>
        /// Equality depends on Id alone, which the path check in FindReferences relies on.
        /// </summary>
        public bool Equals(DocumentObject o)
        {
            return Id == o.Id;
        }

        public override bool Equals(object o)
        {
            return o != null && o is DocumentObject && Equals((DocumentObject)o);
        }

        public override int GetHashCode()
        {
            return m_Id.GetHashCode();
        }

        public string Id
        {
            get { return m_Id; }
        }

        public string Name
        {
            get { return m_Name; }
        }

        internal Document Document
        {
            get { return m_Document; }
            set { m_Document = value; }
        }

        internal void FindReferences(DocumentObjectCollection references, System.Type type)
        {
            FindReferences(references, type, new List<DocumentObject>());
        }

        private void FindReferences(DocumentObjectCollection references, System.Type type, List<DocumentObject> path)
        {
            if (m_References != null)
            {
                // path holds only the objects on the current recursion chain, not every object
                // visited.
                path.Add(this);
                for (int i = 0; i < m_References.Count; i++)
                {
                    DocumentObject o = ResolveReference(i);
                    // The match is on the exact runtime type, so subclasses of the requested type
                    // are not collected.
                    if (o != null && type.Equals(o.GetType()))
                    {
                        references.Add(o);
                    }
                }

                for (int i = 0; i < m_References.Count; i++)
                {
                    DocumentObject o = ResolveReference(i);
                    // The path check stops cycles. For example, if A refers to B and B refers back
                    // to A, the walk from B does not re-enter A. If A refers to B and C and B
                    // refers to C, then C is reached twice, and Add keeps one copy.
                    if (o != null && !path.Contains(o))
                    {
                        o.FindReferences(references, type, path); 
                    }
                }
                // Popping this object lets it be visited again through a different branch.
                path.RemoveAt(path.Count - 1);
            }
        }

        private DocumentObject ResolveReference(int index)
        {
            // The result is null when no Document is attached or the stored id is null.
            if (m_References != null && m_Document != null)
            {
                string id = m_References[index];
                if (id != null)
                {
                    return m_Document.GetDocumentObject(id);
                }
            }

            return null;
        }
    }

}
