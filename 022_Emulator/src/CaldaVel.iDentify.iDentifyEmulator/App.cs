/*
 * Allows one emulator per machine through a named mutex; only the instance that creates it opens a
 * log file under the product data folder read from the registry. A later instance shuts down at
 * startup. On exit the user settings are saved and the mutex handle is disposed.
 */
using System;
using System.Windows;
using System.Threading;

using Microsoft.Win32;

using CaldaVel;
using CaldaVel.Common;

namespace CaldaVel.iDentify.iDentifyEmulator
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        private const string EmulatorEventName = @"Global\i-DentifyEmulator";
        private Mutex m_Mutex = null;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            bool createdNew;
            // The Global\ prefix shares the name across all sessions, so createdNew is false while
            // any other instance holds it.
            m_Mutex = new Mutex(true, EmulatorEventName, out createdNew);
            if (createdNew)
            {
                RegistryKey miteTiaKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\CaldaVel\\MiteTia Professional");
                string caldaVelDataValue = miteTiaKey != null ? miteTiaKey.GetValue("CaldaVelData") as string : string.Empty;
                // A missing key or a non-string value gives an empty base, and Path.Combine then
                // returns the relative logs path unchanged.
                string miteTiaDataPath = System.IO.Path.Combine(caldaVelDataValue ?? string.Empty, "logs\\iDentifyEmulator_{0:yyyy-MM-ddTHH-mm-ss}.log");
                // log all categories
                Log.Filter = unchecked((Log.Category)(-1));
                Log.RetentionDays = 3;
                Log.Open(miteTiaDataPath);
            }
            else
            {
                App.Current.Shutdown();
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            CaldaVel.iDentify.iDentifyEmulator.Properties.Settings.Default.Save();
            // release mutex
            if (this.m_Mutex != null)
            {
                ((IDisposable)this.m_Mutex).Dispose();
            }
        }
    }
}
