using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

namespace CaldaVel.Common.Diagnostics
{
	#region OSAppEventLog
	/// <summary>
	/// Writes entries to the operating system's Application event log.
	/// </summary>
	internal static class OSAppEventLog
	{
		/// <summary>
		/// Writes an error entry, under the name of the entry program, giving where the error arose.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="sAssembly">The assembly that reported the error.</param>
		/// <param name="sClass">The class that reported the error.</param>
		/// <param name="sFunction">The method that reported the error.</param>
		public static void WriteErrorEvent(string message, string sAssembly, string sClass, string sFunction)
		{
			// GetEntryAssembly can return null, for example when called from unmanaged code, so a
			// fixed source name is used instead.
			Assembly entry = Assembly.GetEntryAssembly();
			string source = entry != null ? entry.GetName().Name : "CaldaVel";

			string text = string.Format(CultureInfo.InvariantCulture,
				"{0}\r\n\r\nAssembly: {1}\r\nClass: {2}\r\nMethod: {3}",
				message, sAssembly, sClass, sFunction);

			// If the source is not yet registered, writing the entry may need rights to create it.
			EventLog.WriteEntry(source, text, EventLogEntryType.Error);
		}
	}
	#endregion
}
