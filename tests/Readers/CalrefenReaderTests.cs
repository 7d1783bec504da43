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
	public class CalrefenReaderTests
	{
		[Fact]
		public void CapturesImagesPerLightAndSideMrzAndBarcode()
		{
			string folder = ReaderTestSupport.NewFolder("calrefen");
			File.WriteAllText(Path.Combine(folder, "mrz.txt"), ReaderTestSupport.Td3Mrz);
			byte[] barcode = Encoding.ASCII.GetBytes("@\nANSI 636000080002DL00410278ZV03190008DLDAQT64235789\n");
			// These bytes come back unchanged as RawData, which is asserted byte for byte below.
			File.WriteAllBytes(Path.Combine(folder, "barcode.bin"), barcode);
			var settings = new XmlDocument();
			// With both flags on, the reader sends the MRZ and the barcode itself; the MRZ is
			// never requested.
			settings.LoadXml("<settings><readMrz>true</readMrz><readBarcode>true</readBarcode></settings>");
			Environment.SetEnvironmentVariable("CALREFEN_FULLPAGE_DIR", folder);
			ReaderTestSupport.ActivateLicence("Device_Calrefen_PentaScanner");
			try
			{
				using (var reader = new CalrefenReader())
				{
					// This holds only because of the feature option set by ActivateLicence above.
					Assert.True(reader.IsLicensed);
					string[] devices = reader.EnumerateDevices(null);
					Assert.Equal(new[] { "Calrefen/Penta/1" }, devices);
					var recorder = new CaptureRecorder(reader);
					reader.Open(devices[0], settings.DocumentElement);
					Assert.Equal(DeviceStatus.Online, reader.DeviceStatus);
					reader.AutoDocumentDetect = true;

					// The document is put on the scanner.
					ReaderTestSupport.WriteImage(Path.Combine(folder, "front-ir.png"), 36, 24, Color.FromArgb(90, 90, 90));
					ReaderTestSupport.WriteImage(Path.Combine(folder, "back-white.png"), 44, 24, Color.FromArgb(210, 210, 210));
					// front-white goes last. The back image has its own width, 44, so every image
					// can be told apart by width alone.
					ReaderTestSupport.WriteImage(Path.Combine(folder, "front-white.png"), 40, 24, Color.FromArgb(200, 200, 200));
					Assert.True(recorder.Detected.WaitOne(10000), "document not detected");

					// Barcode support is checked once a document is in and readBarcode is set.
					Assert.True(reader.SupportedDataTypes.HasFlag(ReaderDataType.Barcode));
					reader.BeginDocument();
					reader.BeginCapture();
					// the lightings as the platform's capture profiles ask for them (the device's default axis)
					reader.CaptureImageAsync(DocumentSide.Front, new DocumentLighting(DocumentLighting.LightSpectrum.White), new DocumentCaptureSettings());
					reader.CaptureImageAsync(DocumentSide.Front, new DocumentLighting(DocumentLighting.LightSpectrum.NearInfrared), new DocumentCaptureSettings());
					reader.CaptureDataAsync(ReaderDataType.Barcode, "BARCODE");
					// the back, as the platform asks for it once the front is classified: the document turned over
					reader.CaptureImageAsync(DocumentSide.Back, new DocumentLighting(DocumentLighting.LightSpectrum.White), new DocumentCaptureSettings());
					reader.EndCapture();
					Assert.True(recorder.Completed.WaitOne(10000), "capture not completed");

					// 36 is the front infrared, 40 the front white and 44 the back white image;
					// they are sorted because the arrival order is not asserted.
					Assert.Equal(new[] { 36, 40, 44 }, recorder.Widths.OrderBy(it => it));
					var mrz = recorder.Data.Single(it => it.DataType == ReaderDataType.MRZ);
					Assert.Equal(ReaderTestSupport.Td3Mrz, Encoding.ASCII.GetString((byte[])mrz.Data).Replace("\r", "\n"));
					// Last rather than Single, because more than one barcode result may arrive.
					// The last one must hold exactly one PDF417 code.
					var barcodes = (BarcodeData[])recorder.Data.Last(it => it.DataType == ReaderDataType.Barcode).Data;
					Assert.Equal(DocumentBarcodeType.PDF417, barcodes.Single().Type);
					Assert.Equal(barcode, barcodes.Single().RawData);
					reader.EndDocument();
				}
			}
			finally
			{
				ReaderTestSupport.DeactivateLicence();
				Environment.SetEnvironmentVariable("CALREFEN_FULLPAGE_DIR", null);
			}
		}

		[Fact]
		public void ReadsThePassportChipThroughTheEPassReaderWithTheKeyItAskedFor()
		{
			string folder = ReaderTestSupport.NewFolder("calrefen");
			string chip = ReaderTestSupport.NewFolder("chip");
			// These are the files the chip folder serves. DG1 is built from the same MRZ that the
			// key handler below answers with.
			File.WriteAllBytes(Path.Combine(chip, "COM.bin"), new byte[] { 0x60, 0x03, 0x5C, 0x01, 0x61 });
			byte[] dg1 = ReaderTestSupport.IcaoDG1(ReaderTestSupport.Td3Mrz);
			File.WriteAllBytes(Path.Combine(chip, "DG1.bin"), dg1);
			var settings = new XmlDocument();
			settings.LoadXml("<settings />");
			Environment.SetEnvironmentVariable("CALREFEN_FULLPAGE_DIR", folder);
			Environment.SetEnvironmentVariable("EPASS_CHIP_FOLDER", chip);
			ReaderTestSupport.ActivateLicence("Device_Calrefen_PentaScanner");
			try
			{
				using (var reader = new CalrefenReader())
				{
					var recorder = new CaptureRecorder(reader);
					// The reader asks for the access key during the chip read; the key given is
					// the full MRZ.
					reader.ExternalInputRequired += (s, e) => reader.SetDataAccessKey(ReaderTestSupport.Td3Mrz);
					reader.Open(reader.EnumerateDevices(null)[0], settings.DocumentElement);
					Assert.True(reader.SupportedDataTypes.HasFlag(ReaderDataType.ContactlessCard));

					reader.BeginDocument();
					reader.BeginCapture();
					reader.CaptureDataAsync(ReaderDataType.ContactlessCard, "ContactlessChip_DG1");
					reader.EndCapture();
					// The chip read, which waits on the key request, is given longer than the
					// image captures.
					Assert.True(recorder.Completed.WaitOne(30000), "capture not completed");

					var data = (ChipData)recorder.Data.Single(it => it.DataType == ReaderDataType.ContactlessCard).Data;
					// The DG1 must come back byte for byte, with its tags and lengths included.
					Assert.Equal(dg1, data.RawData);
					reader.EndDocument();
				}
			}
			finally
			{
				ReaderTestSupport.DeactivateLicence();
				Environment.SetEnvironmentVariable("CALREFEN_FULLPAGE_DIR", null);
				Environment.SetEnvironmentVariable("EPASS_CHIP_FOLDER", null);
			}
		}
	}
}
