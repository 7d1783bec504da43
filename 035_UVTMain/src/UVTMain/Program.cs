/*
 * Application entry point. It sets DPI awareness, registers the imaging library, loads the
 * settings into the shared SETTINGS property and runs MainForm2. Any exception that escapes is
 * logged and reported.
 */
using System;
using System.Windows.Forms;

using NLog;
using Telerik.WinControls;
using Vintasoft.Imaging;
using System.Runtime.InteropServices;

namespace UVTMain
{
    static class Program
    {
        public static string RELEASE_VERSION = "1.1.2";
        public static string themePathName = @"Theme\FFMetroPurple.tssp";
        public static string themeName = "FFMetroPurple";
        [STAThread]
        static void Main()
        {
            // The empty catch lets startup continue when the shcore.dll call cannot be made.
            try { SetProcessDpiAwareness(_Process_DPI_Awareness.Process_DPI_Unaware); }
            catch (System.Exception) { }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(true);

            ImagingGlobalSettings.RegisterImaging("Licensed User", "licensee@company.example", "YOUR_VINTASOFT_REGISTRATION_CODE");
            try
            {
                // Settings are loaded before the form is created, because MainForm2 reads SETTINGS
                // from its Load handler onwards.
                SETTINGS = UVSettingMgr.Load();
                Application.Run(new MainForm2());
            }
            catch(Exception exc)
            {
                NLog.LogManager.GetLogger("file").Error(exc);
                MessageBox.Show("There has been a critical error and you must re-start the application. [" + exc.Message + "]");
            }
        }


        public static UVSettings SETTINGS { get; set; }

        enum _Process_DPI_Awareness
        {
            Process_DPI_Unaware = 0,
            Process_System_DPI_Aware = 1,
            Process_Per_Monitor_DPI_Aware = 2
        }

        [DllImport("shcore.dll")]
        static extern int SetProcessDpiAwareness(_Process_DPI_Awareness value);
    }

    
}
