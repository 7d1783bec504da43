/*
 * Derives three license properties from an application identifier stored in an installer property.
 * The input comes from ATS_GETMITETIALICENSEINFO_INPUT or, when that is empty, from
 * CustomActionData, as "appProperty;typeProperty;editionProperty;usageProperty". The identifier
 * read from the first named property is split on underscores. Its number of parts decides a
 * license type ("1" or "0"), an edition string and a usage ("1" or "0"). Anything it cannot
 * interpret falls back to type "0", edition "PRO" and usage "0", and each result is written only
 * when its property name is non-empty.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    public class ATS_GetMiteTiaLicenseInfoCustomAction
    {
        private const string property_Input = "ATS_GETMITETIALICENSEINFO_INPUT";
        private const string property_CustomActionData = "CustomActionData";

        /// <summary>
        /// Type and usage results share the values "1" and "0"; which meaning applies depends only
        /// on the property they are written to.
        /// </summary>
        private const string result_VolumeLicense = "1";
        private const string result_NonVolumeLicense = "0";
        private const string result_DeveloperLicense = "1";
        private const string result_RuntimeLicense = "0";
        private const string result_LegacyProductEdition = "PRO";

        private const char parameterDelimeter = ';';
        private const char applicationDelimeter = '_';
        private const string tag_VolumeToken = "Volume";
        private const string tag_DeveloperToken = "DEV";

        [CustomAction]
        public static ActionResult ATS_GetMiteTiaLicenseInfo(Session session)
        {
            string data = null;
            try
            {
                // The CustomActionData fallback lets the same entry point run both where the input
                // property is set directly and where only CustomActionData is available.
                data = session[property_Input];
                if (string.IsNullOrEmpty(data))
                {
                    data = session[property_CustomActionData];
                }
            }
            catch { }

            if (string.IsNullOrEmpty(data))
            {
                Log.Error(session, "ATS_GetMiteTiaLicenseInformation: Could not get input property {0} or custom action data.", property_Input);
                return ActionResult.Failure;
            }

            string[] dataParsed = data.Split(parameterDelimeter);
            // Exactly four fields are required even when some are empty, so "APP;;ED;" is accepted
            // and writes only the edition.
            if (dataParsed.Length != 4)
            {
                Log.Error(session, "ATS_GetMiteTiaLicenseInformation: Unexpected input: {0}.", data);
                return ActionResult.Failure;
            }

            string applicationPropertyName = dataParsed[0];
            if (string.IsNullOrEmpty(applicationPropertyName))
            {
                Log.Error(session, "ATS_GetMiteTiaLicenseInformation: License application property is missing from input: {0}.", data);
                return ActionResult.Failure;
            }

            string licenseTypePropertyName = dataParsed[1];
            string licenseEditionPropertyName = dataParsed[2];
            string licenseUsagePropertyName = dataParsed[3];

            string applicationId = null;
            try
            {
                applicationId = session[applicationPropertyName];
            }
            catch
            {
            }

            // A missing identifier is not an error: it becomes an empty string, which splits into
            // one part and so yields the defaults.
            if (string.IsNullOrEmpty(applicationId))
            {
                Log.Message(session, "ATS_GetMiteTiaLicenseInformation: Could not get license application from property {0}.", applicationPropertyName);
                applicationId = string.Empty;
            }

            // Parse the license application value/string.  Error on the side of caution if something is wrong.
            try
            {
                // Defaults, kept by any case below that does not override a value.
                string licenseType = result_RuntimeLicense;
                string licenseEdition = result_LegacyProductEdition;
                string licenseUsage = result_RuntimeLicense;

                string[] applicationParts = applicationId.Split(applicationDelimeter);
                // Worked examples with a placeholder code X: "X_7" gives type "1", edition "PRO",
                // usage "0"; "X_E_DEV" gives type "0", edition "E", usage "1"; "X_Volume_E_RT"
                // gives type "1", edition "E", usage "0". Token comparisons are exact and
                // case-sensitive, so "volume" counts as non-volume and "dev" as runtime.
                switch (applicationParts.Length)
                {
                    case 2: // CODE_<version>
                        licenseType = result_VolumeLicense;
                        break;

                    case 3: // CODE_<edition>_<developer?>
                        licenseEdition = applicationParts[1];
                        licenseUsage = (applicationParts[2] == tag_DeveloperToken) ? result_DeveloperLicense : result_RuntimeLicense;
                        break;

                    case 4: // CODE_<volume?nonvolume>_<edition>_<developer?>
                        licenseType = (applicationParts[1] == tag_VolumeToken) ? result_VolumeLicense : result_NonVolumeLicense;
                        licenseEdition = applicationParts[2];
                        licenseUsage = (applicationParts[3] == tag_DeveloperToken) ? result_DeveloperLicense : result_RuntimeLicense;
                        break;

                    case 1: // CODE
                        break;

                    // Five or more parts keep all defaults; a log message records the identifier.
                    default:
                        Log.Message(session, "ATS_GetMiteTiaLicenseInformation: Could not parse license application '{0}'.", applicationId);
                        break;
                }

                if (!string.IsNullOrEmpty(licenseTypePropertyName))
                {
                    session[licenseTypePropertyName] = licenseType;
                }
                if (!string.IsNullOrEmpty(licenseEditionPropertyName))
                {
                    session[licenseEditionPropertyName] = licenseEdition;
                }
                if (!string.IsNullOrEmpty(licenseUsagePropertyName))
                {
                    session[licenseUsagePropertyName] = licenseUsage;
                }

                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_GetMiteTiaLicenseInformation: Exception occurred: {0}", ex.ToString());
                return ActionResult.Failure;
            }
        }
    }
}
