using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.ServiceProcess;
using Microsoft.Deployment.WindowsInstaller;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    /// <summary>
    /// Logging utility class to send data to MSI install log and optionally the Application event log
    /// </summary>
    class Log
    {
        private const string applicationLog = "Application";

        // always write errors to MSI session and application event log
        public static void Error(Session session, string formattedMessage, params object[] o)
        {
            try
            {
                // A malformed format string throws here and is swallowed below, so that message
                // reaches neither log.
                string message = string.Format(CultureInfo.InvariantCulture, formattedMessage, o);
                // The session log is written first, so a failure while creating the event source
                // or writing the event still leaves the message in the install log.
                session.Log(message);

                // The event source is named after the AppDomain's friendly name without its
                // extension.
                string eventSource = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
                if (!EventLog.SourceExists(eventSource))
                {
                    // Creating a source needs rights the process may lack; that failure is
                    // swallowed after the session log has the message.
                    EventLog.CreateEventSource(eventSource, applicationLog);
                }

                EventLog.WriteEntry(eventSource, message, EventLogEntryType.Error);
            }
            catch
            {
                // swallow all exceptions
            }
        }

        // only write to event log optionally when custom action is being debugged
        public static void Message(Session session, string formattedMessage, params object[] o)
        {
            try
            {
                string message = string.Format(CultureInfo.InvariantCulture, formattedMessage, o);
                session.Log(message);

                // Any non-empty ATS_CADebug value enables the event log. If reading the property
                // throws, the message is already in the session log.
                if (!String.IsNullOrEmpty(session["ATS_CADebug"]))
                {
                    string eventSource = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
                    if (!EventLog.SourceExists(eventSource))
                    {
                        EventLog.CreateEventSource(eventSource, applicationLog);
                    }

                    EventLog.WriteEntry(eventSource, message, EventLogEntryType.Information);
                }
            }
            catch
            {
                // swallow all exceptions
            }
        }
    }
}
