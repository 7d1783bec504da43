using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
    /// <summary>
    /// Represents a collection of Document.Document objects.
    /// </summary>
	[DataContractAttribute(Name = "f", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
    public class DocumentCollection : ICollection, IDisposable
    {
		[DataMemberAttribute(Name = "a")]
		private readonly List<Document> m_Documents = new List<Document>();

        /// <summary>
        /// Initializes a new instance of the DocumentCollection class.
        /// </summary>
        public DocumentCollection() { 
        }
       
        /// <summary>
        /// Releases the memory of the object.
        /// </summary>
        ~DocumentCollection() { }

        /// <summary>
        /// Releases all resources that are being used by the document collection object.
        /// </summary>
        public void Dispose() {
            // It is recommended that the GC.SuppressFinalize method be called on
            // the finalizer and any method that releases resources which are
            // referenced by the finalizer.						
            Dispose(true);														
            // Disposal has already run, so the empty finalizer is taken off the finalization
            // queue.
            GC.SuppressFinalize(this);											
        }

		/// <summary>
        /// Returns an enumerator to use to iterate over the document collection.
        /// </summary>
		public IEnumerator GetEnumerator() {
			// Enumerates the live list; adding or disposing during enumeration makes the List
			// enumerator throw InvalidOperationException.
			return m_Documents.GetEnumerator();
		}

        /// <summary>
        /// Gets the number of documents in the document collection.
        /// </summary>
		public int Count {
			get { 
				return m_Documents.Count; 
			}
		}

        /// <summary>
        /// Gets a value indicating whether access to the DocumentCollection instance is synchronized.
        /// </summary>
		public bool IsSynchronized {
			get { 
				return ((ICollection)m_Documents).IsSynchronized; 
			}
		}

        /// <summary>
        /// Gets an object that can be used to synchronize access to the DocumentCollection instance.
        /// </summary>
		public object SyncRoot {
			get {
				return ((ICollection)m_Documents).SyncRoot; 
			}
		}

        /// <summary>
        /// Copies the elements of the DocumentCollection instance to an array, starting at the specified index.
        /// </summary>
		public void CopyTo(Array array, int index) {
			((ICollection)m_Documents).CopyTo(array, index);
		}

        /// <summary>
        /// Adds a document to the collection.
        /// </summary>
        /// <param name="doc">The document to be added.</param>
		public void Add(Document doc) {
			// Null and duplicate documents are accepted as given; Dispose later calls Dispose on
			// every entry.
			m_Documents.Add(doc);
		}

		/// <summary>
        /// Gets the Document.Document at the specified index.
        /// </summary>
        /// <param name="index">The location of the Document.Document to be accessed.</param>
		public Document this[int index] {
			get { 
                return m_Documents[index]; 
            }
		}

        /// <summary>
        /// The disposing flag is ignored, and this is reached only from the public Dispose, never
        /// from the finalizer.
        /// </summary>
        private void Dispose(bool disposing) {
			m_Documents.ForEach(d => d.Dispose());
			m_Documents.Clear();
		}
    }
}
