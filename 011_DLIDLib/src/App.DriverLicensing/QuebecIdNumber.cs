/*
 * Builds and checks a Quebec-style 13-character licence number: a five-character name code from
 * the last name, then two-digit day, month, year and sequence. The public constructor derives the
 * fields from holder data with the sequence left at 0. The private one parses them back from a
 * number at fixed positions, and both format the same fields into _Calc. IsConsistentWith accepts
 * an exact match with _Calc and otherwise compares the name code and birth date field by field.
 */
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.UnitNormalization;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;

namespace App.DriverLicensing
{
    internal class QuebecIdNumber : IssuerDataParser
	{
		public readonly CodedValue NameCode;

		public readonly byte BirthDay;

		public readonly byte BirthMonth;

		public readonly byte BirthYear;

		/// <summary>
		/// Never assigned by the public constructor, so it stays 0 there.
		/// </summary>
		public readonly byte Sequence;

		internal QuebecIdNumber(Name name, DateTime birthdate)
		{
			this.NameCode = new CodedValue(name.LastName, 4);
			this.BirthYear = byte.Parse(Strings.Right(string.Format(Defaults.Culture, StringTable.GetString(17291), new object[]
			{
				birthdate.Year
			}), 2));
			this.BirthMonth = checked((byte)birthdate.Month);
			this.BirthDay = checked((byte)birthdate.Day);
			this._Calc = string.Format(Defaults.Culture, StringTable.GetString(18673), new object[]
			{
				this.NameCode.ToString(),
				this.BirthDay,
				this.BirthMonth,
				this.BirthYear,
				this.Sequence
			});
		}

		private QuebecIdNumber(string DLIDxData)
		{
			// Fixed layout: indices 0–4 name code, 5–6 day, 7–8 month, 9–10 year, 11–12 sequence,
			// adding up to the 13-character minimum checked in IsConsistentWith.
			this.NameCode = new CodedValue(DLIDxData.Substring(0, 5));
			this.BirthDay = byte.Parse(DLIDxData.Substring(5, 2));
			this.BirthMonth = byte.Parse(DLIDxData.Substring(7, 2));
			this.BirthYear = byte.Parse(DLIDxData.Substring(9, 2));
			this.Sequence = byte.Parse(DLIDxData.Substring(11, 2));
			this._Calc = string.Format(Defaults.Culture, StringTable.GetString(18673), new object[]
			{
				this.NameCode.ToString(),
				this.BirthDay,
				this.BirthMonth,
				this.BirthYear,
				this.Sequence
			});
		}

		public static QuebecIdNumber FromDLID(DLID DLID)
		{
			QuebecIdNumber result;
			// Only Quebec records are accepted; any other issuer raises ArgumentException.
			if (DLID.Issuer == Issuer.Quebec)
			{
				result = new QuebecIdNumber(DLID.Name, DLID.Birthdate);
			}
			else
			{
				throw new ArgumentException(StringTable.GetString(18586), StringTable.GetString(17673));
			}
			return result;
		}

		public override bool IsConsistentWith(string IdNumber)
		{
			if (string.IsNullOrEmpty(IdNumber))
			{
				throw new ArgumentException(StringTable.GetString(17686), StringTable.GetString(17767));
			}
			bool longEnough = IdNumber.Length >= 13;
			bool result;
			if (longEnough)
			{
				// Separator text is removed and letters uppercased before comparing.
				string normalized = IdNumber.Replace(StringTable.GetString(4073), "").ToUpper(Defaults.Culture);
				if (Operators.CompareString(this._Calc, normalized, false) == 0)
				{
					result = true;
				}
				else
				{
					// Sequence is not compared, so a number that differs only in its last two
					// digits still counts as consistent.
					QuebecIdNumber read = new QuebecIdNumber(normalized);
					if (Operators.CompareString(this.NameCode.ToString(), read.NameCode.ToString(), false) != 0)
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
							if (this.BirthMonth != read.BirthMonth)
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
									result = true;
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
