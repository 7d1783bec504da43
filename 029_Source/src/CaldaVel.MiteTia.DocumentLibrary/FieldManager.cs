/*
 * Stores and looks up Field rows through one shared FieldManager instance that the static
 * constructor creates, so every static method works on the same Cache. The id lookup checks the
 * Cache under a lock before querying, and the change-tracking methods read only cached fields.
 * Unload clears the Cache so that later id lookups go back to the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    internal sealed class FieldManager : EntityManager<Field>
    {
        #region Static Fields

        private static readonly FieldManager _this;

        #endregion

        #region Static Constructors

        static FieldManager()
        {
            _this = new FieldManager();
        }

        #endregion

        #region Constructors

        private FieldManager()
        {
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Throws ArgumentNullException with no parameter name if document or fieldType is null.
        /// processor and region may be null, and then their id columns are stored as null.
        /// </summary>
        public static Field AddField(Document document, FieldType fieldType, Processor processor, Region region, bool custom, bool enabled, bool active, bool hidden)
        {
            if (document == null || fieldType == null)
            {
                throw new ArgumentNullException();
            }

            var parameters = new Dictionary<string, object>();
            parameters.Add("document_id", document.Id);
            parameters.Add("type_id", fieldType.Id);
            // A new field never has an override at first; SetFieldOverride writes it later.
            parameters.Add("override_id", null);
            parameters.Add("processor_id", processor != null ? processor.Id : (int?)null);
            parameters.Add("region_id", region != null ? region.Id : (int?)null);
            parameters.Add("custom", custom);
            parameters.Add("enabled", enabled);
            parameters.Add("active", active);
            parameters.Add("hidden", hidden);

            return _this.AddObject(parameters, true);
        }

        public static IEnumerable<Field> GetAllFields()
        {
            return _this.ExecuteCommand("select * from [Field]");
        }

        public static IEnumerable<Field> GetFieldsByDocumentId(int documentId)
        {
            return _this.ExecuteCommand("select * from [Field] where [document_id] = {0}", documentId);
        }

        public static Field GetFieldById(int id)
        {
            lock (_this.Cache)
            {
                var value = _this.Cache.FirstOrDefault(it => it.Id == id);

                if (value != null)
                {
                    return value;
                }

                // First throws InvalidOperationException when no row has this id. The query still
                // runs inside the Cache lock.
                return _this.ExecuteCommand("select * from [Field] where [id] = {0}", id).First();
            }
        }

        public static bool GetHasChanges()
        {
            lock (_this.Cache)
            {
                // Only fields currently held in the Cache are checked. A Field object that is not
                // in the Cache does not count, even if it was modified.
                return _this.Cache.Where(it => it.IsModified).Count() > 0;
            }
        }

        public static void SaveChanges()
        {
            lock (_this.Cache)
            {
                // Saves only the active flag of each modified cached field; no other column is
                // written here.
                foreach (var it in _this.Cache.Where(it => it.IsModified))
                {
                    _this.ExecuteCommand("update [Field] set [active] = {0} where [id] = {1}", it.Active ? 1 : 0, it.Id);
                    // The flag is reset only after its update has run, so if ExecuteCommand
                    // throws, the field stays modified and a later SaveChanges tries it again.
                    it.ResetModified();
                }
            }
        }

        /// <summary>
        /// Writes only the stored override_id column of field's row and reads nothing back.
        /// </summary>
        public static void SetFieldOverride(Field field, Field fieldOverride)
        {
            if (field == null || fieldOverride == null)
            {
                throw new ArgumentNullException();
            }

            _this.ExecuteCommand("update [Field] set [override_id] = {0} where [id] = {1}", fieldOverride.Id, field.Id);
        }

        internal static void Unload()
        {
            lock (_this.Cache)
            {
                _this.Cache.Clear();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reports caching as enabled to the EntityManager base.
        /// </summary>
        protected override bool CacheEnabled
        {
            get { return true; }
        }

        #endregion
    }
}
