using System;
using System.Collections.Generic;
using System.Diagnostics;
using CaldaVel.Common.Imaging;
using CaldaVel.Common;
namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// A setting backed by a database row. The setting type chooses which typed column holds the
    /// value, and equality and hashing use Id only.
    /// </summary>
    [DebuggerDisplay("Name = {Name}")]
    public sealed class ConfigurationSetting : IEquatable<ConfigurationSetting>, ISetting
    {
        /// <summary>
        /// Value indicates if this <see cref="ConfigurationSetting"/> is identical to the specified <see cref="ConfigurationSetting"/>
        /// </summary>
        /// <param name="other">
        /// A <see cref="ConfigurationSetting"/> to compare to this <see cref="ConfigurationSetting"/>
        /// </param>
        /// <returns>
        /// <b>true</b> if the specified <see cref="ConfigurationSetting"/> is identical to this <see cref="ConfigurationSetting"/>; otherwise <b>false</b>.
        /// </returns>
        public bool Equals(ConfigurationSetting other)
        {
            return (other != (object)null) && (Id == other.Id);
        }
        /// <summary>
        /// Gets the value of this <see cref="ConfigurationSetting"/>
        /// </summary>
        public object Value
        {
            get
            {
                // The value is worked out once and then kept. A flag is used instead of a null
                // test because null is a valid loaded result.
                if (!_valueLoaded)
                {
                    // The setting type selects the one column to read, and the other value columns
                    // are ignored.
                    if (Type == typeof(bool))
                    {
                        object value = _data[_columns.IndexOf("value_boolean")];
                        // A database null arrives as DBNull and is turned into a plain null.
                        _value = !Convert.IsDBNull(value) ? value : null;
                    }
                    else if (Type == typeof(double))
                    {
                        object value = _data[_columns.IndexOf("value_double")];
                        _value = !Convert.IsDBNull(value) ? value : null;
                    }
                    else if (Type == typeof(int))
                    {
                        object value = _data[_columns.IndexOf("value_integer")];
                        _value = !Convert.IsDBNull(value) ? value : null;
                    }
                    else if (Type.IsEnum)
                    {
                        // Enums are stored in the integer column and converted to the setting's
                        // own enum type with Enum.ToObject.
                        object value = _data[_columns.IndexOf("value_integer")];
                        _value = !Convert.IsDBNull(value) ? Enum.ToObject(Type, value) : null;
                    }
                    else if (Type == typeof(string))
                    {
                        object value = _data[_columns.IndexOf("value_string")];
                        _value = !Convert.IsDBNull(value) ? value : null;
                    }
                    else if (Type == typeof(Processor))
                    {
                        object value = _data[_columns.IndexOf("value_processor_id")];
                        // The processor is resolved through ProcessorManager only on the first
                        // read.
                        _value = !Convert.IsDBNull(value) ? ProcessorManager.GetProcessorById((int)value) : null;
                    }
                    else if (Type == typeof(SettingCollection<ConfigurationSetting>))
                    {
                        // For nested settings, the children are the rows whose parent is this Id.
                        // They are wrapped in a collection that carries this setting's name.
                        _value = new SettingCollection<ConfigurationSetting>(Name, ConfigurationSettingManager.GetConfigurationSettingsByParentId(Id));
                    }
                    else
                    {
                        // An unmapped type throws on every read, because _valueLoaded is not set
                        // on this path.
                        throw new InvalidOperationException("Invalid configuration setting type");
                    }
                    // This is set only after one of the branches has succeeded.
                    _valueLoaded = true;
                }
                return _value;
            }
        }
        /// <summary>
        /// Determines if two instances of <see cref="ConfigurationSetting"/> are equal
        /// </summary>
        /// <param name="obj1">
        /// The first <see cref="ConfigurationSetting"/> to compare
        /// </param>
        /// <param name="obj2">
        /// The second <see cref="ConfigurationSetting"/> to compare
        /// </param>
        /// <returns>
        /// <b>true</b> if both instances of <see cref="ConfigurationSetting"/> are equal; otherwise <b>false</b>
        /// </returns>
        public static bool operator ==(ConfigurationSetting obj1, ConfigurationSetting obj2)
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
        /// Determines if two instances of <see cref="ConfigurationSetting"/> are not equal
        /// </summary>
        /// <param name="obj1">
        /// The first <see cref="ConfigurationSetting"/> to compare
        /// </param>
        /// <param name="obj2">
        /// The second <see cref="ConfigurationSetting"/> to compare
        /// </param>
        /// <returns>
        /// <b>true</b> if both instances of <see cref="ConfigurationSetting"/> are not equal; otherwise <b>false</b>
        /// </returns>
        public static bool operator !=(ConfigurationSetting obj1, ConfigurationSetting obj2)
        {
            return !(obj1 == obj2);
        }
        /// <summary>
        /// Value indicates if this <see cref="ConfigurationSetting"/> is identical to a specified <see cref="Object"/>
        /// </summary>
        /// <param name="obj">
        /// An <see cref="Object"/> to compare to this <see cref="ConfigurationSetting"/>
        /// </param>
        /// <returns>
        /// <b>true</b> if the specified <see cref="Object"/> is identical to this <see cref="ConfigurationSetting"/>; otherwise <b>false</b>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return (obj != null) && (obj is ConfigurationSetting) && (Id == ((ConfigurationSetting)obj).Id);
        }
        /// <summary>
        /// A hash code for this <see cref="ConfigurationSetting"/>
        /// </summary>
        /// <returns>
        /// The hash code for this <see cref="ConfigurationSetting"/>
        /// </returns>
        public override int GetHashCode()
        {
            return ("ConfigurationSetting;Id=" + Id).GetHashCode();
        }
        /// <summary>
        /// Gets the name of this <see cref="ConfigurationSetting"/>
        /// </summary>
        public string Name
        {
            get
            {
                // Name and Type both come from the lazily loaded SettingType, so the first access
                // to either one triggers a lookup.
                return SettingType.Name;
            }
        }
        /// <summary>
        /// Gets the priority of this <see cref="ConfigurationSetting"/>
        /// </summary>
        public byte Priority
        {
            get
            {
                // Unboxing to byte requires the stored object to be a boxed byte exactly.
                return (byte)_data[_columns.IndexOf("priority")];
            }
        }
        /// <summary>
        /// Gets the <see cref="Type"/> of this <see cref="ConfigurationSetting"/>
        /// </summary>
        public Type Type
        {
            get
            {
                return SettingType.TypeOf;
            }
        }
        /// <summary>
        /// Gets the Id of this <see cref="ConfigurationSetting"/>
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
        /// Gets the <see cref="SettingType"/> of this <see cref="ConfigurationSetting"/>
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SettingType SettingType
        {
            get
            {
                // The lock makes concurrent readers load the setting type only once per instance.
                // After that the cached reference is returned.
                lock (this)
                {
                    if (_settingType == null)
                    {
                        _settingType = SettingTypeManager.GetSettingTypeById((int)_data[_columns.IndexOf("type_id")]);
                    }
                    return _settingType;
                }
            }
        }
        private ConfigurationSetting(object[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException();
            }
            // The row array must have exactly one value per column, or the positional lookups
            // would misread values.
            if (_columns.Count != data.Length)
            {
                throw new ArgumentException();
            }
            _data = data;
        }
        static ConfigurationSetting()
        {
            _columns = new List<string>();
            // This order defines the index every getter uses, so it must follow the row layout of
            // the table.
            _columns.AddRange(new string[] { "id", "type_id", "parent_id", "priority", "value_processor_id", "value_boolean", "value_double", "value_integer", "value_string" });
        }
        //static initializer
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<string> _columns;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SettingType _settingType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object _value;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _valueLoaded;
    }
}
