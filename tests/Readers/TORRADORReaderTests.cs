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
	/// Tests in one xUnit collection never run in parallel. The environment variables and the
	/// licence that these tests set are process-wide.
	/// </summary>
	[Collection("Readers")]
	public class TORRADORReaderTests
	{
		/// <summary>
		/// The serial appears in the enumerated device name and in both calibration file names, so
		/// every check uses this one value.
		/// </summary>
		private const string Serial = "AB1234567";

		/// <summary>The reader's folder for the native stand-in: serial number and what the camera sees in white light.</summary>
		private static string AttachReader(int whiteLevel)
		{
			string folder = ReaderTestSupport.NewFolder("torrador");
			File.WriteAllText(Path.Combine(folder, "serial.txt"), Serial);
			ReaderTestSupport.WriteImage(Path.Combine(folder, "front-white.png"), 32, 24, Color.FromArgb(whiteLevel, whiteLevel, whiteLevel));
			// The variable is process-wide, so each test clears it again in its finally block.
			Environment.SetEnvironmentVariable("TORRADOR_READER_DIR", folder);
			return folder;
		}

		private static XmlElement ReaderSettings()
		{
			var doc = new XmlDocument();
			doc.LoadXml("<settings><devices><device readerType=\"AT10K\"><cropping><useDevice>true</useDevice></cropping></device></devices></settings>");
			return doc.DocumentElement;
		}

		private static DocumentReaderImpl CreateReader()
		{
			// The driver class is internal, so it is found by name in the assembly that holds
			// SampleReader. If the class is renamed, GetType returns null and CreateInstance
			// throws ArgumentNullException.
			Type type = typeof(SampleReader).Assembly.GetType("CaldaVel.MiteTia.Devices2.TORRADORReader");
			return (DocumentReaderImpl)Activator.CreateInstance(type);
		}

		private static object Call(object target, string method, params object[] args)
		{
			try
			{
				// GetMethod sees public members only, so a member that is not public gives a
				// NullReferenceException here.
				return target.GetType().GetMethod(method).Invoke(target, args);
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				// Throws the driver's own exception instead of the reflection wrapper, so a
				// failure shows its real type.
				throw e.InnerException;
			}
		}

		[Fact]
		public void CalibratesExposureToTheTargetMeanAndSavesIt()
		{
			AttachReader(100);
			ReaderTestSupport.ActivateLicence("Device_Gemalto_AT10K");
			try
			{
				using (DocumentReaderImpl reader = CreateReader())
				{
					string[] devices = reader.EnumerateDevices(null);
					// The device name ends with the serial that was read from serial.txt.
					Assert.Equal(new[] { "3M/AT10K/" + Serial }, devices);
					reader.Open(devices[0], ReaderSettings());
					Assert.Equal(DeviceStatus.Online, reader.DeviceStatus);
					Assert.True(reader.CalibrationRequired);

					var visible = new DocumentLighting(DocumentLighting.LightSpectrum.Visible);
					// The calibration members are public on the internal driver class; the calibration tool reaches them by reflection.
					Call(reader, "CalculateExposureMean", visible);
					Call(reader, "SaveCalibrationSettings");

					// For example, /ATS/AB1234567-V7-CalibrationSettings.xml. It is deleted at the
					// end so the file does not outlive the test.
					string file = Path.Combine("/ATS", Serial + "-V7-CalibrationSettings.xml");
					var saved = new XmlDocument();
					saved.Load(file);
					// The exposure attribute is parsed with the invariant culture, so a locale
					// with a decimal comma does not misread it.
					var entry = (XmlElement)saved.SelectSingleNode("/settings/calibration[@light='LIGHT_WHITE']");
					// Grey level 100 at exposure 100: the target mean 150 is reached near exposure 150.
					Assert.InRange(double.Parse(entry.GetAttribute("exposure"), System.Globalization.CultureInfo.InvariantCulture), 145.0, 155.0);
					// Saving the calibration clears the requirement that Open reported.
					Assert.False(reader.CalibrationRequired);
					// Visible light maps to the file of the lighting with both axes, so the
					// expected name is built from DocumentLighting(Visible, Both).
					Assert.Equal(Path.Combine("/ATS", Serial + "-V7-" + new DocumentLighting(DocumentLighting.LightSpectrum.Visible, DocumentLighting.LightAxis.Both) + ".dat"),
						(string)Call(reader, "GetCalibrationFileName", visible));
					File.Delete(file);
				}
			}
			finally
			{
				ReaderTestSupport.DeactivateLicence();
				Environment.SetEnvironmentVariable("TORRADOR_READER_DIR", null);
			}
		}
	
		[Fact]
		public void DetectsTheDocumentAndCapturesItsImageAndMrz()
		{
			string folder = AttachReader(100);
			// The reader opens with no front image, so detection is triggered only by the images
			// written below.
			File.Delete(Path.Combine(folder, "front-white.png"));
			File.WriteAllText(Path.Combine(folder, "mrz.txt"), ReaderTestSupport.Td3Mrz);
			ReaderTestSupport.ActivateLicence("Device_Gemalto_AT10K");
			try
			{
				using (DocumentReaderImpl reader = CreateReader())
				{
					string[] devices = reader.EnumerateDevices(null);
					// The recorder is attached before Open and before detection is switched on, so
					// no event fires before it listens.
					var recorder = new CaptureRecorder(reader);
					reader.Open(devices[0], ReaderSettings());
					reader.AutoDocumentDetect = true;

					// The document is put on the window.
					ReaderTestSupport.WriteImage(Path.Combine(folder, "front-ir.png"), 36, 24, Color.FromArgb(80, 80, 80));
					ReaderTestSupport.WriteImage(Path.Combine(folder, "front-white.png"), 40, 24, Color.FromArgb(120, 120, 120));
					Assert.True(recorder.Detected.WaitOne(10000), "document not detected");

					reader.BeginDocument();
					reader.BeginCapture();
					reader.CaptureImageAsync(DocumentSide.Front, new DocumentLighting(DocumentLighting.LightSpectrum.White), new DocumentCaptureSettings());
					reader.CaptureImageAsync(DocumentSide.Front, new DocumentLighting(DocumentLighting.LightSpectrum.Infrared), new DocumentCaptureSettings());
					reader.CaptureDataAsync(ReaderDataType.MRZ, "MRZ");
					reader.EndCapture();
					Assert.True(recorder.Completed.WaitOne(10000), "capture not completed");

					// Images may arrive in either order, so the widths are sorted: 36 is infrared
					// and 40 is white.
					Assert.Equal(new[] { 36, 40 }, recorder.Widths.OrderBy(it => it));
					// The MRZ is read from the infrared image.
					var mrz = recorder.Data.Single(it => it.DataType == ReaderDataType.MRZ);
					// The reader separates MRZ lines with Environment.NewLine. They are normalised
					// to "\n" so the comparison holds on any OS.
					Assert.Equal(ReaderTestSupport.Td3Mrz, Encoding.ASCII.GetString((byte[])mrz.Data).Replace(Environment.NewLine, "\n"));
					reader.EndDocument();
				}
			}
			finally
			{
				ReaderTestSupport.DeactivateLicence();
				Environment.SetEnvironmentVariable("TORRADOR_READER_DIR", null);
			}
		}
	}
}
