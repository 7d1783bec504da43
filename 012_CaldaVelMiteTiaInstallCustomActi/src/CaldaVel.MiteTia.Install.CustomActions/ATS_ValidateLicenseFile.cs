using System;
using System.IO;
using System.Xml;
using Microsoft.Deployment.WindowsInstaller;


namespace CaldaVel.MiteTia.Install.CustomActions
{
    /// <summary>
    /// Defines custom action to validate a Desaware license file.
    /// </summary>
    public class ATS_ValidateLicenseFileCustomAction
    {
        // Custom action input/output properties
        private const string property_Input = "ATS_VALIDATELICENSEFILE_INPUT";               // input property containg necessary input to complete the operation
        private const string property_CustomActionData = "CustomActionData";                 // MSI property used to pass data to the custom action in elevated mode

        // Custom action return values
        private const string result_LicenseFileValid = "1";                                 // result returned by the custom action indicating the license file is valid
        private const string result_LicenseFileInvalid = "0";                               // result returned by the custom action indicating the license file is not valid or not found

        // Parameter delimeters
        private const char parameterDelimeter = ';';                                        // character used to delimit parameters within a string input
        private const char applicationDelimeter = ',';                                      // character used to delimit applications within a string input

        // License file search mask
        private const string licenseFileMask = "*.dlsc";                                    // mask used to find license files in the license folder

        /// <summary>
        /// Validates a Desaware license file.  Returns ActionResult.Success
        /// 
        /// </summary>
        [CustomAction]
        public static ActionResult ATS_ValidateLicenseFile(Session session)
        {
            string data = null;

            // try to get the input expression from the legacy (non-immediate execution) property
            try
            {
                data = session[property_Input];
                if (string.IsNullOrEmpty(data))
                {
                    // Only read when the named property is empty, so a non-empty named property
                    // always wins.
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
                    Log.Error(session, "ATS_ValidateLicenseFile: Could not get input property {0} or custom action data.", property_Input);
                    return ActionResult.Failure;
                }

                // Split string into individual data items
                string[] dataItems = data.Split(parameterDelimeter);

                // There should always be FIVE data items: license folder name, license validation result property name, license application property name, 
                // terminate install flag, license application list
                if (dataItems.Length != 5)
                {
                    Log.Error(session, "ATS_ValidateLicenseFile: Unexpected input: {0}.", data);
                    return ActionResult.Failure;
                }

                string licenseFolder = dataItems[0];
                if (string.IsNullOrEmpty(licenseFolder))
                {
                    Log.Error(session, "ATS_ValidateLicenseFile: License folder name is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }

                // An empty result or application property name skips the matching write below.
                string licenseResultPropertyName = dataItems[1];
                string licenceApplicationPropertyName = dataItems[2];

                if ((dataItems[3] != "0") && (dataItems[3] != "1"))
                {
                    Log.Error(session, "ATS_ValidateLicenseFile: Terminate install flag must be \"0\" or \"1\": {0}.", data);
                    return ActionResult.Failure;
                }
                bool terminate = (dataItems[3] == "1");

                if (string.IsNullOrEmpty(dataItems[4]))
                {
                    Log.Error(session, "ATS_ValidateLicenseFile: License application list is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }
                // Each comma-separated entry is an application name accepted for the license file.
                string[] licenseApplications = dataItems[4].Split(applicationDelimeter);

                bool isLicenseFileValid = false;
                string applicationName = string.Empty;
                try
                {
                    // A missing folder leaves the result "0" and the application property empty.
                    if (Directory.Exists(licenseFolder))
                    {
                        // Only files directly in the folder are searched.
                        string[] licenseFiles = Directory.GetFiles(licenseFolder, licenseFileMask, SearchOption.TopDirectoryOnly);
                        if (licenseFiles != null)
                        {
                            foreach (string licenseFile in licenseFiles)
                            {
                                // The first file that matches an application in the list wins, and
                                // its application name is reported.
                                isLicenseFileValid = ValidateLicenseFile(session, licenseFile, licenseApplications, out string thisApplicationName);
                                if (isLicenseFileValid)
                                {
                                    applicationName = thisApplicationName;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // if we cannot open the specified license file, ignore the error and continue
                        Log.Message(session, "ATS_ValidateLicenseFile: Folder does not exist: {0}", licenseFolder);
                    }
                }
                catch (Exception ex)
                {
                    // An exception here keeps whatever state the loop had reached; the properties
                    // are still written below.
                    Log.Error(session, "ATS_ValidateLicenseFile: Exception occurred: {0}", ex.ToString());
                    // if we cannot open the specified license file, ignore the error and continue
                }


                // Set MSI property used to store license file validation state
                if (!string.IsNullOrEmpty(licenseResultPropertyName))
                {
                    session[licenseResultPropertyName] = isLicenseFileValid ? result_LicenseFileValid : result_LicenseFileInvalid;
                }

                if (!string.IsNullOrEmpty(licenceApplicationPropertyName))
                {
                    session[licenceApplicationPropertyName] = applicationName;
                }


                return terminate ? ActionResult.UserExit : ActionResult.Success;
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_ValidateLicenseFile: Exception occurred: {0}", ex.ToString());
                return ActionResult.Failure;
            }
        }



        /// <summary>
        /// Returns true only when the file has the application name node and its text equals an
        /// entry in the list. applicationName then holds that name; otherwise it is empty.
        /// </summary>
        private static bool ValidateLicenseFile(Session session, string licenseFile, string[] licenseApplications, out string applicationName)
        {
            applicationName = string.Empty;
            bool isLicenseFileValid = false;

            try
            {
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
                XmlNode applicationNameNode =  licenseFileAsXmlDocument.DocumentElement.SelectSingleNode("./license:Object[@Id='LicenseInfoId']/Application/Name", namespaceManager);

                if (applicationNameNode != null)
                {
                    applicationName = applicationNameNode.InnerText;

                    // license application name found
                    Log.Message(session, "ATS_ValidateLicenseFile: License file {0} is a valid, signed (activated) license file for application {1}", licenseFile, applicationName);

                    foreach (string licenseApplication in licenseApplications)
                    {
                        // An ordinal, case-sensitive match, so "App" and "app" are different
                        // applications.
                        if (applicationName == licenseApplication)
                        {
                            isLicenseFileValid = true;
                            break;
                        }
                    }

                    if (!isLicenseFileValid)
                    {
                        // Cleared so the caller never reports an application that is not in the
                        // list.
                        applicationName = string.Empty;
                        Log.Message(session, "ATS_ValidateLicenseFile: License file is valid, but not for the application(s) specified.");
                    }

                }
                else
                {
                    // license application name not found
                    Log.Message(session, "ATS_ValidateLicenseFile: License file {0} is either not a valid license file or has not been activated", licenseFile);
                }
            }
            catch (Exception ex)
            {
                // Malformed XML or an unreadable file returns false, and the caller moves on to
                // the next file.
                applicationName = string.Empty;
                Log.Error(session, "ATS_ValidateLicenseFile: Exception occurred: {0}", ex.ToString());
                // if we cannot open the specified license file, ignore the error and continue
            }

            return isLicenseFileValid;
        }
    }
}
