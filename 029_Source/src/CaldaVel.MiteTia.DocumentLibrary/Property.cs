using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;
namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// Property represents an association between an image-based document and a scalar value.
    /// </summary>
    [DebuggerDisplay("Name = {Name}")]
    public sealed class Property : IEquatable<Property>
    {
        #region Instance Methods
        /// <summary>
        /// Value indicates if this <see cref="Property"/> object is identical to the specific <see cref="Property"/> object
        /// </summary>
        /// <param name="other">
        /// A <see cref="Property"/> object to compare to this <see cref="Property"/> object
        /// </param>
        /// <returns>
        /// True if the specific <see cref="Property"/> object is identical to this <see cref="Property"/> object; otherwise false.
        /// </returns>
        public bool Equals(Property other)
        {
            // Identity is the "id" column only; the value and property type play no part in
            // equality or hashing.
            return (other != (object)null) && (Id == other.Id);
        }
        /// <summary>
        /// Determines if two instances of <see cref="Property"/> are equal
        /// </summary>
        /// <param name="obj1">
        /// The first <see cref="Property"/> to check for equality
        /// </param>
        /// <param name="obj2">
        /// The second <see cref="Property"/> to check for equality
        /// </param>
        /// <returns>
        /// True if both instances of <see cref="Property"/> are equal; otherwise false
        /// </returns>
        public static bool operator ==(Property obj1, Property obj2)
        {
            if ((object)obj1 == (object)obj2)
            {
                return true;
            }
            if (((object)obj1 == (object)null) || ((object)obj2 == (object)null))
            {
                return false;
            }
            return obj1.Equals(obj2);
        }
        /// <summary>
        /// Determines if two instances of <see cref="Property"/> are not equal
        /// </summary>
        /// <param name="obj1">
        /// The first <see cref="Property"/> to check for inequality
        /// </param>
        /// <param name="obj2">
        /// The second <see cref="Property"/> to check for inequality
        /// </param>
        /// <returns>
        /// True if both instances of <see cref="Property"/> are not equal; otherwise false
        /// </returns>
        public static bool operator !=(Property obj1, Property obj2)
        {
            return !(obj1 == obj2);
        }
        /// <summary>
        /// Value indicates if this <see cref="Property"/> object is identical to the specific <see cref="Object"/>
        /// </summary>
        /// <param name="obj">
        /// A <see cref="Object"/> to compare to this <see cref="Property"/> object
        /// </param>
        /// <returns>
        /// True if the specific <see cref="Object"/> is identical to this <see cref="Property"/> object; otherwise false.
        /// </returns>
        public override bool Equals(object obj)
        {
            return (obj != null) && (obj is Property) && (Id == ((Property)obj).Id);
        }
        /// <summary>
        /// A hash code for this <see cref="Property"/> object
        /// </summary>
        /// <returns>
        /// The hash code for this <see cref="Property"/> object
        /// </returns>
        public override int GetHashCode()
        {
            return ("Property;Id=" + Id).GetHashCode();
        }
        #endregion
        #region Instance Properties
        /// <summary>
        /// Gets the <see cref="Document"/> that owns this <see cref="Property"/>
        /// </summary>
        public Document Document
        {
            get
            {
                lock (this)
                {
                    if (_document == null)
                    {
                        // Resolved once under the lock; a null result is not cached, so it is
                        // looked up again on the next read.
                        _document = DocumentManager.GetDocumentById((int)_data[_columns.IndexOf("document_id")]);
                    }
                    return _document;
                }
            }
        }
        /// <summary>
        /// Gets the name of this <see cref="Property"/>
        /// </summary>
        public string Name
        {
            get
            {
                // Reading Name or Type loads the property type on first use.
                return PropertyType.Name;
            }
        }
        /// <summary>
        /// Gets the <see cref="Type"/> of value of this <see cref="Property"/>
        /// </summary>
        public Type Type
        {
            get
            {
                return PropertyType.TypeOf;
            }
        }
        /// <summary>
        /// Gets the value of this <see cref="Property"/>, will result an <see cref="Exception"/> if <see cref="Type"/> is not supported.
        /// </summary>
        public object Value
        {
            get
            {
                lock (this)
                {
                    // Only a non-null value is cached. A DBNull cell yields null and is re-read on
                    // every access; for a Field this repeats the lookup.
                    if (_value == null)
                    {
                        // Exactly one value column is read, chosen by the property type; the other
                        // value columns are ignored even if they hold data.
                        if (Type == typeof(bool))
                        {
                            // The cell is returned boxed as stored, so its runtime type comes from
                            // the row, not from Type.
                            object value = _data[_columns.IndexOf("value_boolean")];
                            _value = !Convert.IsDBNull(value) ? value : null;
                        }
                        else if (Type == typeof(int))
                        {
                            object value = _data[_columns.IndexOf("value_integer")];
                            _value = !Convert.IsDBNull(value) ? value : null;
                        }
                        else if (Type == typeof(Field))
                        {
                            object value = _data[_columns.IndexOf("value_field_id")];
                            // The field id must be a boxed int; a long or another numeric type
                            // throws InvalidCastException on unboxing.
                            _value = !Convert.IsDBNull(value) ? FieldManager.GetFieldById((int)value) : null;
                        }
                        else
                        {
                            // Any type other than bool, int or Field throws on every read, because
                            // nothing is cached on this path.
                            throw new InvalidOperationException("Invalid property type");
                        }
                    }
                    return _value;
                }
            }
        }
        #endregion
        #region Non-Public Instance Methods
        /// <summary>
        /// Export reads Value, so an unsupported property type makes the whole export throw.
        /// </summary>
        internal void Export(XElement element)
        {
            XElement elementProperty = new XElement("Property");
            element.Add(elementProperty);
            elementProperty.SetAttributeValue("name", Name);
            // A Field is written as a child element of the property; bool and int values become
            // the element text. A null value leaves only the name attribute.
            if (Value is Field)
            {
                ((Field)Value).Export(elementProperty, true);
            }
            else if (Value != null)
            {
                // XElement.SetValue writes bool as "true" or "false" and int in invariant culture.
                elementProperty.SetValue(Value);
            }
        }
        #endregion
        #region Non-Public Instance Constructors
        /// <summary>
        /// The array must hold exactly six cells, one per column in the order defined in the static
        /// constructor.
        /// </summary>
        private Property(object[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException();
            }
            if (_columns.Count != data.Length)
            {
                throw new ArgumentException();
            }
            _data = data;
        }
        #endregion
        #region Non-Public Instance Properties
        /// <summary>
        /// Gets the id of this <see cref="Property"/>
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Id
        {
            get
            {
                return (int)_data[_columns.IndexOf("id")];
            }
        }
        /// <summary>
        /// Gets the <see cref="PropertyType"/> of this <see cref="Property"/>
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PropertyType PropertyType
        {
            get
            {
                lock (this)
                {
                    if (_propertyType == null)
                    {
                        // The type is looked up once and reused by Name, Type and Value; a null
                        // result is looked up again on the next read.
                        _propertyType = PropertyTypeManager.GetPropertyTypeById((int)_data[_columns.IndexOf("type_id")]);
                    }
                    return _propertyType;
                }
            }
        }
        #endregion
        #region Non-Public Static Constructors
        static Property()
        {
            _columns = new List<string>();
            // Column positions are resolved by name through IndexOf, so the order here must match
            // the order of the row data passed to the constructor.
            _columns.AddRange(new string[] { "id", "document_id", "type_id", "value_field_id", "value_boolean", "value_integer" });
        }
        #endregion
        #region Non-Public Instance Fields
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Document _document;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PropertyType _propertyType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object _value;
        #endregion
        #region Non-Public Static Fields
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<string> _columns;
        #endregion
    }
}
