using System;
using System.Security.Cryptography;
using Desaware.MachineLicense40;
using Microsoft.Deployment.WindowsInstaller;


namespace CaldaVel.MiteTia.Install.CustomActions
{
    /// <summary>
    /// Defines custom action to validate a license key.
    /// </summary>
    public class ATS_ValidateLicenseKeyCustomAction
    {
        // Custom action input/output properties
        private const string property_Input = "ATS_VALIDATELICENSEKEY_INPUT";         // input property containg necessary input to complete the operation
        private const string property_CustomActionData = "CustomActionData";                // MSI property used to pass data to the custom action in elevated mode

        // Custom action return values
        private const string result_LicenseKeyValid = "1";                                      // result returned by the custom action indicating the applications is licensed
        private const string result_LicenseKeyInvalid = "0";                                // result returned by the custom action indicating the applications is not licensed

        // Parameter delimeters
        private const char parameterDelimeter = ';';                                        // character used to delimit parameters within a string input
        private const char applicationDelimeter = ',';                                      // character used to delimit applications within a string input

        /// <summary>
        /// License key validation custom action Returns ActionResult.Success
        /// 
        /// </summary>
        [CustomAction]
        public static ActionResult ATS_ValidateLicenseKey(Session session)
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

            if (string.IsNullOrEmpty(data))
            {
                Log.Error(session, "ATS_ValidateLicenseKey: Could not get input property {0} or custom action data.", property_Input);
                return ActionResult.Failure;
            }

            // Split string into individual data items
            string[] dataItems = data.Split(parameterDelimeter);

            // There should always be FIVE data items: license key property name, license validation result property name,
            //      license application property name, terminate install flag, and a license application list
            if (dataItems.Length != 5)
            {
                Log.Error(session, "ATS_ValidateLicenseKey: Unexpected input: {0}.", data);
                return ActionResult.Failure;
            }

            // The first item names the property that holds the key, not the key itself.
            string licenseKeyPropertyName = dataItems[0];
            if (string.IsNullOrEmpty(licenseKeyPropertyName))
            {
                Log.Error(session, "ATS_ValidateLicenseKey: License key property is missing from input: {0}.", data);
                return ActionResult.Failure;
            }

            string licenseResultPropertyName = dataItems[1];
            string licenceApplicationPropertyName = dataItems[2];

            if ((dataItems[3] != "0") && (dataItems[3] != "1"))
            {
                Log.Error(session, "ATS_ValidateLicenseKey: Terminate install flag must be \"0\" or \"1\": {0}.", data);
                return ActionResult.Failure;
            }
            bool terminate = (dataItems[3] == "1");

            if (string.IsNullOrEmpty(dataItems[4]))
            {
                Log.Error(session, "ATS_ValidateLicenseKey: License application list is missing from input: {0}.", data);
                return ActionResult.Failure;
            }
            string[] licenseApplications = dataItems[4].Split(applicationDelimeter);

            string licenseKey = null;
            try
            {
                // A read failure leaves the key null, which is handled as a missing key below.
                licenseKey = session[licenseKeyPropertyName];
            }
            catch
            {
                // swallow any exceptions and pass in an empty string
            }

            // A missing key sets the result to "0" and leaves the application property untouched.
            if (string.IsNullOrEmpty(licenseKey))
            {
                Log.Error(session, "ATS_ValidateLicenseKey: Could not get license key  from property {0}.", licenseKeyPropertyName);

                // Set MSI property used to store license file validation state
                if (!string.IsNullOrEmpty(licenseResultPropertyName))
                {
                    session[licenseResultPropertyName] = result_LicenseKeyInvalid;
                }

                // Without the terminate flag, a missing key still lets the install continue.
                if (!terminate)
                {
                    return ActionResult.Success;
                }
                return ActionResult.UserExit;
            }

            try
            {
                // The key is normalized, e.g. " ab12-cd " becomes "AB12-CD". It is written back
                // only if changed, so the property holds the form that was checked.
                string trimedKey = licenseKey.Trim();
                trimedKey = trimedKey.ToUpper();
                if (trimedKey != licenseKey)
                {
                    licenseKey = trimedKey;
                    session[licenseKeyPropertyName] = licenseKey;
                }

                bool isLicenseKeyValid = false;
                string validApplication = string.Empty;
                // Applications are tried in list order; the first one that accepts the key is
                // reported.
                foreach (string licenseApplication in licenseApplications)
                {
                    ClientLicense clientLicense = new ClientLicense(licenseApplication);
                    if (clientLicense.VerifyInstallationCode(licenseKey))
                    {
                        Log.Message(session, "ATS_ValidateLicenseKey: application={0}, valid={1}", clientLicense.ApplicationName, true);
                        isLicenseKeyValid = true;
                        validApplication = licenseApplication;
                        break;
                    }
                    else
                    {
                        Log.Message(session, "ATS_ValidateLicenseKey: application={0}, valid={1}", clientLicense.ApplicationName, false);
                    }
                }

                // Set MSI property used to store license file validation state
                if (!string.IsNullOrEmpty(licenseResultPropertyName))
                {
                    session[licenseResultPropertyName] = isLicenseKeyValid ? result_LicenseKeyValid : result_LicenseKeyInvalid;
                }

                if (!string.IsNullOrEmpty(licenceApplicationPropertyName))
                {
                    // Set to an empty value when no application accepted the key.
                    session[licenceApplicationPropertyName] = validApplication;
                }

                // UserExit only when the key is invalid and the terminate flag is "1".
                return (!isLicenseKeyValid && terminate) ? ActionResult.UserExit : ActionResult.Success;
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_ValidateLicenseKey: Exception occurred: {0}", ex.ToString());
                return ActionResult.Failure;
            }
        }
    }
}
