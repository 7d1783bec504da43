/*
 * Wraps one ProcessorType row that names a processor and points to the Reference that provides its
 * runtime type. The runtime Type, the configuration settings and the created instance are each
 * loaded lazily and kept, each under a lock on this object. Instance builds the object from TypeOf
 * with ConfigurationSettings as its constructor argument. Dispose and the finalizer release that
 * instance when it is IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    internal sealed class ProcessorType : IDisposable, IEquatable<ProcessorType>
    {
        #region Static Fields

        /// <summary>
        /// Column order of the data array; the array must hold exactly five values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<string> _columns;

        #endregion

        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;

        /// <summary>
        /// Null when configuration_setting_id is DBNull. _configurationSettingsLoaded stops the
        /// lookup from running more than once.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SettingCollection<ConfigurationSetting> _configurationSettings;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _configurationSettingsLoaded;

        /// <summary>
        /// Created on first read of Instance and dropped by Dispose, so a read after Dispose
        /// creates a new object.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object _instance;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Type _typeOf;

        #endregion

        #region Static Constructors

        static ProcessorType()
        {
            _columns = new List<string>();
            _columns.AddRange(new string[] {
                "id",
                "reference_id",
                "configuration_setting_id",
                "name",
                "kind"});
        }

        #endregion

        #region Constructors

        private ProcessorType(object[] data)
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

        ~ProcessorType()
        {
            Dispose(false);
        }

        #endregion

        #region Public Methods

        public void Dispose()
        {
            // SuppressFinalize runs after the release, so the finalizer does not repeat the work.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        public bool Equals(ProcessorType other)
        {
            return other != null && Id == other.Id;
        }

        #endregion

        #region Operators

        public static bool operator ==(ProcessorType obj1, ProcessorType obj2)
        {
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }

            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
            {
                return false;
            }

            return obj1.Equals(obj2);
        }

        public static bool operator !=(ProcessorType obj1, ProcessorType obj2)
        {
            return !(obj1 == obj2);
        }

        #endregion

        #region Overrides

        public override bool Equals(object obj)
        {
            return obj != null && obj is ProcessorType && Id == ((ProcessorType)obj).Id;
        }

        public override int GetHashCode()
        {
            return String.Format("ProcessorType;Id={0}", Id).GetHashCode();
        }

        #endregion

        #region Properties

        public SettingCollection<ConfigurationSetting> ConfigurationSettings
        {
            get
            {
                lock (this)
                {
                    if (!_configurationSettingsLoaded)
                    {
                        object value = _data[_columns.IndexOf("configuration_setting_id")];
                        if (!Convert.IsDBNull(value))
                        {
                            ConfigurationSetting configurationSetting = ConfigurationSettingManager.GetConfigurationSettingById((int)value);
                            // The setting's Value must be a
                            // SettingCollection<ConfigurationSetting>, or InvalidCastException is
                            // thrown, and the loaded flag stays unset.
                            _configurationSettings = (SettingCollection<ConfigurationSetting>)configurationSetting.Value;
                        }
                        _configurationSettingsLoaded = true;
                    }
                    return _configurationSettings;
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Id
        {
            get { return (int)_data[_columns.IndexOf("id")]; }
        }

        public object Instance
        {
            get
            {
                // The lock is re-entrant, so reading TypeOf and ConfigurationSettings here, which
                // lock the same object, does not deadlock.
                lock (this)
                {
                    if (_instance == null)
                    {
                        // The collection, which may be null, goes in as the single constructor
                        // argument. The type therefore needs a public one-argument constructor
                        // that accepts it.
                        _instance = Activator.CreateInstance(TypeOf, ConfigurationSettings);
                    }
                    return _instance;
                }
            }
        }

        public ProcessorKind Kind
        {
            get { return (ProcessorKind)_data[_columns.IndexOf("kind")]; }
        }

        public string Name
        {
            get { return (string)_data[_columns.IndexOf("name")]; }
        }

        public Type TypeOf
        {
            get
            {
                lock (this)
                {
                    if (_typeOf == null)
                    {
                        // Looked up once by reference_id; the Reference supplies the Type that
                        // Instance constructs.
                        var reference = ReferenceManager.GetReferenceById((int)_data[_columns.IndexOf("reference_id")]);
                        _typeOf = reference.Type;
                    }
                    return _typeOf;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The explicit Dispose path and the finalizer path both reach this code, and the flag is
        /// not consulted. Only an instance that implements IDisposable is disposed. Setting the
        /// field to null afterwards means a second call does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            lock (this)
            {
                if (_instance != null)
                {
                    var disposable = _instance as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                    _instance = null;
                }
            }
        }

        #endregion
    }
}
