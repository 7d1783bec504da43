// Stand-in for the third-party NetAddress component (not served by any registry): splits a US or Canadian
// postal address into its street lines, leading and trailing data, city, state or province and postal code.
// It holds only the members the engine's FieldExtractor calls; the licence key properties are kept and not checked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace NetAddress
{
	/// <summary>
	/// Parses an address given as street lines (<see cref="Address_In"/>) and a city/state/ZIP line (<see cref="CSZ_In"/>).
	/// </summary>
	public class NetAddress
	{
		static readonly Regex CszPattern = new Regex(
			@"^(?:(?<city>.*?)[\s,]+)?(?<state>[A-Z]{2})[\s,]+(?<zip>\d{5})(?:[\s-]?(?<zip4>\d{4}))?$|" +
			@"^(?:(?<city>.*?)[\s,]+)?(?<state>[A-Z]{2})[\s,]+(?<zip>[A-Z]\d[A-Z])\s?(?<zip4>\d[A-Z]\d)$",
			RegexOptions.IgnoreCase | RegexOptions.Compiled);

		static readonly HashSet<string> StreetSuffixes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"ST", "STREET", "AVE", "AV", "AVENUE", "RD", "ROAD", "DR", "DRIVE", "LN", "LANE", "BLVD", "BOULEVARD",
			"CT", "COURT", "PL", "PLACE", "WAY", "CIR", "CIRCLE", "TER", "TERRACE", "PKWY", "PARKWAY", "HWY",
			"HIGHWAY", "TRL", "TRAIL", "SQ", "SQUARE", "LOOP", "RUN", "PATH", "PIKE", "ROW", "XING", "CRES"
		};

		static readonly HashSet<string> UnitDesignators = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"APT", "APARTMENT", "UNIT", "STE", "SUITE", "#", "BLDG", "FL", "FLOOR", "RM", "ROOM", "LOT", "SPC", "TRLR",
			"N", "S", "E", "W", "NE", "NW", "SE", "SW"
		};

		public string Static_Key_Name { get; set; }
		public string Static_Key { get; set; }

		/// <summary>Street lines to parse, separated by new lines.</summary>
		public string Address_In { get; set; }
		/// <summary>City, state and postal code line(s) to parse.</summary>
		public string CSZ_In { get; set; }
		/// <summary>"None" keeps the letter case of the input, "Upper" and "Mixed" change it.</summary>
		public string Capitalization { get; set; }

		/// <summary>Empty when the address was parsed; else the reason it was not.</summary>
		public string Return_Code { get; private set; }
		/// <summary>Street lines of the address (delivery line, then secondary line), separated by new lines.</summary>
		public string Address_Out { get; private set; }
		/// <summary>Lines before the delivery line (care-of, attention lines).</summary>
		public string Address_Leading_Data { get; private set; }
		/// <summary>Words after the street suffix that are no unit designator (often the city on one line).</summary>
		public string Address_Trailing_Data { get; private set; }
		public string City { get; private set; }
		public string State { get; private set; }
		public string Zip { get; private set; }
		public string Zip4 { get; private set; }

		public NetAddress()
		{
			Clear();
		}

		/// <summary>Clears the input and the results.</summary>
		public void Clear()
		{
			Address_In = string.Empty;
			CSZ_In = string.Empty;
			Capitalization = "None";
			Return_Code = string.Empty;
			Address_Out = string.Empty;
			Address_Leading_Data = string.Empty;
			Address_Trailing_Data = string.Empty;
			City = string.Empty;
			State = string.Empty;
			Zip = string.Empty;
			Zip4 = string.Empty;
		}

		/// <summary>Parses <see cref="Address_In"/> and <see cref="CSZ_In"/> into the result properties.</summary>
		public void Parse()
		{
			Return_Code = Address_Out = Address_Leading_Data = Address_Trailing_Data = City = State = Zip = Zip4 = string.Empty;

			List<string> lines = SplitLines(Address_In);
			string csz = string.Join(" ", SplitLines(CSZ_In));
			if (csz.Length == 0 && lines.Count > 0)
			{
				// One block only: the city line is the last line, or the tail of the only line.
				csz = lines[lines.Count - 1];
				lines.RemoveAt(lines.Count - 1);
			}

			Match match = CszPattern.Match(csz);
			if (!match.Success)
			{
				Return_Code = "CSZ";
				return;
			}
			City = match.Groups["city"].Value.Trim(' ', ',');
			State = match.Groups["state"].Value;
			Zip = match.Groups["zip"].Value;
			Zip4 = match.Groups["zip4"].Value;
			if (Zip4 == "0000")
			{
				Zip4 = string.Empty;
			}
			if (lines.Count == 0 && City.Length > 0)
			{
				// "123 MAIN ST ANYTOWN": the street line came with the city.
				lines.Add(City);
				City = string.Empty;
			}

			int delivery = lines.FindIndex(l => char.IsDigit(l[0]) || l.StartsWith("PO BOX", StringComparison.OrdinalIgnoreCase) || l.StartsWith("P.O.", StringComparison.OrdinalIgnoreCase));
			if (delivery < 0)
			{
				Return_Code = "ADDRESS";
				return;
			}
			Address_Leading_Data = string.Join("\n", lines.Take(delivery));

			string[] words = lines[delivery].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int suffix = Array.FindLastIndex(words, w => StreetSuffixes.Contains(w.TrimEnd('.', ',')));
			int end = words.Length;
			if (suffix > 0)
			{
				end = suffix + 1;
				// Directions and unit designators (with their numbers) stay on the delivery line.
				while (end < words.Length && (UnitDesignators.Contains(words[end].TrimEnd('.', ',')) || words[end].StartsWith("#")))
				{
					bool takesNumber = words[end] == "#" || (!words[end].StartsWith("#") && words[end].Length > 2);
					end += takesNumber && end + 1 < words.Length ? 2 : 1;
				}
			}
			Address_Trailing_Data = string.Join(" ", words.Skip(end));
			if (Address_Trailing_Data.Length > 0 && City.Length == 0)
			{
				City = Address_Trailing_Data;
				Address_Trailing_Data = string.Empty;
			}

			List<string> output = new List<string> { string.Join(" ", words.Take(end)) };
			output.AddRange(lines.Skip(delivery + 1));
			Address_Out = Capitalize(string.Join("\n", output));
			Address_Leading_Data = Capitalize(Address_Leading_Data);
			City = Capitalize(City);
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

		static List<string> SplitLines(string text)
		{
			return (text ?? string.Empty).Replace("\r", "\n").Split('\n')
				.Select(l => Regex.Replace(l, @"\s+", " ").Trim())
				.Where(l => l.Length > 0)
				.ToList();
		}
	}
}
