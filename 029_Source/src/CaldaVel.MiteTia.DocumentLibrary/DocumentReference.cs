/*
 * Holds a stored link from one document to another as an id, a document id and a reference id,
 * kept in an array ordered like the static column list. Both ends are loaded on first access
 * through DocumentManager.GetDocumentById and kept in fields. Equality uses the id alone. Export
 * writes only the referenced document's identifier.
 */
#pragma warning disable CS1591

using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	public sealed class DocumentReference : IEquatable<DocumentReference> {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private static readonly List<string> _columns;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private object[] _data;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private Document _document;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private Document _reference;

		static DocumentReference() {
			_columns = new List<string>();
			_columns.AddRange(new string[] { "id", "document_id", "reference_id" });
		}

		/// <summary>
		/// Builds an all-null array of the right length so the checking constructor accepts it.
		/// Until the slots are filled, the int casts in Id, DocumentId and ReferenceId throw.
		/// </summary>
		private DocumentReference() : this(new object[_columns.Count]) {}

		private DocumentReference(object[] data) {
			if (data == null) {
				throw new ArgumentNullException();
			}
			if (_columns.Count != data.Length) {
				throw new ArgumentException();
			}
			_data = data;
		}

		public bool Equals(DocumentReference other) { return(other != null) && Id == other.Id; }
		public static bool operator==(DocumentReference obj1, DocumentReference obj2) {
			if ((object)obj1 == (object)obj2) { return true; }
			if (null == (object)obj1 || null == (object)obj2) { return false; }
			return obj1.Equals(obj2);
		}
		public static bool operator!=(DocumentReference obj1, DocumentReference obj2) { return !(obj1 == obj2); }
		public override bool Equals(object obj) { return(obj != null) && (obj is DocumentReference) && Id == ((DocumentReference)obj).Id; }
		public override int GetHashCode() { return string.Format("DocumentReference;Id={0}", Id).GetHashCode(); }

		public Document Document {
			get {
				lock (this) {
					// Loaded once and kept; a null result leaves the field null, so the next
					// access queries again.
					if (_document == null) {
						_document = DocumentManager.GetDocumentById(DocumentId);
					}
					return _document;
				}
			}
		}

		public Document Reference {
			get {
				lock (this) {
					if (_reference == null) {
						_reference = DocumentManager.GetDocumentById(ReferenceId);
					}
					return _reference;
				}
			}
		}

		internal void Export(XElement element) {
			XElement item = new XElement("Reference");
			element.Add(item);
			// Uses the referenced document, not the owning one, and formats its DocumentId with
			// "B". Reading Reference may trigger the lazy load above.
			item.SetAttributeValue("documentId", Reference.DocumentId.ToString("B"));
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]internal int Id { get { return((int)_data[_columns.IndexOf("id")]); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]private int DocumentId { get { lock (this) { return((int)_data[_columns.IndexOf("document_id")]); } } }
		private int ReferenceId { get { lock (this) { return((int)_data[_columns.IndexOf("reference_id")]); } } }

	}
}

#pragma warning restore CS1591
