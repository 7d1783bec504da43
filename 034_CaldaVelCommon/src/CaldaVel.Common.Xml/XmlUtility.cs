using System;
using System.Text;
using System.Xml;

namespace CaldaVel.Common.Xml
{
	/// <summary>
	/// Provides static helpers for XML text.
	/// </summary>
	public static class XmlUtility
	{
		#region Public Static Methods

		/// <summary>
		/// Escapes a string so that it can stand as XML element text or as an attribute value.
		/// </summary>
		/// <param name="text">The text to escape.</param>
		/// <returns>The escaped text; an empty string for null.</returns>
		public static string XmlEncode(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}

			StringBuilder sb = new StringBuilder(text.Length + 16);
			foreach (char c in text)
			{
				switch (c)
				{
					case '&': sb.Append("&amp;"); break;
					case '<': sb.Append("&lt;"); break;
					case '>': sb.Append("&gt;"); break;
					case '"': sb.Append("&quot;"); break;
					// All five predefined entities are escaped. The result is then valid as
					// element text and inside attributes quoted with either quote character.
					case '\'': sb.Append("&apos;"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Replaces the entity and character references of escaped XML text by the characters they stand for.
		/// </summary>
		/// <param name="text">The escaped text.</param>
		/// <returns>The plain text; an empty string for null.</returns>
		/// <exception cref="XmlException">The text holds an unknown or malformed reference.</exception>
		public static string XmlDecode(string text)
		{
			if (string.IsNullOrEmpty(text) || text.IndexOf('&') < 0)
			{
				// Text without '&' holds no references and is returned as is. Null becomes an
				// empty string.
				return text ?? string.Empty;
			}

			// Let the XML parser resolve the references of the text, read as the content of an element
			XmlDocument doc = new XmlDocument();
			// With no resolver, no external resource is fetched while parsing.
			doc.XmlResolver = null;
			// '<' is escaped first so it stays text rather than markup. Example: "a<b &amp; c"
			// gives "a<b & c". An unknown reference such as "&nbsp;" throws XmlException.
			doc.LoadXml("<t>" + text.Replace("<", "&lt;") + "</t>");
			return doc.DocumentElement.InnerText;
		}

		#endregion
	}
}
