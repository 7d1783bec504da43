using CaldaVel.MiteTia.Common;
using Xunit;

namespace MiteTia.Tests.MiteTiaCommon
{
	public class MRZParserTests
	{
		// ICAO 9303 specimens; the birth date check digit is the character at (row, column).
		[Theory]
		[InlineData(StandardSize.ID1, "I<UTOD231458907<<<<<<<<<<<<<<<|7408122F1204159UTO<<<<<<<<<<<6|ERIKSSON<<ANNA<MARIA<<<<<<<<<<", 1, 6)]
		[InlineData(StandardSize.ID2, "I<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<|D231458907UTO7408122F1204159<<<<<<<6", 1, 19)]
		[InlineData(StandardSize.ID3, ChipFiles.Td3MrzRows, 1, 19)]
		public void ParsesValidLinesAndRejectsABadCheckDigit(StandardSize size, string lines, int row, int column)
		{
			string[] rows = lines.Split('|');
			var parser = new MRZParser(rows) { DocumentSize = size };
			Assert.True(parser.Parse());
			Assert.Equal("UTO", parser.StateCode);
			Assert.Equal("ERIKSSON", parser.PrimaryIdentifier);
			Assert.Equal("740812", parser.DateOfBirth);
			Assert.True(parser.BirthDateValid && parser.DocumentNumberValid && parser.ExpirationDateValid && parser.CompositeRowValid);

			// In every specimen the birth-date check digit is '2', so writing '3' always changes
			// it.
			rows[row] = rows[row].Substring(0, column) + "3" + rows[row].Substring(column + 1);
			var tampered = new MRZParser(rows) { DocumentSize = size };
			Assert.False(tampered.Parse());
			Assert.False(tampered.BirthDateValid);
			// Only the birth-date check and the checks that cover it fail; the document number
			// still validates.
			Assert.True(tampered.DocumentNumberValid);
		}

		[Fact]
		public void TakesTheSizeFromACodeline()
		{
			// One 90-character line, three rows of 30, is the ID1 specimen without separators.
			var parser = new MRZParser("I<UTOD231458907<<<<<<<<<<<<<<<7408122F1204159UTO<<<<<<<<<<<6ERIKSSON<<ANNA<MARIA<<<<<<<<<<");
			Assert.True(parser.Parse());
			Assert.Equal("ERIKSSON", parser.PrimaryIdentifier);
		}
	}
}
