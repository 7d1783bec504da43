/*
 * Holds a document's fields in a serialized list, exposed through ICollection with lookup by
 * position or by Id or Name; Dispose disposes each field before clearing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;

namespace CaldaVel.MiteTia.SDK.TransactionDocument {
    /// <summary>
    /// Represents container for document fields.
    /// </summary>
    [DataContractAttribute(Name = "i", Namespace = "http://schemas.idvendor.example/2011/03/MiteTia/SDK")]
	public class DocumentFieldCollection : ICollection, IDisposable {
		[DataMemberAttribute(Name = "a")]
        private readonly List<DocumentField> m_Fields = new List<DocumentField>();

        public void Dispose() {
			m_Fields.ForEach(d => d.Dispose());
			m_Fields.Clear();
            GC.SuppressFinalize(this);
        }

		public IEnumerator GetEnumerator() {
			return m_Fields.GetEnumerator();
		}

		public int Count {
			get { 
				return m_Fields.Count; 
			}
		}

		public bool IsSynchronized {
			get { 
				return ((ICollection)m_Fields).IsSynchronized; 
			}
		}

		public object SyncRoot {
			get { 
				return ((ICollection)m_Fields).SyncRoot; 
			}
		}

		public void CopyTo(Array array, int index) {
			((ICollection)m_Fields).CopyTo(array, index);
		}

		public DocumentField this[int index] {
			get { 
				return m_Fields[index]; 
			}
		}

		/// <summary>
		/// Returns the first field whose Id or Name matches, else null.
		/// </summary>
		public DocumentField this[string nameOrId] {
			get {
				return m_Fields.FirstOrDefault(field => field.Id == nameOrId || field.Name == nameOrId);
			}
		}

		public void Add(DocumentField field) {
			if (field == null) {
				throw new MiteTiaException("Cannot add null field to DocumentFieldCollection");
			}
			// A field with an existing Id replaces the old one, which is removed first; the new
			// one is appended, so fields A,B,C plus a new B become A,C,B.
			m_Fields.RemoveAll(f => f.Id == field.Id);
			m_Fields.Add(field);
		}
    }
}
