using System;
using System.Text;
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.Immigration;
using MelmeVel.DLIDLib.Licensing;
using MelmeVel.DLIDLib.Military;
using MelmeVel.DLIDLib.TravelDocuments;
using MelmeVel.DLIDLib.UnitNormalization;
using Xunit;
using static MiteTia.Tests.Dlid.DlidTestSupport;

namespace MiteTia.Tests.Dlid
{
	/// <summary>
	/// 011: reading AAMVA barcodes, magnetic stripes, machine readable zones and military barcodes.
	/// </summary>
	public class ParsingTests
	{
		[Fact]
		public void Version8Barcode_GivesHolderDetails()
		{
			// Version 8 element dates read MMDDCCYY: DBB 06201990 is 20 June 1990.
			DLID_PDF dlid = ParseBarcode(Version8Licence());

			Assert.IsType<DLID_PDF8>(dlid);
			Assert.Equal(Issuer.California, dlid.Issuer);
			Assert.Equal("D1234567", dlid.IdNumber);
			Assert.Equal(("JOHN", "QUINCY", "SMITH"), (dlid.Name.FirstName, dlid.Name.MiddleNames, dlid.Name.LastName));
			// DAK is stored as "933010000  ", and the trailing spaces must not reach ZipCode.
			Assert.Equal(("123 MAIN STREET", "BAKERSFIELD", "CA", "933010000", "USA"), (dlid.Address.Address1, dlid.Address.City, dlid.Address.State, dlid.Address.ZipCode, dlid.Address.Country));
			Assert.Equal(new DateTime(1990, 6, 20), dlid.Birthdate);
			Assert.Equal(new DateTime(2028, 6, 20), dlid.ExpirationDate);
			Assert.Equal(new DateTime(2020, 1, 15), dlid.IssueDate);
			// DBC 1 reads as male.
			Assert.Equal(Gender.Male, dlid.Gender);
			Assert.Equal(EyeColor.Blue, dlid.EyeColor);
			Assert.Equal(HairColor.Brown, dlid.HairColor);
			// DAU "070 IN" gives 70 inches.
			Assert.Equal(70, dlid.Height.Inches);
			Assert.Equal(180, dlid.Weight.Lbs);
			Assert.Equal(DLIDType.License, dlid.DLIDType);
			// This cast needs the version 8 type to derive from DLID_PDF4. DDA F gives full
			// compliance.
			Assert.Equal(ComplianceType.FullyCompliant, ((DLID_PDF4)dlid).ComplianceType);
		}

		[Fact]
		public void Version1Barcode_GivesHolderDetails()
		{
			// Version 1 has no jurisdiction version in the header and writes dates as CCYYMMDD.
			// The whole name sits in one DAA element as last,first,middle.
			string data = Barcode("AAMVA", "636014", 1, null, ("DL", new[]
			{
				"DAQD7654321", "DAASMITH,JANE,ANN", "DAG1 ELM ST", "DAISACRAMENTO", "DAJCA", "DAK95814", "DARC",
				"DBB19850704", "DBA20270704", "DBD20190101", "DBC2", "DAU507", "DAW130", "DAYGRN",
			}));

			DLID_PDF dlid = ParseBarcode(data);

			Assert.IsType<DLID_PDF1>(dlid);
			Assert.Equal("D7654321", dlid.IdNumber);
			Assert.Equal(("JANE", "ANN", "SMITH"), (dlid.Name.FirstName, dlid.Name.MiddleNames, dlid.Name.LastName));
			Assert.Equal(("1 ELM ST", "SACRAMENTO", "CA", "95814"), (dlid.Address.Address1, dlid.Address.City, dlid.Address.State, dlid.Address.ZipCode));
			Assert.Equal(new DateTime(1985, 7, 4), dlid.Birthdate);
			Assert.Equal(new DateTime(2027, 7, 4), dlid.ExpirationDate);
			Assert.Equal(Gender.Female, dlid.Gender);
			Assert.Equal(EyeColor.Green, dlid.EyeColor);
			// DAU 507 reads as 5 ft 7 in: 5 × 12 + 7 = 67.
			Assert.Equal(67, dlid.Height.Inches);
			Assert.Equal(130, dlid.Weight.Lbs);
			// The version 1 class comes from DAR.
			Assert.Equal("C", dlid.JurisdictionVehicleClass.Codes);
		}

		[Fact]
		public void Barcode_WithoutDataSubfile_IsRefused()
		{
			// Only the jurisdiction subfile is present, so there is no DL subfile to read.
			string data = Barcode("ANSI ", "636014", 8, 1, ("ZC", new[] { "ZCAGRN" }));

			Assert.Throws<ParseException>(() => ParseBarcode(data));
		}

		[Fact]
		public void MagneticStripe_GivesHolderDetails()
		{
			// Track 1 holds the state, the city, the name as last$first$middle and the address,
			// each ended by ^.
			string track1 = "%CABAKERSFIELD^SMITH$JOHN$Q^123 MAIN ST^?";
			// California writes the licence letter as two digits (D = 04).
			string track2 = ";636014041234567=280619900620?";
			// Track 3 is fixed width: ZIP 11, class 2, then 14 blanks, sex, height, weight, hair,
			// eyes, and 37 blanks. Height 510 is 5 ft 10 in = 70 inches.
			string track3 = "%10" + "93301      " + "C " + new string(' ', 10) + "    " + "1" + "510" + "180" + "BRO" + "BLU" + new string(' ', 10 + 16 + 6 + 5) + "?";

			DLID_Mag dlid = ParseMagStripe(track1 + track2 + track3);

			// The three tracks are passed as one string.
			Assert.Equal(Tracks.AllThreeTracks, dlid.TracksRead);
			Assert.Equal(Issuer.California, dlid.Issuer);
			Assert.Equal("D1234567", dlid.IdNumber);
			Assert.Equal(("JOHN", "Q", "SMITH"), (dlid.Name.FirstName, dlid.Name.MiddleNames, dlid.Name.LastName));
			Assert.Equal(("123 MAIN ST", "BAKERSFIELD", "CA", "93301"), (dlid.Address.Address1, dlid.Address.City, dlid.Address.State, dlid.Address.ZipCode));
			Assert.Equal(new DateTime(1990, 6, 20), dlid.Birthdate);
			// Track 2 holds the expiration month; California licences expire on the birthday.
			Assert.Equal(new DateTime(2028, 6, 20), dlid.ExpirationDate);
			Assert.Equal(Gender.Male, dlid.Gender);
			Assert.Equal(EyeColor.Blue, dlid.EyeColor);
			Assert.Equal(HairColor.Brown, dlid.HairColor);
			Assert.Equal(70, dlid.Height.Inches);
			Assert.Equal(180, dlid.Weight.Lbs);
			Assert.Equal(DLIDType.License, dlid.DLIDType);
		}

		[Fact]
		public void MagneticStripe_WithoutTrack2_IsRefused()
		{
			// Track 1 alone is refused, so track 2 is required.
			Assert.Throws<InvalidFormatException>(() => ParseMagStripe("%CABAKERSFIELD^SMITH$JOHN$Q^123 MAIN ST^?"));
		}

		[Fact]
		public void Td1Mrz_GivesHolderDetails()
		{
			// Each TD1 line is 30 characters. The nine characters after the issuer are the
			// document number, followed by its check digit.
			TravelDocument document = ParseMrz("I<UTOD231458907<<<<<<<<<<<<<<<", "7408122F1204159UTO<<<<<<<<<<<6", "ERIKSSON<<ANNA<MARIA<<<<<<<<<<");

			var td1 = Assert.IsType<TravelDocument_TD1>(document);
			Assert.Equal("UTO", td1.Issuer);
			Assert.Equal("D23145890", td1.IdNumber);
			Assert.Equal(("ANNA", "MARIA", "ERIKSSON"), (td1.Name.FirstName, td1.Name.MiddleNames, td1.Name.LastName));
			// Years are two digits here: 74 gives 1974 and 12 gives 2012.
			Assert.Equal(new DateTime(1974, 8, 12), td1.Birthdate);
			Assert.Equal(new DateTime(2012, 4, 15), td1.ExpirationDate);
			Assert.Equal(Gender.Female, td1.Gender);
			Assert.Equal("UTO", td1.Nationality);
			Assert.False(td1.ChecksumInvalid);
		}

		[Fact]
		public void Td3Mrz_GivesHolderDetails()
		{
			// A TD3 zone has two lines of 44 characters.
			TravelDocument document = ParseMrz("P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<", "L898902C36UTO7408122F1204159ZE184226B<<<<<10");

			var passport = Assert.IsType<TravelDocument_MRP>(document);
			Assert.Equal(TravelDocumentType.Passport, passport.DocumentType);
			Assert.Equal("L898902C3", passport.IdNumber);
			Assert.Equal(("ANNA", "MARIA", "ERIKSSON"), (passport.Name.FirstName, passport.Name.MiddleNames, passport.Name.LastName));
			Assert.Equal(new DateTime(1974, 8, 12), passport.Birthdate);
			Assert.Equal(new DateTime(2012, 4, 15), passport.ExpirationDate);
			Assert.Equal("ZE184226B", passport.Personal);
			Assert.False(passport.ChecksumInvalid);
		}

		[Fact]
		public void Mrz_WithWrongCheckDigit_IsReported()
		{
			// This is the zone above with the document number's check digit changed from 6 to 7.
			// The document is still returned, and the mismatch shows in ChecksumInvalid rather
			// than as an exception.
			TravelDocument document = ParseMrz("P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<", "L898902C37UTO7408122F1204159ZE184226B<<<<<10");

			Assert.True(document.ChecksumInvalid);
		}

		[Fact]
		public void EmploymentAuthorizationMrz_GivesHolderDetails()
		{
			EAD_MRZ card = ParseEad("I<USA0123456784SRC0123456789<<", "8501156F3001019MEX<<<<<<<<<<<0", "GARCIA<<MARIA<ELENA<<<<<<<<<<<");

			Assert.Equal("012345678", card.IdNumber);
			Assert.Equal(("MARIA", "ELENA", "GARCIA"), (card.Name.FirstName, card.Name.MiddleNames, card.Name.LastName));
			Assert.Equal(new DateTime(1985, 1, 15), card.Birthdate);
			Assert.False(card.ChecksumInvalid);
		}

		[Fact]
		public void TeslinBarcode_GivesHolderDetails()
		{
			// Fields are fixed width, and the name is padded to 27 characters. Height 510 gives 70
			// inches, and the trailing spaces of branch and rank are dropped on reading.
			string fields = "SMITH JOHN Q".PadRight(27) + "123456789" + "20" + "00" + "510" + "180" + "BRO" + "BLU"
				+ "20JUN1990" + "DD2   " + "15JAN2020" + "15JAN2028" + "A" + "B" + "ACTIVE" + "ARMY " + "SGT   "
				+ "YYYYY" + "01JAN2021" + "NONE     "
				+ "A  " + "O+ ";
			// Header: card type, version, record count, flags (bit 0: the sponsor's own card), length of the fields (a byte).
			string header = "IDUS" + "1" + "01" + "1" + Encoding.GetEncoding(1252).GetString(new[] { (byte)fields.Length });

			// The fields here are 133 characters, above 127. The length byte therefore needs an
			// encoding that maps every byte to one character, and the length must stay below 256
			// to fit in it.
			MilitaryID_Teslin card = ParseTeslin(header + fields);

			var us = Assert.IsType<MilitaryID_TeslinUS1>(card);
			Assert.Equal(("JOHN", "Q", "SMITH"), (us.Name.FirstName, us.Name.MiddleNames, us.Name.LastName));
			Assert.Equal("123456789", us.IdNumber);
			Assert.Equal(new DateTime(1990, 6, 20), us.Birthdate);
			Assert.Equal(new DateTime(2028, 1, 15), us.ExpirationDate);
			Assert.Equal(70, us.Height.Inches);
			Assert.Equal(180, us.Weight.Lbs);
			Assert.Equal(("ARMY", "SGT"), (us.Branch, us.Rank));
			Assert.Equal(new DateTime(2021, 1, 1), us.CHAMPUSEffectiveDate);
			// NONE in the CHAMPUS expiration gives no date.
			Assert.Null(us.CHAMPUSExpirationDate);
			Assert.True(us.IsSponsor);
			Assert.Equal("O+", us.BloodType);
		}

		[Fact]
		public void Parse_WithoutLicence_IsRefused()
		{
			// This holds only while no licence is installed. LicenseValidation sets a flag of
			// Validator, not this licence.
			Assert.False(Parser.License.IsLicensed);
			Assert.Throws<LicensingException>(() => Parser.Parse(Version8Licence()));
		}
	}
}
