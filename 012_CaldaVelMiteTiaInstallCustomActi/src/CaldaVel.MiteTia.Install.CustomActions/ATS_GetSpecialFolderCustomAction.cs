/*
 * Resolves a named special folder to a path and stores it in an installer property. Input from
 * ATS_GETSPECIALFOLDER_INPUT is "folderName;property". The name CommonDocuments is resolved
 * through the shell32 SHGetSpecialFolderPath call. Any other name must parse as a member of
 * Environment.SpecialFolder and is resolved with Environment.GetFolderPath. Unknown names and
 * other errors are logged and fail the action.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using System.Runtime.InteropServices;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    public class ATS_GetSpecialFolderCustomAction
    {
        private const string property_Input = "ATS_GETSPECIALFOLDER_INPUT";
        private const char delimeter = ';';

        private const int CSIDL_COMMON_DOCUMENTS = 46;  // All Users/Documents

        /// <summary>
        /// Shell call that fills the buffer with the path of a CSIDL folder; fCreate controls
        /// whether a missing folder is created.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] System.Text.StringBuilder lpszPath, int nFolder, bool fCreate);


        [CustomAction]
        public static ActionResult ATS_GetSpecialFolder(Session session)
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
                    Log.Error(session, "ATS_GetSpecialFolder: Could not get input property {0}.", property_Input);
                    return ActionResult.Failure;
                }

                string[] dataParsed = data.Split(delimeter);
                if (dataParsed.Length != 2)
                {
                    Log.Error(session, "ATS_GetSpecialFolder: Unexpected input: {0}.", data);
                    return ActionResult.Failure;
                }

                string specialFolderName = dataParsed[0];
                if (string.IsNullOrEmpty(specialFolderName))
                {
                    Log.Error(session, "ATS_GetEnvironmentVariable: Special folder name is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }

                string outputPropertyName = dataParsed[1];
                if (string.IsNullOrEmpty(outputPropertyName))
                {
                    Log.Error(session, "ATS_GetSpecialFolder: Output property name is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }

                // A null return means the name has no special handling here, which sends it on to
                // the framework lookup below.
                string specialFolderValue = GetUnsupportedSpecialFolder(specialFolderName);
                if (specialFolderValue == null)
                {
                    // Enum.Parse is case-sensitive and also accepts numeric strings. "Desktop" and
                    // "0" both resolve, while "desktop" throws ArgumentException and lands in the
                    // catch.
                    specialFolderValue = System.Environment.GetFolderPath((System.Environment.SpecialFolder)Enum.Parse(typeof(System.Environment.SpecialFolder), specialFolderName));
                    if (specialFolderValue == null)
                    {
                        Log.Error(session, "ATS_GetSpecialFolder: Special folder not found: {0}.", specialFolderName);
                        return ActionResult.Failure;
                    }
                }

                session[outputPropertyName] = specialFolderValue;
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_GetSpecialFolder: Exception occurred: {0}", ex.ToString());
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        // Handle a few special cases manually
        private static string GetUnsupportedSpecialFolder(string specialFolder)
        {
            string folder = null;

            // Exact, case-sensitive match; every other name returns null.
            if (specialFolder == "CommonDocuments")
            {
                folder = GetSpecialFolderPath(CSIDL_COMMON_DOCUMENTS);
            }

            return folder;
        }

        private static string GetSpecialFolderPath(int specialFolder)
        {
            // The call is made with fCreate false, so the folder is looked up but not created, and
            // the buffer's contents are returned as the path.
            System.Text.StringBuilder path = new System.Text.StringBuilder(256);
            ATS_GetSpecialFolderCustomAction.SHGetSpecialFolderPath(IntPtr.Zero, path, specialFolder, false);
            return path.ToString();
        }
    }
}
