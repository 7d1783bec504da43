/*
 * Deletes a registry key and everything under it. The key is given as a full path in
 * CustomActionData, the property Windows Installer passes to deferred custom actions. The path is
 * split on backslashes, and its first segment picks one of six root hives by standard name. The
 * middle segments are then opened one by one for writing, and the last segment is removed with
 * DeleteSubKeyTree. Empty or unparsable input fails the action, but an exception during the walk
 * or the delete is only logged and the installation continues.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    public class ATS_DeleteRegistryKeyCustomAction
    {
        [CustomAction]
        public static ActionResult ATS_DeleteRegistryKey(Session session)
        {
            string data = null;
            try
            {
                data = session["CustomActionData"];
            }
            catch { }
            try
            {
                if (string.IsNullOrEmpty(data))
                {
                    Log.Error(session, "ATS_DeleteRegistryKey: Could not get input property {0}.", "CustomActionData");
                    return ActionResult.Failure;
                }

                // "HKEY_LOCAL_MACHINE\Software\A\B" yields four segments: the root name, two keys
                // to open and the key to delete. A bare root name with no backslash has one
                // segment and fails here.
                string[] dataParsed = data.Split('\\');
                if ((dataParsed == null) || (dataParsed.Length < 2))
                {
                    Log.Error(session, "ATS_DeleteRegistryKey: Could not parse registry key {0}.", data);
                    return ActionResult.Failure;
                }

                // Determine the root key
                RegistryKey rootKey = null;
                if (dataParsed[0] == Registry.ClassesRoot.Name)
                {
                    rootKey = Registry.ClassesRoot;
                }
                else if (dataParsed[0] == Registry.CurrentConfig.Name)
                {
                    rootKey = Registry.CurrentConfig;
                }
                else if (dataParsed[0] == Registry.CurrentUser.Name)
                {
                    rootKey = Registry.CurrentUser;
                }
                else if (dataParsed[0] == Registry.LocalMachine.Name)
                {
                    rootKey = Registry.LocalMachine;
                }
                else if (dataParsed[0] == Registry.PerformanceData.Name)
                {
                    rootKey = Registry.PerformanceData;
                }
                else if (dataParsed[0] == Registry.Users.Name)
                {
                    rootKey = Registry.Users;
                }

                if (rootKey == null)
                {
                    Log.Error(session, "ATS_DeleteRegistryKey: Root key {0} not found.", dataParsed[0]);
                    return ActionResult.Failure;
                }

                RegistryKey parentKey = rootKey;
                // Each step opens the next segment writable and closes its parent, so only the
                // deepest handle stays open; in the example the loop opens Software, then A, and
                // leaves B for deletion. A missing segment makes OpenSubKey return null, and the
                // next call on it throws into the catch below.
                for (int i = 1; i < dataParsed.Length - 1; ++i)
                {
                    RegistryKey childKey = parentKey.OpenSubKey(dataParsed[i], true);
                    parentKey.Close();
                    parentKey = childKey;
                }

                // Delete the last key in the path
                parentKey.DeleteSubKeyTree(dataParsed[dataParsed.Length - 1]);
                parentKey.Close();
            }
            catch (Exception ex)
            {
                // Log the error message.
                Log.Message(session, "ATS_DeleteRegistryKey: Exception occurred, continuing with installation: {0}", ex.ToString());
            }

            // Reached both after a successful delete and after a caught exception, so only the
            // input checks above can fail the action.
            return ActionResult.Success;
        }
    }
}
