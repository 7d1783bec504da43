using System;
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.UnitNormalization;

namespace App.DriverLicensing
{
	internal partial class DlidIdentity
	{
		/// <summary>The first-name code plus the middle-initial code.</summary>
		private static int CalculateGivenNameCode(string firstName, string middleNames)
		{
			return ParserResources.FirstNameCode(firstName) + ParserResources.MiddleInitialCode(middleNames);
		}

		/// <summary>
		/// The birth-date code: 40 a month before the birth month plus the day, plus 500 for women (Florida, Wisconsin, Illinois).
		/// </summary>
		private static int CalculateBirthDateCode(DateTime birthdate, Gender gender, Issuer issuer)
		{
			// For 15 March: (3 - 1) * 40 + 15 = 95. The highest male code is 11 * 40 + 31 = 471,
			// so the female offsets never overlap it. A woman born that day gets 595, or 695 in
			// Illinois.
			int code = (birthdate.Month - 1) * 40 + birthdate.Day;
			if (gender == Gender.Female)
			{
				code += issuer == Issuer.Illinois ? 600 : 500;
			}
			return code;
		}

		/// <summary>
		/// Whether an ID number matches a calculated one: separators aside, the number starts with the calculation
		/// (the issuer appends an overflow digit).
		/// </summary>
		private static bool StartsWithCalculation(string idNumber, string calculated)
		{
			if (string.IsNullOrEmpty(idNumber) || string.IsNullOrEmpty(calculated))
			{
				return false;
			}
			// Hyphens and spaces are removed from both sides. Characters after the calculated part
			// are ignored.
			string number = idNumber.Replace("-", "").Replace(" ", "").ToUpper(Defaults.Culture);
			string expected = calculated.Replace("-", "").Replace(" ", "").ToUpper(Defaults.Culture);
			return number.StartsWith(expected, StringComparison.Ordinal);
		}
	}
}
