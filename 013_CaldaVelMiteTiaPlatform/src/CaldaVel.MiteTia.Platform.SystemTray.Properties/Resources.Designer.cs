namespace CaldaVel.MiteTia.Platform.SystemTray.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CaldaVel.MiteTia.Platform.SystemTray.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AlreadyRunning {
            get {
                return ResourceManager.GetString("AlreadyRunning", resourceCulture);
            }
        }
        
        internal static string ApplicationName {
            get {
                return ResourceManager.GetString("ApplicationName", resourceCulture);
            }
        }
        
        internal static string AutomaticSampleCollection_Assembly {
            get {
                return ResourceManager.GetString("AutomaticSampleCollection_Assembly", resourceCulture);
            }
        }
        
        internal static string AutomaticSampleCollection_AssemblyInstallDir {
            get {
                return ResourceManager.GetString("AutomaticSampleCollection_AssemblyInstallDir", resourceCulture);
            }
        }
        
        internal static string AutomaticSampleCollection_RegistryKey {
            get {
                return ResourceManager.GetString("AutomaticSampleCollection_RegistryKey", resourceCulture);
            }
        }
        
        internal static string AutomaticSampleCollection_SettingsForm {
            get {
                return ResourceManager.GetString("AutomaticSampleCollection_SettingsForm", resourceCulture);
            }
        }
        
        internal static string Balloon_ActivationOptionalText {
            get {
                return ResourceManager.GetString("Balloon_ActivationOptionalText", resourceCulture);
            }
        }
        
        internal static string Balloon_ActivationRequiredText {
            get {
                return ResourceManager.GetString("Balloon_ActivationRequiredText", resourceCulture);
            }
        }
        
        internal static string Balloon_ActivationRequiredTitle {
            get {
                return ResourceManager.GetString("Balloon_ActivationRequiredTitle", resourceCulture);
            }
        }
        
        internal static string Balloon_ErrorText {
            get {
                return ResourceManager.GetString("Balloon_ErrorText", resourceCulture);
            }
        }
        
        internal static string Balloon_LibraryUpdateAvailableText {
            get {
                return ResourceManager.GetString("Balloon_LibraryUpdateAvailableText", resourceCulture);
            }
        }
        
        internal static string Balloon_LibraryUpdateAvailableTitle {
            get {
                return ResourceManager.GetString("Balloon_LibraryUpdateAvailableTitle", resourceCulture);
            }
        }
        
        internal static string Balloon_LicenseAnnualExpiredText {
            get {
                return ResourceManager.GetString("Balloon_LicenseAnnualExpiredText", resourceCulture);
            }
        }
        
        internal static string Balloon_LicenseAnnualExpiredTitle {
            get {
                return ResourceManager.GetString("Balloon_LicenseAnnualExpiredTitle", resourceCulture);
            }
        }
        
        internal static string Balloon_LicenseAnnualExpiringText {
            get {
                return ResourceManager.GetString("Balloon_LicenseAnnualExpiringText", resourceCulture);
            }
        }
        
        internal static string Balloon_LicenseAnnualExpiringTitle {
            get {
                return ResourceManager.GetString("Balloon_LicenseAnnualExpiringTitle", resourceCulture);
            }
        }
        
        internal static string Balloon_LicenseEvaluationExpiredText {
            get {
                return ResourceManager.GetString("Balloon_LicenseEvaluationExpiredText", resourceCulture);
            }
        }
        
        internal static string Balloon_LicenseEvaluationExpiredTitle {
            get {
                return ResourceManager.GetString("Balloon_LicenseEvaluationExpiredTitle", resourceCulture);
            }
        }
        
        internal static string Balloon_LicenseEvaluationExpiringText {
            get {
                return ResourceManager.GetString("Balloon_LicenseEvaluationExpiringText", resourceCulture);
            }
        }
        
        internal static string Balloon_LicenseEvaluationExpiringTitle {
            get {
                return ResourceManager.GetString("Balloon_LicenseEvaluationExpiringTitle", resourceCulture);
            }
        }
        
        internal static string Balloon_LicenseMaintenanceExpiredText {
            get {
                return ResourceManager.GetString("Balloon_LicenseMaintenanceExpiredText", resourceCulture);
            }
        }
        
        internal static string Balloon_LicenseMaintenanceExpiredTitle {
            get {
                return ResourceManager.GetString("Balloon_LicenseMaintenanceExpiredTitle", resourceCulture);
            }
        }
        
        internal static string Balloon_LicenseMaintenanceExpiringText {
            get {
                return ResourceManager.GetString("Balloon_LicenseMaintenanceExpiringText", resourceCulture);
            }
        }
        
        internal static string Balloon_LicenseMaintenanceExpiringTitle {
            get {
                return ResourceManager.GetString("Balloon_LicenseMaintenanceExpiringTitle", resourceCulture);
            }
        }
        
        internal static string Balloon_PlatformErrorTitle {
            get {
                return ResourceManager.GetString("Balloon_PlatformErrorTitle", resourceCulture);
            }
        }
        
        internal static string Balloon_ReaderCalibrationExpiredText {
            get {
                return ResourceManager.GetString("Balloon_ReaderCalibrationExpiredText", resourceCulture);
            }
        }
        
        internal static string Balloon_ReaderCalibrationRequiredText {
            get {
                return ResourceManager.GetString("Balloon_ReaderCalibrationRequiredText", resourceCulture);
            }
        }
        
        internal static string Balloon_ReaderCalibrationRequiredTitle {
            get {
                return ResourceManager.GetString("Balloon_ReaderCalibrationRequiredTitle", resourceCulture);
            }
        }
        
        internal static string Balloon_SoftwareAndLibraryUpdateAvailableText {
            get {
                return ResourceManager.GetString("Balloon_SoftwareAndLibraryUpdateAvailableText", resourceCulture);
            }
        }
        
        internal static string Balloon_SoftwareAndLibraryUpdateAvailableTitle {
            get {
                return ResourceManager.GetString("Balloon_SoftwareAndLibraryUpdateAvailableTitle", resourceCulture);
            }
        }
        
        internal static string Balloon_SoftwareUpdateAvailableText {
            get {
                return ResourceManager.GetString("Balloon_SoftwareUpdateAvailableText", resourceCulture);
            }
        }
        
        internal static string Balloon_SoftwareUpdateAvailableTitle {
            get {
                return ResourceManager.GetString("Balloon_SoftwareUpdateAvailableTitle", resourceCulture);
            }
        }
        
        internal static string Balloon_StartServiceErrorTitle {
            get {
                return ResourceManager.GetString("Balloon_StartServiceErrorTitle", resourceCulture);
            }
        }
        
        internal static string Balloon_StopServiceErrorTitle {
            get {
                return ResourceManager.GetString("Balloon_StopServiceErrorTitle", resourceCulture);
            }
        }
        
        internal static string BrowseSoundFileFilter {
            get {
                return ResourceManager.GetString("BrowseSoundFileFilter", resourceCulture);
            }
        }
        
        internal static string BrowseSoundFileTitle {
            get {
                return ResourceManager.GetString("BrowseSoundFileTitle", resourceCulture);
            }
        }
        
        internal static string CheckForUpdateFailed {
            get {
                return ResourceManager.GetString("CheckForUpdateFailed", resourceCulture);
            }
        }
        
        internal static string CompanyWebsiteLinkFailed {
            get {
                return ResourceManager.GetString("CompanyWebsiteLinkFailed", resourceCulture);
            }
        }
        
        internal static string CompanyWebsiteLinkUrl {
            get {
                return ResourceManager.GetString("CompanyWebsiteLinkUrl", resourceCulture);
            }
        }
        
        internal static string DeleteProfile {
            get {
                return ResourceManager.GetString("DeleteProfile", resourceCulture);
            }
        }
        
        internal static string DeleteSoundFile {
            get {
                return ResourceManager.GetString("DeleteSoundFile", resourceCulture);
            }
        }
        
        internal static string InvalidProfileName {
            get {
                return ResourceManager.GetString("InvalidProfileName", resourceCulture);
            }
        }
        
        internal static string InvalidSoundFile {
            get {
                return ResourceManager.GetString("InvalidSoundFile", resourceCulture);
            }
        }
        
        internal static string LibraryUpdateAvailable {
            get {
                return ResourceManager.GetString("LibraryUpdateAvailable", resourceCulture);
            }
        }
        
        internal static string LicenseServer_Available {
            get {
                return ResourceManager.GetString("LicenseServer_Available", resourceCulture);
            }
        }
        
        internal static string LicenseServer_NameOrIpAddressRequired {
            get {
                return ResourceManager.GetString("LicenseServer_NameOrIpAddressRequired", resourceCulture);
            }
        }
        
        internal static string LicenseServer_NotAvailable {
            get {
                return ResourceManager.GetString("LicenseServer_NotAvailable", resourceCulture);
            }
        }
        
        internal static string LicenseServer_NotAvailable_ContinueSave {
            get {
                return ResourceManager.GetString("LicenseServer_NotAvailable_ContinueSave", resourceCulture);
            }
        }
        
        internal static string LicenseType_Expires {
            get {
                return ResourceManager.GetString("LicenseType_Expires", resourceCulture);
            }
        }
        
        internal static string LicenseType_MaintenanceExpires {
            get {
                return ResourceManager.GetString("LicenseType_MaintenanceExpires", resourceCulture);
            }
        }
        
        internal static string LogCategory_Debug {
            get {
                return ResourceManager.GetString("LogCategory_Debug", resourceCulture);
            }
        }
        
        internal static string LogCategory_Error {
            get {
                return ResourceManager.GetString("LogCategory_Error", resourceCulture);
            }
        }
        
        internal static string LogCategory_Info {
            get {
                return ResourceManager.GetString("LogCategory_Info", resourceCulture);
            }
        }
        
        internal static string LogCategory_Internal {
            get {
                return ResourceManager.GetString("LogCategory_Internal", resourceCulture);
            }
        }
        
        internal static string LogCategory_Warning {
            get {
                return ResourceManager.GetString("LogCategory_Warning", resourceCulture);
            }
        }
        
        internal static string Menu_ActivateLicense {
            get {
                return ResourceManager.GetString("Menu_ActivateLicense", resourceCulture);
            }
        }
        
        internal static string Menu_AutomaticSampleCollection {
            get {
                return ResourceManager.GetString("Menu_AutomaticSampleCollection", resourceCulture);
            }
        }
        
        internal static string Menu_CheckForUpdate {
            get {
                return ResourceManager.GetString("Menu_CheckForUpdate", resourceCulture);
            }
        }
        
        internal static string Menu_Exit {
            get {
                return ResourceManager.GetString("Menu_Exit", resourceCulture);
            }
        }
        
        internal static string Menu_Settings {
            get {
                return ResourceManager.GetString("Menu_Settings", resourceCulture);
            }
        }
        
        internal static string Menu_ShutdownService {
            get {
                return ResourceManager.GetString("Menu_ShutdownService", resourceCulture);
            }
        }
        
        internal static string Menu_StartService {
            get {
                return ResourceManager.GetString("Menu_StartService", resourceCulture);
            }
        }
        
        internal static string OpenLogFileDirectoryFailed {
            get {
                return ResourceManager.GetString("OpenLogFileDirectoryFailed", resourceCulture);
            }
        }
        
        internal static string PlatformState_ActivationRequired {
            get {
                return ResourceManager.GetString("PlatformState_ActivationRequired", resourceCulture);
            }
        }
        
        internal static string PlatformState_Busy {
            get {
                return ResourceManager.GetString("PlatformState_Busy", resourceCulture);
            }
        }
        
        internal static string PlatformState_Disconnected {
            get {
                return ResourceManager.GetString("PlatformState_Disconnected", resourceCulture);
            }
        }
        
        internal static string PlatformState_Error {
            get {
                return ResourceManager.GetString("PlatformState_Error", resourceCulture);
            }
        }
        
        internal static string PlatformState_Ready {
            get {
                return ResourceManager.GetString("PlatformState_Ready", resourceCulture);
            }
        }
        
        internal static string PlatformState_Starting {
            get {
                return ResourceManager.GetString("PlatformState_Starting", resourceCulture);
            }
        }
        
        internal static string PlatformState_Stopped {
            get {
                return ResourceManager.GetString("PlatformState_Stopped", resourceCulture);
            }
        }
        
        internal static string PlatformState_Stopping {
            get {
                return ResourceManager.GetString("PlatformState_Stopping", resourceCulture);
            }
        }
        
        internal static string PrivacyStatementLinkFailed {
            get {
                return ResourceManager.GetString("PrivacyStatementLinkFailed", resourceCulture);
            }
        }
        
        internal static string PrivacyStatementLinkUrl {
            get {
                return ResourceManager.GetString("PrivacyStatementLinkUrl", resourceCulture);
            }
        }
        
        internal static string ProductName {
            get {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }
        
        internal static string ResetDefaultSettings {
            get {
                return ResourceManager.GetString("ResetDefaultSettings", resourceCulture);
            }
        }
        
        internal static string RestartService {
            get {
                return ResourceManager.GetString("RestartService", resourceCulture);
            }
        }
        
        internal static string RestartServiceFailed {
            get {
                return ResourceManager.GetString("RestartServiceFailed", resourceCulture);
            }
        }
        
        internal static string SavePreviousProfile {
            get {
                return ResourceManager.GetString("SavePreviousProfile", resourceCulture);
            }
        }
        
        internal static string ServiceName {
            get {
                return ResourceManager.GetString("ServiceName", resourceCulture);
            }
        }
        
        internal static string ServiceName_MiteTia {
            get {
                return ResourceManager.GetString("ServiceName_MiteTia", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon ServiceRunning {
            get {
                object obj = ResourceManager.GetObject("ServiceRunning", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string ServiceStatus_Running {
            get {
                return ResourceManager.GetString("ServiceStatus_Running", resourceCulture);
            }
        }
        
        internal static string ServiceStatus_Starting {
            get {
                return ResourceManager.GetString("ServiceStatus_Starting", resourceCulture);
            }
        }
        
        internal static string ServiceStatus_Stopped {
            get {
                return ResourceManager.GetString("ServiceStatus_Stopped", resourceCulture);
            }
        }
        
        internal static string ServiceStatus_Stopping {
            get {
                return ResourceManager.GetString("ServiceStatus_Stopping", resourceCulture);
            }
        }
        
        internal static string ServiceStatus_Unknown {
            get {
                return ResourceManager.GetString("ServiceStatus_Unknown", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon ServiceStopped {
            get {
                object obj = ResourceManager.GetObject("ServiceStopped", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string SoftwareUpdateAndLibraryNotAvailable {
            get {
                return ResourceManager.GetString("SoftwareUpdateAndLibraryNotAvailable", resourceCulture);
            }
        }
        
        internal static string SoftwareUpdateAndLibraryUpdateAvailable {
            get {
                return ResourceManager.GetString("SoftwareUpdateAndLibraryUpdateAvailable", resourceCulture);
            }
        }
        
        internal static string SoftwareUpdateAvailable {
            get {
                return ResourceManager.GetString("SoftwareUpdateAvailable", resourceCulture);
            }
        }
        
        internal static string SoftwareUpdateNotAvailable {
            get {
                return ResourceManager.GetString("SoftwareUpdateNotAvailable", resourceCulture);
            }
        }
        
        internal static string StartProcessFailed {
            get {
                return ResourceManager.GetString("StartProcessFailed", resourceCulture);
            }
        }
        
        internal static string StartServiceFailed {
            get {
                return ResourceManager.GetString("StartServiceFailed", resourceCulture);
            }
        }
        
        internal static string StartupType_Automatic {
            get {
                return ResourceManager.GetString("StartupType_Automatic", resourceCulture);
            }
        }
        
        internal static string StartupType_AutomaticDelayedStart {
            get {
                return ResourceManager.GetString("StartupType_AutomaticDelayedStart", resourceCulture);
            }
        }
        
        internal static string StartupType_Disabled {
            get {
                return ResourceManager.GetString("StartupType_Disabled", resourceCulture);
            }
        }
        
        internal static string StartupType_Manual {
            get {
                return ResourceManager.GetString("StartupType_Manual", resourceCulture);
            }
        }
        
        internal static string StartupType_Unknown {
            get {
                return ResourceManager.GetString("StartupType_Unknown", resourceCulture);
            }
        }
        
        internal static string StopServiceFailed {
            get {
                return ResourceManager.GetString("StopServiceFailed", resourceCulture);
            }
        }
        
        internal static string Tab_About {
            get {
                return ResourceManager.GetString("Tab_About", resourceCulture);
            }
        }
        
        internal static string Tab_Authentication {
            get {
                return ResourceManager.GetString("Tab_Authentication", resourceCulture);
            }
        }
        
        internal static string Tab_CustomerExperience {
            get {
                return ResourceManager.GetString("Tab_CustomerExperience", resourceCulture);
            }
        }
        
        internal static string Tab_Duplex {
            get {
                return ResourceManager.GetString("Tab_Duplex", resourceCulture);
            }
        }
        
        internal static string Tab_License {
            get {
                return ResourceManager.GetString("Tab_License", resourceCulture);
            }
        }
        
        internal static string Tab_Logging {
            get {
                return ResourceManager.GetString("Tab_Logging", resourceCulture);
            }
        }
        
        internal static string Tab_Service {
            get {
                return ResourceManager.GetString("Tab_Service", resourceCulture);
            }
        }
        
        internal static string Tab_Sounds {
            get {
                return ResourceManager.GetString("Tab_Sounds", resourceCulture);
            }
        }
    }
}
