/*
 * Parses a two-line visa zone with 36 characters per line, chosen by FromMrz for 73-character
 * input. Fields follow the 44-character visa layout but the optional data is 8 characters. There
 * is no composite digit, so only the three inherited checks run in ChecksumInvalid.
 */
using App.DriverLicensing;
using System;


namespace MelmeVel.DLIDLib.TravelDocuments
{
	public sealed class TravelDocument_MRVB:TravelDocument
	{
		private string OptionalData;

		internal TravelDocument_MRVB(string Data)
		{
			// A 73-character input splits into two 36-character lines only if the single '\r' sits
			// at index 36.
			string[] array = Data.Split(new char[] { '\r' });
			if (array.Length != 2)
			{
				throw new InvalidFormatException(string.Format(StringTable.GetString(7446), array.Length));
			}
			try
			{
				if (array[0].Length != 36)
				{
					throw new InvalidFormatException(string.Format(StringTable.GetString(7539), array[0].Length));
				}
				TrackDataParser parser;
				parser = new TrackDataParser(array[0]);
				this.DocumentCode = parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth);
				// Compared with the same table entry as the 44-character visa, so only length
				// tells the two apart.
				if (string.Compare(this.DocumentCode, StringTable.GetString(5767), false) != 0)
				{
					throw new InvalidFormatException(StringTable.GetString(7632));
				}
				this.RawClass = parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth);
				this.RawIssuer = parser.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
				this.RawName = parser.ParseData.TrimEnd(new char[] { '<' });
				if (array[1].Length != 36)
				{
					throw new InvalidFormatException(string.Format(StringTable.GetString(7729), array[1].Length));
				}
				parser = new TrackDataParser(array[1]);
				this.RawIdNumber = parser.EatNextValue(9, TrackDataParser.TrimStyles.TrimBoth);
				this.IdNumberCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				this.RawNationality = parser.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
				this.RawBirthdate = parser.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth);
				this.BirthdateCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				this.RawGender = parser.EatChar();
				this.RawExpirationDate = parser.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth);
				this.ExpirationCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				// 28 characters precede this field; 8 more complete the 36.
				this.OptionalData = parser.EatNextValue(8, TrackDataParser.TrimStyles.TrimBoth);
			}
			catch (InvalidFormatException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ParseException(StringTable.GetString(7822) + ex.Message, ex);
			}
		}

		public override TravelDocumentType DocumentType
		{
			get
			{
				return TravelDocumentType.Visa;
			}
		}

		/// <summary>
		/// Unlike the 44-character visa, the '&lt;' filler is removed on each read rather than at
		/// parse time.
		/// </summary>
		public string Optional
		{
			get
			{
				return this.OptionalData.TrimEnd(new char[] { '<' });
			}
		}
	}
}
