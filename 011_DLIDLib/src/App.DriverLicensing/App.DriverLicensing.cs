/*
 * Reads the header of a driver license or ID string, splits person names into parts, and rebuilds
 * an ID-number prefix from name and birthdate to check it against a given number. DlidHeader
 * checks the 19-character minimum and rewrites the string to undo several known layout variants.
 * It then resolves the issuer, version and optional counts, and leaves Cursor where the data after
 * the header begins. SubfileBase stores a header and raw text, then calls the abstract
 * ParseSubfiles from its constructor. DlidIdentity builds the calculated prefix for a few issuers
 * and tests an ID number against it, retrying with only the first initial. Formatting and parsing
 * that take a culture use Defaults.Culture.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.Licensing;
using MelmeVel.DLIDLib.MediaFormats.PDF417;
using MelmeVel.DLIDLib.UnitNormalization;
using MelmeVel.DLIDLib.Validation;

namespace App.DriverLicensing
{
	[StandardModule]
	internal sealed partial class Defaults
	{
		internal static LicenseInfo License = new LicenseInfo();

		/// <summary>
		/// Invariant culture, so formatted and parsed numbers do not depend on the machine's
		/// regional settings.
		/// </summary>
		internal static CultureInfo Culture = CultureInfo.InvariantCulture;
	}

	internal sealed partial class CounterfeitDetector
	{
		public static CounterfeitReasons IsCounterfeit(IIdentification ID)
		{
			// For null, `is` yields false, so null and any non-DLID_PDF identification both return
			// CounterfeitReasons.None.
			if (ID != null & ID is DLID_PDF)
			{
				return GetCounterfeitReasons(ID as DLID_PDF);
			}
			return CounterfeitReasons.None;
		}
	}

	internal struct DlidHeader
	{
		internal readonly char Marker;
		internal readonly char Revision;
		internal readonly char Subtype;
		public readonly string Version;
		public readonly Issuer IssuerCode;
		public readonly byte VersionNumber;
		public readonly byte ExtraCount;
		public readonly byte CheckDigit;
		/// <summary>
		/// Index where data after the header starts; it begins at 19 and is moved by the optional
		/// fields and by cursorShift.
		/// </summary>
		internal readonly int Cursor;

		internal DlidHeader(string s)
		{
			this = default(DlidHeader);
			// Net count of characters removed minus characters inserted while rewriting s, so a
			// Cursor found on the rewritten string can be mapped back to the caller's string at
			// the end.
			int cursorShift = 0;
			// Issuer override chosen by the special cases below; the default value means no
			// override.
			Issuer issuer = default(Issuer);
			int length = s.Length;
			int minLength = 19;
			checked
			{
				if (length < minLength)
				{
					throw new InvalidFormatException("Input data is too short.");
				}
				if (Conversions.ToString(s[0]) != StringTable.GetString(2418))
				{
					throw new InvalidFormatException(StringTable.GetString(9936));
				}
				Marker = s[1];
				Revision = s[2];
				Subtype = s[3];
				Cursor = 19;
				// Five version characters at indexes 4 to 8; two known variants are rewritten in
				// place to one of the two accepted versions.
				Version = s.Substring(4, 5);
				if (Version == StringTable.GetString(10025))
				{
					Version = StringTable.GetString(10036);
					s = s.Insert(8, StringTable.GetString(2549));
					cursorShift = -1;
				}
				else if (Version == StringTable.GetString(10047))
				{
					// Inserting at index 2 shifts the following characters right, so Revision and
					// Subtype are read again from the new string.
					s = s.Insert(2, "6");
					Revision = s[2];
					Subtype = s[3];
					Version = StringTable.GetString(10036);
					cursorShift = -1;
				}
				if (Version != StringTable.GetString(10061) && Version != StringTable.GetString(10036))
				{
					throw new InvalidFormatException("Seems to be an unknown file type (" + Version);
				}
				try
				{
					string iinField = s.Substring(9, 7);
					// When the seven characters at index 9 are Marker followed by those digits,
					// one character is dropped at 22, 19, 16 and 9. The highest index goes first,
					// so the earlier indexes stay valid, and the four removals add 4 to
					// cursorShift.
					if (iinField == Conversions.ToString(Marker) + 604429.ToString())
					{
						s = s.Remove(22, 1);
						s = s.Remove(19, 1);
						s = s.Remove(16, 1);
						s = s.Remove(9, 1);
						cursorShift += 4;
					}
					try
					{
						// The six digits at index 9 are cast straight to Issuer; the switch below
						// then remaps some of these codes, for example 360010 becomes
						// Issuer.NewYork.
						IssuerCode = (Issuer)int.Parse(s.Substring(9, 6), Defaults.Culture);
					}
					catch (FormatException ex)
					{
						ProjectData.SetProjectError(ex);
						string issuerField = s.Substring(9, 6);
						// A field such as "899993" is taken as Alabama with ExtraCount 3. A
						// non-digit in the sixth place throws a FormatException, which the outer
						// catch turns into a ParseException.
						if (issuerField.StartsWith("89999"))
						{
							issuer = Issuer.Alabama;
							ExtraCount = byte.Parse(Conversions.ToString(issuerField[5]));
						}
						else
						{
							if (!(issuerField == StringTable.GetString(10160)))
							{
								throw new ParseException("Error parsing issuing authority from data: " + issuerField);
							}
							issuer = Issuer.WestVirginia;
							// Inserts a '9' at index 9 and moves cursorShift back by 5.
							s = s.Insert(9, "9");
							cursorShift -= 5;
						}
						ProjectData.ClearProjectError();
					}
					switch ((int)IssuerCode)
					{
					case 100930:
						issuer = Issuer.Arkansas;
						break;
					case 360010:
						issuer = Issuer.NewYork;
						break;
					case 360040:
						issuer = Issuer.NorthCarolina;
						break;
					case 360110:
						issuer = Issuer.Delaware;
						break;
					case 360180:
						issuer = Issuer.Iowa;
						break;
					case 360260:
						issuer = Issuer.Arizona;
						break;
					case 360290:
						issuer = Issuer.Oregon;
						break;
					case 360381:
						issuer = Issuer.Minnesota;
						break;
					case 360340:
						issuer = Issuer.NorthDakota;
						break;
					case 360370:
						issuer = Issuer.Indiana;
						break;
					case (int)Issuer.NewHampshire:
						// The NewHampshire code becomes Hawaii only when the text contains both
						// marker-delimited patterns.
						if (s.Contains(Conversions.ToString(Marker) + "IA" + Conversions.ToString(Marker)) && s.Contains(Conversions.ToString(Marker) + "HI"))
						{
							issuer = Issuer.Hawaii;
						}
						break;
					}
					// An override replaces IssuerCode only if a case above set one; otherwise the
					// parsed code is kept.
					if (issuer != default(Issuer))
					{
						IssuerCode = issuer;
					}
					if (IssuerCode == Issuer.Utah)
					{
						if (Marker == Subtype)
						{
							Subtype = '\r';
						}
					}
					if (IssuerCode == Issuer.Arizona)
					{
						// If either table string starts at index 18, a digit is inserted at 15
						// (Iowa: "0" at 16). This moves that string to 19 and changes the two
						// characters later read as VersionNumber.
						if (s.IndexOf(StringTable.GetString(4573)) == 18 || s.IndexOf(StringTable.GetString(4319)) == 18)
						{
							s = s.Insert(15, "7");
							cursorShift--;
						}
					}
					if (IssuerCode == Issuer.Iowa)
					{
						if (s.IndexOf(StringTable.GetString(4573)) == 18 || s.IndexOf(StringTable.GetString(4319)) == 18)
						{
							s = s.Insert(16, "0");
							cursorShift--;
						}
					}
					// Two digits at index 15; non-digits throw a FormatException that ends as a
					// ParseException.
					VersionNumber = byte.Parse(s.Substring(15, 2));
					// Version 0 is rejected and anything above 10 raises UpdateRequiredException.
					// Versions 2 to 10 read a two-digit ExtraCount at 17 and advance Cursor to 21,
					// unless a table string already starts at 17.
					switch (VersionNumber)
					{
					case 0:
						throw new InvalidFormatException("Seems to be an unknown file version (" + Conversions.ToString(VersionNumber));
					case 1:
						// Version 1 reads ExtraCount only for Vermont, and only when the four
						// characters at 17 are numeric.
						if (IssuerCode == Issuer.Vermont && Versioned.IsNumeric(s.Substring(17, 4)))
						{
							Cursor += 2;
							ExtraCount = byte.Parse(s.Substring(17, 2));
						}
						break;
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
					case 10:
						if (s.IndexOf(StringTable.GetString(4573)) == 17 || s.IndexOf(StringTable.GetString(4319)) == 17)
						{
							ExtraCount = 0;
						}
						else
						{
							Cursor += 2;
							ExtraCount = byte.Parse(s.Substring(17, 2));
						}
						break;
					default:
						throw new UpdateRequiredException(VersionNumber);
					}
					// The two characters before Cursor are either a table string, and Cursor steps
					// back onto it, or a check digit. Example: version 3 with ExtraCount "01"
					// gives Cursor 21, so characters 19 and 20 are parsed as CheckDigit.
					if (s.Length >= Cursor)
					{
						if (s.Substring(Cursor - 2, 2) == StringTable.GetString(4573) || s.Substring(Cursor - 2, 2) == StringTable.GetString(4319))
						{
							Cursor -= 2;
						}
						else
						{
							CheckDigit = byte.Parse(s.Substring(Cursor - 2, 2));
						}
					}
					// Applied last so Cursor indexes the caller's original string instead of the
					// rewritten one.
					Cursor += cursorShift;
				}
				catch (FormatException ex3)
				{
					ProjectData.SetProjectError(ex3);
					// Only FormatException is wrapped; other exceptions, such as
					// ArgumentOutOfRangeException from Substring, pass through unchanged.
					throw new ParseException("Error locating DAC/DCS: " + ex3.Message, ex3);
				}
			}
		}

		public override string ToString()
		{
			return string.Format(Defaults.Culture, StringTable.GetString(9691), Version, IssuerCode, VersionNumber, ExtraCount);
		}
	}

	internal abstract class SubfileBase
	{
		internal string Data;
		internal DlidHeader Header;
		internal Subfiles SubfileSet;
		internal string Tag;

		public Subfiles Subfiles
		{
			get
			{
				return SubfileSet;
			}
		}

		internal string Identifier
		{
			get
			{
				return Tag;
			}
		}

		/// <summary>
		/// Header and Data are assigned before ParseSubfiles runs, because the override is called
		/// from here, before any derived constructor body.
		/// </summary>
		internal SubfileBase(DlidHeader header, string s)
		{
			Header = header;
			Data = s;
			ParseSubfiles();
		}

		public abstract void ParseSubfiles();
	}

	internal class SubfileDesignator
	{
		public string Prefix;
		public ushort Offset;
		public ushort Length;

		/// <summary>
		/// A 10-character designator is a 2-character prefix, then offset and length. Example:
		/// "DL00410278" gives Prefix "DL", Offset 41, Length 278.
		/// </summary>
		internal SubfileDesignator(string s, bool binary = false)
		{
			if (s.Length != 10)
			{
				throw new ArgumentException("DL/ID Country Version should be a 10 character string, not " + s.Length.ToString(Defaults.Culture));
			}
			Prefix = Strings.Left(s, 2);
			if (binary)
			{
				// Binary mode encodes with Encoding.Default and reads UInt16 values at bytes 2 and
				// 6 in the machine's byte order. These match characters 2 and 6 only when each
				// character encodes to one byte.
				byte[] bytes = Encoding.Default.GetBytes(s);
				Offset = BitConverter.ToUInt16(bytes, 2);
				Length = BitConverter.ToUInt16(bytes, 6);
			}
			else
			{
				Offset = ushort.Parse(s.Substring(2, 4));
				Length = ushort.Parse(s.Substring(6, 4));
			}
		}

		public override string ToString()
		{
			// Numbers are written without zero padding, so the example above prints as "DL41278".
			return string.Format(Defaults.Culture, "{0}{1}{2}", Prefix, Offset, Length);
		}
	}

	internal class JurisdictionSubfile : TrackDataParser
	{
		public const int MinimumLength = 9;

		public readonly string Marker;
		public readonly byte Version;
		public readonly ushort Count;
		public readonly byte Flags;
		public readonly byte Reserved;

		/// <summary>
		/// Fields are consumed in order from the base parser's position, so the read order of
		/// Marker, Version, Count, Flags and Reserved must match the record layout.
		/// </summary>
		internal JurisdictionSubfile(string s)
			: base(s)
		{
			int length = s.Length;
			int minLength = 9;
			if (length < minLength)
			{
				throw new InvalidFormatException("AAMVA Subfile record must be at least 9 characters; unable to continue.");
			}
			Marker = EatChars(4);
			// Only records whose four-character marker starts with the table string are accepted.
			if (!Marker.StartsWith(StringTable.GetString(4319)))
			{
				throw new InvalidFormatException("Currently the Last Name truncation (ZC) subfile type is the only one supported.");
			}
			Version = EatDigit();
			Count = ConsumeUInt16();
			Flags = EatByte();
			Reserved = EatByte();
		}

		public override string ToString()
		{
			return string.Format(Defaults.Culture, "{0}{1}{2}{3}{4}", Marker, Version, Count, Flags, Reserved);
		}
	}

	internal class ReservedSubfile
	{
	}

	internal partial struct PersonName
	{
		private string prefix;
		private string lastName;
		private string middleName;
		private string firstName;
		private string suffix;
		private string rawName;

		/// <summary>
		/// Name getters return an empty string in place of null; RawName is the exception and stays
		/// null when the public constructor is used.
		/// </summary>
		public string Prefix
		{
			get
			{
				if (prefix == null)
				{
					return string.Empty;
				}
				return prefix;
			}
			set
			{
				prefix = value;
			}
		}

		public string LastName
		{
			get
			{
				if (lastName == null)
				{
					return string.Empty;
				}
				return lastName;
			}
			set
			{
				lastName = value;
			}
		}

		public string MiddleName
		{
			get
			{
				if (middleName != null)
				{
					return middleName;
				}
				return string.Empty;
			}
			set
			{
				middleName = value;
			}
		}

		public string FirstName
		{
			get
			{
				if (firstName == null)
				{
					return string.Empty;
				}
				return firstName;
			}
			set
			{
				firstName = value;
			}
		}

		public string Suffix
		{
			get
			{
				if (suffix != null)
				{
					return suffix;
				}
				return string.Empty;
			}
			set
			{
				suffix = value;
			}
		}

		public string RawName
		{
			get
			{
				return rawName;
			}
		}

		internal PersonName(string prefix, string lastName, string middleName, string firstName, string suffix)
		{
			this = default(PersonName);
			this.prefix = prefix;
			this.lastName = lastName;
			this.middleName = middleName;
			this.firstName = firstName;
			this.suffix = suffix;
		}

		/// <summary>
		/// Takes name parts in the order given by format and removes entries from the caller's list
		/// as it assigns them, so the list is changed after the call.
		/// </summary>
		private PersonName(List<string> parts, Stage format, string raw)
		{
			this = default(PersonName);
			int minParts;
			switch (format)
			{
			default:
				minParts = 1;
				break;
			case Stage.FirstLastWithAffixes:
			case Stage.FirstLast:
			case Stage.LastFirstWithAffixes:
			case Stage.LastFirst:
				minParts = 2;
				break;
			}
			if (parts.Count < minParts)
			{
				throw new ArgumentException(string.Format("Array has less then {0} entries. I think you messed something up!", minParts), "arrNameParts");
			}
			rawName = raw;
			switch (format)
			{
			default:
				throw new ArgumentException("Format recognition special case " + format.ToString() + " not implemented!", "fmt");
			case Stage.FirstLastWithAffixes:
			{
				firstName = parts[0];
				parts.RemoveAt(0);
				if (FieldChecks.IsNameAffix(parts[0], false))
				{
					suffix = parts[0];
					parts.RemoveAt(0);
				}
				else if (FieldChecks.IsNameAffix(parts[0]))
				{
					prefix = parts[0];
					parts.RemoveAt(0);
				}
				lastName = parts[0];
				parts.RemoveAt(0);
				if (parts.Count > 0)
				{
					if (FieldChecks.IsNameAffix(parts[parts.Count - 1], false))
					{
						suffix = parts[parts.Count - 1];
						parts.RemoveAt(parts.Count - 1);
					}
					else if (FieldChecks.IsNameAffix(parts[parts.Count - 1]))
					{
						prefix = parts[parts.Count - 1];
						parts.RemoveAt(parts.Count - 1);
					}
				}
				if (parts.Count > 0)
				{
					middleName = string.Join(" ", parts.ToArray());
				}
				break;
			}
			case Stage.FirstLast:
			{
				firstName = parts[0];
				parts.RemoveAt(0);
				lastName = parts[0];
				parts.RemoveAt(0);
				if (parts.Count > 0)
				{
					if (FieldChecks.IsNameAffix(parts[parts.Count - 1], false))
					{
						suffix = parts[parts.Count - 1];
						parts.RemoveAt(parts.Count - 1);
					}
					else if (FieldChecks.IsNameAffix(parts[parts.Count - 1]))
					{
						prefix = parts[parts.Count - 1];
						parts.RemoveAt(parts.Count - 1);
					}
				}
				if (parts.Count > 0)
				{
					middleName = string.Join(" ", parts.ToArray());
				}
				break;
			}
			case Stage.LastFirstWithAffixes:
			{
				lastName = parts[0];
				parts.RemoveAt(0);
				// The trailing affix is checked before the last remaining part is taken as the
				// first name; all parts between become the middle name.
				if (FieldChecks.IsNameAffix(parts[parts.Count - 1], parts.Count > 2))
				{
					suffix = parts[parts.Count - 1];
					parts.RemoveAt(parts.Count - 1);
				}
				else if (FieldChecks.IsNameAffix(parts[parts.Count - 1]))
				{
					prefix = parts[parts.Count - 1];
					parts.RemoveAt(parts.Count - 1);
				}
				firstName = parts[parts.Count - 1];
				parts.RemoveAt(parts.Count - 1);
				if (parts.Count > 0)
				{
					middleName = string.Join(" ", parts.ToArray());
				}
				break;
			}
			case Stage.LastFirst:
			{
				firstName = parts[parts.Count - 1];
				parts.RemoveAt(parts.Count - 1);
				lastName = parts[0];
				parts.RemoveAt(0);
				if (parts.Count > 0)
				{
					if (FieldChecks.IsNameAffix(parts[parts.Count - 1], false))
					{
						suffix = parts[parts.Count - 1];
						parts.RemoveAt(parts.Count - 1);
					}
				}
				if (parts.Count > 0)
				{
					middleName = string.Join(" ", parts.ToArray());
				}
				break;
			}
			case Stage.LastMiddle:
			{
				lastName = parts[0];
				parts.RemoveAt(0);
				if (parts.Count > 0)
				{
					if (FieldChecks.IsNameAffix(parts[parts.Count - 1], false))
					{
						suffix = parts[parts.Count - 1];
						parts.RemoveAt(parts.Count - 1);
					}
				}
				if (parts.Count > 0)
				{
					middleName = string.Join(" ", parts.ToArray());
				}
				break;
			}
			}
			// A last name with a space is split at the first space. For "VAN DYKE", the last name
			// becomes "VAN" and "DYKE" replaces any middle name set above.
			if (!string.IsNullOrEmpty(lastName) && lastName.IndexOf(" ") >= 0)
			{
				int space = lastName.IndexOf(" ");
				middleName = lastName.Substring(checked(space + 1));
				lastName = lastName.Substring(0, space);
			}
		}

		public override string ToString()
		{
			return string.Format("PARSED -> PREFIX: {0}, FIRST NAME: {1}, MIDDLE NAMES: {2}, SUFFIX: {3}, PRIMARY SUFFIX: {4}, GENERATIONAL SUFFIX: {5}", RawName, Prefix, LastName, MiddleName, FirstName, Suffix);
		}
	}

	internal class EmptyDlidException : DLIDLibException
	{
		internal EmptyDlidException(string sMsg = null)
			: base(sMsg)
		{
		}
	}

	internal class DlidMessageException : DLIDLibException
	{
		internal DlidMessageException(string sMsg)
			: base(sMsg)
		{
		}
	}

	internal partial class DlidIdentity : IssuerDataParser
	{
		public readonly Issuer IssuingState;
		public readonly DLIDType DlidKind;

		public readonly CodedValue SurnameCode;

		public readonly int GivenNameCode;

		public readonly byte BirthYear;
		public readonly int BirthDateCode;
		private Name name;
		private DateTime birthdate;
		private Gender gender;

		/// <summary>
		/// Birth fields stay 0 when birthdate is not after DateTime.MinValue. Otherwise BirthYear
		/// is the last two characters of the formatted year.
		/// </summary>
		internal DlidIdentity(Name name, DateTime birthdate, Gender gender, Issuer issuer, DLIDType type)
		{
			IssuingState = issuer;
			DlidKind = type;
			this.name = name;
			this.birthdate = birthdate;
			this.gender = gender;
			SurnameCode = new CodedValue(name.LastName, 4);
			GivenNameCode = CalculateGivenNameCode(name.FirstName, name.MiddleNames);
			if (DateTime.Compare(birthdate, DateTime.MinValue) > 0)
			{
				BirthYear = byte.Parse(Strings.Right(string.Format(Defaults.Culture, StringTable.GetString(17291), birthdate.Year), 2));
				BirthDateCode = CalculateBirthDateCode(birthdate, gender, issuer);
			}
			// Florida and Wisconsin use surname code, given-name code, birth year and birth-date
			// code; Florida StateID throws instead. Illinois StateID uses the surname's number and
			// appends its prefix, and other Illinois types leave _Calc unset. Any other issuer
			// throws.
			if (issuer == Issuer.Florida || issuer == Issuer.Wisconsin)
			{
				if (issuer == Issuer.Florida && type == DLIDType.StateID)
				{
					throw new EmptyDlidException("Calculated values can only be used on DL/ID and should not have another DLIDType than StateID!");
				}
				_Calc = string.Format(Defaults.Culture, "{0}{1}{2}{3}", SurnameCode.ToString(), GivenNameCode, BirthYear, BirthDateCode);
			}
			else if (issuer == Issuer.Illinois)
			{
				if (type == DLIDType.DriverLicense)
				{
					_Calc = string.Format(Defaults.Culture, "{0}{1}{2}{3}", SurnameCode.ToString(), GivenNameCode, BirthYear, BirthDateCode);
				}
				else if (type == DLIDType.StateID)
				{
					_Calc = string.Format(Defaults.Culture, "{0}{1}{2}{3}{4}", SurnameCode.Number.ToString(Defaults.Culture), GivenNameCode, BirthYear, BirthDateCode, SurnameCode.Prefix);
				}
			}
			else
			{
				throw new ArgumentException(StringTable.GetString(17570), "issuerloc");
			}
		}

		public static DlidIdentity FromDLID(DLID DLID)
		{
			return new DlidIdentity(DLID.Name, DLID.Birthdate, DLID.Gender, DLID.Issuer, DLID.DLIDType);
		}

		/// <summary>
		/// The 12-character minimum is checked before "|" characters are stripped. If the number
		/// does not start with _Calc, a second identity built from the first initial is tried,
		/// compared by its ToString(); that construction can throw the same exceptions as the
		/// constructor.
		/// </summary>
		public override bool IsConsistentWith(string IdNumber)
		{
			int length = IdNumber.Length;
			int minLength = 12;
			bool result;
			if (length >= minLength)
			{
				string compare = IdNumber.Replace("|", "").ToUpper(Defaults.Culture);
				if (StartsWithCalculation(compare, _Calc))
				{
					result = true;
				}
				else
				{
					result = StartsWithCalculation(compare,
						new DlidIdentity(ParserResources.WithFirstInitialOnly(name), birthdate, gender, IssuingState, DlidKind).ToString());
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
