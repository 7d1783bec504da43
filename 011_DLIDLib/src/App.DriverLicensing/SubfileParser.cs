/*
 * Splits a '^'-delimited name record into a two-character header, a last name, a first name and
 * the rest, with widths depending on the structure's Version. All parsing happens in the
 * constructor by consuming ParseData from the front with EatNextValue, so the fields must be taken
 * in this order. An empty record leaves every field null. Any non-whitespace text left after the
 * remainder raises ArgumentException carrying that text.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;

namespace App.DriverLicensing
{
    internal sealed class SubfileParser : ChecksumRecord
	{
		public const char FieldSeparator = '^';

		private string header;

		private string lastName;

		private string firstName;

		private string remainder;

		internal SubfileParser(string abstractDLIDString, AamvaSubfileParser compiledStructure) : base(1, abstractDLIDString)
		{
			// When the base reports the record as empty, no field is assigned and each property
			// returns null.
			bool isEmpty = this.IsEmpty;
			if (!isEmpty)
			{
				int version = compiledStructure.Version;
				if (version == 636051)
				{
					// For version 636051, records without the leading marker carry only a first
					// name; the other three fields become empty strings rather than null.
					if (this.ParseData.StartsWith(StringTable.GetString(3645)))
					{
						this.header = this.EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
						bool flag = compiledStructure.Version == 636012 | compiledStructure.Version == 636023;
						if (flag)
						{
							bool flag2 = this.ParseData.IndexOf('^') == 13;
							if (flag2)
							{
								this.lastName = this.EatNextValue(14, StringTable.GetString(3650), TrackDataParser.TrimStyles.TrimBoth);
							}
							else
							{
								this.lastName = this.EatNextValue(13, StringTable.GetString(3650), TrackDataParser.TrimStyles.TrimBoth);
							}
						}
						else
						{
							this.lastName = this.EatNextValue(13, StringTable.GetString(3650), TrackDataParser.TrimStyles.TrimBoth);
						}
						this.firstName = this.EatNextValue(35, StringTable.GetString(3650), TrackDataParser.TrimStyles.TrimBoth);
						bool flag3 = compiledStructure.Version == 636012 && this.ParseData[0] == '^';
						if (flag3)
						{
							this.ParseData = this.ParseData.Substring(1);
						}
						this.remainder = this.EatNextValue(this.ParseData.Length, StringTable.GetString(3650), TrackDataParser.TrimStyles.TrimBoth);
					}
					else
					{
						this.header = string.Empty;
						this.lastName = string.Empty;
						this.firstName = this.EatNextValue(35, StringTable.GetString(3650), TrackDataParser.TrimStyles.TrimBoth);
						this.remainder = string.Empty;
					}
				}
				else
				{
					// The header is taken first because every later width is counted from the data
					// left after it.
					this.header = this.EatNextValue(2, TrackDataParser.TrimStyles.TrimBoth);
					bool flag4 = compiledStructure.Version == 636012 | compiledStructure.Version == 636023;
					if (flag4)
					{
						// For versions 636012 and 636023, a separator at index 13 raises the
						// last-name limit to 14; otherwise the limit is 13.
						bool flag5 = this.ParseData.IndexOf('^') == 13;
						if (flag5)
						{
							this.lastName = this.EatNextValue(14, StringTable.GetString(3650), TrackDataParser.TrimStyles.TrimBoth);
						}
						else
						{
							this.lastName = this.EatNextValue(13, StringTable.GetString(3650), TrackDataParser.TrimStyles.TrimBoth);
						}
					}
					else
					{
						this.lastName = this.EatNextValue(13, StringTable.GetString(3650), TrackDataParser.TrimStyles.TrimBoth);
					}
					this.firstName = this.EatNextValue(35, StringTable.GetString(3650), TrackDataParser.TrimStyles.TrimBoth);
					// For version 636012, a separator still at the front after the first name is
					// dropped before the remainder is read, and the length check guards an already
					// exhausted record.
					bool flag6 = compiledStructure.Version == 636012;
					if (flag6)
					{
						bool flag7 = this.ParseData.Length > 0 && this.ParseData[0] == '^';
						if (flag7)
						{
							this.ParseData = this.ParseData.Substring(1);
						}
					}
					this.remainder = this.EatNextValue(this.ParseData.Length, StringTable.GetString(3650), TrackDataParser.TrimStyles.TrimBoth);
				}
				// TrimStart with no characters trims whitespace, so only trailing whitespace is
				// tolerated after the remainder.
				bool flag8 = this.ParseData.TrimStart(new char[0]).Length > 0;
				if (flag8)
				{
					throw new ArgumentException(StringTable.GetString(3653) + Conversions.ToString(this.ParseData));
				}
			}
		}

		public string Header
		{
			get
			{
				string result = this.header;
				return result;
			}
		}

		public string LastName
		{
			get
			{
				string result = this.lastName;
				return result;
			}
		}

		public string FirstName
		{
			get
			{
				string result = this.firstName;
				return result;
			}
		}

		public string Remainder
		{
			get
			{
				string result = this.remainder;
				return result;
			}
		}
	}
}
