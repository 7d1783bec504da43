/*
 * Builds and checks an Ontario-style 15-character licence number. The number is made of the
 * last-name initial, a four-digit last-name code, a sequence, and two-digit year, month and day,
 * with 50 added to the month for women. One constructor derives the fields from holder data, the
 * private one parses them back from a number at fixed positions, and both format them into _Calc.
 * IsConsistentWith accepts an exact match with _Calc, or else parses the supplied number and
 * compares its fields one by one.
 */
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.UnitNormalization;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;

namespace App.DriverLicensing
{
	internal partial class GenderIdNumber : IssuerDataParser
	{
		public readonly char NameInitial;

		public readonly int LastNameCode;

		public readonly int Sequence;

		public readonly byte BirthYear;

		public readonly byte BirthMonth;

		public readonly byte BirthDay;

		public readonly Gender Gender;

		internal GenderIdNumber(Name name, DateTime birthdate, Gender gender)
		{
			// The last name must be non-empty, otherwise indexing at 0 throws.
			this.NameInitial = name.LastName[0];
			// The code uses at most four letters after the initial; a one-letter name passes an
			// empty string and a length of 0.
			this.LastNameCode = this.CalculateLastNameCode(name.LastName.Substring(1), Math.Min(checked(name.LastName.Length - 1), 4));
			// Always 0 here, so a number built from holder data carries sequence 0000.
			this.Sequence = 0;
			this.BirthYear = byte.Parse(Strings.Right(string.Format(Defaults.Culture, StringTable.GetString(17291), new object[]
			{
				birthdate.Year
			}), 2));
			this.BirthMonth = checked((byte)birthdate.Month);
			this.BirthDay = checked((byte)birthdate.Day);
			this.Gender = gender;
			if (gender == Gender.Female)
			{
				// Gender is encoded in the month: a woman born in March gets month 53, which the
				// parsing constructor reads back as female because it exceeds 50.
				this.BirthMonth = checked((byte)(this.BirthMonth + 50));
			}
			this._Calc = string.Format(Defaults.Culture, StringTable.GetString(18511), new object[]
			{
				this.NameInitial,
				this.LastNameCode,
				this.Sequence,
				this.BirthYear,
				this.BirthMonth,
				this.BirthDay
			});
		}

		private GenderIdNumber(string DLIDxData)
		{
			// Fixed layout: index 0 initial, 1–4 name code, 5–8 sequence, 9–10 year, 11–12 month,
			// 13–14 day. This is why IsConsistentWith demands at least 15 characters.
			this.NameInitial = DLIDxData[0];
			this.LastNameCode = int.Parse(DLIDxData.Substring(1, 4), Defaults.Culture);
			this.Sequence = int.Parse(DLIDxData.Substring(5, 4), Defaults.Culture);
			this.BirthYear = byte.Parse(DLIDxData.Substring(9, 2));
			this.BirthMonth = byte.Parse(DLIDxData.Substring(11, 2));
			this.BirthDay = byte.Parse(DLIDxData.Substring(13, 2));
			// Gender keeps its default value unless the month exceeds 50.
			if (this.BirthMonth > 50)
			{
				this.Gender = Gender.Female;
			}
			this._Calc = string.Format(Defaults.Culture, StringTable.GetString(18511), new object[]
			{
				this.NameInitial,
				this.LastNameCode,
				this.Sequence,
				this.BirthYear,
				this.BirthMonth,
				this.BirthDay
			});
		}

		public static GenderIdNumber FromDLID(DLID DLID)
		{
			GenderIdNumber result;
			// Only Ontario records are accepted; any other issuer raises ArgumentException.
			if (DLID.Issuer == Issuer.Ontario)
			{
				result = new GenderIdNumber(DLID.Name, DLID.Birthdate, DLID.Gender);
			}
			else
			{
				throw new ArgumentException(StringTable.GetString(18424), StringTable.GetString(17673));
			}
			return result;
		}

		public override bool IsConsistentWith(string IdNumber)
		{
			if (string.IsNullOrEmpty(IdNumber))
			{
				throw new ArgumentException(StringTable.GetString(17686), StringTable.GetString(17767));
			}
			bool longEnough = IdNumber.Length >= 15;
			bool result;
			if (longEnough)
			{
				string normalized = IdNumber.Replace(StringTable.GetString(4073), "").ToUpper(Defaults.Culture);
				if (Operators.CompareString(this._Calc, normalized, false) == 0)
				{
					result = true;
				}
				else
				{
					// Sequence is not compared below, so numbers that differ only in their
					// sequence digits count as consistent; gender is covered by the month
					// comparison.
					GenderIdNumber read = new GenderIdNumber(normalized);
					if (this.NameInitial != read.NameInitial)
					{
						result = false;
					}
					else
					{
						if (this.LastNameCode != read.LastNameCode)
						{
							result = false;
						}
						else
						{
							if (this.BirthYear != read.BirthYear)
							{
								result = false;
							}
							else
							{
								if (this.BirthMonth != read.BirthMonth)
								{
									result = false;
								}
								else
								{
									if (this.BirthDay != read.BirthDay)
									{
										result = false;
									}
									else
									{
										result = true;
									}
								}
							}
						}
					}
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
