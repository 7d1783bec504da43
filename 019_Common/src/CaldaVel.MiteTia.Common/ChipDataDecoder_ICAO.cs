/*
 * Decodes ICAO-style passport chip groups into ChipFieldInfo entries. DecodeCOM reads the
 * structure and Unicode versions and the data group manifest. DecodeDG1 splits the MRZ into named
 * fields and recomputes each check digit with GetIsCheckDigitValid. DG2 goes to the inherited
 * biometric template decoder, and DG5/DG7 go to this class's DecodeDisplayData. All methods
 * consume tags from a ChipDataReader until it is empty and throw on tags they do not recognise.
 */
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace CaldaVel.MiteTia.Common
{
	internal class ChipDataDecoder_ICAO
		: ChipDataDecoderBase, IChipDataDecoder
	{
		/// <summary>
		/// fields may be null here. Each value is then parsed, so bad data still throws, but
		/// nothing is stored.
		/// </summary>
		public override void DecodeCOM(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			while (reader.RemainingLength > 0)
			{
				short tag = reader.ReadTag();
				switch (tag)
				{
					// Data::LDS Version
					case 0x5F01:
						// ReadString is BinaryReader's length-prefixed ASCII read. The byte after
						// the tag serves as the length because values under 128 fit in one prefix
						// byte. "0107" becomes "01.07", which gives Version 1.7.
						string lds = reader.ReadString();
						Version ldsVersion = new Version(String.Format("{0}.{1}", lds.Substring(0, 2), lds.Substring(2)));
						if (fields != null)
							fields.Add(new ChipFieldInfo(ChipField.StructureVersion, ldsVersion));
						break;

					// Data::Unicode Version
					case 0x5F36:
						string unicode = reader.ReadString();
						// Six digits are split two, two and rest. For example "040000" gives
						// "04.00.00", which parses as Version 4.0.0. Fewer than four characters
						// makes Substring throw.
						Version unicodeVersion = new Version(String.Format("{0}.{1}.{2}", unicode.Substring(0, 2), unicode.Substring(2, 2), unicode.Substring(4)));

						if (fields != null)
							fields.Add(new ChipFieldInfo(ChipField.UnicodeVersion, unicodeVersion));
						break;

					// Body::Master File::EF Common::Data Group Presence::Tag List
					case 0x5C:
						// Same layout as the EUDL manifest, a count byte and then identifier
						// bytes, but resolved through this class's table.
						List<ChipDataGroup> groups = new List<ChipDataGroup>();
						int count = reader.ReadByte();
						for (int i = 0; i < count; i++)
						{
							groups.Add(GetDataGroupFromIdentifier(reader.ReadByte()));
						}

						if (fields != null)
							fields.Add(new ChipFieldInfo(ChipField.Manifest, groups.ToArray()));
						break;

					default:
						throw GetUnexpectedDataTagException(tag);
				}
			}
		}

		public override void DecodeDG1(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			while (reader.RemainingLength > 0)
			{
				short tag = reader.ReadTag();
				if (tag == 0x5F1F)
				{
					// MRZ ASCII String
					string mrz = reader.ReadString();
					int len = mrz.Length;
					switch (len)
					{
						case 0x58:
							// 88 = 2 * 44 (TD3)
							List<string> t1 = new List<string>();
							// The 88 characters are cut into four slices, each trimmed of '<' at
							// both ends. They are: the first 5 (type and state), the next 39
							// (name), the first 42 of line two (from index 44), and the last 2
							// (the two final check digits). Later offsets into t1[2] count from
							// the start of line two.
							t1.Add(mrz.Substring(0, 5).Trim('<'));
							t1.Add(mrz.Substring(5, 39).Trim('<'));
							t1.Add(mrz.Substring(44, 42).Trim('<'));
							t1.Add(mrz.Substring(86, 2).Trim('<'));

							// The raw MRZ is stored before any parsing, so it is kept even if
							// every later field fails.
							fields.Add(new ChipFieldInfo(ChipField.MachineReadableZone, mrz));
							// Composite input is doc number and check (44..53), birth date and
							// check (57..63), then expiry and check plus optional data and its
							// check (65..86), which is 10+7+22 = 39 characters.
							StringBuilder compositeData1 = new StringBuilder();
							compositeData1.Append(mrz.Substring(44, 10));
							compositeData1.Append(mrz.Substring(57, 7));
							compositeData1.Append(mrz.Substring(65, 22));
							string compositeDataString1 = compositeData1.ToString();
							fields.Add(new ChipFieldInfo(ChipField.CompositeData, compositeDataString1));
							// In this branch each field has its own try, so one malformed field
							// only logs a warning and the rest are still extracted.
							try
							{
								// The composite check digit is the last character of the final
								// two-character slice. A '<' there makes Convert.ToByte throw,
								// which is caught.
								byte compositeDataCheckDigit1 = Convert.ToByte(t1[3].Substring(t1[3].Length - 1, 1));
								fields.Add(new ChipFieldInfo(ChipField.CompositeDataCheckDigit, compositeDataCheckDigit1));
								bool compositeDataCheckDigitValid1 = GetIsCheckDigitValid(compositeDataString1, compositeDataCheckDigit1);
								fields.Add(new ChipFieldInfo(ChipField.CompositeDataCheckDigitValid, compositeDataCheckDigitValid1));
							}
							catch (Exception runEx)
							{
								CaldaVel.Common.Log.Warning("Failed to extract CompositeDataCheckDigit field: {0}", runEx.Message);
							}

							try
							{
								// Line-two offsets used below: number 0..8, check 9, nationality
								// 10..12, birth 13..18, check 19, sex 20, expiry 21..26, check 27,
								// optional data from 28.
								string localedob = t1[2].Substring(13, 6);
								DateTimeFormatInfo dateTimeFormat = (DateTimeFormatInfo)CultureInfo.InvariantCulture.DateTimeFormat.Clone();
								// With TwoDigitYearMax set to the current year, a yy value
								// resolves to the latest year not after it, so a birth date never
								// falls in the future.
								dateTimeFormat.Calendar.TwoDigitYearMax = DateTime.Today.Year;
								DateTime dob = DateTime.ParseExact(localedob, "yyMMdd", dateTimeFormat);
								fields.Add(new ChipFieldInfo(ChipField.DateOfBirth, dob));

								byte dobCheckDigit = Convert.ToByte(t1[2].Substring(19, 1));
								fields.Add(new ChipFieldInfo(ChipField.DateOfBirthCheckDigit, dobCheckDigit));

								bool dobCheckDigitValid = GetIsCheckDigitValid(localedob, dobCheckDigit);
								fields.Add(new ChipFieldInfo(ChipField.DateOfBirthCheckDigitValid, dobCheckDigitValid));
							}
							catch (Exception runEx)
							{
								CaldaVel.Common.Log.Warning("Failed to extract DateOfBirth field: {0}", runEx.Message);
							}

							try
							{
								string localeDocNum = t1[2].Substring(0, 9);
								// The stored number drops trailing filler, but the check digit is
								// computed over all nine characters including '<'.
								fields.Add(new ChipFieldInfo(ChipField.DocumentNumber, localeDocNum.TrimEnd('<')));
								byte docNumCheckDigit = Convert.ToByte(t1[2].Substring(9, 1), CultureInfo.InvariantCulture);
								fields.Add(new ChipFieldInfo(ChipField.DocumentNumberCheckDigit, docNumCheckDigit));
								bool docNumCheckDigitValid = GetIsCheckDigitValid(localeDocNum, docNumCheckDigit);
								fields.Add(new ChipFieldInfo(ChipField.DocumentNumberCheckDigitValid, docNumCheckDigitValid));
							}
							catch (Exception runEx)
							{
								CaldaVel.Common.Log.Warning("Failed to extract DocumentNumber field: {0}", runEx.Message);
							}

							try
							{
								string localeDocType = t1[0].Substring(0, 2).TrimEnd('<');
								fields.Add(new ChipFieldInfo(ChipField.DocumentType, localeDocType));
							}
							catch (Exception runEx)
							{
								CaldaVel.Common.Log.Warning("Failed to extract DocumentType field: {0}", runEx.Message);
							}

							try
							{
								string localeExp = t1[2].Substring(21, 6);
								DateTimeFormatInfo dateTimeFormat = (DateTimeFormatInfo)CultureInfo.InvariantCulture.DateTimeFormat.Clone();
								// Expiry uses a window that ends 80 years ahead, so two-digit
								// years just after the current year resolve forward, not back a
								// century.
								dateTimeFormat.Calendar.TwoDigitYearMax = DateTime.Now.Year + 80;
								DateTime exp = DateTime.ParseExact(localeExp, "yyMMdd", dateTimeFormat);
								fields.Add(new ChipFieldInfo(ChipField.ExpirationDate, exp));
								byte expCheckDigit = Convert.ToByte(t1[2].Substring(27, 1), CultureInfo.InvariantCulture);
								fields.Add(new ChipFieldInfo(ChipField.ExpirationDateCheckDigit, expCheckDigit));
								bool expCheckDigitValid = GetIsCheckDigitValid(localeExp, expCheckDigit);
								fields.Add(new ChipFieldInfo(ChipField.ExpirationDateCheckDigitValid, expCheckDigitValid));
							}
							catch (Exception runEx)
							{
								CaldaVel.Common.Log.Warning("Failed to extract ExpirationDate field: {0}", runEx.Message);
							}

							try
							{
								// Surname and given names are separated by "<<" in the MRZ, and
								// single '<' between words becomes a space. Without "<<" the whole
								// slice is taken as the surname.
								if (t1[1].Contains("<<"))
								{
									var name = t1[1].Split(new string[] { "<<" }, StringSplitOptions.RemoveEmptyEntries);
									String localeGivenName = name[1].Replace('<', ' ');
									String localeSurname = name[0].Replace('<', ' ');
									fields.Add(new ChipFieldInfo(ChipField.GivenName, localeGivenName));
									fields.Add(new ChipFieldInfo(ChipField.Surname, localeSurname));
								}
								else
								{
									String localeSurname = t1[1].Replace('<', ' ');
									fields.Add(new ChipFieldInfo(ChipField.Surname, localeSurname));
								}
							}
							catch (Exception runEx)
							{
								CaldaVel.Common.Log.Warning("Failed to extract Name field: {0}", runEx.Message);
							}

							try
							{
								String localeIssueState = t1[0].Substring(2);
								fields.Add(new ChipFieldInfo(ChipField.IssuingStateOrOrganization, localeIssueState));
							}
							catch (Exception runEx)
							{
								CaldaVel.Common.Log.Warning("Failed to extract IssuingState field: {0}", runEx.Message);
							}

							try
							{
								String localeNat = t1[2].Substring(10, 3).TrimEnd('<');
								fields.Add(new ChipFieldInfo(ChipField.Nationality, localeNat));
							}
							catch (Exception runEx)
							{
								CaldaVel.Common.Log.Warning("Failed to extract Nationality : field: {0}", runEx.Message);
							}

							try
							{
								// Everything after offset 28 of line two. Because the slice was
								// trimmed, an all-filler field is empty and skipped.
								String localOptionalData = t1[2].Substring(28);
								if (localOptionalData.Length > 0)
								{
									fields.Add(new ChipFieldInfo(ChipField.OptionalData, localOptionalData));
									// The optional data check digit is the first character of the
									// final two-character slice.
									byte localOptionalDataCheckDigit = Convert.ToByte(t1[3].Substring(0, 1));
									fields.Add(new ChipFieldInfo(ChipField.OptionalDataCheckDigit, localOptionalDataCheckDigit));
									bool localOptionalDataCheckDigitValid = GetIsCheckDigitValid(localOptionalData, localOptionalDataCheckDigit);
									fields.Add(new ChipFieldInfo(ChipField.OptionalDataCheckDigitValid, localOptionalDataCheckDigitValid));
								}
							}
							catch (Exception runEx)
							{
								CaldaVel.Common.Log.Warning("Failed to extract OptionalData field: {0}", runEx.Message);
							}

							try
							{
								String localSex = t1[2].Substring(20, 1);
								fields.Add(new ChipFieldInfo(ChipField.Sex, localSex));
							}
							catch (Exception runEx)
							{
								CaldaVel.Common.Log.Warning("Failed to extract Sex field: {0}", runEx.Message);
							}
							break;
						// The three-line branch has no try blocks, so any bad digit or date throws
						// out of DecodeDG1 after the earlier fields have already been added.
						case 0x5A:
							// 90 = 3 * 30 (TD1)
							fields.Add(new ChipFieldInfo(ChipField.MachineReadableZone, mrz));

							// document type (2, document code)
							string docType = mrz.Substring(0, 2).TrimEnd('<');
							fields.Add(new ChipFieldInfo(ChipField.DocumentType, docType));
							// issuing state or organization (3)
							string issueState = mrz.Substring(2, 3);
							fields.Add(new ChipFieldInfo(ChipField.IssuingStateOrOrganization, issueState));
							// document number (9, 1)
							string docNumber = mrz.Substring(5, 9);
							fields.Add(new ChipFieldInfo(ChipField.DocumentNumber, docNumber.TrimEnd('<')));
							Byte docNumberCheck = Convert.ToByte(mrz.Substring(14, 1));
							fields.Add(new ChipFieldInfo(ChipField.DocumentNumberCheckDigit, docNumberCheck));
							bool docNumberCheckValid = GetIsCheckDigitValid(docNumber, docNumberCheck);
							fields.Add(new ChipFieldInfo(ChipField.DocumentNumberCheckDigitValid, docNumberCheckValid));
							// optional data (15)
							string optionalData1 = mrz.Substring(15, 15).TrimEnd('<');
							fields.Add(new ChipFieldInfo(ChipField.OptionalData, optionalData1));
							// local DOB (6, 1)
							string localDob = mrz.Substring(30, 6);
							DateTimeFormatInfo dateFormat0 = (DateTimeFormatInfo)CultureInfo.InvariantCulture.DateTimeFormat.Clone();
							dateFormat0.Calendar.TwoDigitYearMax = DateTime.Today.Year;
							DateTime dob0 = DateTime.ParseExact(localDob, "yyMMdd", dateFormat0);
							fields.Add(new ChipFieldInfo(ChipField.DateOfBirth, dob0));
							byte dobCheck0 = Convert.ToByte(mrz.Substring(36, 1));
							fields.Add(new ChipFieldInfo(ChipField.DateOfBirthCheckDigit, dobCheck0));
							bool dobCheckDigitValid0 = GetIsCheckDigitValid(localDob, dobCheck0);
							fields.Add(new ChipFieldInfo(ChipField.DateOfBirthCheckDigitValid, dobCheckDigitValid0));
							// sex (1)
							string sex = mrz.Substring(37, 1);
							fields.Add(new ChipFieldInfo(ChipField.Sex, sex));
							// local expiration date (6, 1)
							string localDoe = mrz.Substring(38, 6);
							DateTimeFormatInfo dateFormat1 = (DateTimeFormatInfo)CultureInfo.InvariantCulture.DateTimeFormat.Clone();
							dateFormat1.Calendar.TwoDigitYearMax = DateTime.Now.Year + 80;
							DateTime doe = DateTime.ParseExact(localDoe, "yyMMdd", dateFormat1);
							fields.Add(new ChipFieldInfo(ChipField.ExpirationDate, doe));
							byte expCheck = Convert.ToByte(mrz.Substring(44, 1));
							fields.Add(new ChipFieldInfo(ChipField.ExpirationDateCheckDigit, expCheck));
							bool expCheckDigitValid1 = GetIsCheckDigitValid(localDoe, expCheck);
							fields.Add(new ChipFieldInfo(ChipField.ExpirationDateCheckDigitValid, expCheckDigitValid1));
							// nationality (3)
							string nationality = mrz.Substring(45, 3).TrimEnd('<');
							fields.Add(new ChipFieldInfo(ChipField.Nationality, nationality));
							// optional data (11)
							string optionalData2 = mrz.Substring(48, 11).TrimEnd('<');
							fields.Add(new ChipFieldInfo(ChipField.OptionalData2, optionalData2));
							// composite data check (1)
							StringBuilder compositeData = new StringBuilder();
							compositeData.Append(mrz.Substring(5, 25));
							compositeData.Append(mrz.Substring(30, 7));
							compositeData.Append(mrz.Substring(38, 7));
							compositeData.Append(mrz.Substring(48, 11));
							string compositeDataString = compositeData.ToString();
							fields.Add(new ChipFieldInfo(ChipField.CompositeData, compositeDataString));
							byte compositeDataCheckDigit = Convert.ToByte(mrz.Substring(59, 1));
							fields.Add(new ChipFieldInfo(ChipField.CompositeDataCheckDigit, compositeDataCheckDigit));
							bool compositeDataCheckDigitvalid2 = GetIsCheckDigitValid(compositeDataString, compositeDataCheckDigit);
							fields.Add(new ChipFieldInfo(ChipField.CompositeDataCheckDigitValid, compositeDataCheckDigitvalid2));
							// names
							string[] names = mrz.Substring(60).Split(new string[] { "<<" }, StringSplitOptions.RemoveEmptyEntries);
							string surname = names[0].Replace('<', ' ');
							fields.Add(new ChipFieldInfo(ChipField.Surname, surname));
							if (names.Length > 1)
							{
								string givenName = names[1].Replace('<', ' ');
								fields.Add(new ChipFieldInfo(ChipField.GivenName, givenName));
							}
							break;
						default:
							// Any other MRZ length is rejected outright.
							throw new InvalidDataException(String.Format("Invalid machine readable zone length (length={0})", mrz.Length));
					}
				}
				else
				{
					throw GetUnexpectedDataTagException(tag);
				}

			}
		}

		/// <summary>
		/// DG2 is read with the inherited biometric template decoder.
		/// </summary>
		public override void DecodeDG2(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			DecodeBiometricTemplate(reader, ref fields);
		}
		/// <summary>
		/// DG5 and DG7 both hold displayed images and share this class's DecodeDisplayData.
		/// </summary>
		public override void DecodeDG5(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			DecodeDisplayData(reader, ref fields);
		}
		public override void DecodeDG7(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			DecodeDisplayData(reader, ref fields);
		}

		/// <summary>
		/// Like the EUDL version, but the container tag is 0x02 and both 0x5F40 and 0x5F43
		/// templates are accepted. The container length must again be 1, that byte being the image
		/// count.
		/// </summary>
		protected void DecodeDisplayData(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			while (reader.RemainingLength > 0)
			{
				Int16 tag = reader.ReadTag();
				if (tag == 0x02)
				{
					// Displayed Image Container.
					Int16 containerLength = reader.ReadTagLength();
					if (containerLength != 0x01)
						throw GetUnexpectedTagLengthException(0x01, containerLength);

					List<ChipFieldInfo> images = new List<ChipFieldInfo>();
					byte imageCount = reader.ReadByte();
					// There is no end-of-data guard here: a count larger than the images present
					// runs the reader past the end and throws.
					for (int i = 0; i < imageCount; i++)
					{
						// Displayed Image Template
						tag = reader.ReadTag();
						if (tag == 0x5F40 || tag == 0x5F43)
						{
							// (Biometric) Data Block
							Int16 dataBlockLength = reader.ReadTagLength();
							byte[] dataBlockBuffer = reader.ReadBytes(dataBlockLength);
							images.Add(new ChipFieldInfo(ChipField.Image, DecodeDisplayedImage(dataBlockBuffer)));
						}
						else
						{
							throw GetUnexpectedDataTagException(tag);
						}
					}
					fields.Add(new ChipFieldInfo(ChipField.Images, images.ToArray()));
				}
				else
				{
					throw GetUnexpectedDataTagException(tag);
				}
			}
		}

		/// <summary>
		/// ICAO-side identifier table, from COM and DG1 through DG16 plus CardAccess, CVCA and SOD.
		/// Values outside it throw.
		/// </summary>
		public override ChipDataGroup GetDataGroupFromIdentifier(byte identifier)
		{
			// 0x60 = 96
			// 0x61 = 97
			// 0x75 = 117
			// 0x63 = 99
			// 0x76 = 118
			// 0x65 = 101
			// 0x66 = 102
			// 0x67 = 103
			// 0x68 = 104
			// 0x69 = 105
			// 0x6A = 106
			// 0x6B = 107
			// 0x6C = 108
			// 0x6D = 109
			// 0x6E = 110
			// 0x6F = 111
			// 0x70 = 112
			// 0x31 = 49
			// 0x42 = 66
			// 0x77 = 119

			switch (identifier)
			{
				case 0x60:
					return ChipDataGroup.COM;
				case 0x61:
					return ChipDataGroup.DG1;
				case 0x75:
					return ChipDataGroup.DG2;
				case 0x63:
					return ChipDataGroup.DG3;
				case 0x76:
					return ChipDataGroup.DG4;
				case 0x65:
					return ChipDataGroup.DG5;
				case 0x66:
					return ChipDataGroup.DG6;
				case 0x67:
					return ChipDataGroup.DG7;
				case 0x68:
					return ChipDataGroup.DG8;
				case 0x69:
					return ChipDataGroup.DG9;
				case 0x6A:
					return ChipDataGroup.DG10;
				case 0x6B:
					return ChipDataGroup.DG11;
				case 0x6C:
					return ChipDataGroup.DG12;
				case 0x6D:
					return ChipDataGroup.DG13;
				case 0x6E:
					return ChipDataGroup.DG14;
				case 0x6F:
					return ChipDataGroup.DG15;
				case 0x70:
					return ChipDataGroup.DG16;
				case 0x31:
					return ChipDataGroup.CardAccess;
				case 0x42:
					return ChipDataGroup.CVCA;
				case 0x77:
					return ChipDataGroup.SOD;
				default:
					throw new CaldaVelException("Unsupported data group identifier [{0:X2}]", identifier);
			}
		}

		private ChipDataDecoderBase m_Base = new ChipDataDecoderBase();
	};
}
