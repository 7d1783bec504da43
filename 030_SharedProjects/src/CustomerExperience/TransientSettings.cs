namespace CustomerExperience {
    
    
    /// <summary>
    /// The data the customer experience service keeps between runs, apart from the settings the admin program edits:
    /// the bytes transferred per day and type.
    /// </summary>
    internal sealed class TransientSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static TransientSettings defaultInstance = ((TransientSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new TransientSettings())));
        
        public TransientSettings() {
            Settings.UseStore(this);
        }
        
        public static TransientSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof(CaldaVel.Common.Windows.LocalFileSystemSettingsProvider))]
        [global::System.Configuration.SettingsSerializeAsAttribute(global::System.Configuration.SettingsSerializeAs.Xml)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfFileTransferInfo />")]
        public global::CaldaVel.EnterpriseServices.FileTransferInfo[] FileTransfers {
            get {
                return ((global::CaldaVel.EnterpriseServices.FileTransferInfo[])(this["FileTransfers"]));
            }
            set {
                this["FileTransfers"] = value;
            }
        }
    }
}
