using System;
using System.Collections.Generic;
using System.Diagnostics;
namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// PropertyManager is the <see cref="EntityManager{T}"/> for <see cref="Property"/> objects
    /// </summary>
    sealed class PropertyManager : EntityManager<Property>
    {
        #region Non-Public Static Methods
        /// <summary>
        /// Method to add a <see cref="Property"/>
        /// </summary>
        /// <param name="document">
        /// A <see cref="Document"/> that owns the <see cref="Property"/> to add
        /// </param>
        /// <param name="type">
        /// A <see cref="PropertyType"/> that is the type of the <see cref="Property"/> to add
        /// </param>
        /// <param name="value">
        /// An <see cref="Object"/> that is the value of the <see cref="Property"/> to add
        /// </param>
        /// <returns>
        /// The added <see cref="Property"/>
        /// </returns>
        public static Property AddProperty(Document document, PropertyType type, object value)
        {
            // All three arguments are required. A null value is rejected even though each value
            // column can hold null.
            if (document == null || type == null || value == null)
            {
                throw new ArgumentNullException();
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("document_id", document.Id);
            parameters.Add("type_id", type.Id);
            // The runtime type of value picks the column: a Field stores its id, a bool or an int
            // goes to its own column. Any other type leaves all three value columns null.
            parameters.Add("value_field_id", value is Field ? ((Field)value).Id : (int?)null);
            parameters.Add("value_boolean", value is bool ? (bool?)value : null);
            parameters.Add("value_integer", value is int ? (int?)value : null);
            return _this.AddObject(parameters, true);
        }
        /// <summary>
        /// Method to get the <see cref="Property"/> objects of the <see cref="Document"/> specified by the document id
        /// </summary>
        /// <param name="documentId">
        /// An <see cref="Int32"/> identifying the <see cref="Document"/> to get the <see cref="Property"/> objects of
        /// </param>
        /// <returns>
        /// The <see cref="Property"/> objects of the <see cref="Document"/> specified by the document id
        /// </returns>
        public static IEnumerable<Property> GetPropertiesByDocumentId(int documentId)
        {
            // The document id is passed to ExecuteCommand as an argument to the format text.
            return _this.ExecuteCommand("select * from [Property] where [document_id] = {0}", documentId);
        }
        internal static void Unload()
        {
            lock (_this.Cache)
            {
                // The cache is only cleared here, and its entries are not disposed.
                _this.Cache.Clear();
            }
        }
        private PropertyManager()
        {
        }
        static PropertyManager()
        {
            // A single instance is created once by the type initializer, and every static method
            // works through it.
            _this = new PropertyManager();
        }
        #endregion
        #region Non-Public Static Fields
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static PropertyManager _this;
        #endregion
    }
}
