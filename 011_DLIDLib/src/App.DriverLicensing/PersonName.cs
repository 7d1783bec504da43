using System;
using System.Collections.Generic;
using MelmeVel.DLIDLib;

namespace App.DriverLicensing
{
	/// <summary>
	/// Splits the raw name text of a barcode, a magnetic stripe or a machine readable zone into its parts.
	/// </summary>
	internal partial struct PersonName
	{
		/// <summary>
		/// Any one of these characters separates fields.
		/// </summary>
		private static readonly char[] fieldDelimiters = new char[] { '$', ',', '^' };

		/// <summary>
		/// Parses a magnetic-stripe name ("FAMILY$GIVEN$MIDDLE", or given names first when no delimiter is used).
		/// </summary>
		internal static PersonName Parse(string rawName, Issuer issuer, byte customRule)
		{
			return Parse(rawName, issuer, customRule, 0);
		}

		/// <summary>
		/// Parses a barcode name: delimited names ($ or ,) start with the family name;
		/// undelimited names list the given names first, unless <paramref name="customRule"/> asks for family name first.
		/// </summary>
		internal static PersonName Parse(string rawName, Issuer issuer, byte customRule, byte decodeProfile)
		{
			// Blank input gives a single empty word and keeps the raw text.
			if (string.IsNullOrEmpty(rawName) || rawName.Trim().Length == 0)
			{
				return new PersonName(new List<string> { string.Empty }, Stage.LastMiddle, rawName);
			}
			string text = rawName.Trim().ToUpper(Defaults.Culture);
			if (text.IndexOfAny(fieldDelimiters) >= 0)
			{
				List<string> fields = new List<string>();
				foreach (string field in text.Split(fieldDelimiters))
				{
					fields.Add(field.Trim());
				}
				// The first field is the family name; the rest are joined and split into words.
				// "DOE$JOHN$Q" gives family DOE, first JOHN, middle Q.
				PersonName delimited = FromParts(fields[0], Words(string.Join(" ", fields.GetRange(1, fields.Count - 1).ToArray())));
				delimited.rawName = rawName;
				return delimited;
			}
			List<string> words = Words(text);
			// A single word is kept as is, with no family or given split.
			if (words.Count < 2)
			{
				return new PersonName(words, Stage.LastMiddle, rawName);
			}
			// Any non-zero customRule means the family name comes first.
			if (customRule != 0)
			{
				string family = words[0];
				words.RemoveAt(0);
				PersonName familyFirst = FromParts(family, words);
				familyFirst.rawName = rawName;
				return familyFirst;
			}
			string suffix = null;
			// A suffix is taken only from three or more words. "JOHN SMITH JR" gives suffix JR,
			// but "JOHN JR" makes JR the family name.
			if (words.Count > 2 && FieldChecks.IsNameAffix(words[words.Count - 1], false))
			{
				suffix = words[words.Count - 1];
				words.RemoveAt(words.Count - 1);
			}
			string last = words[words.Count - 1];
			words.RemoveAt(words.Count - 1);
			PersonName givenFirst = FromParts(last, words);
			if (suffix != null)
			{
				givenFirst.suffix = suffix;
			}
			givenFirst.rawName = rawName;
			return givenFirst;
		}

		/// <summary>
		/// Parses the name field of an ICAO 9303 machine readable zone ("FAMILY&lt;&lt;GIVEN&lt;NAMES").
		/// </summary>
		internal static PersonName ParseMrzName(string rawName, string rawIssuer)
		{
			// Trailing filler is removed first so it adds no empty names. Without "<<" the whole
			// field is the family name: "DOE<<JOHN<PAUL<<<" gives DOE, JOHN, PAUL.
			string text = (rawName ?? string.Empty).TrimEnd('<');
			int separator = text.IndexOf("<<", StringComparison.Ordinal);
			string family = (separator < 0 ? text : text.Substring(0, separator)).Replace('<', ' ').Trim();
			string given = separator < 0 ? string.Empty : text.Substring(separator + 2).Replace('<', ' ');
			PersonName result = FromParts(family, Words(given));
			result.rawName = rawName;
			return result;
		}

		private static PersonName FromParts(string family, List<string> given)
		{
			// Removes affixes from given in place. A trailing affix becomes the suffix only while
			// another given name remains.
			string prefix = null;
			string suffix = null;
			if (given.Count > 0 && FieldChecks.IsNameAffix(given[0]))
			{
				prefix = given[0];
				given.RemoveAt(0);
			}
			if (given.Count > 1 && FieldChecks.IsNameAffix(given[given.Count - 1], false))
			{
				suffix = given[given.Count - 1];
				given.RemoveAt(given.Count - 1);
			}
			string first = given.Count > 0 ? given[0] : string.Empty;
			// Middle is null, not empty, when there are fewer than two given names.
			string middle = given.Count > 1 ? string.Join(" ", given.GetRange(1, given.Count - 1).ToArray()) : null;
			return new PersonName(prefix, family, middle, first, suffix);
		}

		private static List<string> Words(string text)
		{
			return new List<string>(text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
		}
	}
}
