/*
 * Decodes the data groups of a driving-licence chip, with the tag numbers it accepts, into
 * ChipFieldInfo entries appended to the caller's list. Each DecodeXXX method reads tags from a
 * ChipDataReader until the reader's data runs out. Any tag it does not expect throws, so one bad
 * or unknown element aborts the whole group. DG4/DG5 go through DecodeDisplayData. DG6 to DG9 go
 * through the inherited DecodeBiometricTemplate. DG11 to DG13 only log. The identifier table in
 * GetDataGroupFromIdentifier feeds the manifest built by DecodeCOM.
 */
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Text;

namespace CaldaVel.MiteTia.Common
{
	/// <summary>
	/// Overrides the base decoder's per-group entry points. Its identifier table and tag choices
	/// differ from ChipDataDecoder_ICAO, so the two decoders cannot be swapped.
	/// </summary>
	internal class ChipDataDecoder_EUDL
		: ChipDataDecoderBase
	{
		/// <summary>
		/// Reads EF.COM-style content as a flat run of top-level tags. A null fields list is
		/// tolerated here: values are parsed and validated but not stored.
		/// </summary>
		public override void DecodeCOM(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			while (reader.RemainingLength > 0)
			{
				Int16 tag = reader.ReadTag();
				switch (tag)
				{
					// Body::Master File::EF Common::Data Group Presence::Tag List
					case 92:
						// Tag 92 is 0x5C. The list is a count byte followed by that many one-byte
						// data group identifiers, with no BER length. For example 03 61 6B 6C
						// gives [DG1, DG2, DG3].
						List<ChipDataGroup> groups = new List<ChipDataGroup>();
						int count = reader.ReadByte();
						for (int i = 0; i < count; i++)
						{
							// An identifier missing from GetDataGroupFromIdentifier throws, so one
							// unknown group rejects the whole manifest.
							groups.Add(GetDataGroupFromIdentifier(reader.ReadByte()));
						}

						if (fields != null)
						{
							fields.Add(new ChipFieldInfo(ChipField.Manifest, groups.ToArray()));
						}

						break;

					// Body::Master File::EF Security Environment  (EF.SE)::Security Environment Tags
					case 134:
						// Tag 134 is 0x86. Its content is read only to move the reader past it.
						Int16 seLength = reader.ReadTagLength();
						reader.ReadBytes(seLength);
						break;

					// Body::Master File::EF SFD/EF.OLDefaultSFD (EF.SFD)::SFD File Content Version.
					case 24321:
						// Tag 24321 is 0x5F01. The version is exactly two bytes, major then minor.
						Int16 sfdLength = reader.ReadTagLength();
						if (sfdLength != 0x02)
						{
							throw GetUnexpectedTagLengthException(0x02, sfdLength);
						}

						byte[] sfdBuffer = reader.ReadBytes(sfdLength);
						// Only major version 1 is accepted; any other first byte throws.
						if (sfdBuffer[0] != 0x01)
						{
							throw GetUnexpectedDataTagException(tag);
						}

						// Bytes 01 02 become the text "1.2", which gives Version 1.2.
						Version sfdVersion = new Version(String.Format("{0}.{1}", sfdBuffer[0], sfdBuffer[1]));
						if (fields != null)
						{
							fields.Add(new ChipFieldInfo(ChipField.StructureVersion, sfdVersion));
						}
						break;

					// Anything else, including a truncated or misaligned stream, stops decoding
					// with an exception.
					default:
						throw GetUnexpectedDataTagException(tag);
				}
			}
		}

		/// <summary>
		/// Unlike DecodeCOM, the holder fields below are added without a null check, so callers
		/// must pass a list here.
		/// </summary>
		public override void DecodeDG1(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			while (reader.RemainingLength > 0)
			{
				Int16 tag = reader.ReadTag();
				switch (tag)
				{
					// Body::Master File::EF SFD/EF.OLDefaultSFD (EF.SFD)::SFD File Content Version
					case 24321:
						Int16 sfdLength = reader.ReadTagLength();
						// Inside DG1 the 0x5F01 version tag is skipped rather than validated.
						reader.ReadBytes(sfdLength);
						break;

					// Body::Master File::EF Data::Document Holder
					// The list length is variable as related some optional main fields and their 
					// optional complementary fields (e.g. Nationality, ContentQualificationCertificate, ComponentQualificationCertificate, etc)
					case 24322:
						// Tag 24322 is 0x5F02, a container of holder and document fields. dgEnd
						// marks where its declared content stops, and the inner loop reads field
						// tags until the stream position reaches it.
						var dgLength = reader.ReadTagLength();
						long dgEnd = reader.BaseStream.Position + dgLength;

						while (reader.BaseStream.Position < dgEnd)
						{
							Int16 fieldTag = reader.ReadTag();
							Int16 length = 0;
							switch (fieldTag)
							{
								// Main Field::Holder * Nationality
								case 0x5F03:
									length = reader.ReadTagLength();
									// Nationality under 0x5F03 must be exactly three bytes. The
									// same field under 0x5F08 below is read at whatever length it
									// declares.
									if (length != 0x03)
									{
										throw GetUnexpectedTagLengthException(0x03, length);
									}

									byte[] nationalityBuffer = reader.ReadBytes(length);
									// Text fields are decoded from their raw bytes with the UTF-7
									// encoding.
									var nationality = System.Text.Encoding.UTF7.GetString(nationalityBuffer);
									fields.Add(new ChipFieldInfo(ChipField.Nationality, nationality));
									break;

								// Main Field::Holder * Surname 
								case 0x5F04:
									length = reader.ReadTagLength();
									byte[] surnameBuffer = reader.ReadBytes(length);
									var surname = System.Text.Encoding.UTF7.GetString(surnameBuffer);
									fields.Add(new ChipFieldInfo(ChipField.Surname, surname));
									break;

								// Main Field::Holder * GivenName 
								case 0x5F05:
									length = reader.ReadTagLength();
									byte[] givenNameBuffer = reader.ReadBytes(length);
									var givenName = System.Text.Encoding.UTF7.GetString(givenNameBuffer);
									fields.Add(new ChipFieldInfo(ChipField.GivenName, givenName));
									break;

								// Main Field::Holder * DateOfBirth 
								case 0x5F06:
									length = reader.ReadTagLength();
									if (length != 0x04)
									{
										throw GetUnexpectedTagLengthException(0x04, length);
									}
									byte[] dobBuffer = reader.ReadBytes(length);
									// Each byte is printed as two hex digits, so packed decimal
									// bytes read back as their digits. For example 0x12 becomes
									// "12", and the four bytes give the eight characters dd MM
									// yyyy.
									var dobString = $"{dobBuffer[0]:X02}{dobBuffer[1]:X02}{dobBuffer[2]:X02}{dobBuffer[3]:X02}";
									DateTimeFormatInfo dtinfo = (DateTimeFormatInfo)CultureInfo.InvariantCulture.DateTimeFormat.Clone();
									dtinfo.Calendar.TwoDigitYearMax = DateTime.Today.Year;
									// ParseExact throws if the digits do not form a valid date.
									// Nothing here catches that, so it ends the DG1 decode.
									fields.Add(new ChipFieldInfo(ChipField.DateOfBirth, DateTime.ParseExact(dobString, "ddMMyyyy", dtinfo)));
									break;

								// Main Field::Holder * PlaceOfBirth 
								case 0x5F07:
									length = reader.ReadTagLength();
									byte[] placeOfBirthBuffer = reader.ReadBytes(length);
									var placeOfBirth = System.Text.Encoding.UTF7.GetString(placeOfBirthBuffer);
									fields.Add(new ChipFieldInfo(ChipField.PlaceOfBirth, placeOfBirth));
									break;

								// Main Field::Holder * Nationality 
								case 0x5F08:
									length = reader.ReadTagLength();
									byte[] nbuffer = reader.ReadBytes(length);
									var nation = System.Text.Encoding.UTF7.GetString(nbuffer);
									fields.Add(new ChipFieldInfo(ChipField.Nationality, nation));
									break;

								// Main Field::Holder * Gender 
								case 0x5F09:
									length = reader.ReadTagLength();
									byte[] genderBuffer = reader.ReadBytes(length);
									var gender = System.Text.Encoding.UTF7.GetString(genderBuffer);
									fields.Add(new ChipFieldInfo(ChipField.Gender, gender));
									break;

								// Main Field::Document * CreationDate  
								case 0x5F0A:
									length = reader.ReadTagLength();
									if (length != 0x04)
									{
										throw GetUnexpectedTagLengthException(0x04, length);
									}

									byte[] doeBuffer = reader.ReadBytes(length);
									// Creation date uses the same four-byte packed dd MM yyyy
									// layout and parsing as the date of birth.
									var doeString = string.Format("{0:X02}{1:X02}{2:X02}{3:X02}", doeBuffer[0], doeBuffer[1], doeBuffer[2], doeBuffer[3]);
									DateTimeFormatInfo dtinfo1 = (DateTimeFormatInfo)CultureInfo.InvariantCulture.DateTimeFormat.Clone();
									dtinfo1.Calendar.TwoDigitYearMax = DateTime.Today.Year;
									fields.Add(new ChipFieldInfo(ChipField.CreationDateAndTime, DateTime.ParseExact(doeString, "ddMMyyyy", dtinfo1)));
									break;

								// Main Field::Document * ExpirationDate 
								case 0x5F0B:
									length = reader.ReadTagLength();
									if (length != 0x04)
									{
										throw GetUnexpectedTagLengthException(0x04, length);
									}

									byte[] aderBuffer = reader.ReadBytes(length);
									// Expiration date is laid out and parsed the same way as the
									// other two dates.
									var adrString = string.Format("{0:X02}{1:X02}{2:X02}{3:X02}", aderBuffer[0], aderBuffer[1], aderBuffer[2], aderBuffer[3]);
									DateTimeFormatInfo dtinfo2 = (DateTimeFormatInfo)CultureInfo.InvariantCulture.DateTimeFormat.Clone();
									dtinfo2.Calendar.TwoDigitYearMax = DateTime.Today.Year;
									fields.Add(new ChipFieldInfo(ChipField.ExpirationDate, DateTime.ParseExact(adrString, "ddMMyyyy", dtinfo2)));
									break;

								// Main Field::Document * IssuingAuthority 
								case 0x5F0C:
									length = reader.ReadTagLength();
									byte[] issuingAuthorityBuffer = reader.ReadBytes(length);
									var issuingAuthority = System.Text.Encoding.UTF7.GetString(issuingAuthorityBuffer);
									fields.Add(new ChipFieldInfo(ChipField.IssuingAuthority, issuingAuthority));
									break;

								// Main Field::Document * IssuingStateOrOrganization  
								case 0x5F0D:
									length = reader.ReadTagLength();
									byte[] issuingStateOrOrganizationBuffer = reader.ReadBytes(length);
									var issuingStateOrOrganization = System.Text.Encoding.UTF7.GetString(issuingStateOrOrganizationBuffer);
									break;

								// Main Field::Document * DocumentNumber 
								case 0x5F0E:
									length = reader.ReadTagLength();
									byte[] DocumentNumberBuffer = reader.ReadBytes(length);
									var documentNumber = System.Text.Encoding.UTF7.GetString(DocumentNumberBuffer);
									fields.Add(new ChipFieldInfo(ChipField.DocumentNumber, documentNumber));
									break;

								// Main Field::Document * NormalPlaceOfResidence 
								case 0x5F0F:
									length = reader.ReadTagLength();
									byte[] NormalPlaceOfResidenceBuffer = reader.ReadBytes(length);
									var NormalPlaceOfResidence = System.Text.Encoding.UTF7.GetString(NormalPlaceOfResidenceBuffer);
									fields.Add(new ChipFieldInfo(ChipField.NormalPlaceOfResidence, NormalPlaceOfResidence));
									break;

								// Main Field::Further Person Data::... * HolderComponent
								case 0x7F63:
									// HolderComponent layout as read here: a BER length, a byte
									// that must be 0x02, one ignored byte, then a one-byte count
									// of entries.
									length = reader.ReadTagLength();
									if (reader.ReadByte() != 0x02)
									{
										throw GetUnexpectedDataTagException(tag);
									}
									reader.ReadByte();
									byte furtherPersonDataCount = reader.ReadByte();
									// Each entry must start with 0x87, followed by a one-byte
									// length and that many bytes. The bytes are read and not
									// turned into fields.
									for (int i = 0; i < furtherPersonDataCount; i++)
									{
										if (reader.ReadByte() != 0x87)
										{
											throw GetUnexpectedDataTagException(tag);
										}
										byte furtherPersonDataLength = reader.ReadByte();
										var furtherPersonData = reader.ReadBytes(furtherPersonDataLength);
									}
									break;

								// An unknown field tag inside the container throws.
								default:
									throw GetUnexpectedDataTagException(tag);
							}

							dgLength -= length;
						}

						break;
					default:
						throw GetUnexpectedDataTagException(tag);
				}
			}
		}
		/// <summary>
		/// DG4 and DG5 carry displayed images and share DecodeDisplayData.
		/// </summary>
		public override void DecodeDG4(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			DecodeDisplayData(reader, ref fields);
		}
		public override void DecodeDG5(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			DecodeDisplayData(reader, ref fields);
		}

		/// <summary>
		/// DG6 through DG9 all carry biometric templates and are decoded by the inherited
		/// DecodeBiometricTemplate.
		/// </summary>
		public override void DecodeDG6(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			DecodeDG6orDG7orDG8orDG9(reader, ref fields);
		}

		public override void DecodeDG7(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			DecodeDG6orDG7orDG8orDG9(reader, ref fields);
		}

		public override void DecodeDG8(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			DecodeDG6orDG7orDG8orDG9(reader, ref fields);
		}

		public override void DecodeDG9(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			DecodeDG6orDG7orDG8orDG9(reader, ref fields);
		}

		/// <summary>
		/// DG11, DG12 and DG13 are not parsed: the reader is left unread and no fields are added.
		/// </summary>
		public override void DecodeDG11(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			Log.Debug("**** DecodeDG11 EUDL");
		}

		public override void DecodeDG12(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			Log.Debug("**** DecodeDG12 EUDL");
		}

		public override void DecodeDG13(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			Log.Debug("**** DecodeDG13 EUDL");
		}

		/// <summary>
		/// Maps a one-byte file identifier to a ChipDataGroup using this decoder's own table.
		/// Several values mean different groups in ChipDataDecoder_ICAO; for example 0x75 is DG6
		/// here but DG2 there.
		/// </summary>
		public override ChipDataGroup GetDataGroupFromIdentifier(byte identifier)
		{
			// 0x60 = 96
			// 0x61 = 97
			// 0x6B = 107
			// 0x6C = 108
			// 0x65 = 101
			// 0x67 = 103
			// 0x75 = 117
			// 0x63 = 99
			// 0x76 = 118
			// 0x69 = 105
			// 0x6A = 106
			// 0x6D = 109
			// 0x6F = 111
			// 0x71 = 113
			// 0x6E = 110
			// 0x31 = 49
			// 0x42 = 66
			// 0x77 = 119

			switch (identifier)
			{
				case 0x60:
					return ChipDataGroup.COM;
				case 0x61:
					return ChipDataGroup.DG1;
				case 0x6B:
					return ChipDataGroup.DG2;
				case 0x6C:
					return ChipDataGroup.DG3;
				case 0x65:
					return ChipDataGroup.DG4;
				case 0x67:
					return ChipDataGroup.DG5;
				case 0x75:
					return ChipDataGroup.DG6;
				case 0x63:
					return ChipDataGroup.DG7;
				case 0x76:
					return ChipDataGroup.DG8;
				case 0x69:
					return ChipDataGroup.DG9;
				case 0x6A:
					return ChipDataGroup.DG10;
				case 0x6D:
					return ChipDataGroup.DG11;
				// 0x6F maps to DG13 and 0x71 to DG12, so the identifiers do not rise in step with
				// the group numbers.
				case 0x6F:
					return ChipDataGroup.DG13;
				case 0x71:
					return ChipDataGroup.DG12;
				case 0x6E:
					return ChipDataGroup.DG14;
				case 0x31:
					return ChipDataGroup.CardAccess;
				case 0x42:
					return ChipDataGroup.CVCA;
				case 0x77:
					return ChipDataGroup.SOD;
				// Unknown identifiers throw, with the byte shown as two hex digits.
				default:
					throw new CaldaVelException("Unsupported data group identifier [{0:X2}]", identifier);
			}
		}

		private void DecodeDG4orDG5(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			DecodeDisplayData(reader, ref fields);
		}

		/// <summary>
		/// Expects one or more 0x89 containers. Each container's length must be 1, and that single
		/// byte is the image count. Each image is a 0x5F43 data block handed to
		/// DecodeDisplayedImage.
		/// </summary>
		protected void DecodeDisplayData(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			while (reader.RemainingLength > 0)
			{
				Int16 tag = reader.ReadTag();
				if (tag == 0x89)
				{
					// Displayed Image Container.
					Int16 containerLength = reader.ReadTagLength();
					if (containerLength != 0x01)
						throw GetUnexpectedTagLengthException(0x01, containerLength);

					List<ChipFieldInfo> images = new List<ChipFieldInfo>();
					byte imageCount = reader.ReadByte();
					// The loop also stops when the stream is exhausted, so a count larger than the
					// images present yields fewer images instead of a read past the end.
					for (int i = 0; i < imageCount && reader.RemainingLength > 0; i++)
					{
						// Displayed Image Template
						tag = reader.ReadTag();
						if (tag == 0x5F43)
						{
							// (Biometric) Data Block
							Int16 dataBlockLength = reader.ReadTagLength();
							byte[] dataBlockBuffer = reader.ReadBytes(dataBlockLength);

							images.Add(new ChipFieldInfo(ChipField.Image, DecodeDisplayedImage(dataBlockBuffer)));
						}
						else
						{
							// Any template tag other than 0x5F43 aborts the container.
							throw GetUnexpectedDataTagException(tag);
						}
					}

					// All images of one container go into a single Images field. Two containers
					// give two Images entries.
					fields.Add(new ChipFieldInfo(ChipField.Images, images.ToArray()));
				}
				else
				{
					throw GetUnexpectedDataTagException(tag);
				}
			}
		}

		private void DecodeDG6orDG7orDG8orDG9(ChipDataReader reader, ref List<ChipFieldInfo> fields)
		{
			DecodeBiometricTemplate(reader, ref fields);
		}

		private ChipDataDecoderBase m_Base = new ChipDataDecoderBase();
	};
}
