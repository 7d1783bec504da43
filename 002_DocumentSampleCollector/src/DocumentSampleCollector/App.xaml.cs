/*
 * Keeps one copy of the app running by holding a named Windows mutex, stores the first
 * command-line argument under "PathToOpen" in the application properties, and on exit saves user
 * settings and releases the mutex.
 */
using System;
using System.Windows;
using System.Threading;

namespace DocumentSampleCollector
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private const String ApplicationEventName = "Global\\DocumentSampleCollector";

        private Mutex m_Mutex;

        private void Application_Startup(object sender, StartupEventArgs e)
        {

            /*
             * Checks for multiple instances
             * **/

            bool onlyinstance;

            // Asks to own the mutex from the start; onlyinstance comes back false if another
            // process already created a mutex with this name.
            m_Mutex = new Mutex(true, ApplicationEventName, out onlyinstance);

            if (!onlyinstance)
                Application.Current.Shutdown();

            if (e.Args.Length > 0)
                Application.Current.Properties["PathToOpen"] = e.Args[0];
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            DocumentSampleCollector.Properties.Settings.Default.Save();

            // The null check covers an exit before Startup has created the mutex.
            if (m_Mutex != null)
                m_Mutex.Dispose();
        }
    }
}
