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
	/// <summary>
	/// These tests change process-wide state (licence, environment variables, static fields), so
	/// they share one collection, which xUnit runs one test at a time.
	/// </summary>
	[Collection("Readers")]
	public class ARHReaderTests
	{
		[Fact]
		public void CapturesImagesPerLightAndTheMrz()
		{
			string folder = ReaderTestSupport.NewFolder("arh");
			// The text of device.txt becomes the enumerated device name, "ARH/ComboScan/000042" in
			// the assertion below.
			File.WriteAllText(Path.Combine(folder, "device.txt"), "ComboScan000042");
			File.WriteAllText(Path.Combine(folder, "mrz.txt"), ReaderTestSupport.Td3Mrz);
			string config = Path.Combine(folder, "ARHReader.xml");
			File.WriteAllText(config, "<settings><readMrz>true</readMrz><devices><device readerType=\"ComboScan\"><cropping><useDevice>true</useDevice></cropping></device></devices></settings>");
			var settings = new XmlDocument();
			// The settings element only points at the configuration file through href; the device
			// entry there is chosen by readerType.
			settings.LoadXml("<settings href=\"" + config + "\" />");
			Environment.SetEnvironmentVariable("PR22_DEVICE_DIR", folder);
			// Set before Open, so that the first Configuration.Load finds the strong-name check
			// already passed.
			ReaderTestSupport.PassAccessCheck();
			ReaderTestSupport.ActivateLicence("Device_ARH_ComboScan");
			try
			{
				var reader = (DocumentReaderImpl)Activator.CreateInstance(typeof(SampleReader).Assembly.GetType("CaldaVel.MiteTia.Devices2.ARHReader"));
				using (reader)
				{
					string[] devices = reader.EnumerateDevices(null);
					Assert.Equal(new[] { "ARH/ComboScan/000042" }, devices);
					var recorder = new CaptureRecorder(reader);
					reader.Open(devices[0], settings.DocumentElement);
					Assert.Equal(DeviceStatus.Online, reader.DeviceStatus);
					reader.AutoDocumentDetect = true;

					// The document is put on the reader.
					ReaderTestSupport.WriteImage(Path.Combine(folder, "front-ir.png"), 36, 24, Color.FromArgb(90, 90, 90));
					// front-white alone is enough for detection, and deleting it signals removal,
					// so it is written after the infrared image.
					ReaderTestSupport.WriteImage(Path.Combine(folder, "front-white.png"), 40, 24, Color.FromArgb(200, 200, 200));
					Assert.True(recorder.Detected.WaitOne(10000), "document not detected");

					reader.BeginDocument();
					reader.BeginCapture();
					reader.CaptureImageAsync(DocumentSide.Front, new DocumentLighting(DocumentLighting.LightSpectrum.Visible, DocumentLighting.LightAxis.Reflected), new DocumentCaptureSettings());
					reader.CaptureImageAsync(DocumentSide.Front, new DocumentLighting(DocumentLighting.LightSpectrum.Infrared, DocumentLighting.LightAxis.Reflected), new DocumentCaptureSettings());
					reader.EndCapture();
					Assert.True(recorder.Completed.WaitOne(10000), "capture not completed");

					// The images are ordered by width, not by arrival: 36 is the infrared file and
					// 40 is the visible one.
					var images = recorder.Images.OrderBy(it => it.Image.Width).ToArray();
					Assert.Equal(new[] { 36, 40 }, images.Select(it => it.Image.Width));
					Assert.Equal(DocumentLighting.LightSpectrum.Infrared, images[0].Lighting.Spectrum);
					// The MRZ is never requested here; readMrz in the configuration makes the
					// reader send it, exactly once.
					var mrz = recorder.Data.Single(it => it.DataType == ReaderDataType.MRZ);
					// The reader separates MRZ lines with "\r". A "\r\n" separator would become a
					// blank line and fail the comparison.
					Assert.Equal(ReaderTestSupport.Td3Mrz, Encoding.ASCII.GetString((byte[])mrz.Data).Replace("\r", "\n"));
					reader.EndDocument();

					// The document is taken off.
					File.Delete(Path.Combine(folder, "front-white.png"));
					Assert.True(recorder.Removed.WaitOne(10000), "removal not detected");
				}
			}
			finally
			{
				// This is reset even on failure, or the next test in the collection would run with
				// this licence and device folder.
				ReaderTestSupport.DeactivateLicence();
				Environment.SetEnvironmentVariable("PR22_DEVICE_DIR", null);
			}
		}
	}
}
