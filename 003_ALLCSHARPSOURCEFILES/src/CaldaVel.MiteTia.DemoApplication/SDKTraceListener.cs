using System;
using System.Diagnostics;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.DemoApplication
{
    internal class SDKTraceListener : TraceListener
    {
        /// <summary>
        /// Create a new instance
        /// </summary>
        public SDKTraceListener()
            : base("CaldaVel.MiteTia.SDK")
        {
        }

        /// <summary>
        /// Writes the message to the log file using level.
        /// </summary>
        /// <param name="message">Message to write</param>
        /// <param name="category">Message level</param>
        public override void WriteLine(string message, string category)
        {
            // Exceptions from parsing or from Log are swallowed, so tracing never throws to the
            // caller.
            try
            {
                TraceLevel levelValue;
                // Parsing is case-sensitive, so "info" fails, while numeric text such as "2"
                // parses as Warning. A null or unknown category throws, and the catch below drops
                // the message.
                levelValue = (TraceLevel)Enum.Parse(typeof(TraceLevel), category);

                // Off and undefined numeric values match no case, so nothing is logged.
                switch (levelValue)
                {
                    case TraceLevel.Info:
                        Log.Info(message);
                        break;
                    case TraceLevel.Warning:
                        Log.Warning(message);
                        break;
                    case TraceLevel.Error:
                        Log.Error(message);
                        break;
                    case TraceLevel.Verbose:
                        Log.Debug(message);
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Does nothing.  Currently we don't support multiple messages under the same level.
        /// </summary>
        /// <param name="message">The message.</param>
        public override void Write(string message)
        {
            //Do nothing
        }

        /// <summary>
        /// Does nothing.  Currently we don't support multiple messages under the same level.
        /// </summary>
        /// <param name="message">The message.</param>
        public override void WriteLine(string message)
        {
            //Do nothing
        }
    }
}
