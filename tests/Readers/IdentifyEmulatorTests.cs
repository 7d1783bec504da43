using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using CaldaVel.Common;
using CaldaVel.Common.Devices2;
using CaldaVel.MiteTia.Common;
using CaldaVel.MiteTia.Devices2;
using Xunit;

namespace MiteTia.Tests.Readers
{
	[Collection("Readers")]
	public class IdentifyEmulatorTests
	{
		public const string DeviceName = "CaldaVel/i-Dentify Emulator/0";

		/// <summary>Writes the emulator's command file where and as the emulator program (022) writes it.</summary>
		internal static void SendCommand(string command, string selection)
		{
			var xdoc = new XDocument(
				new XDeclaration("1.0", "UTF-8", "yes"),
				new XElement("identifyDeviceEmulator",
					new XElement("command", command),
					new XElement("timestamp", DateTime.Now.ToString(CultureInfo.InvariantCulture)),
					new XElement("selection", selection, new XAttribute("resolutionIndependent", false))));
			string path = AbsolutePath.GetAbsolutePath("[CommonApplicationData]\\CaldaVel\\MiteTia\\devices\\i-DentifyEmulator");
			// The folder is created first. File.Delete throws when the folder is missing, but does
			// nothing when only the file is missing.
			Directory.CreateDirectory(path);
			string file = Path.Combine(path, "command.ats");
			File.Delete(file);
			using (var stream = new MemoryStream())
			{
				// The writer is disposed, and so flushed, before the stream is encoded; otherwise
				// buffered output could be missed.
				using (XmlWriter writer = XmlWriter.Create(stream))
					xdoc.Save(writer);
				new EnDeCoder().EncodeFile(stream, file);
			}
		}

		[Fact]
		public void CapturesTheSampleTheEmulatorSelects()
		{
			var white = new DocumentLighting(DocumentLighting.LightSpectrum.White);
			// With one lighting, the sample's only image is 44 wide, from shade 40.
			string folder = ReaderTestSupport.WriteSample(white);

			// Holding the mutex makes the emulator device present; it is released before the mutex
			// is disposed.
			using (var emulator = new Mutex(true, "Global\\i-DentifyEmulator"))
			using (var reader = new IdentifyEmulator())
			{
				Assert.Equal(new[] { DeviceName }, reader.EnumerateDevices(null));
				var recorder = new CaptureRecorder(reader);
				reader.Open(DeviceName, null);

				SendCommand("insert", folder);
				Assert.True(recorder.Detected.WaitOne(10000), "document not detected");

				reader.BeginDocument();
				reader.BeginCapture();
				reader.CaptureImageAsync(DocumentSide.Front, white, new DocumentCaptureSettings());
				reader.CaptureDataAsync(ReaderDataType.MRZ, "MRZ");
				reader.CaptureDataAsync(ReaderDataType.ContactlessCard, "ContactlessChip_DG1");
				reader.EndCapture();
				Assert.True(recorder.Completed.WaitOne(10000), "capture not completed");

				Assert.Equal(44, recorder.Images.Single().Image.Width);
				// The results arrive in request order: the MRZ first, then the chip.
				var data = recorder.Data.ToArray();
				// No "\r" replacement is needed, because the MRZ comes back exactly as MRZ.dat was
				// written, with "\n".
				Assert.Equal(ReaderTestSupport.Td3Mrz, Encoding.ASCII.GetString((byte[])data[0].Data));
				Assert.Equal(ReaderTestSupport.IcaoDG1(ReaderTestSupport.Td3Mrz), ((ChipData)data[1].Data).RawData);
				Assert.Contains("UTO passport", reader.GetDocumentSource());
				reader.EndDocument();
				emulator.ReleaseMutex();
			}
		}
	}
}
