/*
 * Exposes static methods that create, fetch and list capture profiles through one private
 * singleton manager. Creation passes the document id and type id to AddObject as a column
 * dictionary. Lookup by id searches the shared Cache under its lock before it queries the
 * CaptureProfile table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	sealed internal class CaptureProfileManager : EntityManager<CaldaVel.MiteTia.DocumentLibrary.CaptureProfile>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static CaldaVel.MiteTia.DocumentLibrary.CaptureProfileManager _this;

		#region Construction

		static CaptureProfileManager()
		{
			_this = new CaldaVel.MiteTia.DocumentLibrary.CaptureProfileManager();
		}

		private CaptureProfileManager()
		{
		}
		#endregion

        #region Business methods

		public static CaldaVel.MiteTia.DocumentLibrary.CaptureProfile AddCaptureProfile(CaldaVel.MiteTia.DocumentLibrary.Document document, CaldaVel.MiteTia.DocumentLibrary.CaptureProfileType captureProfileType)
		{
			// Both arguments are read for their Id, so a null is rejected before any row is built.
			if (document == null || captureProfileType == null)
			{
				throw new ArgumentNullException();
			}

			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("document_id", document.Id);
			dictionary.Add("type_id", captureProfileType.Id);

			return _this.AddObject(dictionary, true);
		}

		public static CaldaVel.MiteTia.DocumentLibrary.CaptureProfile GetCaptureProfileById(Int32 id)
		{
			lock (_this.Cache)
			{
				var captureProfile = _this.Cache.FirstOrDefault(it => it.Id == id);
				if (captureProfile != null)
				{
					return captureProfile;
				}
				// First throws if no row has this id.
				return _this.ExecuteCommand("select * from [CaptureProfile] where [id] = {0}", id).First();
			}
		}

		public static IEnumerable<CaldaVel.MiteTia.DocumentLibrary.CaptureProfile> GetCaptureProfilesByDocumentId(Int32 documentId)
		{
			// Unlike GetCaptureProfileById, this method searches no cached entries before it runs
			// the query.
			return _this.ExecuteCommand("select * from [CaptureProfile] where [document_id] = {0}", documentId);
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
				// Clearing under the same lock that lookups take keeps a lookup from scanning the
				// cache while it is being emptied.
				_this.Cache.Clear();
			}
		}
		#endregion
	}
}
