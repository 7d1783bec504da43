/*
 * Adds and queries image processes through one private singleton, with no CacheEnabled override.
 */
#pragma warning disable CS1591

using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	internal sealed class ImageProcessManager : EntityManager<ImageProcess> {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private static ImageProcessManager _this;

		static ImageProcessManager() {
			_this = new ImageProcessManager();
		}

		private ImageProcessManager() {
		}

		/// <summary>
		/// Region and processor must be non-null. Their ids become the row's key columns, and
		/// priority is stored unchanged.
		/// </summary>
		public static ImageProcess AddImageProcess(Region region, Processor processor, byte priority) {
			if (region == null || processor == null) {
				throw new ArgumentNullException();
			}
			var columns = new Dictionary<string, object>();
			columns.Add("region_id", region.Id);
			columns.Add("processor_id", processor.Id);
			columns.Add("priority", priority);
			return _this.AddObject(columns);
		}

		/// <summary>
		/// Returns all processors attached to one region, in whatever order the query yields them.
		/// </summary>
		public static IEnumerable<ImageProcess> GetImageProcessesByRegionId(int regionId) {
			return _this.ExecuteCommand("select * from [ImageProcess] where [region_id] = {0}", regionId);
		}

		/// <summary>
		/// Clears the inherited cache under its own lock.
		/// </summary>
		internal static void Unload() {
			lock (_this.Cache) {
				_this.Cache.Clear();
			}
		}
	}
}

#pragma warning restore CS1591
