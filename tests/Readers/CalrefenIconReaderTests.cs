using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using CaldaVel.Common.Devices2;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices2;
using Xunit;

namespace MiteTia.Tests.Readers
{
	[Collection("Readers")]
	public class CalrefenIconReaderTests
	{
		[Fact]
		public void CapturesTheSnapshotPerLightAndTheMrz()
		{
			string folder = ReaderTestSupport.NewFolder("icon");
			File.WriteAllText(Path.Combine(folder, "mrz.txt"), ReaderTestSupport.Td3Mrz);
			var settings = new XmlDocument();
			// Here cropping is a flat setting in the settings element itself, not a device entry
			// in a separate file.
			settings.LoadXml("<settings><readMrz>true</readMrz><useDeviceCropping>true</useDeviceCropping></settings>");
			Environment.SetEnvironmentVariable("CALREFEN_SCAN_DIR", folder);
			ReaderTestSupport.ActivateLicence("Device_Calrefen_IconScanner");
			try
			{
				using (var reader = new CalrefenIconReader())
				{
					string[] devices = reader.EnumerateDevices(null);
					Assert.Equal(new[] { "CALREFEN ICON Scanner 2.1" }, devices);
					var recorder = new CaptureRecorder(reader);
					reader.Open(devices[0], settings.DocumentElement);
					reader.AutoDocumentDetect = true;

					// The document is put on the scanner; it reads the MRZ by itself.
					ReaderTestSupport.WriteImage(Path.Combine(folder, "front-ir.png"), 36, 24, Color.FromArgb(90, 90, 90));
					// front-white goes last, because it alone is enough for detection.
					ReaderTestSupport.WriteImage(Path.Combine(folder, "front-white.png"), 40, 24, Color.FromArgb(200, 200, 200));
					Assert.True(recorder.Detected.WaitOne(10000), "document not detected");

					reader.BeginDocument();
					reader.BeginCapture();
					reader.CaptureImageAsync(DocumentSide.Front, new DocumentLighting(DocumentLighting.LightSpectrum.White), new DocumentCaptureSettings());
					reader.CaptureImageAsync(DocumentSide.Front, new DocumentLighting(DocumentLighting.LightSpectrum.Infrared), new DocumentCaptureSettings());
					// The MRZ is also requested explicitly, so more than one MRZ result can
					// arrive.
					reader.CaptureDataAsync(ReaderDataType.MRZ, "MRZ");
					reader.EndCapture();
					Assert.True(recorder.Completed.WaitOne(10000), "capture not completed");

					// Widths are used rather than Images, because this reader's image may be
					// disposed once the event returns.
					Assert.Equal(new[] { 36, 40 }, recorder.Widths.OrderBy(it => it));
					// The assertion takes the first MRZ result that carries data, since another
					// one may come back empty.
					var mrz = recorder.Data.First(it => it.DataType == ReaderDataType.MRZ && it.Data != null);
					Assert.Equal(ReaderTestSupport.Td3Mrz, Encoding.ASCII.GetString((byte[])mrz.Data).Replace("\r", "\n"));
					reader.EndDocument();
				}
			}
			finally
			{
				ReaderTestSupport.DeactivateLicence();
				Environment.SetEnvironmentVariable("CALREFEN_SCAN_DIR", null);
			}
		}

		[Fact]
		public void AReaderThatFailedToOpenLeavesTheNextOpenReaderDetecting()
		{
			// The "unplugged" folder does not exist yet; that is what makes the first Open fail.
			string folder = Path.Combine(ReaderTestSupport.NewFolder("icon"), "unplugged");
			var settings = new XmlDocument();
			settings.LoadXml("<settings />");
			Environment.SetEnvironmentVariable("CALREFEN_SCAN_DIR", folder);
			ReaderTestSupport.ActivateLicence("Device_Calrefen_IconScanner");
			try
			{
				// The scanner is not plugged yet: opening fails.
				using (var reader = new CalrefenIconReader())
					reader.Open("CALREFEN ICON Scanner 2.1", settings.DocumentElement);

				// The Open above must not throw, or the test stops there. The failed reader is
				// disposed before the folder appears, and that must not stop the next reader from
				// detecting.
				Directory.CreateDirectory(folder);
				using (var reader = new CalrefenIconReader())
				{
					var recorder = new CaptureRecorder(reader);
					reader.Open("CALREFEN ICON Scanner 2.1", settings.DocumentElement);
					reader.AutoDocumentDetect = true;
					// The platform looks for new devices while this one is open.
					Assert.Null(reader.EnumerateDevices(null));

					// Only front-white is written, because it alone is enough for detection.
					ReaderTestSupport.WriteImage(Path.Combine(folder, "front-white.png"), 40, 24, Color.FromArgb(200, 200, 200));
					Assert.True(recorder.Detected.WaitOne(10000), "document not detected");
				}
			}
			finally
			{
				ReaderTestSupport.DeactivateLicence();
				Environment.SetEnvironmentVariable("CALREFEN_SCAN_DIR", null);
			}
		}
	}
}
