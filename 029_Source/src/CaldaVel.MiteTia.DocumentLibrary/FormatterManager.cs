/*
 * Adds and queries field formatters through one private singleton. Unlike the profile, reference
 * and resource managers, it does not override CacheEnabled.
 */
#pragma warning disable CS1591

using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	internal sealed class FormatterManager : EntityManager<Formatter> {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private static FormatterManager _this;

		static FormatterManager() {
			_this = new FormatterManager();
		}

		private FormatterManager() {
		}

		/// <summary>
		/// Field and processor must be non-null. Their ids form the key, and priority is stored as
		/// given.
		/// </summary>
		public static Formatter AddFormatter(Field field, Processor processor, byte priority) {
			if (field == null || processor == null) {
				throw new ArgumentNullException();
			}
			var columns = new Dictionary<string, object>();
			columns.Add("field_id", field.Id);
			columns.Add("processor_id", processor.Id);
			columns.Add("priority", priority);
			return _this.AddObject(columns);
		}

		/// <summary>
		/// Returns every processor attached to the field; the query applies no ordering by
		/// priority.
		/// </summary>
		public static IEnumerable<Formatter> GetFormattersByFieldId(int fieldId) {
			return _this.ExecuteCommand("select * from [Formatter] where [field_id] = {0}", fieldId);
		}

		internal static void Unload() {
			lock (_this.Cache) {
				_this.Cache.Clear();
			}
		}
	}
}

#pragma warning restore CS1591
