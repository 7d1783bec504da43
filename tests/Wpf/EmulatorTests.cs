using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using CaldaVel.Common;
using CaldaVel.MiteTia.Devices2;
using CaldaVel.iDentify.iDentifyEmulator;
using Xunit;

namespace MiteTia.Tests.Wpf
{
	/// <summary>The i-Dentify Emulator (022) and the IdentifyEmulator reader (032) talk through encoded files.</summary>
	[Collection("Readers")]
	public class EmulatorTests
	{
		/// <summary>
		/// The command file and the selected-samples file are written here.
		/// </summary>
		private static readonly string DevicesPath = AbsolutePath.GetAbsolutePath("[CommonApplicationData]\\CaldaVel\\MiteTia\\devices\\i-DentifyEmulator");

		internal static string WriteSample(string name)
		{
			// A new Guid for every call keeps each sample, and each run, in its own folder.
			string folder = Path.Combine(Path.GetTempPath(), "wpf-tests", Guid.NewGuid().ToString("N"), name);
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "sample.xml"),
				"<sample><name>" + name + "</name><type>Passport TD3</type>" +
				"<session><date>2024-05-01T10:30:00</date><device>Test reader</device></session></sample>");
			File.WriteAllBytes(Path.Combine(folder, "MRZ.dat"), Encoding.ASCII.GetBytes("P<UTOERIKSSON<<ANNA<MARIA"));
			return folder;
		}

		/// <summary>The command document the toolbar's previous/next/refresh buttons send (MainWindow.SendCommand).</summary>
		private static XDocument GotoCommand(string selection, bool resolutionIndependent)
		{
			XDocument xdoc = new XDocument(
				new XDeclaration("1.0", "UTF-8", "yes"),
				new XElement("identifyDeviceEmulator",
					new XElement("command", "goto"),
					new XElement("timestamp", DateTime.Now.ToString(CultureInfo.InvariantCulture))));
			xdoc.Root.Add(new XElement("selection", selection, new XAttribute("resolutionIndependent", resolutionIndependent)));
			return xdoc;
		}

		[Fact]
		public void GotoCommandFileIsReadByTheReader()
		{
			string folder = WriteSample("UTO emulated");
			Directory.CreateDirectory(DevicesPath);
			string file = Path.Combine(DevicesPath, "command.ats");
			// A command file left from an earlier run would make the check that the reader
			// consumes it meaningless.
			File.Delete(file);

			// The mutex is taken at creation, as a running emulator would hold it, and released
			// before disposal by the thread that owns it.
			using (var emulator = new Mutex(true, "Global\\i-DentifyEmulator"))
			using (var reader = new IdentifyEmulator())
			{
				var inserted = new ManualResetEvent(false);
				reader.DocumentInserted += (s, e) => inserted.Set();
				// Either event sets the same handle, so the wait ends on whichever comes first.
				reader.DeviceSignal += (s, e) => inserted.Set();
				reader.Open("CaldaVel/i-Dentify Emulator/0", null);

				Utility.WriteXml(GotoCommand(folder, true), file);

				Assert.True(inserted.WaitOne(10000), "the reader did not take the command");
				Assert.Contains("UTO emulated", reader.GetDocumentSource());
				// The flag is private, so it is read by reflection; true is what the command sent.
				Assert.True((bool)typeof(IdentifyEmulator).GetField("m_ResolutionIndependent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(reader));
				Assert.False(File.Exists(file), "the reader consumes the command file");
				emulator.ReleaseMutex();
			}
		}

		[Fact]
		public void CommandFileIsEncoded()
		{
			string file = Path.Combine(Path.GetTempPath(), "wpf-tests", Guid.NewGuid().ToString("N") + ".ats");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			Utility.WriteXml(GotoCommand("C:\\samples\\one", false), file);

			// The root name is absent from the raw text, so the file is encoded; decoding it gives
			// the document back.
			Assert.DoesNotContain("identifyDeviceEmulator", File.ReadAllText(file));
			using (var stream = File.OpenRead(file))
			{
				XDocument read = XDocument.Load(new EnDeCoder().DecodeStream(stream));
				Assert.Equal("goto", read.Root.Element("command").Value);
				Assert.Equal("C:\\samples\\one", read.Root.Element("selection").Value);
			}
		}

		[Fact]
		public void SelectedSamplesAreSavedAndLoaded()
		{
			string first = WriteSample("UTO first");
			string second = WriteSample("UTO second");
			Directory.CreateDirectory(DevicesPath);
			string file = Path.Combine(DevicesPath, "SelectedSamples.ats");

			// as SamplesWindow.SaveSelectedSamples writes them
			XDocument xDoc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), new XElement("samples"));
			// The samples are loaded in the order they were written: first, then second.
			xDoc.Root.Add(new XElement("sample", first));
			xDoc.Root.Add(new XElement("sample", second));
			Utility.WriteXml(xDoc, file);

			try
			{
				var samples = Utility.LoadSelectedSamples();
				Assert.Equal(new[] { first, second }, samples.Select(s => s.Source).ToArray());
				Assert.Equal("UTO first", samples[0].SampleName);
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
