/*
 * Derives a Washington-style licence number from a holder's name and birthdate, and checks whether
 * a supplied number agrees with it. The constructor fills in name, age and date codes and formats
 * them into _Calc. It then computes a check digit over that text and writes the digit in place of
 * a marker. IsConsistentWith first compares the supplied number with _Calc directly. Otherwise it
 * recomputes the supplied number's own check digit after mapping its month code to the first
 * table.
 */
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.UnitNormalization;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;

namespace App.DriverLicensing
{
    internal partial class CheckedIdNumber : IssuerDataParser
	{
		public readonly string LastNameCode;

		public readonly char FirstInitial;

		public readonly char MiddleInitial;

		public readonly int Age;

		public readonly byte CheckDigit;

		public readonly char MonthCode;

		public readonly char DayCode;

		private static readonly string[] codeTables = new string[]
		{
			StringTable.GetString(18888),
			StringTable.GetString(18913)
		};

		internal CheckedIdNumber(Name name, DateTime birthdate)
		{
			// Always exactly five characters: "Li" becomes "Li***", and longer last names are cut
			// after the fifth character.
			this.LastNameCode = Strings.Left(name.LastName, 5).PadRight(5, '*');
			if (name.FirstName.Length > 0)
			{
				this.FirstInitial = name.FirstName[0];
			}
			else
			{
				this.FirstInitial = '*';
			}
			// Null or empty middle names fall back to '*', the same filler used for a missing
			// first name.
			if (!string.IsNullOrEmpty(name.MiddleNames) && name.MiddleNames.Length > 0)
			{
				this.MiddleInitial = name.MiddleNames[0];
			}
			else
			{
				this.MiddleInitial = '*';
			}
			// Takes the last two characters of the formatted year and subtracts them from 100, so
			// a year ending in 85 gives an Age of 15.
			this.Age = checked(100 - byte.Parse(Strings.Right(string.Format(Defaults.Culture, StringTable.GetString(17291), new object[]
			{
				birthdate.Year
			}), 2)));
			// A year ending in 00 yields 100, which is folded to 0 so the age stays within two
			// digits.
			if (this.Age == 100)
			{
				this.Age = 0;
			}
			this.MonthCode = this.CalculateMonthCode(birthdate.Month, 0);
			this.DayCode = this.CalculateDayCode(birthdate.Day);
			this._Calc = string.Format(Defaults.Culture, StringTable.GetString(18938), new object[]
			{
				this.LastNameCode,
				this.FirstInitial,
				this.MiddleInitial,
				this.Age,
				this.MonthCode,
				this.DayCode
			});
			// The digit is computed over text that still holds the marker, and IsConsistentWith
			// repeats that order, so both sides compute over matching input.
			this.CheckDigit = this.CalculateCheckDigit(this._Calc);
			this._Calc = Conversions.ToString(this._Calc.Replace(StringTable.GetString(18819), this.CheckDigit.ToString(Defaults.Culture)));
		}

		public static CheckedIdNumber FromDLID(DLID DLID)
		{
			CheckedIdNumber result;
			// Only Washington records are accepted; any other issuer raises ArgumentException.
			if (DLID.Issuer == Issuer.Washington)
			{
				result = new CheckedIdNumber(DLID.Name, DLID.Birthdate);
			}
			else
			{
				throw new ArgumentException(StringTable.GetString(18732), StringTable.GetString(17673));
			}
			return result;
		}

		public override bool IsConsistentWith(string IdNumber)
		{
			if (string.IsNullOrEmpty(IdNumber))
			{
				throw new ArgumentException(StringTable.GetString(17686), StringTable.GetString(17767));
			}
			// The length is checked before separators are removed, so a 12-character input is
			// accepted at this point even if it contains separators.
			bool longEnough = IdNumber.Length >= 12;
			bool result;
			if (longEnough)
			{
				// Removing the separator text and uppercasing means formatting differences in the
				// supplied number do not by themselves cause a mismatch.
				string normalized = IdNumber.Replace(StringTable.GetString(4073), "").ToUpper(Defaults.Culture);
				if (Operators.CompareString(this._Calc, normalized, false) == 0)
				{
					result = true;
				}
				else
				{
					// Rebuilds the supplied number in four parts: its first nine characters, the
					// marker in place of its check digit, its index-10 month code converted to the
					// first table, and the rest from index 11. This path reads only the supplied
					// number, never this instance's fields.
					string recalculated = Strings.Left(normalized, 9) + StringTable.GetString(18819) + Conversions.ToString(this.ToFirstTableMonthCode(normalized[10])) + normalized.Substring(11);
					recalculated = Conversions.ToString(recalculated.Replace(StringTable.GetString(18819), this.CalculateCheckDigit(recalculated).ToString(Defaults.Culture)));
					result = (Operators.CompareString(recalculated, normalized, false) == 0);
				}
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
