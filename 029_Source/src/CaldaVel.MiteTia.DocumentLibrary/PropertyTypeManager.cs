using System;
using System.Collections.Generic;
using System.Linq;
using CaldaVel.Common;
using System.Diagnostics;
namespace CaldaVel.MiteTia.DocumentLibrary
{
    sealed class PropertyTypeManager : EntityManager<PropertyType>
    {
        /// <summary>
        /// Overrides the base cache setting to true for property types.
        /// </summary>
        protected override bool CacheEnabled
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Method to add a <see cref="PropertyType"/>
        /// </summary>
        /// <param name="reference">
        /// A <see cref="Reference"/> indicating the type of values of <see cref="Property"/> objects of the <see cref="PropertyType"/> to add
        /// </param>
        /// <param name="name">
        /// A <see cref="String"/> representing the name of the <see cref="PropertyType"/> to add
        /// </param>
        /// <returns>
        /// The added <see cref="PropertyType"/>
        /// </returns>
        public static PropertyType AddPropertyType(Reference reference, string name)
        {
            // The name may be empty but not null.
            if (reference == null || name == null)
            {
                throw new ArgumentNullException();
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("reference_id", reference.Id);
            parameters.Add("name", name);
            return _this.AddObject(parameters, true);
        }
        /// <summary>
        /// Method to get the <see cref="PropertyType"/> with the specified Id
        /// </summary>
        /// <param name="id">
        /// An <see cref="Int32"/> identifying the <see cref="PropertyType"/> to get
        /// </param>
        /// <returns>
        /// The <see cref="PropertyType"/> with the specified Id
        /// </returns>
        public static PropertyType GetPropertyTypeById(int id)
        {
            lock (_this.Cache)
            {
                // The cache is checked first under its lock, and only a miss goes to the database.
                PropertyType type = _this.Cache.FirstOrDefault(it => it.Id == id);
                if (type != null)
                {
                    return type;
                }
                // This result is not added to the cache here. First throws when no row has this
                // id.
                return _this.ExecuteCommand("select * from [PropertyType] where [id] = {0}", id).First();
            }
        }
        /// <summary>
        /// Method to clear all the local resources
        /// </summary>
        internal static void Unload()
        {
            lock (_this.Cache)
            {
                // The cache is only cleared here, and its entries are not disposed.
                _this.Cache.Clear();
            }
        }
        private PropertyTypeManager()
        {
        }
        /// <summary>
        /// static constructor
        /// </summary>
        static PropertyTypeManager()
        {
            // A single instance is created once by the type initializer, and every static method
            // works through it.
            _this = new PropertyTypeManager();
        }
        //static initializer. 
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static PropertyTypeManager _this;
    }
}
