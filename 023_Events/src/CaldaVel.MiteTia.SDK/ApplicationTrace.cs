/*
 * Formats a message and writes it to Trace, using the level name as the category, but only when a
 * shared TraceSwitch named after this namespace lets that level through.
 */
using System.Diagnostics;

namespace CaldaVel.MiteTia.SDK
{
	/// <summary>
	/// Re-route trace output based on level
	/// </summary>
	internal sealed class ApplicationTrace
	{
		private ApplicationTrace()
		{
		}

		public static void WriteLine(TraceLevel level, object value)
		{
			// The converted text is used as a format string with no arguments, so any braces in it
			// are parsed as placeholders.
			WriteLine(level, value.ToString());
		}

		public static void WriteLine(TraceLevel level, string formatOrMessage, params object[] args)
		{
			string message = string.Format(formatOrMessage, args);
			// TraceLevel.Off matches no case, so nothing is written.
			switch(level)
			{
				case TraceLevel.Error:
				{
					if(_traceSwitch.TraceError)
					{
						Trace.WriteLine(message, level.ToString());
					}
					break;
				}
				case TraceLevel.Warning:
				{
					if(_traceSwitch.TraceWarning)
					{
						Trace.WriteLine(message, level.ToString());
					}
					break;
				}
				case TraceLevel.Info:
				{
					if(_traceSwitch.TraceInfo)
					{
						Trace.WriteLine(message, level.ToString());
					}
					break;
				}
				case TraceLevel.Verbose:
				{
					if(_traceSwitch.TraceVerbose)
					{
						Trace.WriteLine(message, level.ToString());
					}
					break;
				}
			}
		}

		/// <summary>
		/// The switch level lets through the chosen level and every more severe one; for example,
		/// Warning passes Error and Warning but drops Info and Verbose.
		/// </summary>
		static readonly TraceSwitch _traceSwitch = new TraceSwitch(typeof(ApplicationTrace).Namespace, string.Empty);
	}
}
