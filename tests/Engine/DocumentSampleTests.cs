using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CaldaVel.MiteTia.Platform.Engine;
using Xunit;
using DocumentLighting = CaldaVel.MiteTia.Common.DocumentLighting;

namespace CaldaVel.Tests.Engine
{
	[Collection("CaldaVel.Common.SoftwareLicense")]
	public class DocumentSampleTests
	{
		/// <summary>The simulated reader with a passport on it, in white, infrared and ultraviolet light, and its MRZ.</summary>
		private static SimulatedReader PassportReader(MiteTiaEngine engine)
		{
			SimulatedReader reader = new SimulatedReader(engine);
			string[] mrz = PassportTests.Td3Mrz("L898902C3", "740812", "341231");
			reader.Images[DocumentLighting.LightSpectrum.White] = PassportTests.PassportImage(mrz);
			reader.Images[DocumentLighting.LightSpectrum.NearInfrared] = PassportTests.PassportImage(mrz);
			reader.Images[DocumentLighting.LightSpectrum.UltravioletA] = PassportTests.PassportImage(mrz);
			reader.Data["MRZ"] = SimulatedReader.MrzData(mrz);
			return reader;
		}

		/// <summary>Saves the sample of a read document as the platform hands it to a session (its SDK copy).</summary>
		private static MemoryStream SaveSample(CaldaVel.MiteTia.Platform.Engine.Data.Document document, out CaldaVel.MiteTia.SDK.TransactionDocument.Document sdkDocument)
		{
			sdkDocument = document.CloneForSDK();
			document.InitializeDocumentSample(sdkDocument);
			MemoryStream sample = new MemoryStream();
			sdkDocument.SaveSample(sample, false);
			sample.Position = 0;
			return sample;
		}

		[Fact]
		public void ProcessedDocumentIsSavedAsSampleAndLoadedBack()
		{
			object previous = EngineTestSupport.SetLicense("Library_Full", "Feature_Authentication");
			try
			{
				EngineTestSupport.LoadLibraryBehindAccessCheck();
				using (MiteTiaEngine engine = new MiteTiaEngine())
				{
					Assert.True(engine.Start(EngineTestSupport.Settings()));
					engine.ClassificationMode = CaldaVel.MiteTia.SDK.ClassificationMode.Manual;
					var document = PassportReader(engine).Read();
					CaldaVel.MiteTia.SDK.TransactionDocument.Document sdkDocument;
					MemoryStream sample = SaveSample(document, out sdkDocument);

					var loaded = engine.LoadDocumentFromSample(sample);
					Assert.Equal(document.DocumentInfo.Id, loaded.DocumentInfo.Id);
					Assert.Equal(3, sdkDocument.Images.Count);
					Assert.Equal(sdkDocument.Images.Count, loaded.Images.Count);
					Assert.Equal(sdkDocument.DocumentInfo.Name, loaded.DocumentInfo.Name);
					engine.ReleaseDocumentSharedMemory(loaded.DocumentInfo.Id);
				}
			}
			finally
			{
				EngineTestSupport.RestoreLicense(previous);
			}
		}

		[Fact]
		public void SampleIsLoadedWithItsSizeUnderACommaDecimalCulture()
		{
			object previous = EngineTestSupport.SetLicense("Library_Full", "Feature_Authentication");
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			try
			{
				EngineTestSupport.LoadLibraryBehindAccessCheck();
				using (MiteTiaEngine engine = new MiteTiaEngine())
				{
					Assert.True(engine.Start(EngineTestSupport.Settings()));
					engine.ClassificationMode = CaldaVel.MiteTia.SDK.ClassificationMode.Manual;
					SimulatedReader reader = new SimulatedReader(engine);
					Bitmap card = new Bitmap(856, 540, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
					card.SetResolution(254, 254);
					reader.Images[DocumentLighting.LightSpectrum.White] = card;
					var document = reader.Read();
					CaldaVel.MiteTia.SDK.TransactionDocument.Document sdkDocument;
					MemoryStream sample = SaveSample(document, out sdkDocument);

					Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
					var loaded = engine.LoadDocumentFromSample(sample);
					Assert.Equal(sdkDocument.DocumentInfo.Size, loaded.DocumentInfo.Size);
					engine.ReleaseDocumentSharedMemory(loaded.DocumentInfo.Id);
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
				EngineTestSupport.RestoreLicense(previous);
			}
		}

		[Fact]
		public void FieldReliabilitiesAreLoadedUnderACommaDecimalCulture()
		{
			// The loader decodes field values with System.Web, which under Mono takes over the configuration of any domain but the
			// first, as the tests' domain is: start System.Web here and keep the tests' configuration for the tests that read it.
			FieldInfo system = typeof(ConfigurationManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static).First(it => it.FieldType.Name == "IInternalConfigSystem");
			object configSystem = system.GetValue(null);
			System.Web.HttpUtility.HtmlDecode(string.Empty);
			system.SetValue(null, configSystem);
			object previous = EngineTestSupport.SetLicense("Library_Full", "Feature_Authentication");
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			try
			{
				EngineTestSupport.LoadLibraryBehindAccessCheck();
				using (MiteTiaEngine engine = new MiteTiaEngine())
				{
					Assert.True(engine.Start(EngineTestSupport.Settings()));
					var document = PassportReader(engine).Read();
					CaldaVel.MiteTia.SDK.TransactionDocument.Document sdkDocument;
					MemoryStream sample = SaveSample(document, out sdkDocument);

					Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
					var loaded = engine.LoadDocumentFromSample(sample);
					Assert.NotEmpty(sdkDocument.Fields);
					Assert.Equal(sdkDocument.Fields.Count, loaded.Fields.Count);
					Assert.All(loaded.Fields.Cast<CaldaVel.MiteTia.SDK.TransactionDocument.DocumentField>(), f => Assert.Equal(sdkDocument.Fields[f.Id].Reliability, f.Reliability));
					engine.ReleaseDocumentSharedMemory(loaded.DocumentInfo.Id);
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
				EngineTestSupport.RestoreLicense(previous);
			}
		}
	}
}
