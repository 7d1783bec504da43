namespace CaldaVel.MiteTia.Platform {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed partial class SystemSettings : global::System.Configuration.ApplicationSettingsBase {
        private static SystemSettings defaultInstance = ((SystemSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new SystemSettings())));

        public static SystemSettings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AuditBiographicsEnabled {
            get {
                return ((bool)(this["AuditBiographicsEnabled"]));
            }
            set {
                this["AuditBiographicsEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AuditIdentificationEnabled {
            get {
                return ((bool)(this["AuditIdentificationEnabled"]));
            }
            set {
                this["AuditIdentificationEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::CaldaVel.MiteTia.SDK.AuthenticationSensitivityType AuthenticationSensitivity {
            get {
                return ((global::CaldaVel.MiteTia.SDK.AuthenticationSensitivityType)(this["AuthenticationSensitivity"]));
            }
            set {
                this["AuthenticationSensitivity"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CustomerExperienceEnabled {
            get {
                return ((bool)(this["CustomerExperienceEnabled"]));
            }
            set {
                this["CustomerExperienceEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Simplex")]
        public global::CaldaVel.MiteTia.SDK.DuplexModeType DuplexMode {
            get {
                return ((global::CaldaVel.MiteTia.SDK.DuplexModeType)(this["DuplexMode"]));
            }
            set {
                this["DuplexMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LicenseServer {
            get {
                return ((string)(this["LicenseServer"]));
            }
            set {
                this["LicenseServer"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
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
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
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
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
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
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ProductNotificationsEnabled {
            get {
                return ((bool)(this["ProductNotificationsEnabled"]));
            }
            set {
                this["ProductNotificationsEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool LibraryNotificationsEnabled {
            get {
                return ((bool)(this["LibraryNotificationsEnabled"]));
            }
            set {
                this["LibraryNotificationsEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ConnectToSecurePortInLicenseServer {
            get {
                return ((bool)(this["ConnectToSecurePortInLicenseServer"]));
            }
            set {
                this["ConnectToSecurePortInLicenseServer"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TechnicalSupportName {
            get {
                return ((string)(this["TechnicalSupportName"]));
            }
            set {
                this["TechnicalSupportName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TechnicalSupportLink {
            get {
                return ((string)(this["TechnicalSupportLink"]));
            }
            set {
                this["TechnicalSupportLink"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TechnicalSupportClickToContactMessage {
            get {
                return ((string)(this["TechnicalSupportClickToContactMessage"]));
            }
            set {
                this["TechnicalSupportClickToContactMessage"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TechnicalSupportPleaseContactMessage {
            get {
                return ((string)(this["TechnicalSupportPleaseContactMessage"]));
            }
            set {
                this["TechnicalSupportPleaseContactMessage"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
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
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnableLicensingPhoneHome {
            get {
                return ((bool)(this["EnableLicensingPhoneHome"]));
            }
            set {
                this["EnableLicensingPhoneHome"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReportAttentionAsEnabled {
            get {
                return ((bool)(this["ReportAttentionAsEnabled"]));
            }
            set {
                this["ReportAttentionAsEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Passed")]
        public global::CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult ReportAttentionAs {
            get {
                return ((global::CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult)(this["ReportAttentionAs"]));
            }
            set {
                this["ReportAttentionAs"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Windows")]
        public string ServiceLanguage {
            get {
                return ((string)(this["ServiceLanguage"]));
            }
            set {
                this["ServiceLanguage"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(global::CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DemoMode {
            get {
                return ((bool)(this["DemoMode"]));
            }
            set {
                this["DemoMode"] = value;
            }
        }
    }
}
