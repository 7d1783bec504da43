// Stand-in for System.Web.Security.AntiXss.AntiXssEncoder (System.Web of .NET Framework 4.5; Mono's System.Web
// has no such type): XmlEncode, which the Sentinel REST service's Log calls. Compiled into that program, whose
// own copy the compiler prefers to the framework's.
using System.Text;

namespace System.Web.Security.AntiXss
{
	/// <summary>
	/// Encodes strings for XML text and attributes.
	/// </summary>
	public static class AntiXssEncoder
	{
		/// <summary>
		/// Returns <paramref name="s"/> with markup characters as named entities and control characters as
		/// numeric character references.
		/// </summary>
		public static string XmlEncode(string s)
		{
			if (s == null)
			{
				return null;
			}
			StringBuilder encoded = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				switch (c)
				{
					case '<': encoded.Append("&lt;"); break;
					case '>': encoded.Append("&gt;"); break;
					case '&': encoded.Append("&amp;"); break;
					case '"': encoded.Append("&quot;"); break;
					case '\'': encoded.Append("&apos;"); break;
					default:
						if (char.IsControl(c)) encoded.Append("&#").Append((int)c).Append(';');
						else encoded.Append(c);
						break;
				}
			}
			return encoded.ToString();
		}
	}
}
