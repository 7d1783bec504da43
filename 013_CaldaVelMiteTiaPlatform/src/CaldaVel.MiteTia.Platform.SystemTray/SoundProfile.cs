/*
 * Groups sound events under a profile name with a default flag, and works out its modified state
 * from its events. Copy produces an unmodified twin holding the same files, which the settings
 * control keeps as the unchanged profile while the original is edited.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
    [DebuggerDisplay("Name = {Name}")]
    internal class SoundProfile
    {
        public SoundProfile(string name, IEnumerable<SoundEvent> events, bool isDefault)
        {
            if (string.IsNullOrEmpty(name) || events == null)
            {
                throw new ArgumentException();
            }
            _name = name;
            // The list is copied, but the SoundEvent objects are shared with the caller.
            _events = new List<SoundEvent>(events);
            _isDefault = isDefault;
        }

        public SoundProfile Copy()
        {
            var events = new List<SoundEvent>();
            foreach (var soundEvent in _events)
            {
                // The new events share the same SoundFile instances but start with IsModified
                // false, so the copy reports as unmodified.
                events.Add(new SoundEvent(soundEvent.Name, soundEvent.File, false));
            }
            var copy = new SoundProfile(_name, events, _isDefault);
            // The default flag goes to the copy: after this call this instance reports IsDefault
            // false.
            _isDefault = false;
            return copy;
        }

        public override string ToString()
        {
            return Name;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SoundEvent> _events;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isDefault;

        public SoundEvent[] Events
        {
            // Returns a new array sorted by name on each read.
            get { return _events.OrderBy(it => it.Name).ToArray(); }
        }

        public bool IsDefault
        {
            get { return _isDefault; }
        }

        public bool IsModified
        {
            get { return _events.Exists(it => it.IsModified); }
        }

        public string Name
        {
            // For example, a modified profile named Quiet reads as "Quiet (modified)". The
            // Contains check stops the suffix from being added twice, and ToString returns this
            // text for the combo box.
            get { return (IsModified && !_name.Contains("(modified)")) ? string.Format("{0} (modified)", _name) : _name; }
        }
    }
}
