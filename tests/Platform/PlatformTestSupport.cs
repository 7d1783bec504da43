using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK;
using CaldaVel.Tests.DocumentLibrary;

namespace MiteTia.Tests.Platform
{
	/// <summary>
	/// What the platform tests and their service host share: the state behind the access and licence checks, the service
	/// configuration they start the platform with, and the document samples they feed its sample reader with.
	/// </summary>
	internal static class PlatformTestSupport
	{
		/// <summary>The environment variable that the tests' app.config names the service configuration by.</summary>
		public const string ConfigurationVariable = "MITETIA_PLATFORM_TEST_CONFIG";

		/// <summary>Passes the strong-name check that the first Configuration.Load runs (the check the product keeps).</summary>
		public static void PassAccessCheck()
		{
			typeof(Configuration).GetField("m_SecurityChecked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		}

		/// <summary>Sets an active annual licence (with further feature options), as an activation would leave it.</summary>
		public static void ActivateLicence(params string[] features)
		{
			Type stateType = typeof(SoftwareLicense).GetNestedType("LicenseState", BindingFlags.NonPublic);
			object state = Activator.CreateInstance(stateType, true);
			stateType.GetField("License").SetValue(state, new XmlDocument());
			stateType.GetField("Type").SetValue(state, LicenseType.Annual);
			// Expiry is a year from today so the licence stays active for the whole run.
			stateType.GetField("ExpirationDate").SetValue(state, DateTime.Today.AddYears(1));
			stateType.GetField("MaintenanceExpirationDate").SetValue(state, DateTime.Today.AddYears(1));
			// Library_Full and Feature_Authentication always come first, then the given features.
			// Duplicates are kept.
			stateType.GetField("FeatureOptions").SetValue(state, new[] { "Library_Full", "Feature_Authentication" }.Concat(features).ToArray());
			typeof(SoftwareLicense).GetField("s_State", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, state);
		}

		/// <summary>Back to no licence.</summary>
		public static void DeactivateLicence()
		{
			Type stateType = typeof(SoftwareLicense).GetNestedType("LicenseState", BindingFlags.NonPublic);
			object empty = stateType.GetField("Empty", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			typeof(SoftwareLicense).GetField("s_State", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, empty);
		}

		/// <summary>
		/// Loads the shipped library (unless it is loaded) as DocumentLibraryManager.Load does once Access.Validate has passed,
		/// installing its database into a folder of the test run.
		/// </summary>
		public static void LoadLibraryBehindAccessCheck()
		{
			Type manager = typeof(DocumentLibraryManager);
			// A non-null load result means the library is already loaded, so repeated calls
			// neither reinstall nor reload it.
			if (manager.GetField("_loadResult", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) != null)
			{
				return;
			}
			string installFolder = NewFolder("library");
			manager.GetField("_databaseFile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "DocumentLibrary.sdf");
			manager.GetField("_distributionPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, ShippedLibrary);
			manager.GetField("_installPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Path.Combine(installFolder, "DocumentLibrary.sdf"));
			try
			{
				manager.GetMethod("LoadValidated", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "Windows", null });
			}
			catch (TargetInvocationException ex)
			{
				// The inner exception is rethrown so the test sees the loader's own exception
				// rather than the reflection wrapper.
				throw ex.InnerException;
			}
		}

		public static string ShippedLibrary
		{
			get { return Path.Combine(RepositoryRoot(), "029_Source", "Data", "DocumentLibrary.ats"); }
		}

		public static int FreePort()
		{
			// Port 0 lets the system pick an unused loopback port. The listener is stopped so the
			// caller can bind it.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// A session of the platform listening on a port of this machine (the session's own PlatformListenerPort is withdrawn
		/// from its callers; the port is its core's).
		/// </summary>
		public static MiteTiaSession NewSession(int port)
		{
			MiteTiaSession session = new MiteTiaSession { ThreadingModel = ThreadModel.MultiThreaded };
			object core = typeof(MiteTiaSession).GetField("m_Base", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session);
			core.GetType().GetProperty("PlatformListenerPort").SetValue(core, port);
			return session;
		}

		public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
		{
			DateTime until = DateTime.UtcNow.AddMilliseconds(milliseconds);
			while (DateTime.UtcNow < until)
			{
				if (condition())
				{
					return true;
				}
				System.Threading.Thread.Sleep(100);
			}
			// The condition is checked once more after the deadline, so a change during the last
			// 100 ms sleep still counts.
			return condition();
		}

		public static string NewFolder(string name)
		{
			// Each call makes a new GUID-named parent folder, so runs and calls never share files.
			// Nothing here deletes it.
			string folder = Path.Combine(Path.GetTempPath(), "mitetia-platform-" + Guid.NewGuid().ToString("N"), name);
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Writes the shipped service configuration with the test's log file, port, reader assembly, further readers (and data
		/// capture profiles, the <c>captureProfile</c> elements among them) and library, and names it by <see cref="ConfigurationVariable"/>.
		/// </summary>
		public static void WriteServiceConfiguration(int port, string readerAssembly, params XElement[] devices)
		{
			XDocument configuration = XDocument.Load(Path.Combine(RepositoryRoot(), "017_CaldaVelMiteTiaPlatformService", "src", "DAPService.xml"));
			XElement service = configuration.Root.Element("service");
			service.Element("logFilename").Value = Path.Combine(NewFolder("logs"), "DAPService.log");
			service.Element("listenerPort").Value = port.ToString();
			XElement platform = configuration.Root.Element("documentAuthenticationPlatform");
			platform.Element("readers").Element("settings").Element("pollingInterval").Value = "100";
			platform.Element("readers").Element("devices").Element("device").Element("assembly").Value = readerAssembly;
			// The first shipped device keeps its settings with the test reader's assembly. The
			// extra device elements are appended after it.
			platform.Element("readers").Element("devices").Add(devices.Where(it => it.Name == "device"));
			// Single throws unless the shipped file has exactly one dataProfiles element.
			platform.Descendants("dataProfiles").Single().Add(devices.Where(it => it.Name == "captureProfile"));
			platform.Element("engine").Element("documentLibrary").Element("libraryFileName").Value = ShippedLibrary;
			string file = Path.Combine(NewFolder("service"), "DAPService.xml");
			configuration.Save(file);
			// The variable is process-wide, so this must run before the service reads its
			// configuration.
			Environment.SetEnvironmentVariable(ConfigurationVariable, file);
		}

		/// <summary>
		/// A document sample file as the platform saves one: a passport data page (the library's drawing unless another is
		/// given) under white, infrared and ultraviolet light, as image files of a format (bmp, png, jp2), and its MRZ e-data.
		/// </summary>
		public static byte[] PassportSample(string[] lightings, string[] mrz, Bitmap page = null, string format = "bmp")
		{
			XElement images = new XElement("Images");
			foreach (string lighting in lightings)
			{
				// The given page is cloned so that disposing each lighting's bitmap leaves the
				// caller's page intact. An empty lightings array gives a sample with no images.
				using (Bitmap bitmap = page == null ? DocumentImages.Passport() : (Bitmap)page.Clone())
				{
					images.Add(new XElement("Image", new XAttribute("Id", Guid.NewGuid()), new XAttribute("Side", "Front"), new XAttribute("Lighting", lighting),
						new XAttribute("ContentType", "image/" + format), Convert.ToBase64String(ImageFile(bitmap, format))));
				}
			}
			XDocument sample = new XDocument(new XElement("Sample", new XAttribute("Id", Guid.NewGuid()),
				new XElement("MiteTia", new XAttribute("SoftwareVersion", "6.0.8"), new XAttribute("LibraryVersion", "1.0"), new XAttribute("CustomerName", ""), new XAttribute("LicenseKey", "")),
				new XElement("Reader", new XAttribute("DeviceClass", "SampleReader"), new XAttribute("DeviceName", "Test reader"), new XAttribute("SerialNumber", "0001"),
					new XAttribute("Calibrated", true), new XAttribute("CalibrationDate", "2024-05-01 10:30:00Z")),
				new XElement("Session", new XAttribute("DocumentType", "Passport"), new XAttribute("Result", "Unknown"), new XAttribute("RiskFactor", "0"),
					new XAttribute("Timestamp", "2024-05-01 10:30:00Z")),
				new XElement("Document",
					new XElement("Binaries", new XElement("Binary", new XAttribute("Id", Guid.NewGuid()), new XAttribute("DataSource", "MRZ"),
						Convert.ToBase64String(Encoding.ASCII.GetBytes(string.Join("\r", mrz))))),
					images)));

			byte[] xml;
			using (MemoryStream plain = new MemoryStream())
			{
				sample.Save(plain, SaveOptions.DisableFormatting);
				using (MemoryStream encoded = new EnDeCoder().EncodeStream(plain, false))
				{
					xml = encoded.ToArray();
				}
			}
			using (MemoryStream file = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(file))
			{
				// These eight bytes are written as they stand, ahead of the version and the length
				// of the encoded XML.
				writer.Write(new byte[] { 0x84, 0xBC, 0x00, 0x00, 0x80, 0xC4, 0x7B, 0x9E });
				// BinaryWriter writes ints as four little-endian bytes, so this is a 4-byte 1 and
				// the next line is a 4-byte length.
				writer.Write(1);
				writer.Write(xml.Length);
				writer.Write(xml);
				writer.Flush();
				return file.ToArray();
			}
		}

		/// <summary>
		/// An image file (bmp, png, jp2) of a bitmap; a PNG file with its resolution, as image programs write it (libgdiplus
		/// writes none): a pHYs chunk (pixels per metre) after the header chunk.
		/// </summary>
		public static byte[] ImageFile(Bitmap bitmap, string format)
		{
			using (MemoryStream image = new MemoryStream())
			{
				if (format == "jp2")
				{
					Jpeg2000Image.Save(bitmap, image);
					return image.ToArray();
				}
				bitmap.Save(image, format == "png" ? ImageFormat.Png : ImageFormat.Bmp);
				byte[] file = image.ToArray();
				if (format != "png")
				{
					return file;
				}
				uint perMetre = (uint)Math.Round(bitmap.HorizontalResolution / 0.0254);
				// The pHYs chunk follows the PNG layout: a 4-byte big-endian length (9), the type,
				// two 4-byte pixels-per-metre values (X, then Y) and a unit byte of 1 for metres.
				// At 96 dpi, 96 / 0.0254 = 3779.5 rounds to 3780 per metre.
				byte[] chunk = new byte[] { 0, 0, 0, 9, (byte)'p', (byte)'H', (byte)'Y', (byte)'s' }.Concat(BigEndian(perMetre)).Concat(BigEndian(perMetre)).Concat(new byte[] { 1 }).ToArray();
				uint crc = 0xFFFFFFFF;
				// The chunk CRC covers the type and data but not the length field, so it starts at
				// index 4.
				for (int i = 4; i < chunk.Length; i++)
				{
					crc ^= chunk[i];
					for (int bit = 0; bit < 8; bit++)
					{
						// This is the bitwise CRC-32 step used by PNG. 0 - (crc & 1) is all ones
						// when the low bit is set and zero otherwise, so the polynomial is XORed
						// in only then.
						crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
					}
				}
				// The chunk goes in at offset 33, which is the 8-byte PNG signature plus the
				// 25-byte IHDR chunk (4 length, 4 type, 13 data, 4 CRC). The header chunk must
				// come first.
				return file.Take(33).Concat(chunk).Concat(BigEndian(~crc)).Concat(file.Skip(33)).ToArray();
			}
		}

		private static byte[] BigEndian(uint value)
		{
			return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}

		private static string RepositoryRoot([CallerFilePath] string sourceFile = "")
		{
			// CallerFilePath is fixed at compile time to this file's path, and two levels up from
			// tests/Platform is the repository root.
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(sourceFile), "..", ".."));
		}
	}
}
