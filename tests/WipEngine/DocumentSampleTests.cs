using System.IO;
using CaldaVel.MiteTia.Platform.Engine;
using Xunit;
using DocumentLighting = CaldaVel.MiteTia.Common.DocumentLighting;

namespace CaldaVel.Tests.Engine
{
	[Collection("Engine")]
	public class DocumentSampleTests
	{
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
					SimulatedReader reader = new SimulatedReader(engine);
					string[] mrz = PassportTests.Td3Mrz("L898902C3", "740812", "341231");
					reader.Images[DocumentLighting.LightSpectrum.White] = PassportTests.PassportImage(mrz);
					reader.Images[DocumentLighting.LightSpectrum.NearInfrared] = PassportTests.PassportImage(mrz);
					reader.Images[DocumentLighting.LightSpectrum.UltravioletA] = PassportTests.PassportImage(mrz);
					reader.Data["MRZ"] = SimulatedReader.MrzData(mrz);
					var document = reader.Read();

					var sdkDocument = document.CloneForSDK();
					document.InitializeDocumentSample(sdkDocument);
					MemoryStream sample = new MemoryStream();
					try { sdkDocument.SaveSample(sample, false); } catch (System.Exception ex) { //DEBUG
						var addr = (string)typeof(CaldaVel.MiteTia.SDK.TransactionDocument.Document).GetProperty("SampleAddress", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(sdkDocument);
						var binding = new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None); binding.TransferMode = System.ServiceModel.TransferMode.Streamed;
						var t = typeof(CaldaVel.MiteTia.SDK.MiteTiaException).Assembly.GetType("CaldaVel.MiteTia.SDK.TransactionDocument.IDocumentSampleBuilder");
						var ft = typeof(System.ServiceModel.ChannelFactory<>).MakeGenericType(t);
						var f = System.Activator.CreateInstance(ft, binding, new System.ServiceModel.EndpointAddress(addr));
						try { var ch = ft.GetMethod("CreateChannel", new System.Type[0]).Invoke(f, null); t.GetMethod("Save").Invoke(ch, new object[]{false}); } catch (System.Exception e2) { throw new System.Exception(addr + " " + e2.ToString(), ex); } }
					sample.Position = 0;

					var loaded = engine.LoadDocumentFromSample(sample);
					Assert.Equal(document.DocumentInfo.Id, loaded.DocumentInfo.Id);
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
	}
}
