/*
 * Writes a byte array into an XML element as Base64, broken into indented lines.
 */
#pragma warning disable CS1591

using System.Xml.Linq;
using System.Linq;
using System.Text;
using System;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	internal static class ExtensionMethods {

		public static void SetValueBase64Wrapped(this XElement element, byte[] value) {
			StringBuilder sb = new StringBuilder();
			string base64 = Convert.ToBase64String(value, Base64FormattingOptions.InsertLineBreaks);
			// Depth counts the element itself. A child of the root gives 2, so data lines get 4
			// spaces and the closing tag gets 2.
			int indentLevel = element.AncestorsAndSelf().Count();

			// Wrap lines in XML
			foreach(string line in base64.Split(new char[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries)) {
				sb.Append(Environment.NewLine);
				sb.Append(' ', indentLevel * 2);
				sb.Append(line);
			}

			// Align closing tag
			if (sb.Length > 0) {
				sb.Append(Environment.NewLine);
				sb.Append(' ', (indentLevel - 1) * 2);
			}

			element.SetValue(sb.ToString());
		}
	}
}

#pragma warning restore CS1591
