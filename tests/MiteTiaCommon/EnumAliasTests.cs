using CaldaVel.MiteTia.Common;
using Xunit;

namespace MiteTia.Tests.MiteTiaCommon
{
	public class EnumAliasTests
	{
		// Data identifiers ("ContactlessChip_DG1"), image lighting names and saved settings are built
		// with ToString: a value named by an alias must still print its original member name.
		[Fact]
		public void AliasedValuesPrintTheirOriginalNames()
		{
			Assert.Equal("COM", ChipDataGroup.ConfigurationData.ToString());
			Assert.Equal("DG1", ChipDataGroup.File_DG1.ToString());
			Assert.Equal("SOD", ChipDataGroup.EF_SOD.ToString());
			Assert.Equal("Success", ChipResult.Succeeded.ToString());
			Assert.Equal("White", DocumentLighting.LightSpectrum.Visible.ToString());
			// A flags combination made from aliases prints both original member names.
			Assert.Equal("NearInfrared, White", (DocumentLighting.LightSpectrum.IR | DocumentLighting.LightSpectrum.WhiteDual).ToString());
			// Lighting prints spectrum and axis joined by '-'.
			Assert.Equal("White-X", new DocumentLighting(DocumentLighting.LightSpectrum.White, DocumentLighting.LightAxis.X).ToString());
			Assert.Equal("Back", DocumentSide.Rear.ToString());
			Assert.Equal("Barcode2D_PDF417", DocumentBarcodeType.PDF417.ToString());
			// Even an alias with an unrelated name prints the original member name.
			Assert.Equal("MachineReadableZone", ChipField.doc_element_group1_szStructureVersion.ToString());
		}
	}
}
