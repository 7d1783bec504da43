/*
 * Builds the leading part of a New Hampshire license number from the birth month, the first and
 * last letters of the last name, the first initial, the two-digit birth year and the birth day.
 * The layout comes from a format string taken from StringTable. IsConsistentWith accepts any
 * number that begins with that computed text.
 */
using System;
using App.DriverLicensing;
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.UnitNormalization;
using Microsoft.VisualBasic;

namespace App.DriverLicensing
{
	internal class InitialsBirthFormat : IssuerDataParser
	{
		public readonly byte BirthMonth;

		public readonly char LastNameFirstLetter;

		public readonly char LastNameLastLetter;

		public readonly char FirstNameInitial;

		public readonly byte BirthYearTwoDigit;

		public readonly byte BirthDay;

		internal InitialsBirthFormat(Name name, DateTime birthdate)
		{
			BirthMonth = checked((byte)birthdate.Month);
			LastNameFirstLetter = name.LastName[0];
			// Both name strings must be non-empty. A one-letter last name supplies the same letter
			// twice.
			LastNameLastLetter = name.LastName[checked(name.LastName.Length - 1)];
			FirstNameInitial = name.FirstName[0];
			// Example: 1985 formats as "1985", whose last two characters parse to 85.
			BirthYearTwoDigit = byte.Parse(Strings.Right(string.Format(Defaults.Culture, "{0:D4}", new object[1] { birthdate.Year }), 2));
			BirthDay = checked((byte)birthdate.Day);
			base._Calc = string.Format(Defaults.Culture, StringTable.GetString(18203), BirthMonth, LastNameFirstLetter, LastNameLastLetter, FirstNameInitial, BirthYearTwoDigit, BirthDay);
		}

		public static InitialsBirthFormat FromDLID(DLID DLID)
		{
			if (DLID.Issuer != Issuer.NewHampshire)
			{
				throw new ArgumentException(StringTable.GetString(18116), StringTable.GetString(17673));
			}
			return new InitialsBirthFormat(DLID.Name, DLID.Birthdate);
		}

		public override bool IsConsistentWith(string IdNumber)
		{
			if (string.IsNullOrEmpty(IdNumber))
			{
				throw new ArgumentException("IdNumber is a required parameter.", StringTable.GetString(17767));
			}
			// Numbers under 9 characters fail. Longer ones have hyphens removed and are uppercased
			// before the prefix test, but spaces stay.
			if (IdNumber.Length >= 9)
			{
				return IdNumber.Replace("-", "").ToUpper(Defaults.Culture).StartsWith(base._Calc);
			}
			return false;
		}
	}
}
