using System;
using System.Drawing;
using CaldaVel.MiteTia.Platform.Engine;
using CaldaVel.Tests.DocumentLibrary;
using Xunit;
using DocumentLighting = CaldaVel.MiteTia.Common.DocumentLighting;

namespace CaldaVel.Tests.Engine
{
	/// <summary>
	/// Shares the licence collection because Read replaces the process-wide licence.
	/// </summary>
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
			Assert.Equal(LibraryTestSupport.IdentityCardId, Read(DocumentImages.IdentityCard));
		}

		/// <summary>
		/// A TD1 card of another design than the library's drawing (lilac with a round seal, without its header band, photo and data lines): as for the
		/// passports, its MRZ, not its likeness to the drawing, makes it the identity card.
		/// </summary>
		[Fact]
		public void Td1CardOfAnotherDesignIsClassifiedByItsMrz()
		{
			Assert.Equal(LibraryTestSupport.IdentityCardId, Read(() =>
			{
				// 254 dpi is 10 pixels per millimetre, so 860 x 540 pixels is 86 x 54 mm, the TD1
				// card size.
				Bitmap card = new Bitmap(860, 540, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
				card.SetResolution(254, 254);
				using (Graphics g = Graphics.FromImage(card))
				{
					g.Clear(Color.FromArgb(226, 218, 236));
					g.FillEllipse(new SolidBrush(Color.FromArgb(150, 110, 180)), 330, 60, 200, 200);
				}
				return card;
			}));
		}

		private static Guid Read(Func<Bitmap> draw)
		{
			object previous = EngineTestSupport.SetLicense("Library_Full", "Feature_Authentication");
			try
			{
				EngineTestSupport.LoadLibraryBehindAccessCheck();
				using (MiteTiaEngine engine = new MiteTiaEngine())
				{
					Assert.True(engine.Start(EngineTestSupport.Settings()));
					SimulatedReader reader = new SimulatedReader(engine);
					// Document code, state, a 9-character number with its check digit, then filler
					// to 30 characters.
					string line1 = "I<UTOD23145890" + PassportTests.CheckDigit("D23145890") + "<<<<<<<<<<<<<<<";
					string line2 = "740812" + PassportTests.CheckDigit("740812") + "F341231" + PassportTests.CheckDigit("341231") + "UTO<<<<<<<<<<<";
					string[] mrz = { line1, line2 + PassportTests.CheckDigit(line1.Substring(5) + line2.Substring(0, 7) + line2.Substring(8, 7) + line2.Substring(18)), "ERIKSSON<<ANNA<MARIA<<<<<<<<<<" };
					foreach (DocumentLighting.LightSpectrum light in new[] { DocumentLighting.LightSpectrum.White, DocumentLighting.LightSpectrum.NearInfrared })
					{
						// A new bitmap for each light, because the MRZ is drawn into it and the
						// reader keeps it.
						Bitmap card = draw();
						using (Graphics g = Graphics.FromImage(card))
						using (Font font = new Font("DejaVu Sans Mono", 30, FontStyle.Bold, GraphicsUnit.Pixel))
						{
							// Paints over the lower band in the card's own colour at (5, 300) so
							// nothing of the design lies under the printed MRZ.
							g.FillRectangle(new SolidBrush(card.GetPixel(5, 300)), 20, 320, 820, 210);
							for (int line = 0; line < 3; line++)
							{
								for (int i = 0; i < 30; i++)
								{
									// A pitch of 25.4 pixels is 2.54 mm. Thirty characters from x
									// = 50 end near 812, inside the 820-pixel fill. Lines are 45
									// pixels (4.5 mm) apart.
									g.DrawString(mrz[line][i].ToString(), font, Brushes.Black, 50 + i * 25.4f, 360 + line * 45);
								}
							}
						}
						reader.Images[light] = card;
					}
					reader.Data["MRZ"] = SimulatedReader.MrzData(mrz);

					return reader.Read().DocumentInfo.Type.DocumentId;
				}
			}
			finally
			{
				EngineTestSupport.RestoreLicense(previous);
			}
		}
	}
}
