/*
 * Looks up the installed version of a product and stores it, or an empty string, in a result
 * property. The product code is read indirectly: the input property names both the property
 * holding the code and the result property, as "codeProperty;resultProperty". Input errors and
 * exceptions from the lookup fail the action. An empty product code or a product that is not
 * installed still succeeds.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    public class ATS_GetInstalledProductVersionCustomAction
    {
        private const string property_Input = "ATS_GETINSTALLEDPRODUCTVERSION_INPUT";
        private const char delimeter = ';';

        [CustomAction]
        public static ActionResult ATS_GetInstalledProductVersion(Session session)
        {
            string data = null;
            try
            {
                data = session[property_Input];
            }
            catch { }

            try
            {
                if (string.IsNullOrEmpty(data))
                {
                    Log.Error(session, "ATS_GetInstalledProductVersion: Could not get input property {0}.", property_Input);
                    return ActionResult.Failure;
                }

                // For "OLDCODE;OLDVERSION" the code is read from property OLDCODE and the version
                // written to OLDVERSION; any count other than two parts fails.
                string[] dataParsed = data.Split(delimeter);
                if (dataParsed.Length != 2)
                {
                    Log.Error(session, "ATS_GetInstalledProductVersion: Unexpected input: {0}.", data);
                    return ActionResult.Failure;
                }

                string productCodePropertyName = dataParsed[0];
                if (string.IsNullOrEmpty(productCodePropertyName))
                {
                    Log.Error(session, "ATS_GetInstalledProductVersion: Product code property name is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }

                string resultPropertyName = dataParsed[1];
                if (string.IsNullOrEmpty(resultPropertyName))
                {
                    Log.Error(session, "ATS_GetInstalledProductVersion: Output property name is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }

                // Unlike the input checks, an empty code is not an error: the result is set to an
                // empty string, so it never keeps an earlier value.
                string productCode = session[productCodePropertyName];
                if (string.IsNullOrEmpty(productCode))
                {
                    Log.Message(session, "ATS_GetInstalledProductVersion: Product code property {0} is empty, skipping product code lookup.", productCodePropertyName);
                    session[resultPropertyName] = string.Empty;
                }
                else
                {
                    // ProductInstallation queries Windows Installer by product code. IsInstalled
                    // decides between writing ProductVersion in dotted string form and writing an
                    // empty string.
                    ProductInstallation productInstallation = new ProductInstallation(productCode);
                    if (productInstallation.IsInstalled)
                    {
                        Log.Message(session, "ATS_GetInstalledProductVersion: Product {0} version={1}", productCode, productInstallation.ProductVersion.ToString());
                        session[resultPropertyName] = productInstallation.ProductVersion.ToString();
                    }
                    else
                    {
                        Log.Message(session, "ATS_GetInstalledProductVersion: Product {0} not installed", productCode);
                        session[resultPropertyName] = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_GetInstalledProductVersion: Exception occurred: {0}", ex.ToString());
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }
    }
}
