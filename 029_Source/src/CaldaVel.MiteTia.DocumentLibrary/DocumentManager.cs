/*
 * Gives static access to Document rows through one private instance of the cached entity manager.
 * Lookups by id and the root lookup first search the shared cache under its lock and query the
 * database only on a miss. List queries go through ExecuteCommand, which adds each new row to that
 * cache or returns the instance already held there. Changes made to cached documents are written
 * back by SaveChanges, and Unload empties the cache so that later reads build fresh instances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    internal sealed class DocumentManager : EntityManager<Document>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly DocumentManager _this;

        static DocumentManager()
        {
            _this = new DocumentManager();
        }

        private DocumentManager()
        {
            // Intentionally left blank.
        }

        public static Document CreateDocument()
        {
            return _this.CreateObject();
        }

        /// <summary>
        /// Inserts a new top-level document and returns it, built from the insert values with the
        /// generated id in front. A null classType or name throws ArgumentNullException, while a
        /// null issuer is stored as a null issuer_id.
        /// </summary>
        public static Document AddDocument(Guid documentId, Issuer issuer, ClassType classType, string name, string issue, string issueType, string classCode, string keesingCode, CaldaVel.MiteTia.Common.StandardSize size, MrzStandard mrzType, bool enabled, bool active, bool abstractType, bool genericType, bool eligibleType, CaldaVel.MiteTia.Common.DocumentSide side)
        {
            if ((classType == null) || (name == null))
            {
                throw new ArgumentNullException();
            }

            // The values reach the Document constructor in this order, after the prepended id, so
            // each key here must keep the position that constructor reads it from.
            return _this.AddObject(new Dictionary<string, object>
            {
                { "document_id", documentId },
                { "parent_id", null },
                { "issuer_id", issuer != null ? (int?)issuer.Id : null },
                { "class_type_id", classType.Id },
                { "name", name },
                { "issue", issue },
                { "issue_type", issueType },
                { "class_code", classCode },
                { "keesing_code", keesingCode },
                { "size", size },
                { "mrz_type", mrzType },
                { "enabled", enabled },
                { "active", active },
                { "abstract", abstractType },
                { "generic", genericType },
                { "eligible", eligibleType },
                { "side", side }
            }, identity: true);
        }

        public static IEnumerable<Document> GetAllDocuments()
        {
            return _this.ExecuteCommand("select * from [Document]");
        }

        public static IEnumerable<Document> GetDocumentsByParentId(int parentId)
        {
            return _this.ExecuteCommand("select * from [Document] where [parent_id] = {0}", parentId);
        }

        public static Document GetDocumentById(int id)
        {
            lock (_this.Cache)
            {
                var document = _this.Cache.FirstOrDefault(it => it.Id == id);
                if (document != null)
                {
                    return document;
                }

                // Runs only on a cache miss; First throws InvalidOperationException when no row
                // has this id.
                return _this.ExecuteCommand("select * from [Document] where [id] = {0}", id).First();
            }
        }

        public static bool GetHasChanges()
        {
            lock (_this.Cache)
            {
                return _this.Cache.Where(it => it.IsModified).Count() > 0;
            }
        }

        public static Document GetRootDocument()
        {
            lock (_this.Cache)
            {
                var document = _this.Cache.FirstOrDefault(it => it.Parent == null);
                if (document != null)
                {
                    return document;
                }

                // Single throws when no row, or more than one row, has a null parent_id, so
                // exactly one root row is required.
                return _this.ExecuteCommand("select * from [Document] where [parent_id] is null").Single();
            }
        }

        public static void SaveChanges()
        {
            lock (_this.Cache)
            {
                // Only documents still held in the cache are seen here, and only their active
                // column is written back; each one's modified flag is cleared right after its own
                // update.
                foreach (var document in _this.Cache.Where(it => it.IsModified))
                {
                    _this.ExecuteCommand("update [Document] set [active] = {0} where [id] = {1}", document.Active ? 1 : 0, document.Id);
                    document.ResetModified();
                }
            }
        }

        public static void SetDocumentLevel(Document document, byte level)
        {
            if (document == null)
            {
                throw new ArgumentNullException();
            }

            // Writes straight to the database; the cached Document object is not changed here.
            _this.ExecuteCommand("update [Document] set [level] = {0} where [id] = {1}", level, document.Id);
        }

        public static void SetDocumentParent(Document document, int parentId)
        {
            if (document == null)
            {
                throw new ArgumentNullException();
            }

            _this.ExecuteCommand("update [Document] set [parent_id] = {0} where [id] = {1}", parentId, document.Id);
        }

        internal static void Unload()
        {
            lock (_this.Cache)
            {
                _this.Cache.Clear();
            }
        }

        protected override bool CacheEnabled
        {
            get
            {
                return true;
            }
        }
    }
}
