namespace CustomerExperience {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        static Settings() {
            try {
                Settings.Default.Upgrade ();
            }
            catch (global::System.Exception) {
            }
        }
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ArchiveDocumentSamples {
            get {
                return ((bool)(this["ArchiveDocumentSamples"]));
            }
            set {
                this["ArchiveDocumentSamples"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ArchiveDocumentSamplesFolder {
            get {
                return ((string)(this["ArchiveDocumentSamplesFolder"]));
            }
            set {
                this["ArchiveDocumentSamplesFolder"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int DataRetentionDays {
            get {
                return ((int)(this["DataRetentionDays"]));
            }
            set {
                this["DataRetentionDays"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int DocumentSampleTransferLimit {
            get {
                return ((int)(this["DocumentSampleTransferLimit"]));
            }
            set {
                this["DocumentSampleTransferLimit"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Day")]
        public global::CaldaVel.EnterpriseServices.TransferLimitInterval DocumentSampleTransferLimitInterval {
            get {
                return ((global::CaldaVel.EnterpriseServices.TransferLimitInterval)(this["DocumentSampleTransferLimitInterval"]));
            }
            set {
                this["DocumentSampleTransferLimitInterval"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableDocumentSampleTransferLimit {
            get {
                return ((bool)(this["EnableDocumentSampleTransferLimit"]));
            }
            set {
                this["EnableDocumentSampleTransferLimit"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string IntermediaryAddress {
            get {
                return ((string)(this["IntermediaryAddress"]));
            }
            set {
                this["IntermediaryAddress"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Error, Warning, Info")]
        public global::CaldaVel.Common.Log.Category LogFilter {
            get {
                return ((global::CaldaVel.Common.Log.Category)(this["LogFilter"]));
            }
            set {
                this["LogFilter"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int LogMaxFileSize {
            get {
                return ((int)(this["LogMaxFileSize"]));
            }
            set {
                this["LogMaxFileSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int LogRetentionDays {
            get {
                return ((int)(this["LogRetentionDays"]));
            }
            set {
                this["LogRetentionDays"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyAddress {
            get {
                return ((string)(this["ProxyAddress"]));
            }
            set {
                this["ProxyAddress"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyCredentials {
            get {
                return ((string)(this["ProxyCredentials"]));
            }
            set {
                this["ProxyCredentials"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseIntermediaryServer {
            get {
                return ((bool)(this["UseIntermediaryServer"]));
            }
            set {
                this["UseIntermediaryServer"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseProxyServer {
            get {
                return ((bool)(this["UseProxyServer"]));
            }
            set {
                this["UseProxyServer"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WriteErrorsToSystemEventLog {
            get {
                return ((bool)(this["WriteErrorsToSystemEventLog"]));
            }
            set {
                this["WriteErrorsToSystemEventLog"] = value;
            }
        }
    }
}
