using System;
using System.Linq;
using CaldaVel.MiteTia.DocumentAudit;
using CaldaVel.MiteTia.Platform.Engine;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Tests.DocumentLibrary;
using Xunit;
using DocumentLighting = CaldaVel.MiteTia.Common.DocumentLighting;

namespace CaldaVel.Tests.Engine
{
	[Collection("Engine")]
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
					reader.Images[DocumentLighting.LightSpectrum.White] = DocumentImages.Passport();
					reader.Images[DocumentLighting.LightSpectrum.NearInfrared] = DocumentImages.Passport();
					reader.Images[DocumentLighting.LightSpectrum.UltravioletA] = DocumentImages.Passport();
					reader.Data["MRZ"] = SimulatedReader.MrzData(Td3Mrz("L898902C3", "740812", "341231"));

					var document = reader.Read();

					Assert.Equal(EngineTestSupport.PassportId, document.DocumentInfo.Type.DocumentId);
					Assert.Equal("ERIKSSON", document.Fields.Cast<CaldaVel.MiteTia.Platform.Engine.DocumentField>().Single(f => f.LibraryField.Name == "Surname").Value);
					Assert.Equal(new DateTime(2034, 12, 31), document.Fields.Cast<CaldaVel.MiteTia.Platform.Engine.DocumentField>().Single(f => f.LibraryField.Name == "Expiration Date").Value);
					var checkDigits = document.Authentications.Cast<CaldaVel.MiteTia.Platform.Engine.DocumentAuthentication>().Single(a => a.LibraryAuthentication.Name == "MRZ Check Digits");
					Assert.Equal(AuthenticationResult.Passed, checkDigits.Result);
					Assert.Equal(AuthenticationResult.Passed, document.DocumentInfo.Result);
					Assert.Contains(EngineTestSupport.AuditEntries(engine.CurrentDocument.Audit), entry => entry.Description == Audit.Classification);
				}
			}
			finally
			{
				EngineTestSupport.RestoreLicense(previous);
			}
		}
	}
}
