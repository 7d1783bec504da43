namespace CaldaVel.EnterpriseServices.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("CaldaVel.EnterpriseServices.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Customer Experience Settings.
        /// </summary>
        internal static string ApplicationTitle {
            get {
                return ResourceManager.GetString("ApplicationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the address of the intermediary server..
        /// </summary>
        internal static string IntermediaryAddressRequired {
            get {
                return ResourceManager.GetString("IntermediaryAddressRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The address of the intermediary server is not a valid absolute address..
        /// </summary>
        internal static string InvalidIntermediaryAddress {
            get {
                return ResourceManager.GetString("InvalidIntermediaryAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The address of the proxy server is not a valid absolute address..
        /// </summary>
        internal static string InvalidProxyAddress {
            get {
                return ResourceManager.GetString("InvalidProxyAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Debug.
        /// </summary>
        internal static string LogCategory_Debug {
            get {
                return ResourceManager.GetString("LogCategory_Debug", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device.
        /// </summary>
        internal static string LogCategory_Device {
            get {
                return ResourceManager.GetString("LogCategory_Device", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string LogCategory_Error {
            get {
                return ResourceManager.GetString("LogCategory_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Information.
        /// </summary>
        internal static string LogCategory_Info {
            get {
                return ResourceManager.GetString("LogCategory_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal.
        /// </summary>
        internal static string LogCategory_Internal {
            get {
                return ResourceManager.GetString("LogCategory_Internal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        internal static string LogCategory_Warning {
            get {
                return ResourceManager.GetString("LogCategory_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to [CommonApplicationData]/CaldaVel/Enterprise Services/Customer Experience/Logs.
        /// </summary>
        internal static string LogFilePath {
            get {
                return ResourceManager.GetString("LogFilePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The log file folder could not be opened..
        /// </summary>
        internal static string OpenLogFileDirectoryFailed {
            get {
                return ResourceManager.GetString("OpenLogFileDirectoryFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the address of the proxy server..
        /// </summary>
        internal static string ProxyAddressRequired {
            get {
                return ResourceManager.GetString("ProxyAddressRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to http://localhost:8731/services/2010/04/.
        /// </summary>
        internal static string ServerAddress {
            get {
                return ResourceManager.GetString("ServerAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The customer experience server could not be reached..
        /// </summary>
        internal static string ServerConnectionFailed {
            get {
                return ResourceManager.GetString("ServerConnectionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The customer experience server answered..
        /// </summary>
        internal static string ServerConnectionPassed {
            get {
                return ResourceManager.GetString("ServerConnectionPassed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CustomerExperienceService.svc.
        /// </summary>
        internal static string ServiceName {
            get {
                return ResourceManager.GetString("ServiceName", resourceCulture);
            }
        }
    }
}
