/*
 * Copies the value of one of the installer process's environment variables into an installer
 * property. Input comes from ATS_GETENVIRONMENTVARIABLE_INPUT as "variable;property", and both
 * parts must be non-empty. Any failure to read, parse or write is logged and fails the action.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    public class ATS_GetEnvironmentVariableCustomAction
    {
        private const string property_Input = "ATS_GETENVIRONMENTVARIABLE_INPUT";
        private const char delimeter = ';';

        [CustomAction]
        public static ActionResult ATS_GetEnvironmentVariable(Session session)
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
                    Log.Error(session, "ATS_GetEnvironmentVariable: Could not get input property {0}.", property_Input);
                    return ActionResult.Failure;
                }

                // Exactly one ';' is allowed, so "PATH;MY_PATH" passes while "PATH" or "A;B;C"
                // fail, and neither name can contain a semicolon.
                string[] dataParsed = data.Split(delimeter);
                if (dataParsed.Length != 2)
                {
                    Log.Error(session, "ATS_GetEnvironmentVariable: Unexpected input: {0}.", data);
                    return ActionResult.Failure;
                }

                string environmentVariableName = dataParsed[0];
                if (string.IsNullOrEmpty(environmentVariableName))
                {
                    Log.Error(session, "ATS_GetEnvironmentVariable: Environment variable name is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }

                string outputPropertyName = dataParsed[1];
                if (string.IsNullOrEmpty(outputPropertyName))
                {
                    Log.Error(session, "ATS_GetEnvironmentVariable: Output property name is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }

                string environmentValue = System.Environment.GetEnvironmentVariable(environmentVariableName);
                // An unset variable gives null, and then the output property is left as it was
                // rather than cleared.
                if (environmentValue != null)
                {
                    session[outputPropertyName] = environmentValue;
                }
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_GetEnvironmentVariable: Exception occurred: {0}", ex.ToString());
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }
    }
}
