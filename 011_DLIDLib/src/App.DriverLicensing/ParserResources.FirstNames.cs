using System;
using System.Collections.Generic;
using MelmeVel.DLIDLib.UnitNormalization;

namespace App.DriverLicensing
{
	/// <summary>
	/// The first-name and middle-initial codes of the Soundex licence numbers (Florida, Wisconsin, Illinois,
	/// Maryland, Michigan, Minnesota): a table of common first names, else a value for the first letter.
	/// </summary>
	internal sealed partial class ParserResources
	{
		/// <summary>
		/// Indexed by letter: A = 0, B = 60, up to Z = 980.
		/// </summary>
		private static readonly int[] initialCodes = new int[] { 0, 60, 100, 160, 200, 240, 280, 320, 400, 420, 500, 520, 540, 620, 640, 660, 700, 720, 780, 800, 840, 860, 880, 940, 960, 980 };

		/// <summary>
		/// Middle initials A = 1 to M = 13. After M letters share codes: N and O give 14, T to V
		/// give 18, and W to Z give 19.
		/// </summary>
		private static readonly int[] middleInitialCodes = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 14, 15, 15, 16, 17, 18, 18, 18, 19, 19, 19, 19 };

		/// <summary>The coded first names, "NAME=code" one an entry.</summary>
		internal static List<string> LoadFirstNameEntries()
		{
			// Entries are searched in order and the first exact match wins; several names share
			// one code.
			return new List<string>(new string[] {
				"ALBERT=20", "ALICE=20", "ANN=40", "ANNA=40", "ANNE=40", "ANNIE=40", "ARTHUR=40", "BERNARD=80", "BETTE=80",
				"BETTIE=80", "BETTY=80", "CARL=120", "CATHERINE=120", "CHARLES=140", "DOROTHY=180", "EDWARD=220",
				"ELIZABETH=220", "FLORENCE=260", "FRANK=260", "GEORGE=300", "GRACE=300", "HAROLD=340", "HARRIET=340",
				"HARRY=360", "HAZEL=360", "HELEN=380", "HENRY=380", "JAMES=440", "JANE=440", "JAYNE=440", "JEAN=460",
				"JOAN=480", "JOHN=460", "JOSEPH=480", "MARGARET=560", "MARTIN=560", "MARVIN=580", "MARY=580", "MELVIN=600",
				"MILDRED=600", "PATRICIA=680", "PAUL=680", "RICHARD=740", "ROBERT=760", "RUBY=740", "RUTH=760",
				"THOMAS=820", "WALTER=900", "WILBUR=920", "WILLIAM=920", "WILLIE=920" });
		}

		/// <summary>The code of a first name: its table entry, else the value of its first letter.</summary>
		internal static int FirstNameCode(string firstName)
		{
			if (string.IsNullOrEmpty(firstName))
			{
				return 0;
			}
			string name = firstName.Trim().ToUpper(Defaults.Culture);
			// The name must match an entry exactly after trimming and upper-casing.
			foreach (string entry in entries)
			{
				int separator = entry.IndexOf('=');
				if (string.CompareOrdinal(entry.Substring(0, separator), name) == 0)
				{
					return int.Parse(entry.Substring(separator + 1), Defaults.Culture);
				}
			}
			// A name missing from the table falls back to its first letter, so KEVIN gives 500 for
			// K.
			return name.Length == 0 ? 0 : LetterCode(initialCodes, name[0]);
		}

		/// <summary>The code of a middle initial (0 without one).</summary>
		internal static int MiddleInitialCode(string middleNames)
		{
			if (string.IsNullOrEmpty(middleNames))
			{
				return 0;
			}
			return LetterCode(middleInitialCodes, char.ToUpper(middleNames.Trim()[0], Defaults.Culture));
		}

		/// <summary>The first-name and middle-initial codes of <paramref name="name"/>.</summary>
		internal static void GetNameCodes(Name name, ref int firstNameCode, ref int middleInitialCode)
		{
			firstNameCode = FirstNameCode(name.FirstName);
			middleInitialCode = MiddleInitialCode(name.MiddleNames);
		}

		/// <summary>
		/// The name coded by its first initial only, as issuers do for first names missing from their table.
		/// </summary>
		internal static Name WithFirstInitialOnly(Name name)
		{
			// Keeps only the first letter, so FirstNameCode falls back to the letter value.
			string firstName = string.IsNullOrEmpty(name.FirstName) ? string.Empty : name.FirstName.Substring(0, 1);
			return new Name(string.Empty, firstName, name.MiddleNames, name.LastName, name.Suffix);
		}

		private static int LetterCode(int[] table, char letter)
		{
			// Characters outside A to Z, accented letters included, give 0.
			int index = char.ToUpper(letter, Defaults.Culture) - 'A';
			return index >= 0 && index < table.Length ? table[index] : 0;
		}
	}
}
