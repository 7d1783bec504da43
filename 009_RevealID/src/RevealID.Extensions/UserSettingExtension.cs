/*
 * Two Binding subclasses for XAML that read and write a settings object: one binds to
 * RevealID.UserSettings.Default and the other to RevealID.Settings.Default.
 */
using System.Windows.Data;

namespace RevealID.Extensions
{
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class UserSettingExtension : Binding
    {
        public UserSettingExtension()
        {
            Initialize();
        }

        public UserSettingExtension(string path)
            : base(path)
        {
            Initialize();
        }

        /// <summary>
        /// Both constructors run this, so the source and mode are set whether or not a path is
        /// given; TwoWay lets edits in a control write back to the settings object.
        /// </summary>
        private void Initialize()
        {
            this.Source = RevealID.UserSettings.Default;
            this.Mode = BindingMode.TwoWay;
        }
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class SettingExtension : Binding
    {
        public SettingExtension()
        {
            Initialize();
        }

        public SettingExtension(string path)
            : base(path)
        {
            Initialize();
        }

        private void Initialize()
        {
            this.Source = RevealID.Settings.Default;
            this.Mode = BindingMode.TwoWay;
        }
    }
}
