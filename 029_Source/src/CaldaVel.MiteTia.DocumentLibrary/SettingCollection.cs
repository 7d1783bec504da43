using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CaldaVel.Common;
namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// A named view over settings that is ordered by Priority. Get looks settings up by name.
    /// </summary>
    [DebuggerDisplay("Name = {Name}")]
    [DebuggerTypeProxy(typeof(CollectionDebugView<>))]
    public sealed class SettingCollection<TSetting> : ISettingCollection, IEnumerable<TSetting>
        where TSetting : class, ISetting
    {
        /// <summary>
        /// Static constructor. Needs to initialize the static member of <see cref="Empty"/> methods
        /// </summary>
        static SettingCollection()
        {
            // Static fields belong to each closed generic type, so every TSetting gets its own
            // Empty instance, and each one holds Setting items.
            Empty = new SettingCollection<Setting>("Empty", new Setting[] { });
        }

        /// <summary>
        /// Constructor required for initializing the property objects
        /// </summary>
        /// <param name="name">The name of this <see cref="SettingCollection{TSetting}"/></param>
        /// <param name="collection">A <see cref="IEnumerable{T}"/> holding <typeparamref name="TSetting"/> items</param>
        internal SettingCollection(string name, IEnumerable<TSetting> collection)
        {
            if (name == null)
            {
                throw new ArgumentNullException();
            }
            if (collection == null)
            {
                throw new ArgumentNullException();
            }
            _name = name;
            // The collection is kept by reference, not copied. It is ordered again each time it is
            // enumerated.
            _collection = collection;
        }
        
        /// <summary>
        /// Gets the name of this <see cref="SettingCollection{TSetting}"/>.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }
        
        /// <summary>
        /// Method to get the value of a setting specified by the name
        /// </summary>
        /// <typeparam name="T">
        /// Specifies the type of the value
        /// </typeparam>
        /// <param name="name">
        /// A <see cref="String"/> identifying the setting to get
        /// </param>
        /// <returns>
        /// The value of the setting
        /// </returns>
        public T Get<T>(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException();
            }
            // First throws when no setting has that name. If several settings share a name, the
            // one with the lowest Priority wins, because enumeration is ordered by Priority.
            object value = this.First(it => it.Name == name).Value;
            // IConvertible values go through Convert.ChangeType, so a stored int 3 can be read as
            // the double 3.0. Any other value is cast directly and must already be a T.
            if (value is IConvertible)
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            return (T)value;
        }

        /// <summary>
        /// Method to get the value of a setting specified by the name
        /// </summary>
        /// <typeparam name="T">
        /// Specifies the type of the value
        /// </typeparam>
        /// <param name="name">
        /// A <see cref="String"/> identifying the setting to get
        /// </param>
        /// <param name="defaultValue">
        /// A <see cref="Object"/> that holds the default value to return if the specified setting name does not exist in the collection
        /// </param>
        /// <returns>
        /// The value of the setting
        /// </returns>
        public T Get<T>(string name, T defaultValue)
        {
            if (name == null)
            {
                throw new ArgumentNullException();
            }
            // A missing name returns defaultValue. A setting that is found follows the same
            // conversion rules as the overload without a default.
            ISetting setting = this.FirstOrDefault(it => it.Name == name);
            if (setting == null)
            {
                return defaultValue;
            }
            if (setting.Value is IConvertible)
            {
                return (T)Convert.ChangeType(setting.Value, typeof(T));
            }
            return (T)setting.Value;
        }

        /// <summary>
        /// Method to return an IEnumerator that will iterate through the underlying collection (through the keys).
        /// </summary>
        /// <returns>
        /// An IEnumerator for iterating through the underlying collection.
        /// </returns>
        public IEnumerator<TSetting> GetEnumerator()
        {
            // Settings are sorted by ascending Priority on each enumeration. OrderBy is stable, so
            // settings with equal priority keep their source order.
            return _collection.OrderBy(it => it.Priority).GetEnumerator();
        }

        /// <summary>
        /// Method to return an IEnumerator that will iterate through the underlying collection.
        /// </summary>
        /// <returns>
        /// An IEnumerator for iterating through the underlying collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Static <see cref="SettingCollection{TSetting}"/> with no elements.
        /// </summary>
        public static readonly ISettingCollection Empty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEnumerable<TSetting> _collection;

    }
}
