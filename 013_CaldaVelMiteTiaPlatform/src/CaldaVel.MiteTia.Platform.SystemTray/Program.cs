using System;
using System.Threading;
using System.Windows.Forms;

using CaldaVel.MiteTia.Platform.SystemTray.Properties;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
    /// <summary>
    /// The system tray program of the MiteTia platform: one instance per user session.
    /// </summary>
    internal static class Program
    {
        private const string MutexName = "CaldaVel.MiteTia.Platform.SystemTray.SingleInstance";

        /// <summary>
        /// Gets a value indicating whether this is a release build; a release build finds the products' files in the
        /// bin folder of their install folder.
        /// </summary>
        public static bool IsReleaseBuild
        {
            get
            {
#if DEBUG
                return false;
#else
                return true;
#endif
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            bool createdNew;
            using (Mutex instance = new Mutex(true, MutexName, out createdNew))
            {
                if (!createdNew)
                {
                    MessageBox.Show(Resources.AlreadyRunning, Resources.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                using (SystemTrayApp app = new SystemTrayApp())
                {
                    Application.Run();
                }
                instance.ReleaseMutex();
            }
        }
    }
}
