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
	public class TwainReaderTests
	{
		[Fact]
		public void AcquiresTheScanThroughTheDataSourceManager()
		{
			const string Source = "CaldaVel Virtual Scanner";
			string folder = ReaderTestSupport.NewFolder("twain");
			File.WriteAllText(Path.Combine(folder, "product.txt"), Source);
			var settings = new XmlDocument();
			settings.LoadXml("<settings><source>" + Source + "</source><hasFeeder>true</hasFeeder></settings>");
			// The source refuses a transfer count of 0.
			var refusedSettings = new XmlDocument();
			refusedSettings.LoadXml("<settings><source>" + Source + "</source><setting capability=\"CAP_XFERCOUNT\" value=\"0\" /></settings>");
			Environment.SetEnvironmentVariable("TWAIN_SOURCE_DIR", folder);
			ReaderTestSupport.ActivateLicence("Device_TWAIN");
			try
			{
				using (var reader = new TwainReader())
				{
					string[] devices = reader.EnumerateDevices(settings.DocumentElement);
					Assert.Equal(1, devices.Length);
					Assert.Contains(Source, devices[0]);
					var recorder = new CaptureRecorder(reader);
					// A failed open closes the source again, so it opens with good settings.
					var error = Assert.ThrowsAny<Exception>(() => reader.Open(devices[0], refusedSettings.DocumentElement));
					Assert.Contains("SetCapability(CAP_XFERCOUNT", error.InnerException.Message);
					reader.Open(devices[0], settings.DocumentElement);
					Assert.Equal(DeviceStatus.Online, reader.DeviceStatus);
					// Once closed, the reader opens again.
					reader.Close();
					reader.Open(devices[0], settings.DocumentElement);
					Assert.Equal(DeviceStatus.Online, reader.DeviceStatus);
					reader.AutoDocumentDetect = true;

					// A card is put in the feeder (the simplex reader transfers its front image).
					ReaderTestSupport.WriteImage(Path.Combine(folder, "back-white.png"), 36, 24, Color.FromArgb(90, 90, 90));
					ReaderTestSupport.WriteImage(Path.Combine(folder, "front-white.png"), 40, 24, Color.FromArgb(200, 200, 200));
					Assert.True(recorder.Detected.WaitOne(15000), "document not detected");

					reader.BeginDocument();
					reader.BeginCapture();
					var white = new DocumentLighting(DocumentLighting.LightSpectrum.White);
					reader.CaptureImageAsync(DocumentSide.Front, white, new DocumentCaptureSettings());
					reader.EndCapture();
					Assert.True(recorder.Completed.WaitOne(15000), "capture not completed");

					Assert.Equal(new[] { 40 }, recorder.Widths);
					reader.EndDocument();

					// Closed with the card still in the feeder, it opens again and detects the card's removal.
					reader.Close();
					reader.Open(devices[0], settings.DocumentElement);
					reader.AutoDocumentDetect = true;
					File.Delete(Path.Combine(folder, "front-white.png"));
					Assert.True(recorder.Removed.WaitOne(15000), "removal not detected after reopening");
				}
			}
			finally
			{
				TwainReader.Shutdown();
				ReaderTestSupport.DeactivateLicence();
				Environment.SetEnvironmentVariable("TWAIN_SOURCE_DIR", null);
			}
		}
	}
}
