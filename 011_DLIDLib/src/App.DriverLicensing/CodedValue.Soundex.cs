using System;

namespace App.DriverLicensing
{
	internal partial class CodedValue
	{
		/// <summary>
		/// The Soundex digit of a letter: B F P V 1, C G J K Q S X Z 2, D T 3, L 4, M N 5, R 6; vowels, H, W, Y and others 0.
		/// </summary>
		private static Byte SoundexDigit(Char letter)
		{
			switch (Char.ToUpper(letter, Defaults.Culture))
			{
				case 'B': case 'F': case 'P': case 'V':
					return 1;
				case 'C': case 'G': case 'J': case 'K': case 'Q': case 'S': case 'X': case 'Z':
					return 2;
				case 'D': case 'T':
					return 3;
				case 'L':
					return 4;
				case 'M': case 'N':
					return 5;
				case 'R':
					return 6;
				default:
					return 0;
			}
		}

		/// <summary>The Soundex code of <paramref name="text"/>, as a number of <paramref name="length"/> digits.</summary>
		internal static int SoundexDigits(String text, int length)
		{
			// Empty or null text gives 0.
			if (String.IsNullOrEmpty(text))
			{
				return 0;
			}
			// The "A" prefix makes the text's first letter a coded digit rather than the kept
			// prefix. The result is right-padded with zeros, so "LEE" with length 3 gives 400.
			CodedValue code = new CodedValue("A" + text, length + 1);
			int number = code.Number;
			int digits = code.Number == 0 ? 0 : code.Number.ToString(Defaults.Culture).Length;
			for (int count = digits; count < length; count++)
			{
				number *= 10;
			}
			return number;
		}
	}
}
