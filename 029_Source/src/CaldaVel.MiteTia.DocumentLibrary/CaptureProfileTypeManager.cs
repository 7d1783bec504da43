/*
 * Gives static access to capture profile types through one private singleton, created in the
 * static constructor with caching enabled. Lookup by id checks the cache before querying.
 * SaveChanges writes only the Active column of modified cached items and clears their flags.
 * Unload empties the cache.
 */
#pragma warning disable CS1591

using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	internal sealed class CaptureProfileTypeManager : EntityManager<CaptureProfileType> {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private static CaptureProfileTypeManager _this;

		protected override bool CacheEnabled { get { return true; } }

		static CaptureProfileTypeManager() {
			_this = new CaptureProfileTypeManager();
		}

		private CaptureProfileTypeManager() {
		}

		public static CaptureProfileType AddCaptureProfileType(DocumentSide side, DocumentLighting.LightSpectrum spectrum, DocumentLighting.LightAxis axis, bool active) {
			var columns = new Dictionary<string, object>();
			columns.Add("document_side", side);
			columns.Add("light_spectrum", spectrum);
			columns.Add("light_axis", axis);
			columns.Add("active", active);
			return _this.AddObject(columns, true);
		}

		public static IEnumerable<CaptureProfileType> GetAllCaptureProfileTypes() {
			return _this.ExecuteCommand("select * from [CaptureProfileType]");
		}

		/// <summary>
		/// Holds the cache lock through the fallback query. First throws InvalidOperationException
		/// when no row has that id.
		/// </summary>
		public static CaptureProfileType GetCaptureProfileTypeById(int id) {
			lock (_this.Cache) {
				var result = _this.Cache.FirstOrDefault(it => it.Id == id);
				if(result != null) { return result; }
				return _this.ExecuteCommand("select * from [CaptureProfileType] where [id] = {0}", id).First();
			}
		}

		public static bool GetHasChanges() {
			lock (_this.Cache) {
				// Only instances still in the cache count, so after Unload this reports false even
				// if flags were set.
				return _this.Cache.Where(it => it.IsModified).Count() > 0;
			}
		}

		public static void SaveChanges() {
			lock (_this.Cache) {
				foreach (CaptureProfileType captureProfileType in _this.Cache.Where(it => it.IsModified)) {
					// The only column written is active, stored as 1 or 0; the other properties
					// have no setters.
					_this.ExecuteCommand("update [CaptureProfileType] set [active] = {0} where [id] = {1}", captureProfileType.Active ? 1 : 0, captureProfileType.Id);
					// The flag is cleared after each update, so a second SaveChanges call writes
					// nothing.
					captureProfileType.ResetModified();
				}
			}
		}

		internal static void Unload() {
			lock (_this.Cache) {
				_this.Cache.Clear();
			}
		}
	}
}

#pragma warning restore CS1591
