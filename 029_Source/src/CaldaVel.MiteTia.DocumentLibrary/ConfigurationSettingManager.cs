/*
 * Exposes ConfigurationSetting records through static methods that all delegate to one private
 * instance, created once by the static constructor. Adding turns the arguments into a column
 * dictionary for AddObject, and id lookups check the shared Cache under a lock before querying.
 * Unload empties that Cache.
 */
using CaldaVel.MiteTia.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    internal sealed class ConfigurationSettingManager : EntityManager<ConfigurationSetting>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static ConfigurationSettingManager _this;

        static ConfigurationSettingManager()
        {
            _this = new ConfigurationSettingManager();
        }

        private ConfigurationSettingManager()
            : base()
        {
        }

        public static ConfigurationSetting AddConfigurationSetting(SettingType type, ConfigurationSetting parent, byte priority, object value)
        {
            // The type is required, but a null parent is allowed and is stored as a null
            // parent_id.
            if (type == null) throw new ArgumentNullException();

            // The value fills only the column that matches its runtime type, and the others stay
            // null. For example, 2.5 sets value_double, and an enum value goes to value_integer.
            return _this.AddObject(new Dictionary<string, object>()
            {
                { "type_id", type.Id },
                { "parent_id", (parent != null ? parent.Id : (int?)null) },
                { "priority", priority },
                { "value_processor_id", ((value as Processor) != null ? (value as Processor).Id : (int?)null) },
                { "value_boolean", value is Boolean ? value : null },
                { "value_double", value is Double ? value : null },
                { "value_integer", value is Int32 || value is System.Enum ? value : null },
                { "value_string", value is String ? value : null }
            }, true);
        }

        public static IEnumerable<ConfigurationSetting> GetConfigurationSettingsByParentId(Int32 parentId)
        {
            return _this.ExecuteCommand("select * from [ConfigurationSetting] where [parent_id] = {0}", parentId);
        }

        public static ConfigurationSetting GetConfigurationSettingById(Int32 id)
        {
            lock (_this.Cache)
            {
                ConfigurationSetting ret = _this.Cache.FirstOrDefault(it => it.Id == id);
                // On a cache miss the query runs, and First throws if no row has that id.
                return ret == null ? _this.ExecuteCommand("select * from [ConfigurationSetting] where [id] = {0}", id).First() : ret;
            }
        }

        internal static void Unload()
        {
            lock (_this.Cache)
            {
                _this.Cache.Clear();
            }
        }
    }
}
