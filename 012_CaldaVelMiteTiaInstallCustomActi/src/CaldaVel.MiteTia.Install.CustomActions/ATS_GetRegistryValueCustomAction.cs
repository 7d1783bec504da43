/*
 * Reads a single registry value, named by a full key path plus value name, and stores it as a
 * string in an installer property. Input from ATS_GETREGISTRYVALUE_INPUT is "key\value;property".
 * Input errors and exceptions from the registry read fail the action. A missing key or value
 * leaves the property unchanged and still succeeds.
 */
using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    public class ATS_GetRegistryValueCustomAction
    {
        private const string property_Input = "ATS_GETREGISTRYVALUE_INPUT";
        private const char delimeter = ';';

        [CustomAction]
        public static ActionResult ATS_GetRegistryValue(Session session)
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
                    Log.Error(session, "ATS_GetRegistryValue: Could not get input property {0}.", property_Input);
                    return ActionResult.Failure;
                }

                string[] dataParsed = data.Split(delimeter);
                if (dataParsed.Length != 2)
                {
                    Log.Error(session, "ATS_GetRegistryValue: Unexpected input: {0}.", data);
                    return ActionResult.Failure;
                }

                string registryKeyValue = dataParsed[0];
                if (string.IsNullOrEmpty(registryKeyValue))
                {
                    Log.Error(session, "ATS_GetRegistryValue: Registry key/value is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }

                string outputPropertyName = dataParsed[1];
                if (string.IsNullOrEmpty(outputPropertyName))
                {
                    Log.Error(session, "ATS_GetRegistryValue: Output property name is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }

                int index = registryKeyValue.LastIndexOf('\\'); // registry paths are separated by backslashes on every platform
                if (index < 0)
                {
                    Log.Error(session, "ATS_GetRegistryValue: Cannot parse registry path: {0}.", registryKeyValue);
                    return ActionResult.Failure;
                }

                // Everything before the last backslash is the key and everything after it is the
                // value name. "HKEY_LOCAL_MACHINE\Software\A\Ver" reads value Ver of key
                // HKEY_LOCAL_MACHINE\Software\A. A trailing backslash gives an empty name, which
                // reads the key's default value.
                string keyName = registryKeyValue.Substring(0, index);
                string valueName = registryKeyValue.Substring(index + 1);
                // Registry.GetValue opens the key itself from its root name, throws
                // ArgumentException for an unknown root and returns null for a missing key. The
                // null default makes a missing value null too.
                object value = Microsoft.Win32.Registry.GetValue(keyName, valueName, null);
                string valueString = value as string;
                // Non-string data such as a DWORD is converted with ToString, so 5 is stored as
                // "5".
                if (valueString == null && value != null)
                {
                    valueString = value.ToString();
                }
                if (valueString != null)
                {
                    session[outputPropertyName] = valueString;
                }
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_GetRegistryValue: Exception occurred: {0}", ex.ToString());
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }
    }
}
