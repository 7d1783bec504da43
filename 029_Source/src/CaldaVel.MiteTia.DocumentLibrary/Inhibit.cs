/*
 * Holds an inhibit entry tied to a document and to one target of four kinds: anchor,
 * authentication, field or region. Each kind has its own nullable id column. The document and the
 * target are loaded on first access and kept. Export wraps the target's own export, called with
 * true, in an Inhibit element. Equality uses the id column alone.
 */
#pragma warning disable CS1591

using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	public sealed class Inhibit : IEquatable<Inhibit> {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private static readonly List<string> _columns;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private object[] _data;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private Document _document;
		/// <summary>
		/// Holds whichever target was resolved; it is typed as object because it may be any of the
		/// four kinds.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private object _object;

		static Inhibit() {
			_columns = new List<string>();
			_columns.AddRange(new string[] { "id", "document_id", "anchor_id", "authentication_id", "field_id", "region_id" });
		}

		private Inhibit(object[] data) {
			if (data == null) {
				throw new ArgumentNullException();
			}
			if (_columns.Count != data.Length) {
				throw new ArgumentException();
			}
			_data = data;
		}

		public bool Equals(Inhibit other) { return(other != null) && Id == other.Id; }
		public static bool operator==(Inhibit obj1, Inhibit obj2) {
			if ((object)obj1 == (object)obj2) { return true; }
			if (null == (object)obj1 || null == (object)obj2) { return false; }
			return obj1.Equals(obj2);
		}
		public static bool operator!=(Inhibit obj1, Inhibit obj2) { return !(obj1 == obj2); }
		public override bool Equals(object obj) { return(obj != null) && (obj is Inhibit) && Id == ((Inhibit)obj).Id; }
		public override int GetHashCode() { return string.Format("Inhibit;Id={0}", Id).GetHashCode(); }

		public Document Document {
			get {
				lock (this) {
					if (_document == null) {
						// Reads document_id directly, since there is no DocumentId property. The
						// int cast throws if the column holds a database null.
						_document = DocumentManager.GetDocumentById((int)_data[_columns.IndexOf("document_id")]);
					}
					return _document;
				}
			}
		}

		public object Object {
			get {
				lock (this) {
					if (_object == null) {
						object anchorId = _data[_columns.IndexOf("anchor_id")];
						object authenticationId = _data[_columns.IndexOf("authentication_id")];
						object fieldId = _data[_columns.IndexOf("field_id")];
						object regionId = _data[_columns.IndexOf("region_id")];
						// Checks the columns in fixed order and takes the first that is not a
						// database null. If both anchor_id and field_id are set, the anchor wins.
						if (!Convert.IsDBNull(anchorId)) {
							_object = AnchorManager.GetAnchorById((int)anchorId);
						} else if (!Convert.IsDBNull(authenticationId)) {
							_object = AuthenticationManager.GetAuthenticationById((int)authenticationId);
						} else if (!Convert.IsDBNull(fieldId)) {
							_object = FieldManager.GetFieldById((int)fieldId);
						} else if (!Convert.IsDBNull(regionId)) {
							_object = RegionManager.GetRegionById((int)regionId);
						} else {
							// Reached when all four columns are database null. Nothing is cached
							// in that case, so every access throws again.
							throw new InvalidOperationException("Invalid inhibit object");
						}
					}
					return _object;
				}
			}
		}

		internal void Export(XElement element) {
			XElement item = new XElement("Inhibit");
			element.Add(item);
			// Dispatches on the runtime type of the resolved target, and reading Object here
			// triggers its lazy load.
			if (Object is Anchor) {
				((Anchor)Object).Export(item, true);
			} else if (Object is Authentication) {
				((Authentication)Object).Export(item, true);
			} else if (Object is Field) {
				((Field)Object).Export(item, true);
			} else if (Object is Region) {
				((Region)Object).Export(item, true);
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]internal int Id { get { return((int)_data[_columns.IndexOf("id")]); } }

	}
}

#pragma warning restore CS1591
