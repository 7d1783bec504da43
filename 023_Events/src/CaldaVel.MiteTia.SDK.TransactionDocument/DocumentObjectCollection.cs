using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    [DataContract(Name = "p", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK")]
    public class DocumentObjectCollection : ICollection
    {
        /// <summary>
        /// Serialized under member name "a".
        /// </summary>
        [DataMember(Name = "a")]
        private readonly List<DocumentObject> m_Objects = new List<DocumentObject>();

        public DocumentObjectCollection()
        {
        }

        #region System.Collections.ICollection
        public IEnumerator GetEnumerator()
        {
            return m_Objects.GetEnumerator();
        }

        public int Count
        {
            get { return m_Objects.Count; }
        }

        public bool IsSynchronized
        {
            get { return ((ICollection)m_Objects).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)m_Objects).SyncRoot; }
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)m_Objects).CopyTo(array, index);
        }
        #endregion

        /// <summary>
        /// Gets a document by it's index in the collection
        /// </summary>
        /// <param name="index">Zero-based index of the object in the collection</param>
        /// <returns>DocumentObject or null</returns>
        public DocumentObject this[int index]
        {
            get { return m_Objects[index]; }
        }

        /// <summary>
        /// Gets a document object by either its name or id.  If both are passed for the parameter, 
        /// the id is checked first.  Example: this["SampleName"]
        /// </summary>
        /// <param name="nameOrId">Document Object name or id</param>
        /// <returns>DocumentObject or null</returns>
        public DocumentObject this[string nameOrId]
        {
            get
            {
                // Single pass in insertion order: the first object whose id or name matches wins,
                // and null is returned when none does.
                return m_Objects.FirstOrDefault(o => 
                    o.Id == nameOrId || o.Name == nameOrId);
            }
        }

        /// <summary>
        /// Adds a document object to the collection.  If a document with the
        /// same ID already exists, it is overwritten.
        /// </summary>
        /// <param name="documentObject"></param>
        public void Add(DocumentObject documentObject)
        {
            // Rejected because lookups and Add read Id from every held object.
            if (documentObject == null)
            {
                throw new MiteTiaException("Cannot add null object to DocumentObjectCollection");
            }

            // Removes any object with the same Id, then appends, so a replaced object moves to the
            // end of the order.
            m_Objects.RemoveAll(o => o.Id == documentObject.Id);
            m_Objects.Add(documentObject);
        }
    }

}
