using System;
using System.Linq;
using System.Reflection;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.Platform.Engine;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Tests.DocumentLibrary;
using Xunit;
using DocumentLighting = CaldaVel.MiteTia.Common.DocumentLighting;
using Pcr = CaldaVel.Common.Imaging.Ocr.Pcr;

namespace CaldaVel.Tests.Engine
{
	[Collection("CaldaVel.Common.SoftwareLicense")]
	public class PassportTests
	{
		/// <summary>A TD3 MRZ of the Utopia specimen passport, with check digits computed by the test (7-3-1).</summary>
		internal static string[] Td3Mrz(string documentNumber, string birth, string expiry)
		{
			string number = documentNumber + CheckDigit(documentNumber);
			string line2 = number + "UTO" + birth + CheckDigit(birth) + "F" + expiry + CheckDigit(expiry) + "ZE184226B<<<<<" + CheckDigit("ZE184226B<<<<<");
			line2 += CheckDigit(line2.Substring(0, 10) + line2.Substring(13, 7) + line2.Substring(21, 22));
			return new[] { "P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<", line2 };
		}

		/// <summary>
		/// The library's passport drawing (or another page at 10 pixels per millimetre) with the MRZ printed in its zone
		/// (monospace characters at the 2.54 mm pitch of OCR-B, lines 4.5 mm apart) instead of the drawing's plain bars.
		/// </summary>
		internal static System.Drawing.Bitmap PassportImage(string[] mrz, System.Drawing.Bitmap page = null)
		{
			System.Drawing.Bitmap bitmap = page ?? DocumentImages.Passport();
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
			using (System.Drawing.Font font = new System.Drawing.Font("DejaVu Sans Mono", 30, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel))
			{
				g.FillRectangle(new System.Drawing.SolidBrush(bitmap.GetPixel(5, 5)), 20, 640, 1210, 220);
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
				for (int line = 0; line < mrz.Length; line++)
				{
					for (int i = 0; i < mrz[line].Length; i++)
					{
						g.DrawString(mrz[line][i].ToString(), font, System.Drawing.Brushes.Black, 60 + i * 25.4f, 700 + line * 45);
					}
				}
			}
			return bitmap;
		}

		/// <summary>A TD3 data page of one's own design (photo on the right), not the library's drawing, with the MRZ printed.</summary>
		internal static System.Drawing.Bitmap OwnPassportImage(string[] mrz)
		{
			System.Drawing.Bitmap page = new System.Drawing.Bitmap(1250, 880, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			page.SetResolution(254, 254);
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(page))
			{
				g.Clear(System.Drawing.Color.FromArgb(236, 232, 214));
				g.FillRectangle(System.Drawing.Brushes.SaddleBrown, 880, 120, 320, 420);
			}
			return PassportImage(mrz, page);
		}

		internal static char CheckDigit(string text)
		{
			int[] weights = { 7, 3, 1 };
			int sum = 0;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				int value = char.IsDigit(c) ? c - '0' : char.IsLetter(c) ? c - 'A' + 10 : 0;
				sum += value * weights[i % 3];
			}
			return (char)('0' + sum % 10);
		}

		[Fact]
		public void Td3PassportIsClassifiedExtractedAndAuthenticated()
		{
			object previous = EngineTestSupport.SetLicense("Library_Full", "Feature_Authentication");
			try
			{
				EngineTestSupport.LoadLibraryBehindAccessCheck();
				using (MiteTiaEngine engine = new MiteTiaEngine())
				{
					Assert.True(engine.Start(EngineTestSupport.Settings()));
					SimulatedReader reader = new SimulatedReader(engine);
					string[] mrz = Td3Mrz("L898902C3", "740812", "341231");
					reader.Images[DocumentLighting.LightSpectrum.White] = PassportImage(mrz);
					reader.Images[DocumentLighting.LightSpectrum.NearInfrared] = PassportImage(mrz);
					reader.Images[DocumentLighting.LightSpectrum.UltravioletA] = PassportImage(mrz);
					reader.Data["MRZ"] = SimulatedReader.MrzData(mrz);

					var document = reader.Read();

					Assert.Equal(EngineTestSupport.PassportId, document.DocumentInfo.Type.DocumentId);
					var mrzField = document.Fields.Cast<CaldaVel.MiteTia.Platform.Engine.DocumentField>().Single(f => f.LibraryField.Name == "Data_MRZ");
					Assert.Equal(reader.Data["MRZ"], mrzField.Value);
					var fields = document.Fields.Cast<CaldaVel.MiteTia.Platform.Engine.DocumentField>().ToDictionary(f => f.LibraryField.Name, f => f.Value);
					Assert.Equal("L898902C3", fields["Document Number"]);
					Assert.Equal("ANNA MARIA", fields["Given Name"]);
					Assert.Equal(new DateTime(1974, 8, 12), fields["Birth Date"]);
					Assert.Equal(new DateTime(2034, 12, 31), fields["Expiration Date"]);
					Assert.Equal(4, document.Authentications.Cast<CaldaVel.MiteTia.Platform.Engine.DocumentAuthentication>().Count(a => a.LibraryAuthentication.Name == "MRZ Check Digits"));
					Assert.Equal("F", fields["Sex"]);
					Assert.Equal("ANNA MARIA ERIKSSON", fields["Full Name"]);
					Assert.Equal("Passport", fields["Document Class Name"]);
					Assert.Equal("Utopia", fields["Issuing State Name"]);
					// read without a chip: the chip's authentications are skipped, none fails
					Assert.All(document.Authentications.Cast<CaldaVel.MiteTia.Platform.Engine.DocumentAuthentication>(), a => Assert.Equal(AuthenticationResult.Passed, a.Result));
					Assert.Equal(AuthenticationResult.Passed, document.DocumentInfo.Result);
					Assert.Contains(EngineTestSupport.AuditEntries(reader.Context.Audit), entry => entry.Description == Audit.Authenticator);
				}
			}
			finally
			{
				EngineTestSupport.RestoreLicense(previous);
			}
		}

		/// <summary>
		/// The chip capture profile asks the reader for each data group of the chip once, not once a name of it (the Calrefen reader
		/// waits on all its queued requests at once, 64 at most).
		/// </summary>
		[Fact]
		public void ChipProfileAsksTheReaderForEachDataGroupOnce()
		{
			object previous = EngineTestSupport.SetLicense("Library_Full", "Feature_Authentication");
			try
			{
				EngineTestSupport.LoadLibraryBehindAccessCheck();
				using (MiteTiaEngine engine = new MiteTiaEngine())
				{
					System.Xml.XmlElement settings = EngineTestSupport.Settings();
					settings.SelectSingleNode("//dataProfiles").InnerXml += "<captureProfile><name>ContactlessChip</name></captureProfile>";
					Assert.True(engine.Start(settings));
					var asked = new System.Collections.Concurrent.ConcurrentQueue<string>();
					engine.RequestCaptures += (sender, e) => { foreach (var profile in e.DataCaptures) asked.Enqueue(profile.Name); };
					SimulatedReader reader = new SimulatedReader(engine);
					string[] mrz = Td3Mrz("L898902C3", "740812", "341231");
					reader.Images[DocumentLighting.LightSpectrum.White] = PassportImage(mrz);
					reader.Data["MRZ"] = SimulatedReader.MrzData(mrz);

					reader.Read();

					var chip = asked.Where(it => it.StartsWith("ContactlessChip_")).ToList();
					Assert.Contains("ContactlessChip_DG1", chip);
					Assert.Equal(chip.Distinct(), chip);
				}
			}
			finally
			{
				EngineTestSupport.RestoreLicense(previous);
			}
		}

		/// <summary>
		/// A passport whose document number check digit is wrong, its composite digit computed over the line as printed: one of its
		/// MRZ Check Digits fails, and the document with it.
		/// </summary>
		[Fact]
		public void PassportWithAWrongDocumentNumberCheckDigitFails()
		{
			object previous = EngineTestSupport.SetLicense("Library_Full", "Feature_Authentication");
			try
			{
				EngineTestSupport.LoadLibraryBehindAccessCheck();
				using (MiteTiaEngine engine = new MiteTiaEngine())
				{
					Assert.True(engine.Start(EngineTestSupport.Settings()));
					SimulatedReader reader = new SimulatedReader(engine);
					string[] mrz = Td3Mrz("L898902C3", "740812", "341231");
					string line2 = mrz[1].Substring(0, 9) + (mrz[1][9] == '2' ? '3' : '2') + mrz[1].Substring(10, 33);
					mrz[1] = line2 + CheckDigit(line2.Substring(0, 10) + line2.Substring(13, 7) + line2.Substring(21, 22));
					foreach (DocumentLighting.LightSpectrum light in new[] { DocumentLighting.LightSpectrum.White, DocumentLighting.LightSpectrum.NearInfrared, DocumentLighting.LightSpectrum.UltravioletA })
					{
						reader.Images[light] = PassportImage(mrz);
					}
					reader.Data["MRZ"] = SimulatedReader.MrzData(mrz);

					var document = reader.Read();

					Assert.Equal(EngineTestSupport.PassportId, document.DocumentInfo.Type.DocumentId);
					Assert.Contains(document.Authentications.Cast<CaldaVel.MiteTia.Platform.Engine.DocumentAuthentication>(), a => a.LibraryAuthentication.Name == "MRZ Check Digits" && a.Result == AuthenticationResult.Failed);
					Assert.Equal(AuthenticationResult.Failed, document.DocumentInfo.Result);
				}
			}
			finally
			{
				EngineTestSupport.RestoreLicense(previous);
			}
		}

		/// <summary>
		/// A passport on a reader that gives images only (the SnapShell camera; a TWAIN scanner of white light only): the engine
		/// looks for the MRZ in the images (through its image processors, whose bitmaps made anew have no resolution under Mono)
		/// and completes the document.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void PassportWithoutMrzDataIsProcessedFromItsImages(bool infraredAndUltraviolet)
		{
			object previous = EngineTestSupport.SetLicense("Library_Full", "Feature_Authentication");
			try
			{
				EngineTestSupport.LoadLibraryBehindAccessCheck();
				using (MiteTiaEngine engine = new MiteTiaEngine())
				{
					Assert.True(engine.Start(EngineTestSupport.Settings()));
					SimulatedReader reader = new SimulatedReader(engine);
					string[] mrz = Td3Mrz("L898902C3", "740812", "341231");
					foreach (DocumentLighting.LightSpectrum light in new[] { DocumentLighting.LightSpectrum.White, DocumentLighting.LightSpectrum.NearInfrared, DocumentLighting.LightSpectrum.UltravioletA }.Take(infraredAndUltraviolet ? 3 : 1))
					{
						reader.Images[light] = PassportImage(mrz);
					}

					Assert.Null(reader.Read().DocumentInfo.DocumentError);
				}
			}
			finally
			{
				EngineTestSupport.RestoreLicense(previous);
			}
		}

		/// <summary>Settings of a processor, by name.</summary>
		private sealed class ProcessorSettings : System.Collections.Generic.Dictionary<string, object>, CaldaVel.Common.ISettingCollection
		{
			public string Name { get { return "test"; } }
			public T Get<T>(string name) { return (T)this[name]; }
			public T Get<T>(string name, T defaultValue) { return ContainsKey(name) ? (T)this[name] : defaultValue; }
		}

		/// <summary>An object of the engine's OCR classes as the OCR engine would fill it, its fields given by name.</summary>
		private static object OcrPart(Type type, params object[] fieldsAndValues)
		{
			object part = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
			for (int i = 0; i < fieldsAndValues.Length; i += 2)
			{
				type.GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(part, fieldsAndValues[i + 1]);
			}
			return part;
		}

		/// <summary>The OCR preprocessor makes cyan text on white a dark text on a light ground, as it does red text.</summary>
		[Fact]
		public void OcrPreprocessorTurnsCyanTextDark()
		{
			Type preprocessor = typeof(MiteTiaEngine).Assembly.GetType("CaldaVel.MiteTia.Platform.Engine.OcrPreprocessor");
			Type textColor = typeof(MiteTiaEngine).Assembly.GetType("CaldaVel.MiteTia.Platform.Engine.OcrPreprocessorInfo+TextColorEnum");
			ProcessorSettings settings = new ProcessorSettings { { "textColor", Enum.Parse(textColor, "Cyan") } };
			using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(40, 20, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
			{
				image.SetResolution(300, 300);
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image))
				{
					g.Clear(System.Drawing.Color.White);
					g.FillRectangle(System.Drawing.Brushes.Cyan, 10, 5, 20, 10);
				}
				object processor = Activator.CreateInstance(preprocessor, new object[] { settings });

				var mono = (System.Drawing.Bitmap)preprocessor.GetMethod("Execute").Invoke(processor, new object[] { settings, image });

				Assert.True(mono.GetPixel(20, 10).GetBrightness() < 0.25f);
				Assert.True(mono.GetPixel(2, 2).GetBrightness() > 0.75f);
			}
		}

		/// <summary>
		/// A space the OCR engine missed (a gap wider than a character) goes after the character before the gap in the text of
		/// its line, of its paragraph and of the block, on every line of a block of several paragraphs.
		/// </summary>
		[Fact]
		public void MissingSpaceIsInsertedAtTheGapOnEveryLine()
		{
			Func<string, int[], Pcr.Line> line = (text, x) => (Pcr.Line)OcrPart(typeof(Pcr.Line), "m_Text", text, "m_Characters", text.Select((c, i) =>
				(Pcr.Character)OcrPart(typeof(Pcr.Character), "m_Value", c, "m_Rectangle", new System.Drawing.Rectangle(x[i], 0, 10, 20), "m_Confidence", 1f)).ToList());
			Func<Pcr.Line[], Pcr.Paragraph> paragraph = lines => (Pcr.Paragraph)OcrPart(typeof(Pcr.Paragraph), "m_Lines", lines.ToList(),
				"m_Text", string.Join("\u2028", lines.Select(it => it.Text)), "m_Confidence", 1f);
			object block = OcrPart(typeof(Pcr.Block), "m_Paragraphs", new[] { paragraph(new[] { line("AB", new[] { 0, 12 }), line("CD", new[] { 0, 40 }) }), paragraph(new[] { line("EF", new[] { 0, 40 }) }) }.ToList());
			Type extractor = typeof(MiteTiaEngine).Assembly.GetType("CaldaVel.MiteTia.Platform.Engine.PcrExtractor");
			object info = Activator.CreateInstance(typeof(MiteTiaEngine).Assembly.GetType("CaldaVel.MiteTia.Platform.Engine.PCRExtractorInfo"), new object[] { new ProcessorSettings { { "detectMissingSpaces", true } } });

			var text = (CaldaVel.MiteTia.Platform.Engine.DocumentRegionText)extractor.GetMethod("ParseBlock", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(System.Runtime.Serialization.FormatterServices.GetUninitializedObject(extractor), new object[] { block, info, 300f, 300f });

			Assert.Equal("AB\u2028C D\u2028E F", text.Text);
			Assert.Equal("AB\u2028C D", text.Paragraphs[0].Text);
			Assert.Equal("C D", text.Paragraphs[0].Lines[1].Text);
		}
	}
}
