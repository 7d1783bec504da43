using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    [DataContract(Name = "x", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK")]
    public class DocumentRegionCollection : ICollection, IDisposable
    {
        [DataMember(Name = "a")]
        private readonly List<DocumentRegion> m_Regions = new List<DocumentRegion>();

        public DocumentRegionCollection()
        {
        }

        public void Dispose()
        {
            // Disposes every region before clearing, so the collection can be reused empty
            // afterwards.
            m_Regions.ForEach(r => r.Dispose());
            m_Regions.Clear();
            GC.SuppressFinalize(this);
        }

        #region System.Collections.ICollection

        public IEnumerator GetEnumerator()
        {
            return m_Regions.GetEnumerator();
        }

        public int Count
        {
            get { return m_Regions.Count; }
        }

        public bool IsSynchronized
        {
            get { return ((ICollection)m_Regions).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)m_Regions).SyncRoot; }
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)m_Regions).CopyTo(array, index);
        }

        #endregion

        /// <summary>
        /// Returns a DocumentRegion by its index in the collection
        /// </summary>
        public DocumentRegion this[int index]
        {
            get { return m_Regions[index]; }
        }

        /// <summary>
        /// Returns a DocumentRegion by its id or its name; the id is checked first.
        /// </summary>
        public DocumentRegion this[string nameOrId]
        {
            get
            {
                // Two passes, so an id match beats an earlier name match. With region A named "x"
                // before region B with id "x", this["x"] returns B.
                return m_Regions.FirstOrDefault(r => r.Id == nameOrId) ?? m_Regions.FirstOrDefault(r => r.Name == nameOrId);
            }
        }

        /// <summary>
        /// Adds a document region; a region with the id of one already held replaces it.
        /// </summary>
        public void Add(DocumentRegion region)
        {
            // Rejected because lookups read Id and Name from every held region.
            if (region == null)
            {
                throw new MiteTiaException("Cannot add null region to DocumentRegionCollection");
            }

            // A region with the same Id is removed first, so the new one goes to the end of the
            // order.
            m_Regions.RemoveAll(r => r.Id == region.Id);
            m_Regions.Add(region);
        }
    }
}
