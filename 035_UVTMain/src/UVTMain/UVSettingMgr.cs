/*
 * Saves and loads UVSettings as a JSON dictionary in a file under the common application data
 * folder. Save collects every public property not marked with an attribute named
 * XmlIgnoreAttribute and overwrites the file. Load reads and deserializes the file, retrying while
 * another process holds it; if that fails, it writes a built-in default set first. Either way it
 * builds UVSettings from the resulting dictionary. The file name is read once from application
 * settings, and the admin flag is computed on first use and then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using System.IO;
using System.Reflection;
using System.Web.Script.Serialization;

namespace UVTMain
{
    static class UVSettingMgr
    {
        static readonly string settingFileName;

        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        static UVSettingMgr()
        {
            settingFileName = Properties.Settings.Default.SettingsFileName;
        }

        private static bool? _isUserAdmin;
        /// <summary>
        /// Asks UVTUtility.IsCurrentUserAdmin once and reuses that answer for the rest of the
        /// process.
        /// </summary>
        public static bool isUserAdmin
        {
            get
            {
                if (_isUserAdmin == null)
                {
                    _isUserAdmin = UVTUtility.IsCurrentUserAdmin;
                }
                return _isUserAdmin.Value;
            }
        }

        /// <summary>
        /// Property values are read into a name-to-value dictionary and passed to _doStreamWrite.
        /// Any other failure is logged and rethrown to the caller.
        /// </summary>
        internal static void Save(UVSettings src)
        {
            Dictionary<string, object> pNameValues = new Dictionary<string, object>();
            Type settingsType = src.GetType();
            try
            {
                var sprops = settingsType.GetProperties()
                    .Where(p => !p.CustomAttributes
                    .Any(ca => ca.AttributeType.Name == "XmlIgnoreAttribute"));

                foreach (PropertyInfo p in sprops)
                {
                    try
                    {
                        pNameValues.Add(
                            p.Name,
                            settingsType.GetProperty(p.Name).GetValue(src));

                    }
                    catch (NullReferenceException) { }//that's OK, means value not set. it'll be output as null
                }

                _doStreamWrite(pNameValues);

            }
            catch (Exception ex)
            {
                logger.Error("Error saving settings : " + ex.Message);
                throw ex;
            }

        }

        /// <summary>
        /// The writer opens with append set to false, so each save replaces the whole file with the
        /// serialized dictionary.
        /// </summary>
        private static void _doStreamWrite(Dictionary<string, object> items)
        {
            //write the whole kit-kadoodle out to a json object, smack it in a stream and slap it in a file.. or something
            using (StreamWriter sw = new StreamWriter(
                FileName.PrepareDirectoryAndFilename(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\PALIDIN\Settings",
                    settingFileName, true).FullName, false))
            {
                var jserial = new JavaScriptSerializer();
                sw.Write(jserial.Serialize(items));
            }
        }

        internal static UVSettings Load()
        {
            Dictionary<string, object> newSettings = new Dictionary<string, object>();

            var f = FileName.PrepareDirectoryAndFilename(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\PALIDIN\Settings",
                settingFileName, true);

            try
            {
                #region retry for win7 attempt to open file multiple times fails
                // A sharing violation sleeps 200 ms and retries. The count passes 10 on the 11th
                // violation, about 2.2 seconds in all, and the loop then gives up. Any other
                // IOException, including a missing file, leaves the loop at once with
                // ApplicationException.
                bool retryOpen = true;
                int ct = 0;
                while (retryOpen)
                {
                    try
                    {
                        using (FileStream fs = new FileStream(f.FullName, FileMode.Open, FileAccess.Read))
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            string json = sr.ReadToEnd();
                            var jserial = new JavaScriptSerializer();
                            newSettings = jserial.Deserialize<Dictionary<string, object>>(json);
                        }

                        // A file holding the JSON literal null deserializes to null; throwing here
                        // sends that case to the defaults below.
                        if (newSettings == null) { throw new ApplicationException(); }

                        retryOpen = false;
                    }
                    catch (IOException ex)
                    {
                        if (ex.HResult != unchecked((int)0x80070020)) // ERROR_SHARING_VIOLATION (Mono words the message otherwise)
                        { throw new ApplicationException(); }
                        ct++;
                        System.Threading.Thread.Sleep(200);
                        if (ct > 10) { throw new ApplicationException(); }
                        else { continue; }
                    }
                }//end while
                #endregion
            }
            catch (ApplicationException)
            {
                // Any ApplicationException, whether from a missing or locked file or from null
                // content, switches to the defaults below. Other exceptions, such as from
                // malformed JSON, pass out of Load.
                logger.Error("Settings file not found. This is OK on application first run.");

                string defaultSettings = "{\"allowAnyUserToModify\":false,\r\n" +
"\"autoClearTransactionResult\":null,\r\n" +
"\"enableAutoClearTransactionResult\":false,\r\n" +
"\"enableContactlessChipCapture\":true,\r\n" +
"\"enableDuplexCapture\":true,\r\n" +
"\"promptRetryOnScanFail\":false,\r\n" +
"\"launchAtWindowsStartup\":false,\r\n" +
"\r\n" +
"\"transactionHistorySaveLevel\":0,\r\n" +
"\"doHistoryPurge\":false,\r\n" +
"\"transactionHistoryRange\":90,\r\n" +
"\"transactionHistoryRangeType\":0,\r\n" +
"\"scannerUsageThreshold\":10000,\r\n" +
"\"transactionCount\":0,\r\n" +
"\"TransactionResetDate\":null,\r\n" +
"\"authenticationSensitivity\":1,\r\n" +
"\"reportAttentionResultsAsPassOrFail\":0,\r\n" +
"\"showPassAuthInDetails\":false,\r\n" +
"\r\n" +
"\"acceptExpiredId\":false,\r\n" +
"\"expiredIdAcceptRange\":null,\r\n" +
"\"expiredIdAcceptRangeType\":0,\r\n" +
"\"reportExpiringId\":false,\r\n" +
"\"expiringIdReportRange\":null,\r\n" +
"\"expiringIdReportRangeType\":0,\r\n" +
"\"expiringIdReportStatusValue\":0,\r\n" +
"\r\n" +
"\"reportOnAgeLimit\":false,\r\n" +
"\"reportAgeLimitValue\":null,\r\n" +
"\"reportAgeAsStatus\":4,\r\n" +
"\r\n" +
"\"enablePopup\":false,\r\n" +
"\"popupEventTrigger\":0,\r\n" +
"\"popupAutoHideDuration\":null,\r\n" +
"\r\n" +
"\"selectedDisplayFields\":134660,\r\n" +
"\"selectedReportFields\":450052,\r\n" +
"\r\n" +
"\"enableSampleCollection\":false,\r\n" +
"\"sampleAutoCollect\":false,\r\n" +
"\"sampleFilters\":0,\r\n" +
"\"sampleSaveToPath\":\"\",\r\n" +
"\r\n" +
"\"enableReportCollection\":false,\r\n" +
"\"reportAutoCollect\":false,\r\n" +
"\"reportFilters\":0,\r\n" +
"\"reportSaveToPath\":\"\",\r\n" +
"\"reportNamingElements\":[\"Result\",\"Surname\",\"Issuing State Name\"],\r\n" +
"\"useEncryptedPDF\":false,\r\n" +
"\"pdfPassword\":\"\"\r\n" +
"}";
                newSettings = (new JavaScriptSerializer()).Deserialize<Dictionary<string, object>>(defaultSettings);

                // The reset date is null in the default literal, so the first run stamps it with
                // the current time before the defaults are saved.
                if (newSettings["TransactionResetDate"] == null) { newSettings["TransactionResetDate"] = DateTime.Now; }

                // Writing the defaults back means the next Load finds a file and skips this
                // branch.
                _doStreamWrite(newSettings);
            }

            // Properties absent from the dictionary keep their UVSettings initializer or type
            // default.
            return new UVSettings(newSettings);
        }
    }
}
