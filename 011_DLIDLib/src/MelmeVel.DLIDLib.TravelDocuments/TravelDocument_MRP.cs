/*
 * Parses a two-line, 44-character-per-line zone into a passport record with a personal number, its
 * check digit and a composite check digit. Line one gives document code, class, issuer and name;
 * line two gives ID, nationality, dates, gender and the personal number with its digits.
 * ChecksumInvalid extends the base checks with the personal-number and composite checks, in that
 * order.
 */
using App.DriverLicensing;
using System;

namespace MelmeVel.DLIDLib.TravelDocuments
{
    /// <summary>Represents a parsed MRP travel document.</summary>
    public sealed class TravelDocument_MRP:TravelDocument
	{
		private string PersonalNumber;

		private byte PersonalNumberCheckDigit;

		private byte CompositeCheckDigit;

		internal TravelDocument_MRP(string Data)
		{
			string[] array = Data.Split(new char[] { '\r' });
			// Exactly one '\r' separator is allowed; FromMrz only sends 89-character input here.
			if (array.Length != 2)
			{
				throw new InvalidFormatException(string.Format(StringTable.GetString(6650), array.Length));
			}
			try
			{
				if (array[0].Length != 44)
				{
					throw new InvalidFormatException(string.Format(StringTable.GetString(6741), array[0].Length));
				}
				TrackDataParser parser;
				parser = new TrackDataParser(array[0]);
				// Must equal the table entry FromMrz tested as this type's prefix, otherwise
				// InvalidFormatException.
				this.DocumentCode = parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth);
				if (string.Compare(this.DocumentCode, StringTable.GetString(5764), false) != 0)
				{
					throw new InvalidFormatException(StringTable.GetString(6832));
				}
				this.RawClass = parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth);
				this.RawIssuer = parser.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
				// The name is taken from ParseData after five characters were eaten, with trailing
				// '<' removed.
				this.RawName = parser.ParseData.TrimEnd(new char[] { '<' });
				if (array[1].Length != 44)
				{
					throw new InvalidFormatException(string.Format(StringTable.GetString(6903), array[1].Length));
				}
				parser = new TrackDataParser(array[1]);
				// Field widths 9+1+3+6+1+1+6+1+14+1+1 sum to 44, so every character of line two is
				// consumed.
				this.RawIdNumber = parser.EatNextValue(9, TrackDataParser.TrimStyles.TrimBoth);
				this.IdNumberCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				this.RawNationality = parser.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
				this.RawBirthdate = parser.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth);
				this.BirthdateCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				this.RawGender = parser.EatChar();
				this.RawExpirationDate = parser.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth);
				this.ExpirationCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				this.PersonalNumber = parser.EatNextValue(14, TrackDataParser.TrimStyles.TrimBoth);
				this.PersonalNumberCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				this.CompositeCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
			}
			catch (InvalidFormatException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ParseException(StringTable.GetString(6994) + ex.Message, ex);
			}
		}
		
		public override TravelDocumentType DocumentType
		{
			get
			{
				return TravelDocumentType.Passport;
			}
		}

		public string Personal
		{
			get
			{
				return this.PersonalNumber.TrimEnd(new char[] { '<' });
			}
		}

		public override bool ChecksumInvalid
		{
			get
			{
				if (base.ChecksumInvalid)
				{
					return true;
				}
				// The personal number is checked alone before it is folded into the composite.
				if (!TravelDocument.ValidateCheckDigit(this.PersonalNumber, this.PersonalNumberCheckDigit))
				{
					return true;
				}
				// Nationality and gender are left out of the composite; the personal number and
				// its digit are included.
				string [] array = new string[8];
				array[0] = this.RawIdNumber;
				array[1] = this.IdNumberCheckDigit .ToString();
				array[2] = this.RawBirthdate;
				array[3] = this.BirthdateCheckDigit .ToString();
				array[4] = this.RawExpirationDate;
				array[5] = this.ExpirationCheckDigit .ToString();
				array[6] = this.PersonalNumber;
				array[7] = this.PersonalNumberCheckDigit .ToString();
				if (!TravelDocument.ValidateCheckDigit(string.Concat(array), this.CompositeCheckDigit))
				{
					return true;
				}
				return false;
			}
		}
	}
}
