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
        
        internal static string AssureAlert_Assembly {
            get {
                return ResourceManager.GetString("AssureAlert_Assembly", resourceCulture);
            }
        }
        
        internal static string AssureAlert_RegistryKey {
            get {
                return ResourceManager.GetString("AssureAlert_RegistryKey", resourceCulture);
            }
        }
        
        internal static string AutomaticSampleCollection_Assembly {
            get {
                return ResourceManager.GetString("AutomaticSampleCollection_Assembly", resourceCulture);
            }
        }
        
        internal static string AutomaticSampleCollection_RegistryKey {
            get {
                return ResourceManager.GetString("AutomaticSampleCollection_RegistryKey", resourceCulture);
            }
        }
        
        internal static string EnterpriseServices_InstallAddress {
            get {
                return ResourceManager.GetString("EnterpriseServices_InstallAddress", resourceCulture);
            }
        }
        
        internal static string EnterpriseServices_RegistryKey {
            get {
                return ResourceManager.GetString("EnterpriseServices_RegistryKey", resourceCulture);
            }
        }
        
        internal static string LogPath {
            get {
                return ResourceManager.GetString("LogPath", resourceCulture);
            }
        }
        
        internal static string MiteTia_DocumentAudit_Assembly {
            get {
                return ResourceManager.GetString("MiteTia_DocumentAudit_Assembly", resourceCulture);
            }
        }
        
        internal static string MiteTia_DocumentSample_Assembly {
            get {
                return ResourceManager.GetString("MiteTia_DocumentSample_Assembly", resourceCulture);
            }
        }
        
        internal static string MiteTia_RegistryKey {
            get {
                return ResourceManager.GetString("MiteTia_RegistryKey", resourceCulture);
            }
        }
        
        internal static string Product_InstallDir {
            get {
                return ResourceManager.GetString("Product_InstallDir", resourceCulture);
            }
        }
        
        internal static string ServerAddress {
            get {
                return ResourceManager.GetString("ServerAddress", resourceCulture);
            }
        }
        
        internal static string ServiceDisplayName {
            get {
                return ResourceManager.GetString("ServiceDisplayName", resourceCulture);
            }
        }
        
        internal static string ServiceName {
            get {
                return ResourceManager.GetString("ServiceName", resourceCulture);
            }
        }
    }
}
