/*
 * Creates and lists localized class names through a private singleton manager. AddClassResource
 * keys the new row by the class type's id plus the culture's LCID. GetClassResourcesById returns
 * every culture's row for one type, and ClassType then picks one of them by culture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	sealed internal class ClassResourceManager : EntityManager<CaldaVel.MiteTia.DocumentLibrary.ClassResource>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static CaldaVel.MiteTia.DocumentLibrary.ClassResourceManager _this;

		#region Construction

		static ClassResourceManager()
		{
			_this = new CaldaVel.MiteTia.DocumentLibrary.ClassResourceManager();
		}

		private ClassResourceManager()
		{
		}
		#endregion

		#region Business methods

		public static CaldaVel.MiteTia.DocumentLibrary.ClassResource AddClassResource(CaldaVel.MiteTia.DocumentLibrary.ClassType type, CultureInfo culture, String name)
		{
			if (type == null || culture == null || name == null)
			{
				throw new ArgumentNullException();
			}

			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// The resource takes the type's id instead of getting its own, so one id can match
			// several rows, one per culture.
			dictionary.Add("id", type.Id);
			dictionary.Add("culture_id", culture.LCID);
			dictionary.Add("name", name);

			return _this.AddObject(dictionary);
		}

		public static IEnumerable<CaldaVel.MiteTia.DocumentLibrary.ClassResource> GetClassResourcesById(Int32 id)
		{
			return _this.ExecuteCommand("select * from [ClassResource] where [id] = {0}", id);
		}
		#endregion

		#region Protected methods

		protected override Boolean CacheEnabled
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region Internal methods

		internal static void Unload()
		{
			lock (_this.Cache)
			{
				// Once the Cache is emptied, previously cached resources are no longer held by
				// this manager.
				_this.Cache.Clear();
			}
		}
		#endregion
	}
}
