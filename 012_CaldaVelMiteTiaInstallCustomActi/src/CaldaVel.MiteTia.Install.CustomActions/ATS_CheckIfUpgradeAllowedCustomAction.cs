using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Desaware.MachineLicense40;
using Microsoft.Deployment.WindowsInstaller;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    /// <summary>
    /// Defines a custom action to decide if an upgraded version of a product can be installed based on an associated Desaware license file and
    /// the release date of that upgraded version
    /// </summary>
    public class ATS_CheckIfUpgradeAllowedCustomAction
    {
        // Custom action input/output properties
        private const string property_Input = "ATS_CHECKIFUPGRADEALLOWED_INPUT"; // input property containg necessary input to complete the operation
        private const string property_CustomActionData = "CustomActionData"; // MSI property used to pass data to the custom action in elevated mode

        // Custom action return values
        private const string result_UpgradeAllowed = "1"; // result returned by the custom action indicating upgrading is allowed
        private const string result_UpgradeNotAllowed = "0"; // result returned by the custom action indicating upgrading is not allowed

        // Parameter delimeters
        private const char parameterDelimeter = ';'; // character used to delimit parameters within a string input
        private const char folderDelimeter = ','; // character used to delimit license folders within a string input

        /// <summary>
        /// Custom action to decide if an upgraded version of a product can be installed.  Returns ActionResult.Success
        /// 
        /// </summary>
        [CustomAction]
        public static ActionResult ATS_CheckIfUpgradeAllowed(Session session)
        {
            // Input comes from the named property, or from CustomActionData when the action runs
            // deferred and only that property can be read.
            string data = null;

            // try to get the input expression from the legacy (non-immediate execution) property
            try
            {
                data = session[property_Input];
                if (string.IsNullOrEmpty(data))
                {
                    // Only read when the named property is empty, so a non-empty named property
                    // always wins over CustomActionData.
                    data = session[property_CustomActionData];
                }
            }
            catch
            {
                // swallow any exception that could occur if the non-immediate execution property is not present
            }

            try
            {
                if (string.IsNullOrEmpty(data))
                {
                    Log.Error(session, "ATS_CheckIfUpgradeAllowed: Could not get input property {0} or custom action data.",
                        property_Input);
                    return ActionResult.Failure;
                }

                // Split string into individual data items
                string[] dataItems = data.Split(parameterDelimeter);

                // There should always be FOUR data items: license folder, release date, upgrade allowed result property name, terminate install flag
                if (dataItems.Length != 4)
                {
                    Log.Error(session, "ATS_CheckIfUpgradeAllowed: Unexpected input: {0}.", data);
                    return ActionResult.Failure;
                }

                if (string.IsNullOrEmpty(dataItems[0]))
                {
                    Log.Error(session, "ATS_CheckIfUpgradeAllowed: License folder(s) is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }
                // Each comma-separated entry is one folder to search, e.g. "C:\A,C:\B" gives two
                // folders tried in that order.
                string[] licenseFolders = dataItems[0].Split(folderDelimeter);

                if (string.IsNullOrEmpty(dataItems[1]))
                {
                    Log.Error(session, "ATS_CheckIfUpgradeAllowed: Release date is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }
                string productReleaseDate = dataItems[1];
                DateTime releaseDate = DateTime.MinValue;
                // On a parse failure TryParse leaves releaseDate at DateTime.MinValue. Every
                // permanent-license comparison below is then true, so the upgrade is allowed.
                // Evaluation licenses ignore the release date.
                if (!DateTime.TryParse(productReleaseDate, out releaseDate))
                {
                    Log.Error(session,
                        "ATS_CheckIfUpgradeAllowed: Release date is not parseable from input...continuing with installation: {0}.",
                        data);

                    // we're just KISSing the release date to decide whether an upgrade should be conituned.  If the release
                    // date cannot be parsed, we'll just assume the product can be installed
                }

                string isUpgradeAllowedResultPropertyName = dataItems[2];

                // The flag must be exactly "0" or "1"; values such as "true" or " 1" are rejected
                // as bad input.
                if ((dataItems[3] != "0") && (dataItems[3] != "1"))
                {
                    Log.Error(session, "ATS_CheckIfUpgradeAllowed: Terminate install flag must be \"0\" or \"1\": {0}.", data);
                    return ActionResult.Failure;
                }

                bool terminate = (dataItems[3] == "1");

                // Each call below overwrites this value. A folder without license.dlsc returns
                // false and sets it to true, so when no folder holds a file the upgrade is
                // allowed.
                bool isUpgradedAllowed = true;

                // each folder specified is a valid folder containing a license file and result from the above call will be true
                // if ANY of the folders contain a valid Desaware license file, even if it's a demo/evaluation license file
                bool validLicenseFile = false;
                // The first folder whose call returns true decides the result, so folder order
                // matters when more than one holds a license file.
                foreach (string licenseFolder in licenseFolders)
                {
                    validLicenseFile = GetIsUpgradeAllowed(session, licenseFolder, releaseDate, out isUpgradedAllowed);
                    if (validLicenseFile)
                    {
                        break;
                    }
                }

                if (!validLicenseFile)
                {
                    Log.Message(session, "ATS_CheckIfUpgradeAllowed:  No valid license file was found...continuing with installation.");
                }

                if (!string.IsNullOrEmpty(isUpgradeAllowedResultPropertyName))
                {
                    // The property receives "1" or "0". An empty property name in the input skips
                    // the write.
                    session[isUpgradeAllowedResultPropertyName] = isUpgradedAllowed ? result_UpgradeAllowed : result_UpgradeNotAllowed;
                }

                // UserExit only when the upgrade is refused and the terminate flag is "1".
                // Otherwise the action succeeds and the outcome is left in the result property.
                return (!isUpgradedAllowed && terminate) ? ActionResult.UserExit : ActionResult.Success;
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_CheckIfUpgradeAllowed: Exception occurred: {0}", ex.ToString());
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Decides whether the license.dlsc in one folder covers this release. Returns false only
        /// when the file is absent, which tells the caller to try the next folder. Every other
        /// outcome returns true, including an exception, and ends the search.
        /// </summary>
        private static bool GetIsUpgradeAllowed(Session session, string licenseFolder, DateTime releaseDate, out bool isUpgradeAllowed)
        {
            // Stays false if an exception occurs before either decision below, so the caller then
            // reports the upgrade as not allowed.
            isUpgradeAllowed = false;

            try
            {
                string licenseFile = Path.Combine(licenseFolder, "license.dlsc");
                if (!File.Exists(licenseFile))
                {
                    Log.Message(session, "ATS_CheckIfUpgradeAllowed: License file {0} not found", licenseFile);
                    isUpgradeAllowed = true;
                    return false;
                }

                Log.Message(session, "ATS_CheckIfUpgradeAllowed: License file {0} found", licenseFile);

                XmlDocument licenseFileAsXmlDocument = new XmlDocument();
                licenseFileAsXmlDocument.Load(licenseFile);

                XmlNamespaceManager namespaceManager = new XmlNamespaceManager(licenseFileAsXmlDocument.NameTable);
                // The XPath needs a prefix to reach the Object element in this namespace.
                // Application and Name are unprefixed, so they only match elements in no
                // namespace.
                namespaceManager.AddNamespace("license", "http://www.w3.org/2000/09/xmldsig#");

                // wild a priori assumption that an arbitrary (non-Desaware) signed license file cannot actually be signed 
                // regardless of XML content, and further, that the Desaware license file creation process can successfully 
                // create an XML structured file without a signature (because it's verified)
                XmlNode applicationNameNode = licenseFileAsXmlDocument.DocumentElement.SelectSingleNode("./license:Object[@Id='LicenseInfoId']/Application/Name", namespaceManager);

                if (applicationNameNode == null)
                {
                    // Caught below, which ends the folder search with isUpgradeAllowed still
                    // false.
                    throw new InvalidDataException("License application name not found in license file");
                }

                string applicationName = applicationNameNode.InnerText;
                Log.Message(session, "ATS_CheckIfUpgradeAllowed: License file {0} is a valid, signed (activated) license file for application {1}", licenseFile,
                    applicationName);

                var clientLicense = new ClientLicense(applicationName);
                clientLicense.LicenseFilePath = licenseFile;
                clientLicense.ServerTimeout = 30000;
                clientLicense.TimerServerSettings = TimeServerOptions.Disabled;
                // The status is only logged; the decision below rests on the server data alone.
                var licenseStatus = clientLicense.VerifyLicense(false, licenseFileAsXmlDocument);

                Log.Message(session, "ATS_CheckIfUpgradeAllowed:  License status = {0}", licenseStatus);
                string licenseKeyInLicenseFileData = null;
                if (clientLicense.CustomData != null)
                {
                    // The "lcd" entry is decrypted only so the log can say whether a key is
                    // present.
                    string licenseKeyInLicenseFileDataEncrypted = clientLicense.CustomData["lcd"];
                    if (!string.IsNullOrEmpty(licenseKeyInLicenseFileDataEncrypted))
                    {
                        licenseKeyInLicenseFileData = DecryptData(clientLicense, licenseKeyInLicenseFileDataEncrypted, "REPLACE_WITH_BASE64_LICENSE_DATA_VECTOR");
                    }
                }

                // Only the presence of the key is logged, never its value.
                Log.Message(session, "ATS_CheckIfUpgradeAllowed:  License key = {0}", licenseKeyInLicenseFileData != null ? "<license key found>" : "<license key not found>");
                string licenseServerData = null;

                // The metadata entry takes precedence; ServerData is used only when the metadata
                // lacks a "ServerData" entry. A non-string entry yields null and does not fall
                // back to ServerData.
                if (clientLicense.ServerMetaData != null && clientLicense.ServerMetaData.Contains("ServerData"))
                {
                    var encryptedServerData = clientLicense.ServerMetaData["ServerData"] as string;
                    if (encryptedServerData != null)
                    {
                        licenseServerData = DecryptData(clientLicense, encryptedServerData, "REPLACE_WITH_BASE64_LICENSE_DATA_VECTOR");
                    }
                }
                else if (clientLicense.ServerData != null)
                {
                    // Unlike DecryptData, this passes ServerData unchanged, without the UTF-16 and
                    // Base64 re-encoding.
                    byte[] vector = Convert.FromBase64String("REPLACE_WITH_BASE64_LICENSE_DATA_VECTOR");
                    licenseServerData = clientLicense.GetEncryptedServerData(clientLicense.ApplicationName, vector, clientLicense.ServerData);
                }

                // the license file contains no server data
                if (licenseServerData == null)
                {
                    // A license without server data allows the upgrade and stops the folder
                    // search.
                    Log.Message(session, "ATS_CheckIfUpgradeAllowed:  No server data found in the license file...continuing installation");
                    isUpgradeAllowed = true;
                    return true;
                }

                XmlDocument licenseServerDataXmlDocument = new XmlDocument();
                try
                {
                    // Any parse error is rethrown as InvalidDataException and caught below like
                    // other failures.
                    licenseServerDataXmlDocument.LoadXml(licenseServerData);
                }
                catch
                {
                    throw new InvalidDataException("Failed to load license server data");
                }

                XmlNode evalLicenseNode = licenseServerDataXmlDocument.DocumentElement.SelectSingleNode("./DemoLicense");
                // Stays MinValue when the expiration node is missing. An evaluation license is
                // then refused, since today is after MinValue. A permanent license is then
                // accepted only if the release date was unparseable.
                DateTime? maintenanceExpirationDate = DateTime.MinValue;
                if (evalLicenseNode != null)
                {
                    XmlNode expirationDateNode = evalLicenseNode.SelectSingleNode("./ExpirationDate");
                    // The date is parsed with the invariant culture before conversion; ToLocalTime
                    // treats a value with no offset as UTC.
                    if (expirationDateNode != null)
                    {
                        //  de-serialized as invariant culture
                        maintenanceExpirationDate = DateTime.Parse(expirationDateNode.InnerText, CultureInfo.InvariantCulture).ToLocalTime();
                    }
                    else
                    {
                        Log.Error(session, "ATS_CheckIfUpgradeAllowed:  Evaluation license has no expiration date");
                    }

                    // Evaluation licenses compare today's date, not the release date. An
                    // evaluation that expired yesterday blocks every release.
                    isUpgradeAllowed = (DateTime.Today <= maintenanceExpirationDate.Value);
                }
                else
                {
                    XmlNode licenseNode = licenseServerDataXmlDocument.DocumentElement.SelectSingleNode("./MaintenanceExpirationDate");
                    if (licenseNode != null)
                    {
                        // de-serialized as invariant culture
                        maintenanceExpirationDate = DateTime.Parse(licenseNode.InnerText, CultureInfo.InvariantCulture).ToLocalTime();
                    }
                    else
                    {
                        Log.Error(session, "ATS_CheckIfUpgradeAllowed:  Permanent or annual license has no maintenance expiration date");
                    }

                    // Permanent and annual licenses allow any release dated on or before the
                    // maintenance expiry, whatever today's date is.
                    isUpgradeAllowed = (releaseDate <= maintenanceExpirationDate);
                }

                Log.Message(session, "ATS_CheckIfUpgradeAllowed:  {0} license expires {1}, release date {2} - isUpgradeAllowed={3}",
                    evalLicenseNode != null ? "Evaluation" : "Permanent/annual", maintenanceExpirationDate.Value.ToShortDateString(),
                    releaseDate.ToShortDateString(), isUpgradeAllowed);
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_CheckIfUpgradeAllowed: Exception occurred: {0}", ex.ToString());
                // The true return ends the caller's search. isUpgradeAllowed keeps whatever was
                // assigned before the exception.
                return true;
            }

            // if we cannot open the license file, ignore the error and continue
            return true;
        }

        /// <summary>
        /// The string is turned into UTF-16 bytes and then into Base64 before it is handed to the
        /// library. For example, "ab" becomes the bytes 61 00 62 00, then "YQBiAA==".
        /// </summary>
        private static string DecryptData(ClientLicense clientLicense, string data, string vector)
        {
            byte[] serverDataBytes = Encoding.Unicode.GetBytes(data);
            // An invalid Base64 vector throws a FormatException, which the caller's catch handles.
            byte[] vectorBytes = Convert.FromBase64String(vector);
            return clientLicense.GetEncryptedServerData(clientLicense.ApplicationName, vectorBytes, Convert.ToBase64String(serverDataBytes));
        }
    }
}
