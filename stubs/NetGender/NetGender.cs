// Stand-in for the third-party NetGender component (not served by any registry): splits a personal name into
// first, middle and last names and a suffix. It holds only the members the engine's FieldExtractor calls;
// the licence key properties are kept and not checked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NetGender
{
	/// <summary>
	/// Parses the name in <see cref="Name_In"/>, written as "First Middle Last" (<see cref="Name_Style"/> "FML")
	/// or, with style "Variable", also as "Last, First Middle".
	/// </summary>
	public class NetGender
	{
		static readonly HashSet<string> Suffixes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"JR", "SR", "II", "III", "IV", "V", "VI", "ESQ", "MD", "PHD", "DDS"
		};

		public string Static_Key_Name { get; set; }
		public string Static_Key { get; set; }

		/// <summary>The name to parse.</summary>
		public string Name_In { get; set; }
		/// <summary>"FML" (first middle last, no comma) or "Variable" (may be "Last, First Middle").</summary>
		public string Name_Style { get; set; }
		/// <summary>"None" keeps the letter case of the input, "Upper" and "Mixed" change it.</summary>
		public string Capitalization { get; set; }
		public bool Company_Check { get; set; }
		public bool Name_Variant_Check { get; set; }

		/// <summary>Empty when the name was parsed; else the reason it was not.</summary>
		public string Return_Code { get; private set; }
		/// <summary>The parsed name as "First Middle Last Suffix"; empty when it could not be parsed.</summary>
		public string Name_Out { get; private set; }
		public string First { get; private set; }
		public string Middle { get; private set; }
		public string Last { get; private set; }
		public string Suffix { get; private set; }

		public NetGender()
		{
			Clear();
		}

		/// <summary>Clears the input and the results.</summary>
		public void Clear()
		{
			Name_In = string.Empty;
			Name_Style = "FML";
			Capitalization = "None";
			ClearResults();
		}

		void ClearResults()
		{
			Return_Code = Name_Out = First = Middle = Last = Suffix = string.Empty;
		}

		/// <summary>Parses <see cref="Name_In"/> into the result properties.</summary>
		public void Parse()
		{
			ClearResults();
			string name = string.Join(" ", (Name_In ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
			if (name.Length == 0)
			{
				Return_Code = "EMPTY";
				return;
			}

			List<string> given;
			List<string> family;
			if (name.Contains(","))
			{
				if (!string.Equals(Name_Style, "Variable", StringComparison.OrdinalIgnoreCase))
				{
					Return_Code = "STYLE";
					return;
				}
				string[] parts = name.Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
				family = Words(parts[0]);
				given = parts.Skip(1).SelectMany(Words).ToList();
			}
			else
			{
				given = Words(name);
				family = new List<string>();
				TakeSuffix(given);
				if (given.Count > 0)
				{
					family.Add(given[given.Count - 1]);
					given.RemoveAt(given.Count - 1);
				}
			}
			TakeSuffix(given);
			TakeSuffix(family);

			Last = Capitalize(string.Join(" ", family));
			First = given.Count > 0 ? Capitalize(given[0]) : string.Empty;
			Middle = Capitalize(string.Join(" ", given.Skip(1)));
			Name_Out = string.Join(" ", new[] { First, Middle, Last, Suffix }.Where(p => p.Length > 0));
		}

		void TakeSuffix(List<string> words)
		{
			if (words.Count > 0 && Suffix.Length == 0 && Suffixes.Contains(words[words.Count - 1].TrimEnd('.')))
			{
				Suffix = Capitalize(words[words.Count - 1]);
				words.RemoveAt(words.Count - 1);
			}
		}

		static List<string> Words(string text)
		{
			return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();
		}

		string Capitalize(string text)
		{
			if (string.Equals(Capitalization, "Upper", StringComparison.OrdinalIgnoreCase))
			{
				return text.ToUpperInvariant();
			}
			if (string.Equals(Capitalization, "Mixed", StringComparison.OrdinalIgnoreCase))
			{
				return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text.ToLowerInvariant());
			}
			return text;
		}
	}
}
