/*
 * Parses a two-line, 44-character-per-line visa zone. The layout matches the passport parser
 * through the expiry check digit, after which line two ends in 16 characters of optional data.
 * There is no composite digit, so the inherited ChecksumInvalid with its three checks applies
 * unchanged.
 */
using App.DriverLicensing;
using System;

namespace MelmeVel.DLIDLib.TravelDocuments
{
	public sealed class TravelDocument_MRVA:TravelDocument
	{
		private string OptionalData;

		internal TravelDocument_MRVA(string Data)
		{
			// Exactly two lines are required, each 44 characters long.
			string[] array = Data.Split(new char[] { '\r' });
			if (array.Length != 2)
			{
				throw new InvalidFormatException(string.Format(StringTable.GetString(7043), array.Length));
			}
			try
			{
				if (array[0].Length != 44)
				{
					throw new InvalidFormatException(string.Format(StringTable.GetString(7136), array[0].Length));
				}
				TrackDataParser parser;
				parser = new TrackDataParser(array[0]);
				this.DocumentCode = parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth);
				// Compared with the same table entry FromMrz tested for this type.
				if (string.Compare(this.DocumentCode, StringTable.GetString(5767), false) != 0)
				{
					throw new InvalidFormatException(StringTable.GetString(7229));
				}
				this.RawClass = parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth);
				this.RawIssuer = parser.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
				// The name is ParseData read after five characters were eaten, minus trailing '<'.
				this.RawName = parser.ParseData.TrimEnd(new char[] { '<' });
				if (array[1].Length != 44)
				{
					throw new InvalidFormatException(string.Format(StringTable.GetString(7302), array[1].Length));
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
				// 28 characters precede this field, so 16 more complete the 44; trailing '<' is
				// removed at parse time, so Optional returns it as stored.
				this.OptionalData = parser.EatNextValue(16, TrackDataParser.TrimStyles.TrimBoth).TrimEnd(new char[] { '<' });
			}
			catch (InvalidFormatException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ParseException(StringTable.GetString(7395) + ex.Message, ex);
			}
		}

		public override TravelDocumentType DocumentType
		{
			get
			{
				return TravelDocumentType.Visa;
			}
		}

		public string Optional
		{
			get
			{
				return this.OptionalData;
			}
		}
	}
}
