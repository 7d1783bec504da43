/*
 * Holds one named sound event and the sound file assigned to it, and tracks whether that
 * assignment changed since the flag was last cleared. SetFile raises the flag only for a different
 * file, Reset lowers it, and SoundProfile reads the flag to decide whether it is modified.
 */
using System;
using System.Diagnostics;
using System.Media;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
    [DebuggerDisplay("Name = {Name}")]
    internal class SoundEvent
    {
        public SoundEvent(string name, SoundFile file, bool isModified)
            : this(name, isModified)
        {
            _file = file;
        }

        public SoundEvent(string name, bool isModified)
        {
            // A null or empty name is rejected because the settings control matches event names
            // against tree node names.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException();
            }
            _name = name;
            _isModified = isModified;
        }

        public void Reset()
        {
            _isModified = false;
        }

        public void SetFile(SoundFile file)
        {
            // Compares by reference, so assigning the file already held leaves IsModified
            // unchanged; null is accepted and clears the assignment.
            if (_file != file)
            {
                _file = file;
                _isModified = true;
            }
        }

        public override string ToString()
        {
            return _name;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SoundFile _file;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isModified;

        public SoundFile File
        {
            get { return _file; }
        }

        public bool IsModified
        {
            get { return _isModified; }
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
