/*
 * Closes every running process with a given name, asking it to close first and killing it if it
 * has not exited. The name comes from CustomActionData. For each matching process, a close request
 * goes either to its main window or to a top-level window titled with the process name. Up to ten
 * seconds of waiting follow, then Kill. Empty input fails the action, but any exception is only
 * logged and the action still succeeds.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    public class ATS_StopProcessCustomAction
    {
        private const int WM_CLOSE = 0x10;
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [CustomAction]
        public static ActionResult ATS_StopProcess(Session session)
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
                    Log.Error(session, "ATS_StopProcess: Could not get input property {0}.", "CustomActionData");
                    return ActionResult.Failure;
                }

                string processName = data;
                Log.Message(session, "ATS_StopProcess:  Stopping all running instances of {0}", processName);
                // GetProcessesByName matches the name without the .exe extension. An exception on
                // one process jumps to the catch, so all remaining processes are left as they are.
                foreach (Process process in Process.GetProcessesByName(processName))
                {
                    Log.Message(session, "ATS_StopProcess:  Stopping process {0}", process.Id);

                    if (process.MainWindowHandle != IntPtr.Zero)
                    {
                        // If CloseMainWindow returns false, no wait happens, so the HasExited
                        // check below runs at once and the process is killed unless it has already
                        // exited.
                        if (process.CloseMainWindow())
                        {
                            process.WaitForExit(10000);
                        }
                    }
                    else
                    {
                        // FindWindow matches on window title alone, across all processes.
                        IntPtr hWnd = FindWindow(null, processName);
                        if (hWnd != IntPtr.Zero)
                        {
                            // A window procedure returns zero from WM_CLOSE when it handles the
                            // message, so only then is the process given 10000 ms to exit.
                            if (SendMessage(hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero) == IntPtr.Zero)
                            {
                                process.WaitForExit(10000);
                            }
                        }
                    }

                    if (!process.HasExited)
                    {
                        Log.Message(session, "ATS_StopProcess:  Process failed to stop; killing process {0}", process.Id);
                        process.Kill();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_StopProcess: Exception occurred: {0}", ex.ToString());
            }

            return ActionResult.Success;
        }
    }
}
