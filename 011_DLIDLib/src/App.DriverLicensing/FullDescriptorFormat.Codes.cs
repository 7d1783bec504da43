using System;

namespace App.DriverLicensing
{
	internal partial class FullDescriptorFormat
	{
		/// <summary>The Soundex digits of a name part, <paramref name="length"/> digits.</summary>
		private static int SoundexDigits(string text, int length)
		{
			return CodedValue.SoundexDigits(text, length);
		}

		/// <summary>The middle-initial code: the letter's place in the alphabet.</summary>
		private static byte MiddleInitialCode(char initial)
		{
			char letter = char.ToUpper(initial, Defaults.Culture);
			// 'A' gives 1 and 'Z' gives 26. Any other character, digits and accented letters
			// included, gives 0.
			return letter >= 'A' && letter <= 'Z' ? (byte)(letter - 'A' + 1) : (byte)0;
		}

		/// <summary>
		/// Whether a number read from a card agrees with this calculation in every coded part but the name codes,
		/// which issuers assign from their own tables when names collide.
		/// </summary>
		private bool AgreesWith(FullDescriptorFormat read)
		{
			// LastNameCode, FirstNameCode and MiddleInitial are left out of the comparison.
			return this.LastNameInitial == read.LastNameInitial && this.MonthWithSexOffset == read.MonthWithSexOffset && this.BirthYearTwoDigit == read.BirthYearTwoDigit && this.EyeColorCode == read.EyeColorCode;
		}
	}
}
