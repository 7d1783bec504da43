using System;
using System.Drawing;
using CaldaVel.MiteTia.Platform.Engine;
using CaldaVel.Tests.DocumentLibrary;
using Xunit;
using DocumentLighting = CaldaVel.MiteTia.Common.DocumentLighting;

namespace CaldaVel.Tests.Engine
{
	[Collection("CaldaVel.Common.SoftwareLicense")]
	public class IdentityCardTests
	{
		/// <summary>
		/// The library's TD1 card drawing with the ICAO specimen's MRZ (document code "I&lt;") printed in its zone and given by the
		/// reader: its MRZ makes it the identity card, not the licence of the same size.
		/// </summary>
		[Fact]
		public void Td1CardIsClassifiedByItsMrzAsTheIdentityCard()
		{
			object previous = EngineTestSupport.SetLicense("Library_Full", "Feature_Authentication");
			try
			{
				EngineTestSupport.LoadLibraryBehindAccessCheck();
				using (MiteTiaEngine engine = new MiteTiaEngine())
				{
					Assert.True(engine.Start(EngineTestSupport.Settings()));
					SimulatedReader reader = new SimulatedReader(engine);
					string line1 = "I<UTOD23145890" + PassportTests.CheckDigit("D23145890") + "<<<<<<<<<<<<<<<";
					string line2 = "740812" + PassportTests.CheckDigit("740812") + "F341231" + PassportTests.CheckDigit("341231") + "UTO<<<<<<<<<<<";
					string[] mrz = { line1, line2 + PassportTests.CheckDigit(line1.Substring(5) + line2.Substring(0, 7) + line2.Substring(8, 7) + line2.Substring(18)), "ERIKSSON<<ANNA<MARIA<<<<<<<<<<" };
					foreach (DocumentLighting.LightSpectrum light in new[] { DocumentLighting.LightSpectrum.White, DocumentLighting.LightSpectrum.NearInfrared })
					{
						Bitmap card = DocumentImages.IdentityCard();
						using (Graphics g = Graphics.FromImage(card))
						using (Font font = new Font("DejaVu Sans Mono", 30, FontStyle.Bold, GraphicsUnit.Pixel))
						{
							g.FillRectangle(new SolidBrush(card.GetPixel(5, 300)), 20, 320, 820, 210);
							for (int line = 0; line < 3; line++)
							{
								for (int i = 0; i < 30; i++)
								{
									g.DrawString(mrz[line][i].ToString(), font, Brushes.Black, 50 + i * 25.4f, 360 + line * 45);
								}
							}
						}
						reader.Images[light] = card;
					}
					reader.Data["MRZ"] = SimulatedReader.MrzData(mrz);

					Assert.Equal(LibraryTestSupport.IdentityCardId, reader.Read().DocumentInfo.Type.DocumentId);
				}
			}
			finally
			{
				EngineTestSupport.RestoreLicense(previous);
			}
		}
	}
}
