using System;
using System.Collections.Generic;
using System.Diagnostics;
namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// A property type backed by a database row. Equality uses Id, and the value type is resolved
    /// lazily through a Reference.
    /// </summary>
    sealed class PropertyType : IEquatable<PropertyType>
    {
        /// <summary>
        /// Value indicates if this <see cref="PropertyType"/> is identical to the specified <see cref="PropertyType"/>
        /// </summary>
        /// <param name="other">
        /// A <see cref="PropertyType"/> to compare to this <see cref="PropertyType"/>
        /// </param>
        /// <returns>
        /// <b>true</b> if the specified <see cref="PropertyType"/> is identical to this <see cref="PropertyType"/>; otherwise <b>false</b>.
        /// </returns>
        public bool Equals(PropertyType other)
        {
            // Only Id is compared, so separately loaded instances of the same row compare equal.
            // The cast to object keeps the null test from calling the overloaded operator.
            return (other != (object)null) && (Id == other.Id);
        }
        /// <summary>
        /// Determines if two instances of <see cref="PropertyType"/> are equal
        /// </summary>
        /// <param name="obj1">
        /// The first <see cref="PropertyType"/> to compare
        /// </param>
        /// <param name="obj2">
        /// The second <see cref="PropertyType"/> to compare
        /// </param>
        /// <returns>
        /// <b>true</b> if both instances of <see cref="PropertyType"/> are equal; otherwise <b>false</b>
        /// </returns>
        public static bool operator ==(PropertyType obj1, PropertyType obj2)
        {
            // The reference check comes first, so two nulls or the same instance return true
            // without reading Id.
            if ((object)obj1 == (object)obj2)
            {
                return true;
            }
            // Exactly one side is null here. Returning early keeps Equals from being called on a
            // null receiver.
            if (((object)obj1 == (object)null) || ((object)obj2 == (object)null))
            {
                return false;
            }
            return obj1.Equals(obj2);
        }
        /// <summary>
        /// Determines if two instances of <see cref="PropertyType"/> are not equal
        /// </summary>
        /// <param name="obj1">
        /// The first <see cref="PropertyType"/> to compare
        /// </param>
        /// <param name="obj2">
        /// The second <see cref="PropertyType"/> to compare
        /// </param>
        /// <returns>
        /// <b>true</b> if both instances of <see cref="PropertyType"/> are not equal; otherwise <b>false</b>
        /// </returns>
        public static bool operator !=(PropertyType obj1, PropertyType obj2)
        {
            return !(obj1 == obj2);
        }
        /// <summary>
        /// Value indicates if this <see cref="PropertyType"/> is identical to a specified <see cref="Object"/>
        /// </summary>
        /// <param name="obj">
        /// An <see cref="Object"/> to compare to this <see cref="PropertyType"/>
        /// </param>
        /// <returns>
        /// <b>true</b> if the specified <see cref="Object"/> is identical to this <see cref="PropertyType"/>; otherwise <b>false</b>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return (obj != null) && (obj is PropertyType) && (Id == ((PropertyType)obj).Id);
        }
        /// <summary>
        /// A hash code for this <see cref="PropertyType"/>
        /// </summary>
        /// <returns>
        /// The hash code for this <see cref="PropertyType"/>
        /// </returns>
        public override int GetHashCode()
        {
            // The hash is built from the same Id that Equals uses, so equal instances always hash
            // alike.
            return ("PropertyType;Id=" + Id).GetHashCode();
        }
        /// <summary>
        /// Gets the Id of this <see cref="PropertyType"/>
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Id
        {
            get
            {
                // Values are looked up by name in the static column list, so each position in
                // _data must follow the order id, reference_id, name.
                return (int)_data[_columns.IndexOf("id")];
            }
        }
        /// <summary>
        /// Gets the name of this <see cref="PropertyType"/>
        /// </summary>
        public string Name
        {
            get
            {
                return (string)_data[_columns.IndexOf("name")];
            }
        }
        /// <summary>
        /// Gets the <see cref="Type"/> of values of <see cref="Property"/> objects of this <see cref="PropertyType"/>
        /// </summary>
        public Type TypeOf
        {
            get
            {
                // The lock makes concurrent readers query ReferenceManager only once per instance.
                // The resolved Type is then kept for the life of the object.
                lock (this)
                {
                    if (_typeOf == null)
                    {
                        Reference reference = ReferenceManager.GetReferenceById((int)_data[_columns.IndexOf("reference_id")]);
                        _typeOf = reference.Type;
                    }
                    return _typeOf;
                }
            }
        }
        private PropertyType(object[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException();
            }
            // The row array must have exactly one value per column, or the positional lookups
            // would misread values or go out of range.
            if (_columns.Count != data.Length)
            {
                throw new ArgumentException();
            }
            _data = data;
        }
        static PropertyType()
        {
            _columns = new List<string>();
            // This order defines the index every getter uses, so it must follow the row layout of
            // the PropertyType table.
            _columns.AddRange(new string[] { "id", "reference_id", "name" });
        }
        //static initializer. 
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<string> _columns;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Type _typeOf;
    }
}
