using System;

namespace App.DriverLicensing
{
	internal partial class GenderIdNumber
	{
		/// <summary>The Ontario surname code: the Soundex digits of the surname after its initial, <paramref name="length"/> digits.</summary>
		private int CalculateLastNameCode(string rest, int length)
		{
			// Math.Max keeps at least one digit, so a one-letter surname, which passes length 0,
			// still gets a code.
			return CodedValue.SoundexDigits(rest, Math.Max(length, 1));
		}
	}
}
