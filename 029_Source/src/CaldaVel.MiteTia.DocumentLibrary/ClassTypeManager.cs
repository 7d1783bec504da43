/*
 * Creates class type rows from a document class value and looks them up by id through a private
 * singleton manager. Lookups search its Cache under a lock before they query the ClassType table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	sealed internal class ClassTypeManager : EntityManager<CaldaVel.MiteTia.DocumentLibrary.ClassType>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static CaldaVel.MiteTia.DocumentLibrary.ClassTypeManager _this;

		#region Construction

		static ClassTypeManager()
		{
			_this = new CaldaVel.MiteTia.DocumentLibrary.ClassTypeManager();
		}

		private ClassTypeManager()
		{
		}
		#endregion

		#region Business methods

		public static CaldaVel.MiteTia.DocumentLibrary.ClassType AddClassType(DocumentClass documentClass)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("document_class", documentClass);

			return _this.AddObject(dictionary, true);
		}

		public static CaldaVel.MiteTia.DocumentLibrary.ClassType GetClassTypeById(Int32 id)
		{
			lock (_this.Cache)
			{
				var classType = _this.Cache.FirstOrDefault(it => it.Id == id);
				if (classType != null)
				{
					return classType;
				}
				// First throws when the table has no row with this id.
				return _this.ExecuteCommand("select * from [ClassType] where [id] = {0}", id).First();
			}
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
				// Once the Cache is emptied, GetClassTypeById no longer finds types in memory and
				// queries the table again.
				_this.Cache.Clear();
			}
		}
		#endregion
	}
}
