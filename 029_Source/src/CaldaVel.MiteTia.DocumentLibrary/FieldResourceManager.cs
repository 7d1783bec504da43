/*
 * Adds and queries field resources through one private singleton with caching enabled.
 */
#pragma warning disable CS1591

using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	internal sealed class FieldResourceManager : EntityManager<FieldResource> {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private static FieldResourceManager _this;

		protected override bool CacheEnabled { get { return true; } }

		static FieldResourceManager() {
			_this = new FieldResourceManager();
		}

		private FieldResourceManager() {
		}

		/// <summary>
		/// Type, culture and name are required; description may be null. The id column takes the
		/// field type's id and culture_id takes the culture's LCID, so all resources of one type
		/// share its id and differ by culture.
		/// </summary>
		public static FieldResource AddFieldResource(FieldType type, CultureInfo culture, string name, string description) {
			if (type == null || culture == null || name == null) {
				throw new ArgumentNullException();
			}
			var columns = new Dictionary<string, object>();
			columns.Add("id", type.Id);
			columns.Add("culture_id", culture.LCID);
			columns.Add("name", name);
			columns.Add("description", description);
			return _this.AddObject(columns);
		}

		/// <summary>
		/// Returns the resource for every culture stored under that id.
		/// </summary>
		public static IEnumerable<FieldResource> GetFieldResourcesById(int id) {
			return _this.ExecuteCommand("select * from [FieldResource] where [id] = {0}", id);
		}

		internal static void Unload() {
			lock (_this.Cache) {
				_this.Cache.Clear();
			}
		}
	}
}

#pragma warning restore CS1591
