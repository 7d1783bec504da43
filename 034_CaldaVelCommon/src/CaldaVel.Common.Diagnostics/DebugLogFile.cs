/*
 * Formats debug log entries as XML elements and hands them to the XmlLogFile base for writing. The
 * base class asks for the document's opening and closing tags, and each LogMessage call produces
 * one entry element. The opening tag records the computer, user, OS, runtime version, entry
 * assembly and local time zone at the moment the tag is requested.
 */
using System;
using System.Reflection;
using System.Xml;

using CaldaVel.Common.Threading;
using CaldaVel.Common.Xml;


namespace CaldaVel.Common.Diagnostics
{
	#region DebugLogFile
	// Xml format for debug log file entries
	internal class DebugLogFile: XmlLogFile
	{
		#region Xml Node Definitions
		/// <summary>
		/// Placeholders 0 to 6 match, in order, the arguments in GetXmlDocumentStartTag, and the
		/// timestamp keeps milliseconds.
		/// </summary>
		const string xmlDocumentStartTag =
			"<log dt=\"{0:yyyy-MM-dd HH:mm:ss.fff}\" computer=\"{1}\" user=\"{2}\" os=\"{3}\" clr=\"{4}\" app=\"{5}\" timezone=\"{6}\">\r\n";
		const string xmlDocumentEndTag =
			"</log>\r\n";
        const string xmlEntryNode = 
            "<entry type=\"{0}\" dt=\"{1:yyyy-MM-dd HH:mm:ss.fff}\" tid=\"{2}\" asm=\"{3}\" class=\"{4}\" meth=\"{5}\">{6}</entry>\r\n";
		#endregion

		#region XmlLogFile implementation
		public DebugLogFile()
			: base()
		{
			// No-op
		}

		public string LogMessage(string category, string message, string sAssembly, string sClass, string sFunction)
		{
			//Write request
			DateTime reqDateTime = DateTime.Now;
			// Only the message is encoded, because it becomes element text. Category, assembly,
			// class and method are put into attribute values as given.
			string xmlEMsg = XmlUtility.XmlEncode(message);
			string node = string.Format(xmlEntryNode, 
				category, reqDateTime,
                ThreadWrapper.ThreadID,
				sAssembly, sClass, sFunction, xmlEMsg );

			WriteNode(node);

			// Returns the exact text written, including its trailing CRLF.
			return node;
		}

		protected override string GetXmlDocumentStartTag()
		{
			// Get context info
			DateTime time = DateTime.Now;
			string Computer = Environment.MachineName;
			string User = Environment.UserName;
			string OS = Environment.OSVersion.ToString();
			string CLR = Environment.Version.ToString();
			Assembly entry = System.Reflection.Assembly.GetEntryAssembly();
			// GetEntryAssembly returns null when there is no managed entry point, so a fixed
			// placeholder is written instead.
			string AppName = entry != null ? entry.FullName : "No entry assembly";

			// Write xml document tag
			return string.Format(xmlDocumentStartTag, time, Computer, User, OS, CLR, AppName, TimeZoneInfo.Local);
		}

		protected override string GetXmlDocumentEndTag()
		{
			return xmlDocumentEndTag;
		}

		#endregion
	}
	#endregion
}
