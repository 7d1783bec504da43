/*
 * Reads the header of one subfile record from text handed to the ChecksumRecord base, consuming
 * ParseData from the front with EatNextValue. The constructor first settles the issuer
 * identification number from one of several leading forms and turns it into Version. Version then
 * selects the field order and which stray '=' separators are dropped. The fields are exposed as
 * strings through read-only properties.
 */
using System;

namespace App.DriverLicensing
{
	internal sealed class AamvaSubfileParser : ChecksumRecord
	{
		public const Char EqualsSign = '=';
		private String issuerIdentificationNumber, subfileType, dataElementCount, dataElementLength, subfileOffset, subfileLength, fieldLength, remainder;
		/// <summary>
		/// Numeric form of the issuer identification number. It stays 0 when that text is not an
		/// integer, and then none of the version-specific branches below match.
		/// </summary>
		internal readonly int Version;

		internal AamvaSubfileParser(String o)
			: base(2, o)
		{
			// Each branch removes its prefix from ParseData, so later reads start at the subfile
			// type. In this branch the first two characters match string-table entries, and the
			// number is fixed rather than read.
			if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(ParseData[0]), StringTable.GetString(3754), false) == 0
				&& Microsoft.VisualBasic.CompilerServices.Operators.CompareString(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(ParseData[1]), StringTable.GetString(2714), false) == 0)
			{
				issuerIdentificationNumber = (636009).ToString(Defaults.Culture);
				this.ParseData = this.ParseData.Substring(2);
			}
			else if (this.ParseData.StartsWith(StringTable.GetString(3757)))
			{
				// The number is built from a string-table prefix plus the next five characters.
				issuerIdentificationNumber = StringTable.GetString(3754) + this.EatNextValue(5, TrackDataParser.TrimStyles.TrimBoth);
			}
			else if (this.ParseData.StartsWith(StringTable.GetString(3764)))
			{
				// One leading character is discarded before the six-character number is read.
				this.EatNextValue(1, TrackDataParser.TrimStyles.TrimBoth);
				issuerIdentificationNumber = this.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth);
			}
			else
			{
				// In the default form an optional leading character is dropped and six characters
				// are read, then a following '=' is skipped.
				if (this.ParseData.StartsWith(StringTable.GetString(3773)))
				{
					this.ParseData = this.ParseData.Substring(1);
				}
				issuerIdentificationNumber = this.EatNextValue(6, TrackDataParser.TrimStyles.TrimBoth);
				if (this.ParseData[0] == '=')
				{
					this.ParseData = this.ParseData.Substring(1);
				}
			}

			Int32.TryParse(issuerIdentificationNumber, out this.Version);
			subfileType = EatNextValue(14, StringTable.GetString(2714), TrackDataParser.TrimStyles.TrimBoth);
			if (this.Version == 636023 && this.ParseData.StartsWith(StringTable.GetString(3782)))
			{
				ParseData = this.ParseData.Substring(3);
			}
			if (this.Version == 636044 && this.ParseData[0] == '=')
			{
				ParseData = ParseData.Substring(1);
			}
			// Version 636044 reads widths 4,2,2,2,2 as offset, length, field length, count and
			// element length. Every other version reads 2,2,4,2,2 with count and element length
			// first. So 010200041234 yields offset 0004 by default but offset 0102 under 636044.
			if (Version == 636044)
			{
				subfileOffset = EatNextValue(4, TrackDataParser.TrimStyles.TrimBoth);
				subfileLength = EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
				fieldLength = EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
				dataElementCount = EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
				dataElementLength = EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
			}
			else
			{
				dataElementCount = EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
				dataElementLength = EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
				if (this.Version == 600646 && this.ParseData[0] == '=')
				{
					this.ParseData = this.ParseData.Substring(1);
				}
				subfileOffset = this.EatNextValue(4, TrackDataParser.TrimStyles.TrimBoth);
				subfileLength = this.EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
				fieldLength = this.EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
			}
			if (this.Version == 636032 && this.ParseData[0] == '=')
			{
				this.ParseData = this.ParseData.Substring(1);
			}
			// Whatever is left becomes the remainder. Any non-whitespace text still in ParseData
			// afterwards raises ArgumentException, with that text appended.
			remainder = this.EatNextValue(this.ParseData.Length, StringTable.GetString(2714), TrackDataParser.TrimStyles.TrimBoth);
			if (ParseData.TrimStart(new Char[] { }).Length > 0)
			{
				throw new ArgumentException(StringTable.GetString(3789) + ParseData.ToString());
			}
		}

		public String IssuerIdentificationNumber
		{
			get
			{
				return issuerIdentificationNumber;
			}
		}

		public String SubfileType
		{
			get
			{
				return subfileType;
			}
		}

		public String DataElementCount
		{
			get
			{
				return dataElementCount;
			}
		}

		public String DataElementLength
		{
			get
			{
				return dataElementLength;
			}
		}

		public String SubfileOffset
		{
			get
			{
				return subfileOffset;
			}
		}

		public String SubfileLength
		{
			get
			{
				return subfileLength;
			}
		}

		public String FieldLength
		{
			get
			{
				return fieldLength;
			}
		}

		public String Remainder
		{
			get
			{
				return remainder;
			}
		}

	}
}
