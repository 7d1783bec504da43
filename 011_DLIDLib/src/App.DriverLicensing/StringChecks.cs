using System;

namespace App.DriverLicensing
{
	/// <summary>
	/// Recognises numeric name suffixes ("3", "3RD", and with <c>romanAllowed</c> also "III").
	/// </summary>
	internal static class StringChecks
	{
		private static readonly string[] romanNumerals = new string[] { "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X" };

		internal static bool IsNumeric(string value, bool romanAllowed = true)
		{
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}
			// Surrounding blanks, trailing periods and case are ignored, so "3rd." and " iii "
			// both count.
			string text = value.Trim().TrimEnd('.').ToUpper(Defaults.Culture);
			int digits = 0;
			while (digits < text.Length && char.IsDigit(text[digits]))
			{
				digits++;
			}
			if (digits > 0)
			{
				// Only nothing or one of ST, ND, RD or TH may follow the leading digits, so "3A"
				// is rejected.
				string ordinal = text.Substring(digits);
				return ordinal.Length == 0 || ordinal == "ST" || ordinal == "ND" || ordinal == "RD" || ordinal == "TH";
			}
			// Roman numerals run only from II to X.
			return romanAllowed && Array.IndexOf(romanNumerals, text) >= 0;
		}
	}
}
