using System;
using System.Linq;
using CaldaVel.MiteTia.Common;
using Xunit;

namespace MiteTia.Tests.MiteTiaCommon
{
	public class ChipDataTests
	{
		/// <summary>
		/// Payload for the face record. Decoding must hand these bytes back unchanged.
		/// </summary>
		private static readonly byte[] Image = { 0x00, 0x00, 0x00, 0x0C, 0x6A, 0x50, 0x20, 0x20, 0x0D, 0x0A, 0x87, 0x0A };

		[Fact]
		public void DecodesIcaoPassportChip()
		{
			// UnDefined lets the COM data decide the standard. This specimen must come out as
			// ICAO.
			var com = new ChipData(ChipDataGroup.COM, ChipResult.Success, ChipFiles.IcaoCom(), ChipEncodingStandard.UnDefined);
			Assert.Equal(ChipEncodingStandard.ICAO, com.chipEncodingStandard);
			// 1.7 comes from the "0107" version element in IcaoCom.
			Assert.Equal(new Version(1, 7), ChipFiles.Find(com.Fields, ChipField.StructureVersion));
			// The tag list 61 75 6E in IcaoCom must map to DG1, DG2 and DG14.
			Assert.Equal(new[] { ChipDataGroup.DG1, ChipDataGroup.DG2, ChipDataGroup.DG14 }, (ChipDataGroup[])ChipFiles.Find(com.Fields, ChipField.Manifest));

			var dg1 = new ChipData(ChipDataGroup.DG1, ChipResult.Success, ChipFiles.IcaoDG1(ChipFiles.Td3Mrz), com.chipEncodingStandard);
			Assert.Equal("L898902C3", ChipFiles.Find(dg1.Fields, ChipField.DocumentNumber));
			Assert.Equal(true, ChipFiles.Find(dg1.Fields, ChipField.DocumentNumberCheckDigitValid));
			Assert.Equal(new DateTime(1974, 8, 12), ChipFiles.Find(dg1.Fields, ChipField.DateOfBirth));
			Assert.Equal(true, ChipFiles.Find(dg1.Fields, ChipField.DateOfBirthCheckDigitValid));
			Assert.Equal(new DateTime(2012, 4, 15), ChipFiles.Find(dg1.Fields, ChipField.ExpirationDate));
			Assert.Equal(true, ChipFiles.Find(dg1.Fields, ChipField.CompositeDataCheckDigitValid));
			Assert.Equal("ERIKSSON", ChipFiles.Find(dg1.Fields, ChipField.Surname));
			Assert.Equal("ANNA MARIA", ChipFiles.Find(dg1.Fields, ChipField.GivenName));

			// Index 63 of the 88-character TD3 MRZ is row two, column 19 (44 + 19), the birth-date
			// check digit, which is '2'. Writing '3' must fail both the birth-date check and the
			// composite check.
			string tampered = ChipFiles.Td3Mrz.Substring(0, 63) + "3" + ChipFiles.Td3Mrz.Substring(64);
			var bad = new ChipData(ChipDataGroup.DG1, ChipResult.Success, ChipFiles.IcaoDG1(tampered), ChipEncodingStandard.ICAO);
			Assert.Equal(false, ChipFiles.Find(bad.Fields, ChipField.DateOfBirthCheckDigitValid));
			Assert.Equal(false, ChipFiles.Find(bad.Fields, ChipField.CompositeDataCheckDigitValid));

			// DG2 face group with outer tag 0x75, width 16 and height 12. The header version,
			// gender and encoding come from the constants in FaceDataGroup.
			var dg2 = new ChipData(ChipDataGroup.DG2, ChipResult.Success, ChipFiles.FaceDataGroup(0x75, 16, 12, Image), ChipEncodingStandard.ICAO);
			Assert.Equal(new Version(1, 1), ChipFiles.Find(dg2.Fields, ChipField.HeaderVersion));
			Assert.Equal(ChipImageEncoding.Jpeg2000, ChipFiles.Find(dg2.Fields, ChipField.ImageEncoding));
			Assert.Equal((short)16, ChipFiles.Find(dg2.Fields, ChipField.ImageWidth));
			Assert.Equal(Gender.Female, ChipFiles.Find(dg2.Fields, ChipField.Gender));
			Assert.Equal(Image, ChipFiles.Find(dg2.Fields, ChipField.Image));
		}

		[Fact]
		public void DecodesEuDrivingLicenceChip()
		{
			// Passing UnDefined again: this COM, which differs from IcaoCom, must be detected as
			// EUDL.
			var com = new ChipData(ChipDataGroup.COM, ChipResult.Success, ChipFiles.EudlCom(), ChipEncodingStandard.UnDefined);
			Assert.Equal(ChipEncodingStandard.EUDL, com.chipEncodingStandard);
			Assert.Equal(new[] { ChipDataGroup.DG1, ChipDataGroup.DG6 }, (ChipDataGroup[])ChipFiles.Find(com.Fields, ChipField.Manifest));

			var dg1 = new ChipData(ChipDataGroup.DG1, ChipResult.Success, ChipFiles.EudlDG1(), com.chipEncodingStandard);
			Assert.Equal("MUSTERMANN", ChipFiles.Find(dg1.Fields, ChipField.Surname));
			Assert.Equal("ERIKA", ChipFiles.Find(dg1.Fields, ChipField.GivenName));
			// The date element 12 08 19 74 in EudlDG1 must decode as 1974-08-12.
			Assert.Equal(new DateTime(1974, 8, 12), ChipFiles.Find(dg1.Fields, ChipField.DateOfBirth));
			Assert.Equal("B072RRE2I", ChipFiles.Find(dg1.Fields, ChipField.DocumentNumber));

			// DG6 is built with the same face builder and tag 0x75, with height 24.
			var dg6 = new ChipData(ChipDataGroup.DG6, ChipResult.Success, ChipFiles.FaceDataGroup(0x75, 20, 24, Image), com.chipEncodingStandard);
			Assert.Equal((short)24, ChipFiles.Find(dg6.Fields, ChipField.ImageHeight));
		}

		[Fact]
		public void EveryAuthenticationIsListedOnceAndUnsetUntilTheReaderSetsIt()
		{
			// With no bytes, nothing is decoded, but the list of authentications is still filled.
			var data = new ChipData(ChipDataGroup.SOD, ChipResult.Success);
			Assert.Empty(data.Fields);
			Assert.Equal(ChipResult.NotAvailable, data.Authentications.Single(it => it.Type == ChipAuthentication.BAC).Result);
			data.Authentications.Single(it => it.Type == ChipAuthentication.DosPace).Result = ChipResult.Success;
			// Single on either name must find the one entry set through DosPace. This holds only
			// while DosPace and SupplementalAccessControl are the same value; a duplicate entry
			// would make Single throw.
			Assert.Equal(ChipResult.Succeeded, data.Authentications.Single(it => it.Type == ChipAuthentication.SupplementalAccessControl).Result);
		}
	}
}
