using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// The contract name "l" and the member name "a" are the serialized identifiers. Renaming them
    /// stops data written under the current names from being read back.
    /// </summary>
    [DataContract(Name = "l", Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK")]
    public class DocumentImageCollection : ICollection, IDisposable
    {
        [DataMember(Name = "a")]
        private readonly List<DocumentImage> m_Images = new List<DocumentImage>();

        public DocumentImageCollection()
        {
        }

        ~DocumentImageCollection()
        {
        }

        /// <summary>
        /// Disposes every contained image and empties the list, so Count is 0 afterwards.
        /// GC.SuppressFinalize stops the finalizer from running for this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region System.Collections.ICollection

        public IEnumerator GetEnumerator()
        {
            return m_Images.GetEnumerator();
        }

        public int Count
        {
            get { return m_Images.Count; }
        }

        public bool IsSynchronized
        {
            get { return ((ICollection)m_Images).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)m_Images).SyncRoot; }
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)m_Images).CopyTo(array, index);
        }

        #endregion

        /// <summary>
        /// Returns a DocumentImage by its index in the collection
        /// </summary>
        /// <param name="index">Zero-based index of the object</param>
        /// <returns>DocumentImage or null</returns>
        public DocumentImage this[int index]
        {
            // The index must be in 0..Count-1, otherwise List throws.
            get { return m_Images[index]; }
        }

        /// <summary>
        /// Returns a DocumentImage by its lighting condition or its id.  If both lighting condition and id
        /// are passed, the id is checked first.  Example: document["Coaxial"].  Example document["AD0028"]
        /// </summary>
        /// <param name="lightingOrId"></param>
        /// <returns></returns>
        public DocumentImage this[string lightingOrId]
        {
            get
            {
                // Images are tried in insertion order and the first hit is returned, or null when
                // none matches. For each image, Id is compared before Lighting, and Id uses ==,
                // which is ordinal and case-sensitive.
                return m_Images.FirstOrDefault(image =>
                    image.Id == lightingOrId || image.Lighting.Equals(lightingOrId));
            }
        }

        /// <summary>
        /// Returns a DocumentImage by its DocumentSide and lighting condition.  Example: document[DocumentSide.Front, "Coaxial"]
        /// </summary>
        /// <param name="side"></param>
        /// <param name="lighting"></param>
        /// <returns></returns>
        public DocumentImage this[DocumentSide side, string lighting]
        {
            get
            {
                return m_Images.FirstOrDefault(image =>
                    image.Side == side && image.Lighting.Equals(lighting));
            }
        }

        /// <summary>
        /// Adds a document image to the collection.  Multiple images with the same 
        /// id are not supported.  Checks for duplicated images and only adds the image
        /// if the image is not a duplicate.
        /// </summary>
        /// <param name="image">The image to add</param>
        public void Add(DocumentImage image)
        {
            if (image == null)
            {
                throw new MiteTiaException("Cannot add null image to DocumentImageCollection");
            }

            // An image whose Id is already present is dropped without an error, and the one added
            // first stays.
            if (!m_Images.Any(i => i.Id == image.Id))
            {
                m_Images.Add(image);
            }
        }

        /// <summary>
        /// Disposes the objects contained in the collection.
        /// </summary>
        /// <param name="disposing">True if disposing, false otherwise</param>
        private void Dispose(bool disposing)
        {
            // Each image is disposed before the list is cleared, so no image loses its last
            // reference here while still undisposed.
            m_Images.ForEach(d => { d.Dispose(); });
            m_Images.Clear();
        }

    }
}
