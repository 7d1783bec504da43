using System;
using System.Collections;

namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Represents a collection of lights collections.
    /// </summary>
    /// <remarks>The DocumentLightingCollection type is serializable.</remarks>
    [Serializable]
    public class DocumentLightingCollection : System.Collections.ICollection
    {
        /// <summary>
        /// Holds items untyped, so Add accepts null and duplicates; the indexer casts each item
        /// back on read.
        /// </summary>
        private System.Collections.ArrayList m_DocumentLightings = new System.Collections.ArrayList();

        /// <summary>
        /// Initializes a new instance of the <c>DocumentLightingCollection</c> class.
        /// </summary>
        public DocumentLightingCollection()
        {
        }

        /// <summary>
        /// Adds a light settings object to the collection.
        /// </summary>
        /// <param name="d">The light object to add to the collection.</param>
        public void Add(DocumentLighting d)
        {
            this.m_DocumentLightings.Add(d);
        }

        /// <summary>
        /// Removes a light settings object from the collection.
        /// </summary>
        /// <param name="d">The light object to remove from the collection.</param>
        public void Remove(DocumentLighting d)
        {
            // Removes only the first item that Equals the argument; an absent item is ignored
            // without error.
            this.m_DocumentLightings.Remove(d);
        }

        /// <summary>
        /// Gets the light settings object at a particular index.
        /// </summary>
        /// <param name="index">The index of the light settings to retrieve.</param>
        /// <returns>The light settings at the specified index.</returns>
        public DocumentLighting this[int index]
        {
            get
            {
                // An index outside 0 to Count - 1 throws ArgumentOutOfRangeException.
                return (DocumentLighting)this.m_DocumentLightings[index];
            }
        }

        /// <summary>
        /// Gets an enumerator for the collection.
        /// </summary>
        /// <returns>The enumerator for the collection.</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Adding or removing items while enumerating makes the enumerator throw on its next
            // move.
            return this.m_DocumentLightings.GetEnumerator();
        }

        /// <summary>
        /// Copies the collection to an array.
        /// </summary>
        /// <param name="array">The array to contain the copies of the collection.</param>
        /// <param name="index">The index in the collection to start copying values.</param>
        public void CopyTo(System.Array array, int index)
        {
            // Copies every item; index is the start position in the destination array.
            this.m_DocumentLightings.CopyTo(array, index);
        }

        /// <summary>
        /// Gets the number light settings in the collection.
        /// </summary>
        public int Count
        {
            get { return this.m_DocumentLightings.Count; }
        }

        /// <summary>
        /// Indicates if the collection is synchronized.
        /// </summary>
        public bool IsSynchronized
        {
            // Callers sharing the collection across threads must lock SyncRoot themselves.
            get { return false; }
        }

        /// <summary>
        /// Gets the root object of the collection.
        /// </summary>
        public object SyncRoot
        {
            get { return this.m_DocumentLightings.SyncRoot; }
        }
    }
}
