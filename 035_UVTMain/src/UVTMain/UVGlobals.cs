/*
 * Holds shared lookup tables and the settings model for the application. UVGlobals maps three
 * things: panel and field names to display order, chip data group tags to labels, and save targets
 * to folder suffixes. UVSettings is the property bag that UVSettingMgr fills from a name-to-value
 * dictionary by reflection and saves by reading the same properties back. UVFields names the
 * recognized fields and offers a case-insensitive membership test and a map between First Name and
 * Given Name.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using UVTMain.Properties;

namespace UVTMain
{
    #region **************** CLASSES **********************
    public static class UVGlobals
    {
        /// <summary>
        /// Sort position for each field or panel name, from 0 for Document Class Name to 27 for
        /// Signature. Lookups use the exact, case-sensitive key, so a name not listed here has no
        /// position.
        /// </summary>
        public static Dictionary<string, int> PanelOrder = new Dictionary<string, int>
        {
            {"Document Class Name", 0},
            {"1D Barcode", 1},
            {"2D Barcode Data", 2},
            {"Magstripe Data", 3},
            {"Document Number", 4},
            {"Photo", 5},
            {"Full Name", 6},
            {"Given Name", 7},
            {"First Name", 8},
            {"Middle Name", 9},
            {"Surname", 10},
            {"Birth Date", 11},
            {"Address", 12},
            {"Address Line 1", 13},
            {"Address City", 14},
            {"Address State", 15},
            {"Address Postal Code", 16},
            {"License Class", 17},
            {"Issuing State Name", 18},
            {"Issuing State Code", 19},
            {"Issue Date", 20},
            {"Expiration Date", 21},
            {"Hair Color", 22},
            {"Eye Color", 23},
            {"Height", 24},
            {"Weight", 25},
            {"Sex", 26},
            {"Signature", 27}
        };

        /// <summary>
        /// Data group tags mapped to a display label. The tags are padded to four characters, so a
        /// lookup must include the trailing space, as in "COM ". StringDictionary compares keys
        /// without regard to case, and an empty string means the group has no label.
        /// </summary>
        public static StringDictionary ChipDataSections = new StringDictionary()
        {
           { "COM ", ""},
           { "DG1 ",  "(MRZ)"},
           { "DG2 ", "(Face)"},
           { "DG3 ", "(Fingerprints)" },
           { "DG4 ", "(Eyes)" },
           { "DG5 ", "(Portrait)" },
           { "DG11",  "(Addt'l Personal Details)"},
           { "DG15",  "(Active Authentication)"},
           { "SOD ",  ""}
        };
        
        /// <summary>
        /// Folder suffixes per save target; each starts with a backslash so it can be appended
        /// directly to a base folder path.
        /// </summary>
        public static Dictionary<SaveToType, string> SystemFolders = new Dictionary<SaveToType, string>()
        {
            {SaveToType.SampleFile,@"\PALIDIN\Samples"},
            {SaveToType.TransactionReport,@"\PALIDIN\TransactionReports"},
        };

    }

    public class UVSettings
    {
        #region special properties handled differently than normal properties
        /// <summary>
        /// These initial values stay in place when the settings dictionary has no entry for the key
        /// or its value is null.
        /// </summary>
        public string sampleSaveToPath { get; set; } = @"./";
        public string reportSaveToPath { get; set; } = @"./";
        public List<string> reportNamingElements { get; set; } = new List<string>();
        public string pdfPassword { get; set; } = String.Empty;
        #endregion

        public UVSettings() { }

        /// <summary>
        /// Copies each dictionary entry by reflection onto the property with the same name. Null
        /// values are skipped, so the property keeps its initial value. Properties carrying an
        /// attribute whose type is named XmlIgnoreAttribute are never set. An exception for one
        /// entry, such as a key with no matching property or a value of the wrong type, is caught,
        /// and only that entry is dropped.
        /// </summary>
        public UVSettings(Dictionary<string, object> items)
        {
            UVSettings uvM = this;

            foreach (KeyValuePair<string, object> item in items)
            {
                try
                {
                    if (item.Value != null)//don't worry with null values
                    {
                        if (uvM.GetType().GetProperty(item.Key).CustomAttributes
                                .Any(ca => ca.AttributeType.Name == "XmlIgnoreAttribute"))
                        {
                            continue;
                            //skip the xmlignore properties
                        }
                        Type t = uvM.GetType().GetProperty(item.Key).PropertyType;

                        // JavaScriptSerializer turns JSON arrays into ArrayList, whose type name
                        // contains "List", so those are converted element by element to
                        // List<string>. A non-string element throws, and the property keeps its
                        // previous value.
                        if (!item.Value.GetType().Name.Contains("List"))
                        {
                            uvM.GetType().GetProperty(item.Key).SetValue(uvM, item.Value, null);
                        }
                        else
                        {
                            var tmpArray = (System.Collections.ArrayList)item.Value;
                            var tmpList = tmpArray.Cast<string>().ToList();
                            uvM.GetType().GetProperty(item.Key).SetValue(uvM, tmpList, null);
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        public int TransactionCount { get; set; }
        public DateTime? TransactionResetDate { get; set; }
        public Boolean allowAnyUserToModify { get; set; }
        /// <summary>
        /// Nullable settings remain null when the stored value is null, because the constructor
        /// skips null entries.
        /// </summary>
        public int? autoClearTransactionResult { get; set; }
        public Boolean enableAutoClearTransactionResult { get; set; }
        public Boolean enableContactlessChipCapture { get; set; }
        public Boolean enableDuplexCapture { get; set; }
        public Boolean promptRetryOnScanFail { get; set; }
        public Boolean launchAtWindowsStartup { get; set; }

        public Enums.HistoryLevel transactionHistorySaveLevel { get; set; }
        public Boolean doHistoryPurge { get; set; }
        public int? transactionHistoryRange { get; set; }
        public Enums.enumRangeType transactionHistoryRangeType { get; set; }

        public int scannerUsageThreshold { get; set; }
        public int authenticationSensitivity { get; set; }
        public Enums.enumStatusSetting reportAttentionResultsAsPassOrFail { get; set; }
        public Boolean showPassAuthInDetails { get; set; }

        public Boolean acceptExpiredId { get; set; }
        public int? expiredIdAcceptRange { get; set; }
        public Enums.enumRangeType expiredIdAcceptRangeType { get; set; }
        public Boolean reportExpiringId { get; set; }
        public int? expiringIdReportRange { get; set; }
        public Enums.enumRangeType expiringIdReportRangeType { get; set; }
        public Enums.enumSettingsFilters expiringIdReportStatusValue { get; set; }

        public Boolean reportOnAgeLimit { get; set; }
        public int? reportAgeLimitValue { get; set; }
        public Enums.enumSettingsFilters reportAgeAsStatus { get; set; }

        public Boolean enablePopup { get; set; }
        public Enums.enumEventSetting popupEventTrigger { get; set; }
        public int? popupAutoHideDuration { get; set; }

        public enumUVFields selectedDisplayFields { get; set; }
        public enumUVFields selectedReportFields { get; set; }

        public Boolean enableSampleCollection { get; set; }
        public Boolean sampleAutoCollect { get; set; }
        public Enums.enumSettingsFilters sampleFilters { get; set; }

        public Boolean enableReportCollection { get; set; }
        public Boolean reportAutoCollect { get; set; }
        public Enums.enumSettingsFilters reportFilters { get; set; }

        
        public Boolean useEncryptedPDF { get; set; }

        public Boolean CheckForUpdatesOnStartup { get; set; }
        /// <summary>
        /// These initializers apply whenever the loaded dictionary has no entry for the update
        /// settings.
        /// </summary>
        public string UpdateCheckFrequency { get; set; } = "manual";
        public string UpdateLocation { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\PALIDIN\Updates";
        public Boolean UpdateSecurityMode { get; set; }
    }
    #endregion

    #region **************** STATIC CLASSES **********************
    /// <summary>
    /// Named constants for the field names used by settings, reports and history, plus the list
    /// that isField checks against.
    /// </summary>
    public static class UVFields
    {
        public const string
            DocumentClassCode = "Document Class Code",
            DocumentClassName = "Document Class Name",
            DocumentNumber = "Document Number",
            IssuingStateName = "Issuing State Name",
            IssuingStateCode = "Issuing State Code",
            Surname = "Surname",
            FirstName = "First Name",
            GivenName = "Given Name",
            TransactionDate = "Transaction Date",
            TransactionTime = "Transaction Time",
            TextLiteral = "Custom Text",
            IssueDate = "Issue Date",
            ExpirationDate = "Expiration Date",

            DateOfBirth = "Birth Date",
            Weight = "Weight",
            AddressLine1 = "Address Line 1",
            AddressCity = "Address City",
            AddressState = "Address State",
            AddressPostalCode = "Address Postal Code",
            Sex = "Sex",
            EyeColor = "Eye Color",
            HairColor = "Hair Color",
            Height = "Height",

            Result = "Result";

        /// <summary>
        /// Lowercases both the argument and every list entry, so "surname" and "SURNAME" both
        /// match. A null argument throws, and "Custom Text" is not in the list, so TextLiteral is
        /// not reported as a field.
        /// </summary>
        public static bool isField(string test)
        {
            return _FIELDS
            .Select(f => f.ToLower())
            .Contains(test.ToLower());
        }

        /// <summary>
        /// Unlike PanelOrder, this list includes Result and the transaction date and time, and it
        /// has no photo, barcode or signature entries.
        /// </summary>
        public static List<string> _FIELDS =  new List<string> 
        { 
            "Result",
            "Document Class Code",
            "Document Class Name",
            "Document Number",
            "Issuing State Name",
            "Issuing State Code",
            "Surname",
            "First Name",
            "Given Name",
            "Transaction Date",
            "Transaction Time",
            "Issue Date",
            "Expiration Date",
            "Birth Date",
            "Weight",
            "Height",
            "Address Line 1",
            "Address City",
            "Address State",
            "Address Postal Code",
            "Sex",
            "Eye Color",
            "Hair Color"
        };

        //map fields that really mean the same thing
        public static Dictionary<string, string> fieldSynonyms = new Dictionary<string, string>
        {
            {FirstName, GivenName},
            {GivenName, FirstName}
        };
    }
    #endregion
}
