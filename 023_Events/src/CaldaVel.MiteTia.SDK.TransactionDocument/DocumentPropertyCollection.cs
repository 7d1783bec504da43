using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// The names "r" and "a" are the serialized identifiers. Renaming them stops existing data from
    /// being read back.
    /// </summary>
    [DataContract(Name = "r", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK")]
    public class DocumentPropertyCollection : ICollection
    {
        [DataMember(Name = "a")]
        private readonly List<DocumentProperty> m_Properties = new List<DocumentProperty>();

        #region System.Collections.ICollection
        public IEnumerator GetEnumerator()
        {
            return m_Properties.GetEnumerator();
        }

        public int Count
        {
            get { return m_Properties.Count; }
        }

        public bool IsSynchronized
        {
            get { return ((ICollection)m_Properties).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)m_Properties).SyncRoot; }
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)m_Properties).CopyTo(array, index);
        }
        #endregion

        /// <summary>
        /// Gets a DocumentProperty by its zero-based index.
        /// </summary>
        /// <param name="index">Zero-based index of the property</param>
        /// <returns>DocumentProperty or null</returns>
        public DocumentProperty this[int index]
        {
            // The index must be in 0..Count-1, otherwise List throws.
            get { return m_Properties[index]; }
        }

        /// <summary>
        /// Gets a document property by its name.
        /// </summary>
        /// <param name="name">Document Property name</param>
        /// <returns>DocumentProperty or null</returns>
        public DocumentProperty this[string name]
        {
            get
            {
                // Ordinal, case-sensitive name match, returning null when absent. When every entry
                // came through Add, at most one property can match.
                return m_Properties.FirstOrDefault(property => property.Name == name);
            }
        }

        public DocumentPropertyCollection()
        {
        }

        /// <summary>
        /// Adds a document property to the collection.  If a property with the
        /// same name already exists, it is overwritten.
        /// </summary>
        /// <param name="property">Document Property name</param>
        public void Add(DocumentProperty property)
        {
            if (property == null)
            {
                throw new MiteTiaException("Cannot add null property to DocumentPropertyCollection");
            }

            // Replacing removes the old entry and appends the new one. A replaced property
            // therefore moves to the end, and the indexes of entries after its old position shift
            // down by one.
            m_Properties.RemoveAll(p => p.Name == property.Name);
            m_Properties.Add(property);
        }
    }
}
