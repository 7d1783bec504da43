using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
    /// <summary>
    /// The sounds the tray program plays on document and reader events: the sound files, the profiles that map each
    /// event to a file, and the active profile.
    /// </summary>
    /// <remarks>
    /// The default files and the default profile ship inside the program; the files and profiles the user adds, and
    /// the active profile, are kept in <c>SoundSettings.xml</c> in the user's settings folder of the program.
    /// </remarks>
    internal class SoundSettings
    {
        #region Constants

        /// <summary>
        /// The name of the profile that ships with the program.
        /// </summary>
        public const string DefaultProfileName = "MiteTia Default";

        private const string SettingsFileName = "SoundSettings.xml";
        /// <summary>
        /// Embedded sound names start with this prefix. The rest, for example "Passed.wav", becomes
        /// the file name that DefaultEvents refers to.
        /// </summary>
        private const string SoundResourcePrefix = "CaldaVel.MiteTia.Platform.SystemTray.Sounds.";

        /// <summary>
        /// The events the program plays a sound for, with the default file of each (null: silent).
        /// </summary>
        private static readonly string[,] DefaultEvents =
        {
            { "Passed", "Passed.wav" },
            { "Failed", "Failed.wav" },
            { "Caution", "Caution.wav" },
            { "Attention", "Caution.wav" },
            { "Unknown", null },
            { "FlipDocument", "Flip.wav" },
            { "DocumentInserted", null },
            { "RemoveDocument", "Remove.wav" },
            { "ReaderOnline", null },
            { "ReaderOffline", "Error.wav" },
            { "SystemError", "Error.wav" },
        };

        #endregion

        #region Data Members

        private readonly List<SoundFile> _files = new List<SoundFile>();
        private readonly List<SoundProfile> _profiles = new List<SoundProfile>();
        private SoundProfile _activeProfile;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the file the settings are kept in.
        /// </summary>
        public static string SettingsFile
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                // GetEntryAssembly returns null when the process was not started from a managed
                // executable.
                string application = (entry != null) ? entry.GetName().Name : "CaldaVel.MiteTia.Platform.SystemTray";
                // With the fallback name, this is
                // LocalApplicationData\CaldaVel\CaldaVel.MiteTia.Platform.SystemTray\SoundSettings.xml.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CaldaVel", application, SettingsFileName);
            }
        }

        public SoundFile[] Files
        {
            // Returns a copy; changes to the array do not reach the settings.
            get { return _files.ToArray(); }
        }

        public SoundProfile[] Profiles
        {
            get { return _profiles.ToArray(); }
        }

        public SoundProfile ActiveProfile
        {
            get { return _activeProfile; }
        }

        #endregion

        #region Load and Save

        /// <summary>
        /// Loads the default files and profile, then the user's files, profiles and active profile.
        /// </summary>
        public static SoundSettings Load()
        {
            SoundSettings settings = new SoundSettings();
            // Defaults are loaded first. User files and profiles whose names clash with them are
            // skipped, and an unknown active profile falls back to the default.
            settings.LoadDefaults();

            string file = SettingsFile;
            if (File.Exists(file))
            {
                try
                {
                    settings.LoadUserSettings(XElement.Load(file));
                }
                catch (Exception ex)
                {
                    // A bad file does not stop the program. Defaults stay, along with any entries
                    // read before the failure.
                    CaldaVel.Common.Log.Warning("Sound settings in {0} not loaded: {1}", file, ex.Message);
                }
            }
            return settings;
        }

        /// <summary>
        /// Keeps the user's files, profiles and the active profile.
        /// </summary>
        public void Save()
        {
            // Default files and the default profile are never written; they are rebuilt from the
            // program on every load.
            XElement root = new XElement("SoundSettings", new XAttribute("activeProfile", _activeProfile.Name));
            foreach (SoundFile file in _files.Where(it => !it.IsDefault))
            {
                // Sound data is stored inline as Base64, about a third larger: a 30,000-byte wave
                // becomes 40,000 characters.
                root.Add(new XElement("File", new XAttribute("name", file.Name), Convert.ToBase64String(file.Data)));
            }
            foreach (SoundProfile profile in _profiles.Where(it => !it.IsDefault))
            {
                root.Add(new XElement("Profile", new XAttribute("name", profile.Name),
                    profile.Events.Select(it => new XElement("Event", new XAttribute("name", it.Name), new XAttribute("file", it.File != null ? it.File.Name : string.Empty)))));
            }

            string path = SettingsFile;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            root.Save(path);
        }

        private void LoadDefaults()
        {
            Assembly assembly = typeof(SoundSettings).Assembly;
            foreach (string resource in assembly.GetManifestResourceNames().Where(it => it.StartsWith(SoundResourcePrefix, StringComparison.Ordinal)))
            {
                // The whole resource is copied into memory so the data outlives the closed
                // resource stream.
                MemoryStream stream = new MemoryStream();
                using (Stream source = assembly.GetManifestResourceStream(resource))
                {
                    source.CopyTo(stream);
                }
                // Rewound so the sound is read from its start.
                stream.Position = 0;
                _files.Add(new SoundFile(resource.Substring(SoundResourcePrefix.Length), stream, true));
            }

            List<SoundEvent> events = new List<SoundEvent>();
            for (int i = 0; i < DefaultEvents.GetLength(0); i++)
            {
                events.Add(new SoundEvent(DefaultEvents[i, 0], FindFile(DefaultEvents[i, 1]), false));
            }
            _activeProfile = new SoundProfile(DefaultProfileName, events, true);
            _profiles.Add(_activeProfile);
        }

        private void LoadUserSettings(XElement root)
        {
            foreach (XElement element in root.Elements("File"))
            {
                string name = (string)element.Attribute("name");
                // A file name already taken (case ignored), by a default or by an earlier entry,
                // is skipped; the first one wins.
                if (FindFile(name) == null)
                {
                    _files.Add(new SoundFile(name, new MemoryStream(Convert.FromBase64String(element.Value)), false));
                }
            }
            foreach (XElement element in root.Elements("Profile"))
            {
                string name = (string)element.Attribute("name");
                // Profile names are matched case-sensitively here.
                if (_profiles.Any(it => it.Name == name))
                {
                    continue;
                }
                List<SoundEvent> events = new List<SoundEvent>();
                // Every profile gets exactly one event per DefaultEvents row, in row order. Stored
                // events with other names are dropped.
                for (int i = 0; i < DefaultEvents.GetLength(0); i++)
                {
                    string eventName = DefaultEvents[i, 0];
                    XElement stored = element.Elements("Event").FirstOrDefault(it => (string)it.Attribute("name") == eventName);
                    // An event missing from the stored profile takes the default file. One naming
                    // an unknown file becomes silent.
                    events.Add(new SoundEvent(eventName, FindFile(stored != null ? (string)stored.Attribute("file") : DefaultEvents[i, 1]), false));
                }
                _profiles.Add(new SoundProfile(name, events, false));
            }
            string active = (string)root.Attribute("activeProfile");
            // A missing or unknown name keeps the default profile active.
            _activeProfile = _profiles.FirstOrDefault(it => it.Name == active) ?? _activeProfile;
        }

        private SoundFile FindFile(string name)
        {
            // Case-insensitive. A null or empty name means silent.
            return string.IsNullOrEmpty(name) ? null : _files.FirstOrDefault(it => string.Compare(it.Name, name, true) == 0);
        }

        #endregion

        #region Files and Profiles

        public void AddFile(SoundFile file)
        {
            _files.Add(file);
        }

        /// <summary>
        /// Removes a file; the events that played it become silent.
        /// </summary>
        public void DeleteFile(SoundFile file)
        {
            _files.Remove(file);
            // Every profile is checked, including the default one, so no event keeps the removed
            // file.
            foreach (SoundEvent soundEvent in _profiles.SelectMany(it => it.Events).Where(it => it.File == file))
            {
                soundEvent.SetFile(null);
            }
        }

        public void AddProfile(SoundProfile profile)
        {
            _profiles.Add(profile);
        }

        /// <summary>
        /// Removes a profile; the default profile becomes active when the active one is removed.
        /// </summary>
        public void DeleteProfile(SoundProfile profile)
        {
            _profiles.Remove(profile);
            if (_activeProfile == profile)
            {
                // Falls back to the first remaining profile if the default one is gone, or to null
                // when none is left.
                _activeProfile = _profiles.FirstOrDefault(it => it.Name == DefaultProfileName) ?? _profiles.FirstOrDefault();
            }
        }

        public void SetActiveProfile(SoundProfile profile)
        {
            _activeProfile = profile;
        }

        /// <summary>
        /// Adds a new profile under a name, with the files of the events of another.
        /// </summary>
        public SoundProfile SaveProfileAs(SoundProfile profile, string name)
        {
            // The new events share the file references but not the events themselves, so editing
            // the new profile leaves the source unchanged. The name is not checked here.
            SoundProfile saved = new SoundProfile(name, profile.Events.Select(it => new SoundEvent(it.Name, it.File, false)), false);
            _profiles.Add(saved);
            return saved;
        }

        #endregion
    }
}
