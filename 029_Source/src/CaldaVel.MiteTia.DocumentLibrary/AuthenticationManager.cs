/*
 * Gives static access to Authentication rows through one private singleton manager that the static
 * constructor builds. Adds pass a column-to-value dictionary to AddObject, reads run
 * ExecuteCommand queries, and GetAuthenticationById checks the shared Cache before it queries.
 * Edited entities are found by their IsModified flag; SaveChanges writes them back and clears the
 * flag, and Unload empties the Cache. Every walk over the Cache runs under a lock on the Cache
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	sealed internal class AuthenticationManager : EntityManager<CaldaVel.MiteTia.DocumentLibrary.Authentication>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static CaldaVel.MiteTia.DocumentLibrary.AuthenticationManager _this;

		#region Construction

		static AuthenticationManager()
		{
			_this = new CaldaVel.MiteTia.DocumentLibrary.AuthenticationManager();

		}

		private AuthenticationManager()
		{
		}
		#endregion

        #region Methods

		public static bool GetHasChanges()
		{
			// Any modified cached entry makes the result true, and an empty cache gives false.
			lock (_this.Cache)
			{
				return _this.Cache.Where(it => it.IsModified).Count() > 0;
			}
		}

		public static void SaveChanges()
		{
			lock (_this.Cache)
			{
				foreach (var authentication in _this.Cache.Where(it => it.IsModified))
				{
					// Only importance and active are written back, with Active stored as 1 or 0; a
					// modified entry with Importance 0.5, Active true and Id 9 yields the values
					// 0.5, 1 and 9.
					_this.ExecuteCommand("update [Authentication] set [importance] = {0}, [active] = {1} where [id] = {2}", authentication.Importance, authentication.Active ? 1 : 0, authentication.Id);
					// Clearing the flag after each update keeps the next SaveChanges from writing
					// the same row again, and GetHasChanges reports false once every entry is
					// written.
					authentication.ResetModified();
				}
			}
		}
		#endregion

		#region Business methods

		public static CaldaVel.MiteTia.DocumentLibrary.Authentication AddAuthentication(CaldaVel.MiteTia.DocumentLibrary.Document document, CaldaVel.MiteTia.DocumentLibrary.AuthenticationType type, CaldaVel.MiteTia.DocumentLibrary.Processor processor, bool custom, bool enabled, bool active, double confidence, double importance)
		{
			// Each of these three is read for its Id below, so a null is rejected before the
			// dictionary is built.
			if (document == null || type == null || processor == null)
			{
				throw new ArgumentNullException();
			}

			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("document_id", document.Id);
			dictionary.Add("type_id", type.Id);
			dictionary.Add("processor_id", processor.Id);
			dictionary.Add("custom", custom);
			dictionary.Add("enabled", enabled);
			dictionary.Add("active", active);
			dictionary.Add("confidence", confidence);
			dictionary.Add("importance", importance);

			return _this.AddObject(dictionary, true);
		}

        public static IEnumerable<CaldaVel.MiteTia.DocumentLibrary.Authentication> GetAllAuthentications()
		{
			return _this.ExecuteCommand("select * from [Authentication]");
		}

		public static IEnumerable<CaldaVel.MiteTia.DocumentLibrary.Authentication> GetAuthenticationsByDocumentId(Int32 documentId)
		{
			return _this.ExecuteCommand("select * from [Authentication] where [document_id] = {0}", documentId);
		}

		public static CaldaVel.MiteTia.DocumentLibrary.Authentication GetAuthenticationById(Int32 id)
		{
			lock (_this.Cache)
			{
				var authentication = _this.Cache.FirstOrDefault(it => it.Id == id);
				if (authentication != null)
				{
					return authentication;
				}
				// First throws when the query returns no row, so an unknown id raises an exception
				// instead of returning null.
				return _this.ExecuteCommand("select * from [Authentication] where [id] = {0}", id).First();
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
				// After clearing, GetAuthenticationById finds nothing in memory and falls back to
				// the database query.
				_this.Cache.Clear();
			}
		}
		#endregion
	}
}
