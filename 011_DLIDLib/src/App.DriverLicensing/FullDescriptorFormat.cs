/*
 * Builds and checks a fifteen-character license number for the New Jersey issuer from a holder's
 * name, birth date, sex and eye color. The public constructor derives each part from license data
 * and formats the parts into _Calc. The private constructors rebuild the same parts from an
 * existing number. IsConsistentWith then compares a scanned number with _Calc as text, or part by
 * part through AgreesWith.
 */
using System;
using App.DriverLicensing;
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.UnitNormalization;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace App.DriverLicensing
{
	internal partial class FullDescriptorFormat : IssuerDataParser
	{
		public readonly char LastNameInitial;

		public readonly int LastNameCode;

		public readonly int FirstNameCode;

		public readonly byte MiddleInitial;

		public readonly byte MonthWithSexOffset;

		public readonly byte BirthYearTwoDigit;

		public readonly byte EyeColorCode;

		private Name sourceName;

		internal FullDescriptorFormat(Name name, DateTime birthdate, Gender gender, EyeColor eyeColor)
		{
			sourceName = name;
			// The last name must be non-empty. Its first letter is kept as it is, and the
			// remaining letters go to SoundexDigits for a four-digit code.
			LastNameInitial = name.LastName[0];
			LastNameCode = SoundexDigits(name.LastName.Substring(1), 4);
			FirstNameCode = SoundexDigits(name.FirstName, 3);
			// With no middle names, MiddleInitial stays 0 and is written as "00".
			if (!string.IsNullOrEmpty(name.MiddleNames))
			{
				MiddleInitial = MiddleInitialCode(name.MiddleNames[0]);
			}
			// Female holders get 50 added to the month, so March is 03 for other genders and 53
			// for female.
			MonthWithSexOffset = checked((byte)(birthdate.Month + ((gender == Gender.Female) ? 50 : 0)));
			// The year is padded to four digits and its last two are parsed. So 1985 gives 85, and
			// 2007 gives 7, which the D2 format writes back as "07".
			BirthYearTwoDigit = byte.Parse(Strings.Right(string.Format(Defaults.Culture, "{0:D4}", new object[1] { birthdate.Year }), 2));
			// Any color not listed leaves EyeColorCode at 0.
			switch (eyeColor)
			{
			case EyeColor.Blue:
				EyeColorCode = 4;
				break;
			case EyeColor.Brown:
				EyeColorCode = 2;
				break;
			case EyeColor.Green:
				EyeColorCode = 6;
				break;
			case EyeColor.Hazel:
				EyeColorCode = 5;
				break;
			case EyeColor.Black:
				EyeColorCode = 1;
				break;
			case EyeColor.Gray:
				EyeColorCode = 3;
				break;
			}
			// Example: S, 123, 45, 7, 53, 85 and 2 format as S01230450753852. The fixed widths
			// give 15 characters when every code fits its width.
			base._Calc = string.Format(Defaults.Culture, "{0}{1:D4}{2:D3}{3:D2}{4:D2}{5:D2}{6}", LastNameInitial, LastNameCode, FirstNameCode, MiddleInitial, MonthWithSexOffset, BirthYearTwoDigit, EyeColorCode);
		}

		/// <summary>
		/// Reads the parts back by position: the letter at 0, then digits 1-4, 5-7, 8-9, 10-11,
		/// 12-13 and the rest. Non-digit text in those positions makes the parse calls throw.
		/// </summary>
		private FullDescriptorFormat(string idNumber)
		{
			LastNameInitial = idNumber[0];
			LastNameCode = int.Parse(idNumber.Substring(1, 4), Defaults.Culture);
			FirstNameCode = int.Parse(idNumber.Substring(5, 3), Defaults.Culture);
			MiddleInitial = byte.Parse(idNumber.Substring(8, 2));
			MonthWithSexOffset = byte.Parse(idNumber.Substring(10, 2));
			BirthYearTwoDigit = byte.Parse(idNumber.Substring(12, 2));
			EyeColorCode = byte.Parse(idNumber.Substring(14));
			base._Calc = string.Format(Defaults.Culture, "{0}{1:D4}{2:D3}{3:D2}{4:D2}{5:D2}{6}", LastNameInitial, LastNameCode, FirstNameCode, MiddleInitial, MonthWithSexOffset, BirthYearTwoDigit, EyeColorCode);
		}

		/// <summary>
		/// Takes the name-derived parts from the name, but the birth month, year and eye color from
		/// position 10 onward of the given number.
		/// </summary>
		private FullDescriptorFormat(Name name, string idNumber)
		{
			LastNameInitial = name.LastName[0];
			LastNameCode = SoundexDigits(name.LastName.Substring(1), 4);
			FirstNameCode = SoundexDigits(name.FirstName, 3);
			if (!string.IsNullOrEmpty(name.MiddleNames))
			{
				MiddleInitial = MiddleInitialCode(name.MiddleNames[0]);
			}
			MonthWithSexOffset = byte.Parse(idNumber.Substring(10, 2));
			BirthYearTwoDigit = byte.Parse(idNumber.Substring(12, 2));
			EyeColorCode = byte.Parse(idNumber.Substring(14));
			base._Calc = string.Format(Defaults.Culture, "{0}{1:D4}{2:D3}{3:D2}{4:D2}{5:D2}{6}", LastNameInitial, LastNameCode, FirstNameCode, MiddleInitial, MonthWithSexOffset, BirthYearTwoDigit, EyeColorCode);
		}

		public static FullDescriptorFormat FromDLID(DLID DLID)
		{
			if (DLID.Issuer != Issuer.NewJersey)
			{
				throw new ArgumentException(StringTable.GetString(18258), StringTable.GetString(17673));
			}
			return new FullDescriptorFormat(DLID.Name, DLID.Birthdate, DLID.Gender, DLID.EyeColor);
		}

		/// <summary>
		/// Inputs shorter than 15 characters before normalization fail. Normalization removes
		/// hyphens and spaces and uppercases. A match is then either exact text or agreement of the
		/// parsed parts through AgreesWith.
		/// </summary>
		public override bool IsConsistentWith(string IdNumber)
		{
			if (string.IsNullOrEmpty(IdNumber))
			{
				throw new ArgumentException("IdNumber is a required parameter.", StringTable.GetString(17767));
			}
			if (IdNumber.Length >= 15)
			{
				string normalized = IdNumber.Replace("-", "").Replace(" ", "").ToUpper(Defaults.Culture);
				if (Operators.CompareString(base._Calc, normalized, TextCompare: false) == 0)
				{
					return true;
				}
				if (normalized.Length >= 15 && this.AgreesWith(new FullDescriptorFormat(normalized)))
				{
					return true;
				}
			}
			return false;
		}
	}
}
