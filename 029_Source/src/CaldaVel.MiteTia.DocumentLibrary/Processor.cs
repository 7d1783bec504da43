/*
 * Wraps one Processor row that links a processor type to an optional settings record. Name and
 * Instance come from its ProcessorType, which ProcessorTypeManager looks up by type_id on first
 * use. Settings are loaded once from SettingManager and then kept. Export writes the name and
 * settings as XML. Equality and the hash code use only the id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Diagnostics;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.DocumentLibrary
{
    [DebuggerDisplay("Name = {" + nameof(Name) + "}")]
    public sealed class Processor : IEquatable<Processor>
    {
        #region Static Fields

        /// <summary>
        /// Column order of the data array; setting_id may be DBNull.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<string> _columns;

        #endregion

        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object[] _data;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ProcessorType _processorType;

        /// <summary>
        /// Null when the row has no setting_id. _settingsLoaded records that the load already ran,
        /// so a null result is not looked up again.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SettingCollection<Setting> _settings;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _settingsLoaded;

        #endregion

        #region Static Constructors

        static Processor()
        {
            _columns = new List<string>();
            _columns.AddRange(new string[] {
                "id",
                "type_id",
                "setting_id" });
        }

        #endregion

        #region Constructors

        private Processor(object[] data)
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

        #region Public Methods

        public bool Equals(Processor other)
        {
            return other != null && Id == other.Id;
        }

        #endregion

        #region Operators

        public static bool operator ==(Processor obj1, Processor obj2)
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

        public static bool operator !=(Processor obj1, Processor obj2)
        {
            return !(obj1 == obj2);
        }

        #endregion

        #region Overrides

        public override bool Equals(object obj)
        {
            return obj != null && obj is Processor && Id == ((Processor)obj).Id;
        }

        public override int GetHashCode()
        {
            return String.Format("Processor;Id={0}", Id).GetHashCode();
        }

        #endregion

        #region Properties

        public string Name
        {
            // Reading Name or Instance loads the ProcessorType on first use.
            get { return ProcessorType.Name; }
        }

        public object Instance
        {
            get { return ProcessorType.Instance; }
        }

        public SettingCollection<Setting> Settings
        {
            get
            {
                // Locking on the instance makes concurrent first reads run the lookup once;
                // ProcessorType locks on the same object.
                lock (this)
                {
                    if (!_settingsLoaded)
                    {
                        object value = _data[_columns.IndexOf("setting_id")];
                        if (!Convert.IsDBNull(value))
                        {
                            Setting setting = SettingManager.GetSettingById((int)value);
                            // The setting's Value must be a SettingCollection<Setting>, or the
                            // cast throws InvalidCastException, and _settingsLoaded stays false.
                            _settings = (SettingCollection<Setting>)setting.Value;
                        }
                        _settingsLoaded = true;
                    }
                    return _settings;
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int Id
        {
            get { return (int)_data[_columns.IndexOf("id")]; }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Writes a Processor element with a name attribute. A Settings child is written only when
        /// the processor has settings.
        /// </summary>
        internal void Export(XElement element)
        {
            XElement processorElement = new XElement("Processor");
            element.Add(processorElement);
            processorElement.SetAttributeValue("name", Name);

            if (Settings != null)
            {
                XElement settingsElement = new XElement("Settings");
                processorElement.Add(settingsElement);
                // Settings are written in ascending Priority order, whatever order the collection
                // holds them in.
                foreach (var setting in Settings.OrderBy(it => it.Priority))
                {
                    setting.Export(settingsElement);
                }
            }
        }

        #endregion

        #region Private Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ProcessorType ProcessorType
        {
            get
            {
                lock (this)
                {
                    // Fetched once from ProcessorTypeManager, which may return its cached
                    // instance, and kept for later reads.
                    if (_processorType == null)
                    {
                        _processorType = ProcessorTypeManager.GetProcessorTypeById((int)_data[_columns.IndexOf("type_id")]);
                    }
                    return _processorType;
                }
            }
        }

        #endregion
    }
}
