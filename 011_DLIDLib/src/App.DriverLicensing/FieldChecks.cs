using System;

namespace App.DriverLicensing
{
	/// <summary>
	/// Recognises the affixes of a name: titles before it and generational or honorific suffixes after it.
	/// </summary>
	internal static class FieldChecks
	{
		private static readonly string[] prefixes = new string[] { "MR", "MRS", "MS", "MISS", "DR", "REV", "SIR", "PROF", "CAPT", "SGT", "HON" };

		private static readonly string[] suffixes = new string[] { "JR", "SR", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "1ST", "2ND", "3RD", "4TH", "5TH", "ESQ", "MD", "PHD", "DDS" };

		/// <summary>
		/// Whether <paramref name="part"/> is a name affix: a title when <paramref name="prefix"/> is true, else a suffix.
		/// </summary>
		internal static bool IsNameAffix(string part, bool prefix = true)
		{
			if (string.IsNullOrEmpty(part))
			{
				return false;
			}
			// Trailing periods and commas are dropped, so "Jr." and "jr," match "JR". The
			// remaining text must equal a list entry exactly.
			string value = part.Trim().TrimEnd('.', ',').ToUpper(Defaults.Culture);
			return Array.IndexOf(prefix ? prefixes : suffixes, value) >= 0;
		}
	}
}
