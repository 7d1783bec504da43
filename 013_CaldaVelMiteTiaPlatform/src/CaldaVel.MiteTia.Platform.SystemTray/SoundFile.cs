/*
 * Wraps one named sound for the settings page. The constructor checks the data as wave audio
 * through a SoundPlayer and keeps the player for playback. For non-default files it also keeps a
 * copy of the raw bytes in Data, while default files leave Data null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Media;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
    [DebuggerDisplay("Name = {Name}")]
    internal class SoundFile
    {
        public SoundFile(string name, Stream stream, bool isDefault)
        {
            if (string.IsNullOrEmpty(name) || stream == null)
            {
                throw new ArgumentException();
            }
            _name = name;
            _soundPlayer = new SoundPlayer(stream);
            //HACK: Load stream to find if it's corrupt
            _soundPlayer.Load();
            _isDefault = isDefault;
            if (!isDefault)
            {
                // The stream must be seekable, since its whole Length is copied again from
                // position 0 after Load has already read it.
                _data = new byte[stream.Length];
                stream.Position = 0;
                stream.Read(_data, 0, _data.Length);
            }
        }

        public void Play()
        {
            // Blocks the calling thread until the sound has finished.
            _soundPlayer.PlaySync();
        }

        public override string ToString()
        {
            return _name;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SoundPlayer _soundPlayer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isDefault;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] _data;

        public byte[] Data
        {
            get { return _data; }
        }

        public bool IsDefault
        {
            get { return _isDefault; }
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
