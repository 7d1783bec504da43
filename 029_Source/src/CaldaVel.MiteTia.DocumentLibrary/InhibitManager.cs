/*
 * Adds and queries inhibit entries through one private singleton, without a CacheEnabled override.
 * It turns the target object's type into the single id column that identifies it.
 */
#pragma warning disable CS1591

using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	internal sealed class InhibitManager : EntityManager<Inhibit> {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private static InhibitManager _this;

		static InhibitManager() {
			_this = new InhibitManager();
		}

		private InhibitManager() {
		}

		public static Inhibit AddInhibit(Document document, object inhibitObject) {
			if (document == null || inhibitObject == null) {
				throw new ArgumentNullException();
			}
			var columns = new Dictionary<string, object>();
			columns.Add("document_id", document.Id);
			// Each of the four target columns gets the object's id only when the object is that
			// type, and null otherwise. An object of none of the four types leaves all four null,
			// and Inhibit.Object then throws.
			columns.Add("anchor_id", inhibitObject is Anchor ? ((Anchor)inhibitObject).Id : (int?)null);
			columns.Add("authentication_id", inhibitObject is Authentication ? ((Authentication)inhibitObject).Id : (int?)null);
			columns.Add("field_id", inhibitObject is Field ? ((Field)inhibitObject).Id : (int?)null);
			columns.Add("region_id", inhibitObject is Region ? ((Region)inhibitObject).Id : (int?)null);
			return _this.AddObject(columns, true);
		}

		/// <summary>
		/// Returns the inhibits for one document across all four target kinds.
		/// </summary>
		public static IEnumerable<Inhibit> GetInhibitsByDocumentId(int documentId) {
			return _this.ExecuteCommand("select * from [Inhibit] where [document_id] = {0}", documentId);
		}

		internal static void Unload() {
			lock (_this.Cache) {
				_this.Cache.Clear();
			}
		}
	}
}

#pragma warning restore CS1591
