using System.Linq;
using System.Text;
using CaldaVel.Common.Devices2;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices2;
using Xunit;

namespace MiteTia.Tests.Readers
{
	[Collection("Readers")]
	public class SampleReaderTests
	{
		[Fact]
		public void ReplaysSampleImagesMrzAndChip()
		{
			var white = new DocumentLighting(DocumentLighting.LightSpectrum.White);
			var infrared = new DocumentLighting(DocumentLighting.LightSpectrum.Infrared);
			string folder = ReaderTestSupport.WriteSample(white, infrared);

			using (var reader = new SampleReader())
			{
				var recorder = new CaptureRecorder(reader);
				reader.Open("SampleReader", null);
				Assert.Equal(DeviceStatus.Online, reader.DeviceStatus);

				// The sample is fed to the reader directly, so no device folder or licence is
				// involved.
				reader.TriggerNewDocumentFromSample(DocumentSampleManager.Load(folder));
				Assert.True(recorder.Detected.WaitOne(10000), "document not detected");
				// This is checked after the sample is loaded: the sample holds MRZ and DG1 files,
				// hence MRZ and ContactlessCard.
				Assert.Equal(ReaderDataType.Image | ReaderDataType.MRZ | ReaderDataType.ContactlessCard, reader.SupportedDataTypes);

				reader.BeginDocument();
				reader.BeginCapture();
				reader.CaptureImageAsync(DocumentSide.Front, white, new DocumentCaptureSettings());
				reader.CaptureImageAsync(DocumentSide.Front, infrared, new DocumentCaptureSettings());
				reader.CaptureDataAsync(ReaderDataType.MRZ, "MRZ");
				reader.CaptureDataAsync(ReaderDataType.ContactlessCard, "ContactlessChip_DG1");
				reader.EndCapture();
				Assert.True(recorder.Completed.WaitOne(10000), "capture not completed");

				var images = recorder.Images.ToArray();
				// 44 and 50 are the white and infrared images, from WriteSample's shades 40 and
				// 100; they arrive in request order.
				Assert.Equal(new[] { 44, 50 }, images.Select(it => it.Image.Width));
				Assert.Equal(infrared, images[1].Lighting);
				var data = recorder.Data.ToArray();
				// data[0] is the MRZ and data[1] the DG1, in the order they were requested.
				Assert.Equal(ReaderTestSupport.Td3Mrz, Encoding.ASCII.GetString((byte[])data[0].Data));
				var chip = (ChipData)data[1].Data;
				Assert.Equal(ChipDataGroup.DG1, chip.DataGroup);
				Assert.Equal(ReaderTestSupport.IcaoDG1(ReaderTestSupport.Td3Mrz), chip.RawData);

				reader.EndDocument();
			}
		}
	}
}
