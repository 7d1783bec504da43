/*
 * Parses a three-line, 30-character-per-line ID-card zone, the fallback for 92-character input
 * that lacks the enhanced licence prefix. Lines one and two each end in optional data, kept raw
 * for the composite check and exposed trimmed through the Optional indexer. DocumentType derives
 * the card kind from the document code and class, and ChecksumInvalid adds a composite check over
 * both lines.
 */
using App.DriverLicensing;
using System;

namespace MelmeVel.DLIDLib.TravelDocuments
{
	public sealed class TravelDocument_TD1:TravelDocument
	{
		/// <summary>
		/// Index 0 holds the rest of line one, index 1 the 11-character field on line two.
		/// </summary>
		private string[] OptionalData;

		private byte CompositeCheckDigit;

		internal TravelDocument_TD1(string Data)
		{
			this.OptionalData = new string[2];
			string[] array = Data.Split(new char[] { '\r' });
			if (array.Length != 3)
			{
				throw new InvalidFormatException(string.Format(StringTable.GetString(7876), array.Length));
			}
			try
			{
				if (array[0].Length != 30)
				{
					throw new InvalidFormatException(string.Format(StringTable.GetString(7967), array[0].Length));
				}
				TrackDataParser parser;
				parser = new TrackDataParser(array[0]);
				this.DocumentCode = parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth);
				// The one-character code only needs to occur somewhere inside the table entry, not
				// to equal it.
				if (StringTable.GetString(8058).IndexOf(this.DocumentCode) <= -1)
				{
					throw new InvalidFormatException(StringTable.GetString(8065));
				}
				this.RawClass = parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth);
				this.RawIssuer = parser.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
				this.RawIdNumber = parser.EatNextValue(9, TrackDataParser.TrimStyles.TrimBoth);
				this.IdNumberCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				// Line one has 15 characters consumed, so this is ParseData read after the ID
				// check digit.
				this.OptionalData[0] = parser.ParseData;
				if (array[1].Length != 30)
				{
					throw new InvalidFormatException(string.Format(StringTable.GetString(8136), array[1].Length));
				}
				parser = new TrackDataParser(array[1]);
				this.RawBirthdate = parser.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth);
				this.BirthdateCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				this.RawGender = parser.EatChar();
				this.RawExpirationDate = parser.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth);
				this.ExpirationCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				this.RawNationality = parser.EatNextValue(3, TrackDataParser.TrimStyles.TrimBoth);
				// Line two widths 6+1+1+6+1+3+11+1 sum to 30.
				this.OptionalData[1] = parser.EatNextValue(11, TrackDataParser.TrimStyles.TrimBoth);
				this.CompositeCheckDigit = byte.Parse(parser.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth));
				if (array[2].Length != 30)
				{
					throw new InvalidFormatException(string.Format(StringTable.GetString(8227), array[2].Length));
				}
				// The whole third line, minus trailing '<', is the name.
				this.RawName = array[2].TrimEnd(new char[] { '<' });
			}
			catch (InvalidFormatException ex)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ParseException(StringTable.GetString(8318) + ex.Message, ex);
			}
		}

		public override TravelDocumentType DocumentType
		{
			get
			{
				// Checked before the document code, so this class value yields Invalid whatever
				// the code is.
				if (string.Compare(this.RawClass, StringTable.GetString(5767), false) == 0)
				{
					return TravelDocumentType.Invalid;
				}
				string documentCode = this.DocumentCode;
				// One code gives CrewMemberCertificate only with a matching class, otherwise
				// Unknown.
				if (string.Compare(documentCode, StringTable.GetString(7873), false) != 0)
				{
					// For the other recognised code, the class selects PassportCard or Invalid;
					// unmatched codes or classes fall to Unknown.
					if (string.Compare(documentCode, StringTable.GetString(2577), false) != 0 && string.Compare(documentCode, StringTable.GetString(2543), false) == 0)
					{
						string rawClass = this.RawClass;
						if (string.Compare(rawClass, StringTable.GetString(5764), false) == 0)
						{
							return TravelDocumentType.PassportCard;
						}
						if (string.Compare(rawClass, StringTable.GetString(5767), false) == 0 || string.Compare(rawClass, StringTable.GetString(2577), false) == 0)
						{
							return TravelDocumentType.Invalid;
						}
					}
					return TravelDocumentType.Unknown;
				}
				if (string.Compare(this.RawClass, StringTable.GetString(2577), false) == 0)
				{
					return TravelDocumentType.CrewMemberCertificate;
				}
				return TravelDocumentType.Unknown;
			}
		}

		/// <summary>
		/// IndexerName exposes the indexer as "Optional" to languages that use named properties;
		/// valid indices are 0 and 1, others throw IndexOutOfRangeException.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Optional")]
		public string this[int Index]
		{
			get
			{
				return this.OptionalData[Index].TrimEnd(new char[] { '<' });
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
				// The composite covers ID, its digit, line-one optional data, birthdate, its
				// digit, expiry, its digit and line-two optional data; nationality and gender are
				// excluded.
				string[] array = new string[8];
				array[0] = this.RawIdNumber;
				array[1] = this.IdNumberCheckDigit .ToString();
				array[2] = this.OptionalData[0];
				array[3] = this.RawBirthdate;
				array[4] = this.BirthdateCheckDigit .ToString();
				array[5] = this.RawExpirationDate;
				array[6] = this.ExpirationCheckDigit .ToString();
				array[7] = this.OptionalData[1];
				if (!TravelDocument.ValidateCheckDigit(string.Concat(array), this.CompositeCheckDigit))
				{
					return true;
				}
				return false;
			}
		}
	}
}
