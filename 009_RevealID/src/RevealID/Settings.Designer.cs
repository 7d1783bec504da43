//------------------------------------------------------------------------------
// The user settings of Reveal ID: displayed fields, expiry and under-age rules, result mapping,
// auto-clear, popup, sample collection and transaction reports.
//------------------------------------------------------------------------------

namespace RevealID {
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DisplayAddressEnabled {
            get {
                return ((bool)(this["DisplayAddressEnabled"]));
            }
            set {
                this["DisplayAddressEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DisplayAgeBirthDateEnabled {
            get {
                return ((bool)(this["DisplayAgeBirthDateEnabled"]));
            }
            set {
                this["DisplayAgeBirthDateEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DisplayDocumentNumberEnabled {
            get {
                return ((bool)(this["DisplayDocumentNumberEnabled"]));
            }
            set {
                this["DisplayDocumentNumberEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DisplayExpiresIssuedEnabled {
            get {
                return ((bool)(this["DisplayExpiresIssuedEnabled"]));
            }
            set {
                this["DisplayExpiresIssuedEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DisplayFullNameEnabled {
            get {
                return ((bool)(this["DisplayFullNameEnabled"]));
            }
            set {
                this["DisplayFullNameEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DisplayHairEyeColorEnabled {
            get {
                return ((bool)(this["DisplayHairEyeColorEnabled"]));
            }
            set {
                this["DisplayHairEyeColorEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DisplayHeightWeightEnabled {
            get {
                return ((bool)(this["DisplayHeightWeightEnabled"]));
            }
            set {
                this["DisplayHeightWeightEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DisplayNationalityBirthPlaceEnabled {
            get {
                return ((bool)(this["DisplayNationalityBirthPlaceEnabled"]));
            }
            set {
                this["DisplayNationalityBirthPlaceEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DisplaySexEnabled {
            get {
                return ((bool)(this["DisplaySexEnabled"]));
            }
            set {
                this["DisplaySexEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AcceptExpiredEnabled {
            get {
                return ((bool)(this["AcceptExpiredEnabled"]));
            }
            set {
                this["AcceptExpiredEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AcceptExpiredAlways {
            get {
                return ((bool)(this["AcceptExpiredAlways"]));
            }
            set {
                this["AcceptExpiredAlways"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int AcceptExpiredGracePeriod {
            get {
                return ((int)(this["AcceptExpiredGracePeriod"]));
            }
            set {
                this["AcceptExpiredGracePeriod"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Days")]
        public global::RevealID.TimePeriodUnits AcceptExpiredGraceUnit {
            get {
                return ((global::RevealID.TimePeriodUnits)(this["AcceptExpiredGraceUnit"]));
            }
            set {
                this["AcceptExpiredGraceUnit"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AcceptExpiringEnabled {
            get {
                return ((bool)(this["AcceptExpiringEnabled"]));
            }
            set {
                this["AcceptExpiringEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int AcceptExpiringGracePeriod {
            get {
                return ((int)(this["AcceptExpiringGracePeriod"]));
            }
            set {
                this["AcceptExpiringGracePeriod"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Days")]
        public global::RevealID.TimePeriodUnits AcceptExpiringGraceUnit {
            get {
                return ((global::RevealID.TimePeriodUnits)(this["AcceptExpiringGraceUnit"]));
            }
            set {
                this["AcceptExpiringGraceUnit"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Caution")]
        public global::CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult AcceptExpiringAs {
            get {
                return ((global::CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult)(this["AcceptExpiringAs"]));
            }
            set {
                this["AcceptExpiringAs"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UnderageEnabled {
            get {
                return ((bool)(this["UnderageEnabled"]));
            }
            set {
                this["UnderageEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("21")]
        public int UnderageYears {
            get {
                return ((int)(this["UnderageYears"]));
            }
            set {
                this["UnderageYears"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Attention")]
        public global::CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult UnderageAs {
            get {
                return ((global::CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult)(this["UnderageAs"]));
            }
            set {
                this["UnderageAs"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReportUnknownAsEnabled {
            get {
                return ((bool)(this["ReportUnknownAsEnabled"]));
            }
            set {
                this["ReportUnknownAsEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Caution")]
        public global::CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult ReportUnknownAs {
            get {
                return ((global::CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult)(this["ReportUnknownAs"]));
            }
            set {
                this["ReportUnknownAs"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReportCautionAsEnabled {
            get {
                return ((bool)(this["ReportCautionAsEnabled"]));
            }
            set {
                this["ReportCautionAsEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Attention")]
        public global::CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult ReportCautionAs {
            get {
                return ((global::CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult)(this["ReportCautionAs"]));
            }
            set {
                this["ReportCautionAs"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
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
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Failed")]
        public global::CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult ReportAttentionAs {
            get {
                return ((global::CaldaVel.MiteTia.SDK.TransactionDocument.AuthenticationResult)(this["ReportAttentionAs"]));
            }
            set {
                this["ReportAttentionAs"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PassedAuthenticationsEnabled {
            get {
                return ((bool)(this["PassedAuthenticationsEnabled"]));
            }
            set {
                this["PassedAuthenticationsEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoClearEnabled {
            get {
                return ((bool)(this["AutoClearEnabled"]));
            }
            set {
                this["AutoClearEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int AutoClearDelay {
            get {
                return ((int)(this["AutoClearDelay"]));
            }
            set {
                this["AutoClearDelay"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PopupEnabled {
            get {
                return ((bool)(this["PopupEnabled"]));
            }
            set {
                this["PopupEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int PopupDisplaySeconds {
            get {
                return ((int)(this["PopupDisplaySeconds"]));
            }
            set {
                this["PopupDisplaySeconds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DocumentCompleted")]
        public global::RevealID.PopupDocumentEvent PopupDocumentEvent {
            get {
                return ((global::RevealID.PopupDocumentEvent)(this["PopupDocumentEvent"]));
            }
            set {
                this["PopupDocumentEvent"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SampleCollectionPath {
            get {
                return ((string)(this["SampleCollectionPath"]));
            }
            set {
                this["SampleCollectionPath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SampleCollectionAll {
            get {
                return ((bool)(this["SampleCollectionAll"]));
            }
            set {
                this["SampleCollectionAll"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SampleCollectionUnknown {
            get {
                return ((bool)(this["SampleCollectionUnknown"]));
            }
            set {
                this["SampleCollectionUnknown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SampleCollectionGeneric {
            get {
                return ((bool)(this["SampleCollectionGeneric"]));
            }
            set {
                this["SampleCollectionGeneric"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SampleCollectionWithResult {
            get {
                return ((bool)(this["SampleCollectionWithResult"]));
            }
            set {
                this["SampleCollectionWithResult"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SampleCollectionWithFailed {
            get {
                return ((bool)(this["SampleCollectionWithFailed"]));
            }
            set {
                this["SampleCollectionWithFailed"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SampleCollectionWithAttention {
            get {
                return ((bool)(this["SampleCollectionWithAttention"]));
            }
            set {
                this["SampleCollectionWithAttention"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SampleCollectionWithPassed {
            get {
                return ((bool)(this["SampleCollectionWithPassed"]));
            }
            set {
                this["SampleCollectionWithPassed"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TxReportsAllowed {
            get {
                return ((bool)(this["TxReportsAllowed"]));
            }
            set {
                this["TxReportsAllowed"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TxReportsEnabled {
            get {
                return ((bool)(this["TxReportsEnabled"]));
            }
            set {
                this["TxReportsEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TxReportsCondition {
            get {
                return ((bool)(this["TxReportsCondition"]));
            }
            set {
                this["TxReportsCondition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TxReportsPath {
            get {
                return ((string)(this["TxReportsPath"]));
            }
            set {
                this["TxReportsPath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TxReportsAll {
            get {
                return ((bool)(this["TxReportsAll"]));
            }
            set {
                this["TxReportsAll"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TxReportsUnknown {
            get {
                return ((bool)(this["TxReportsUnknown"]));
            }
            set {
                this["TxReportsUnknown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TxReportsGeneric {
            get {
                return ((bool)(this["TxReportsGeneric"]));
            }
            set {
                this["TxReportsGeneric"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TxReportsWithResult {
            get {
                return ((bool)(this["TxReportsWithResult"]));
            }
            set {
                this["TxReportsWithResult"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TxReportsWithFailed {
            get {
                return ((bool)(this["TxReportsWithFailed"]));
            }
            set {
                this["TxReportsWithFailed"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TxReportsWithAttention {
            get {
                return ((bool)(this["TxReportsWithAttention"]));
            }
            set {
                this["TxReportsWithAttention"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TxReportsWithPassed {
            get {
                return ((bool)(this["TxReportsWithPassed"]));
            }
            set {
                this["TxReportsWithPassed"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TxReportPasswordEnabled {
            get {
                return ((bool)(this["TxReportPasswordEnabled"]));
            }
            set {
                this["TxReportPasswordEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TxReportsPassword {
            get {
                return ((string)(this["TxReportsPassword"]));
            }
            set {
                this["TxReportsPassword"] = value;
            }
        }
    }
}
