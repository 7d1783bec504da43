/*
 * Creates classification rows for a document and processor pair and lists a document's
 * classifications through a private singleton manager. It leaves CacheEnabled to the base class.
 * Unload clears the Cache under its lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	sealed internal class ClassificationManager : EntityManager<CaldaVel.MiteTia.DocumentLibrary.Classification>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static CaldaVel.MiteTia.DocumentLibrary.ClassificationManager _this;

		#region Construction

		static ClassificationManager()
		{
			_this = new CaldaVel.MiteTia.DocumentLibrary.ClassificationManager();
		}

		private ClassificationManager()
		{
		}
		#endregion

        #region Business methods

		public static CaldaVel.MiteTia.DocumentLibrary.Classification AddClassification(CaldaVel.MiteTia.DocumentLibrary.Document document, CaldaVel.MiteTia.DocumentLibrary.Processor processor)
		{
			// Both ids are read below, so either null argument is rejected before the dictionary
			// is built.
			if (document == null || processor == null)
			{
				throw new ArgumentNullException();
			}

			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("document_id", document.Id);
			dictionary.Add("processor_id", processor.Id);

			return _this.AddObject(dictionary, true);
		}

		public static IEnumerable<CaldaVel.MiteTia.DocumentLibrary.Classification> GetClassificationsByDocumentId(Int32 documentId)
		{
			// Each call runs this query; no cached entries are searched first.
			return _this.ExecuteCommand("select * from [Classification] where [document_id] = {0}", documentId);
		}
		#endregion

		#region Internal methods

		internal static void Unload()
		{
			lock (_this.Cache)
			{
				_this.Cache.Clear();
			}
		}
		#endregion
	}
}
