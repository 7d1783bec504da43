/*
 * Adds, lists and finds ProcessorType rows through one shared ProcessorTypeManager instance. It
 * also links a type to its configuration settings. Id lookups check the Cache under its lock.
 * Unload disposes every cached type before it clears the Cache, so their created processor
 * instances are released.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    internal sealed class ProcessorTypeManager : EntityManager<ProcessorType>
    {
        #region Static Fields

        private static readonly ProcessorTypeManager _this;

        #endregion

        #region Static Constructors

        static ProcessorTypeManager()
        {
            _this = new ProcessorTypeManager();
        }

        #endregion

        #region Constructors

        private ProcessorTypeManager()
        {
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// A new type starts without configuration settings; SetProcessorTypeConfigurationSettings
        /// adds them later.
        /// </summary>
        public static ProcessorType AddProcessorType(Reference reference, string name, ProcessorKind kind)
        {
            if (reference == null || name == null)
            {
                throw new ArgumentNullException();
            }

            var parameters = new Dictionary<string, object>();
            parameters.Add("reference_id", reference.Id);
            parameters.Add("configuration_setting_id", null);
            parameters.Add("name", name);
            parameters.Add("kind", kind);

            return _this.AddObject(parameters, true);
        }

        public static IEnumerable<ProcessorType> GetAllProcessorTypes()
        {
            return _this.ExecuteCommand("select * from [ProcessorType]");
        }

        public static ProcessorType GetProcessorTypeById(int id)
        {
            lock (_this.Cache)
            {
                var value = _this.Cache.FirstOrDefault(it => it.Id == id);

                if (value != null)
                {
                    return value;
                }

                // First throws InvalidOperationException when no ProcessorType row has this id.
                return _this.ExecuteCommand("select * from [ProcessorType] where [id] = {0}", id).First();
            }
        }

        /// <summary>
        /// Writes only the stored column. A ProcessorType object that has already read
        /// ConfigurationSettings keeps the value it loaded.
        /// </summary>
        public static void SetProcessorTypeConfigurationSettings(ProcessorType type, ConfigurationSetting configurationSetting)
        {
            if (type == null || configurationSetting == null)
            {
                throw new ArgumentNullException();
            }

            _this.ExecuteCommand("update [ProcessorType] set [configuration_setting_id] = {0} where [id] = {1}", configurationSetting.Id, type.Id);
        }

        internal static void Unload()
        {
            lock (_this.Cache)
            {
                foreach (var item in _this.Cache)
                {
                    // Each cached type is disposed before the Cache is cleared, so its instance is
                    // released.
                    item.Dispose();
                }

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
