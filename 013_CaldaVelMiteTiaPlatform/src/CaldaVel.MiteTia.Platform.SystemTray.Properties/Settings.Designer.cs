namespace CaldaVel.MiteTia.Platform.SystemTray.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.ApplicationSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.DateTime CheckForUpdateDate {
            get {
                return ((global::System.DateTime)(this["CheckForUpdateDate"]));
            }
            set {
                this["CheckForUpdateDate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.ApplicationSettingsProvider))]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool DisplayExitPrompt {
            get {
                return ((bool)(this["DisplayExitPrompt"]));
            }
            set {
                this["DisplayExitPrompt"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.ApplicationSettingsProvider))]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.DateTime CheckForUpdateLibraryDate {
            get {
                return ((global::System.DateTime)(this["CheckForUpdateLibraryDate"]));
            }
            set {
                this["CheckForUpdateLibraryDate"] = value;
            }
        }
    }
}
