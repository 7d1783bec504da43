using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace App.DriverLicensing
{
	/// <summary>
	/// The library's string table: element ids, formats and messages, read from the embedded resource
	/// (StringTable.txt, one "id TAB text" entry a line) that the static constructor loads.
	/// </summary>
	internal partial class StringTable
	{
		private static Dictionary<int, string> entries;

		/// <summary>
		/// Returns the string stored under <paramref name="id"/>.
		/// </summary>
		/// <param name="id">The id of the string.</param>
		internal static string GetString(int id)
		{
			// The table is decoded on first use and reused on every later call.
			if (entries == null)
			{
				entries = Decode(encodedBytes);
			}
			string text;
			if (!entries.TryGetValue(id, out text))
			{
				throw new ArgumentOutOfRangeException("id", id, "The string table holds no string with this id.");
			}
			return text;
		}

		private static Dictionary<int, string> Decode(byte[] data)
		{
			Dictionary<int, string> table = new Dictionary<int, string>();
			// Data is null when the resource was absent; see the static constructor.
			if (data == null)
			{
				throw new InvalidOperationException("The string table resource is missing.");
			}
			foreach (string line in Encoding.UTF8.GetString(data).Split('\n'))
			{
				string entry = line.TrimEnd('\r');
				int tab = entry.IndexOf('\t');
				int id;
				// Some lines are skipped: those without a tab after a non-empty id, and those
				// whose id is not plain digits. NumberStyles.None rejects signs and blanks. When
				// an id repeats, its last text wins.
				if (tab > 0 && int.TryParse(entry.Substring(0, tab), NumberStyles.None, CultureInfo.InvariantCulture, out id))
				{
					table[id] = Unescape(entry.Substring(tab + 1));
				}
			}
			return table;
		}

		private static string Unescape(string text)
		{
			StringBuilder builder = new StringBuilder(text.Length);
			for (int index = 0; index < text.Length; index++)
			{
				char c = text[index];
				// A backslash as the last character is kept as it is.
				if (c != '\\' || index == text.Length - 1)
				{
					builder.Append(c);
					continue;
				}
				index++;
				switch (text[index])
				{
					case 't': builder.Append('\t'); break;
					case 'n': builder.Append('\n'); break;
					case 'r': builder.Append('\r'); break;
					case 'f': builder.Append('\f'); break;
					case 'u':
						builder.Append((char)int.Parse(text.Substring(index + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						index += 4;
						break;
					// Any other escaped character stands for itself, so "\\" yields one backslash.
					default: builder.Append(text[index]); break;
				}
			}
			return builder.ToString();
		}
	}
}
