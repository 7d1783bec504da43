//------------------------------------------------------------------------------
// The strings of the Document Sample Collector (Resources.resx).
//------------------------------------------------------------------------------

namespace DocumentSampleCollector.Properties {
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DocumentSampleCollector.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto trigger.
        /// </summary>
        internal static string AutoTrigger {
            get {
                return ResourceManager.GetString("AutoTrigger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connected.
        /// </summary>
        internal static string Connected {
            get {
                return ResourceManager.GetString("Connected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to delete this sample?.
        /// </summary>
        internal static string DeleteCaption {
            get {
                return ResourceManager.GetString("DeleteCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete sample.
        /// </summary>
        internal static string DeleteWindowTitle {
            get {
                return ResourceManager.GetString("DeleteWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disconnected.
        /// </summary>
        internal static string Disconnected {
            get {
                return ResourceManager.GetString("Disconnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document inserted.
        /// </summary>
        internal static string DocumentInserted {
            get {
                return ResourceManager.GetString("DocumentInserted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document may be removed.
        /// </summary>
        internal static string DocumentMayBeRemoved {
            get {
                return ResourceManager.GetString("DocumentMayBeRemoved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New document.
        /// </summary>
        internal static string DocumentNew {
            get {
                return ResourceManager.GetString("DocumentNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The sample is already in the samples directory..
        /// </summary>
        internal static string ErrorAlreadyImported {
            get {
                return ResourceManager.GetString("ErrorAlreadyImported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The samples directory does not exist..
        /// </summary>
        internal static string ErrorCollectedSamplesDirectory {
            get {
                return ResourceManager.GetString("ErrorCollectedSamplesDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The sample could not be deleted..
        /// </summary>
        internal static string ErrorDeleting {
            get {
                return ResourceManager.GetString("ErrorDeleting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The samples directory {0} is invalid..
        /// </summary>
        internal static string ErrorInvalidDirectory {
            get {
                return ResourceManager.GetString("ErrorInvalidDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The sample could not be opened.
        /// </summary>
        internal static string ErrorOpenSample {
            get {
                return ResourceManager.GetString("ErrorOpenSample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The sample could not be saved.
        /// </summary>
        internal static string ErrorSaveSample {
            get {
                return ResourceManager.GetString("ErrorSaveSample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The sample could not be sent..
        /// </summary>
        internal static string ErrorSendSample {
            get {
                return ResourceManager.GetString("ErrorSendSample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filtered.
        /// </summary>
        internal static string Filtered {
            get {
                return ResourceManager.GetString("Filtered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manual trigger.
        /// </summary>
        internal static string ManualTrigger {
            get {
                return ResourceManager.GetString("ManualTrigger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document samples (*.sample)|*.sample|All files (*.*)|*.*.
        /// </summary>
        internal static string OpenFileFilter {
            get {
                return ResourceManager.GetString("OpenFileFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Platform error.
        /// </summary>
        internal static string PlatformError {
            get {
                return ResourceManager.GetString("PlatformError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Privacy statement.
        /// </summary>
        internal static string PrivacyStatement {
            get {
                return ResourceManager.GetString("PrivacyStatement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The privacy statement could not be opened..
        /// </summary>
        internal static string PrivacyStatementLinkFailed {
            get {
                return ResourceManager.GetString("PrivacyStatementLinkFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sample information.
        /// </summary>
        internal static string SampleInformation {
            get {
                return ResourceManager.GetString("SampleInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select the document samples directory.
        /// </summary>
        internal static string SelectSamplesDirectoryPath {
            get {
                return ResourceManager.GetString("SelectSamplesDirectoryPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Samples directory.
        /// </summary>
        internal static string TitleCollectedSamplesDirectory {
            get {
                return ResourceManager.GetString("TitleCollectedSamplesDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import sample.
        /// </summary>
        internal static string TitleImportSample {
            get {
                return ResourceManager.GetString("TitleImportSample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open sample.
        /// </summary>
        internal static string TitleOpenSample {
            get {
                return ResourceManager.GetString("TitleOpenSample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save sample.
        /// </summary>
        internal static string TitleSaveSample {
            get {
                return ResourceManager.GetString("TitleSaveSample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send sample.
        /// </summary>
        internal static string TitleSendSample {
            get {
                return ResourceManager.GetString("TitleSendSample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unfiltered.
        /// </summary>
        internal static string Unfiltered {
            get {
                return ResourceManager.GetString("Unfiltered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        internal static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the user name and password of the SMTP logon..
        /// </summary>
        internal static string WarningSmtpLogon {
            get {
                return ResourceManager.GetString("WarningSmtpLogon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the sender address, the SMTP host and its port..
        /// </summary>
        internal static string WarningSmtpSettings {
            get {
                return ResourceManager.GetString("WarningSmtpSettings", resourceCulture);
            }
        }
    }
}
