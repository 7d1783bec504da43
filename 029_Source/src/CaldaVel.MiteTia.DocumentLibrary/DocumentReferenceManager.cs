/*
 * Creates and queries document references through one private singleton with caching on. It hands
 * rows to EntityManager and keys lookups on the owning document's id.
 */
#pragma warning disable CS1591

using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	internal sealed class DocumentReferenceManager : EntityManager<DocumentReference> {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private static DocumentReferenceManager _this;

		static DocumentReferenceManager() {
			_this = new DocumentReferenceManager();
		}

		private DocumentReferenceManager() {
		}

		protected override bool CacheEnabled { get { return true; } }

		/// <summary>
		/// Supplies only the two document ids; no id column is given here.
		/// </summary>
		public static DocumentReference AddDocumentReference(int documentId, int referenceId) {
			var columns = new Dictionary<string, object>();
			columns.Add("document_id", documentId);
			columns.Add("reference_id", referenceId);
			return _this.AddObject(columns, true);
		}

		/// <summary>
		/// Matches on document_id, so the result holds the links going out from that document, not
		/// the links pointing at it.
		/// </summary>
		public static IEnumerable<DocumentReference> GetDocumentReferencesByDocumentId(int documentId) {
			return _this.ExecuteCommand("select * from [DocumentReference] where [document_id] = {0}", documentId);
		}

		internal static void Unload() {
			lock (_this.Cache) {
				_this.Cache.Clear();
			}
		}
	}
}

#pragma warning restore CS1591
