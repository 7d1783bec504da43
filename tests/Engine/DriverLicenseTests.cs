using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Platform.Engine;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Tests.DocumentLibrary;
using MiteTia.Tests.Dlid;
using Xunit;
using DocumentSide = CaldaVel.MiteTia.Common.DocumentSide;

namespace CaldaVel.Tests.Engine
{
	[Collection("CaldaVel.Common.SoftwareLicense")]
	public class DriverLicenseTests
	{
		private static readonly Guid DriverLicenseId = new Guid("{6D1C0000-29A0-4B0E-9C10-000000000007}");

		/// <summary>The back of the licence: the PDF417 barcode drawn as a dark box in its zone.</summary>
		private static Bitmap BackImage()
		{
			Bitmap bitmap = new Bitmap(860, 540, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			bitmap.SetResolution(254, 254);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.FromArgb(250, 246, 236));
				g.FillRectangle(Brushes.Black, 50, 200, 760, 280);
			}
			return bitmap;
		}

		/// <summary>Reads a licence whose reader decoded the given PDF417 barcode on its back.</summary>
		private static CaldaVel.MiteTia.Platform.Engine.Data.Document Read(SimulatedReader reader, string barcode)
		{
			foreach (DocumentLighting.LightSpectrum light in new[] { DocumentLighting.LightSpectrum.White, DocumentLighting.LightSpectrum.NearInfrared })
			{
				reader.Images[light] = DocumentImages.DriverLicense();
				reader.BackImages[light] = BackImage();
			}
			reader.Data["BARCODE"] = new[] { new BarcodeData(DocumentSide.Back, DocumentBarcodeType.Pdf417, new SizeF(76, 28), Encoding.ASCII.GetBytes(barcode)) };
			return reader.Read();
		}

		private static object Field(CaldaVel.MiteTia.Platform.Engine.Data.Document document, string name)
		{
			return document.Fields.Cast<CaldaVel.MiteTia.Platform.Engine.DocumentField>().Single(f => f.LibraryField.Name == name).Value;
		}

		private static AuthenticationResult Authentication(CaldaVel.MiteTia.Platform.Engine.Data.Document document, string name)
		{
			return document.Authentications.Cast<CaldaVel.MiteTia.Platform.Engine.DocumentAuthentication>().Single(a => a.LibraryAuthentication.Name == name).Result;
		}

		[Fact]
		public void Pdf417LicenceGivesBarcodeFieldsAndATamperedOneFails()
		{
			object previous = EngineTestSupport.SetLicense("Library_Full", "Feature_Authentication");
			object[] previousDlid = SetDlidLicense();
			try
			{
				EngineTestSupport.LoadLibraryBehindAccessCheck();
				using (MiteTiaEngine engine = new MiteTiaEngine())
				{
					Assert.True(engine.Start(EngineTestSupport.Settings()));
					SimulatedReader reader = new SimulatedReader(engine);

					var document = Read(reader, DlidTestSupport.Version8Licence());

					Assert.Equal(DriverLicenseId, document.DocumentInfo.Type.DocumentId);
					Assert.Equal("D1234567", Field(document, "License Number"));
					Assert.Equal("SMITH", Field(document, "Surname"));
					Assert.Equal(new DateTime(1990, 6, 20), Field(document, "Birth Date"));
					Assert.Equal("JOHN QUINCY SMITH", Field(document, "Full Name"));
					Assert.Equal("M", Field(document, "Sex"));
					Assert.Equal(new DateTime(2020, 1, 15), Field(document, "Issue Date"));
					Assert.Equal("California", Field(document, "Issuing State Name"));
					Assert.Equal("123 MAIN STREET", Field(document, "Address Line 1"));
					Assert.Equal("BAKERSFIELD", Field(document, "Address City"));
					Assert.Equal("BRO", Field(document, "Hair Color"));
					Assert.Equal("180", Field(document, "Weight"));
					Assert.Equal(AuthenticationResult.Passed, Authentication(document, "Barcode Read"));
					Assert.Equal(AuthenticationResult.Passed, Authentication(document, "Barcode Content"));
					Assert.Equal(AuthenticationResult.Passed, Authentication(document, "Birth Date Valid"));

					// the data subfile's type altered in its designator and its body: the barcode no longer parses
					var tampered = Read(reader, DlidTestSupport.Version8Licence().Replace("DL00", "DX00").Replace("DLDAQ", "DXDAQ"));

					Assert.Equal(AuthenticationResult.Passed, Authentication(tampered, "Barcode Read"));
					Assert.Equal(AuthenticationResult.Failed, Authentication(tampered, "Barcode Content"));

					// the birth date edited into the future, the barcode still well formed: the date check of the field fails
					var edited = Read(reader, DlidTestSupport.Version8Licence(elements => elements["DBB"] = "06202090"));

					Assert.Equal(AuthenticationResult.Passed, Authentication(edited, "Barcode Content"));
					Assert.Equal(AuthenticationResult.Failed, Authentication(edited, "Birth Date Valid"));
				}
			}
			finally
			{
				RestoreDlidLicense(previousDlid);
				EngineTestSupport.RestoreLicense(previous);
			}
		}

		/// <summary>
		/// Makes DLIDLib's licence an unlocked one (the state its licence check guards); returns the state it replaces.
		/// </summary>
		private static object[] SetDlidLicense()
		{
			Type manager = typeof(MelmeVel.DLIDLib.Parser).Assembly.GetType("App.DriverLicensing.LicenseManager");
			FieldInfo licenseField = manager.GetField("license", BindingFlags.NonPublic | BindingFlags.Static);
			FieldInfo unlockedField = manager.GetField("isUnlocked", BindingFlags.NonPublic | BindingFlags.Static);
			object[] previous = { licenseField.GetValue(null), unlockedField.GetValue(null) };
			object license = Activator.CreateInstance(licenseField.FieldType, true);
			licenseField.FieldType.GetField("_ExpirationDate", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(license, DateTime.Today.AddYears(1));
			licenseField.SetValue(null, license);
			unlockedField.SetValue(null, true);
			return previous;
		}

		private static void RestoreDlidLicense(object[] previous)
		{
			Type manager = typeof(MelmeVel.DLIDLib.Parser).Assembly.GetType("App.DriverLicensing.LicenseManager");
			manager.GetField("license", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, previous[0]);
			manager.GetField("isUnlocked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, previous[1]);
		}
	}
}
