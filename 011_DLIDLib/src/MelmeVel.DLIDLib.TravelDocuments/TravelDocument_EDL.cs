/*
 * Parses a 92-character, three-line zone into an enhanced driver's licence record, adding a state
 * code, one optional field and a composite check digit. The constructor requires three lines of 30
 * characters; fields are cut at fixed widths by TrackDataParser. ChecksumInvalid runs the base
 * checks first and then the composite check over the second-line fields.
 */
using App.DriverLicensing;
using System;

namespace MelmeVel.DLIDLib.TravelDocuments
{
	public class TravelDocument_EDL:TravelDocument
	{
		/// <summary>
		/// A one-element array; only index 0 is filled.
		/// </summary>
		private string[] OptionalData;

		private string StateCode;

		private byte CompositeCheckDigit;

		internal TravelDocument_EDL(string Data)
		{
			this.OptionalData = new string[1];
			string[] array = Data.Split(new char[] { '\r' });
			// Splitting on '\r' only, so a "\r\n" separator leaves '\n' at the start of the next
			// line and fails the 30-character test.
			if (array.Length != 3)
			{
				throw new InvalidFormatException(string.Format(StringTable.GetString(6166), array.Length));
			}
			try
			{
				if (array[0].Length != 30)
				{
					throw new InvalidFormatException(string.Format(StringTable.GetString(6257), array[0].Length));
				}
				TrackDataParser parser;
				parser = new TrackDataParser(array[0]);
				this.RawClass = parser.EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
				// The class must equal the same table entry FromMrz used to pick this type.
				if (string.Compare(this.RawClass, StringTable.GetString(4319), false) != 0)
				{
					throw new InvalidFormatException(StringTable.GetString(6348));
				}
				this.RawIssuer = parser.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
				// Line one uses 15 of its 30 characters (2+3+9+1); the rest is not read.
				this.RawIdNumber = parser.EatNextValue(9, TrackDataParser.TrimStyles.TrimBoth);
				this.IdNumberCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				if (array[1].Length != 30)
				{
					throw new InvalidFormatException(string.Format(StringTable.GetString(6419), array[1].Length));
				}
				parser = new TrackDataParser(array[1]);
				// Line two is fully used: 6+1+1+6+1+3+8+2+1+1 = 30 characters.
				this.RawBirthdate = parser.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth);
				this.BirthdateCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				this.RawGender = parser.EatChar();
				this.RawExpirationDate = parser.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth);
				this.ExpirationCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				this.RawNationality = parser.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
				this.OptionalData[0] = parser.EatNextValue(8, TrackDataParser.TrimStyles.TrimBoth);
				this.StateCode = parser.EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
				// This character is consumed only to reach the composite digit and is otherwise
				// discarded.
				char filler = parser.EatChar();
				this.CompositeCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				if (array[2].Length != 30)
				{
					throw new InvalidFormatException(string.Format(StringTable.GetString(6510), array[2].Length));
				}
				this.RawName = array[2].TrimEnd(new char[] { '<' });
			}
			catch (InvalidFormatException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ParseException(StringTable.GetString(6601) + ex.Message, ex);
			}
		}

		public override TravelDocumentType DocumentType
		{
			get
			{
				return TravelDocumentType.EnhancedDriversLicense;
			}
		}

		public string State
		{
			get
			{
				return this.StateCode;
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
				// Composite input order is ID, its digit, birthdate, its digit, expiry, its digit,
				// then state code before optional data, even though optional data comes first on
				// the line.
				string[] array = new string[8];
				array[0] = this.RawIdNumber;
				array[1] = this.IdNumberCheckDigit .ToString();
				array[2] = this.RawBirthdate;
				array[3] = this.BirthdateCheckDigit .ToString();
				array[4] = this.RawExpirationDate;
				array[5] = this.ExpirationCheckDigit .ToString();
				array[6] = this.StateCode;
				array[7] = this.OptionalData[0];
				if (!TravelDocument.ValidateCheckDigit(string.Concat(array), this.CompositeCheckDigit))
				{
					return true;
				}
				return false;
			}
		}
	}
}
