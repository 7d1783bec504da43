using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.Common;

namespace MiteTia.Tests.Readers
{
	/// <summary>
	/// What the reader tests share: the state behind the licence and access checks, the files they feed the
	/// readers with, and waiting for the readers' events.
	/// </summary>
	internal static class ReaderTestSupport
	{
		/// <summary>
		/// These are two 44-character lines joined by "\n". Tests that compare a reader's output
		/// replace "\r" with "\n" first.
		/// </summary>
		public const string Td3Mrz =
			"P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<\n" +
			"L898902C36UTO7408122F1204159ZE184226B<<<<<10";

		/// <summary>Passes the strong-name check that the first Configuration.Load runs (the check the product keeps).</summary>
		public static void PassAccessCheck()
		{
			// This sets a private static field through reflection. If the field is renamed,
			// GetField returns null and this line throws.
			typeof(Configuration).GetField("m_SecurityChecked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		}

		/// <summary>Sets an active licence with the given feature options, as an activation would leave it.</summary>
		public static void ActivateLicence(params string[] featureOptions)
		{
			// The nested type and its fields are found by name, so the names here must match the
			// licence class.
			Type stateType = typeof(SoftwareLicense).GetNestedType("LicenseState", BindingFlags.NonPublic);
			object state = Activator.CreateInstance(stateType, true);
			stateType.GetField("License").SetValue(state, new XmlDocument());
			stateType.GetField("FeatureOptions").SetValue(state, featureOptions);
			// MaxValue, so the licence never expires during a test.
			stateType.GetField("ExpirationDate").SetValue(state, DateTime.MaxValue);
			typeof(SoftwareLicense).GetField("s_State", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, state);
		}

		/// <summary>Back to no licence.</summary>
		public static void DeactivateLicence()
		{
			Type stateType = typeof(SoftwareLicense).GetNestedType("LicenseState", BindingFlags.NonPublic);
			// Empty is the state with no licence.
			object empty = stateType.GetField("Empty").GetValue(null);
			typeof(SoftwareLicense).GetField("s_State", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, empty);
		}

		public static string NewFolder(string name)
		{
			// A GUID parent per call keeps tests from seeing each other's files, while the leaf
			// keeps the name the caller gave.
			string folder = Path.Combine(Path.GetTempPath(), "mitetia-readers-" + Guid.NewGuid().ToString("N"), name);
			Directory.CreateDirectory(folder);
			return folder;
		}

		public static void WriteImage(string file, int width, int height, Color color)
		{
			using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					g.Clear(color);
				bitmap.SetResolution(300, 300);
				bitmap.Save(file, ImageFormat.Png);
			}
		}

		/// <summary>An ICAO DG1: tag 61 holding tag 5F1F with the MRZ.</summary>
		public static byte[] IcaoDG1(string mrz)
		{
			// Example: two 44-character lines give 88 bytes, so inner is 91 bytes and the DG1 93.
			// Each length is one byte, which BER allows only below 128.
			byte[] text = Encoding.ASCII.GetBytes(mrz.Replace("\n", string.Empty));
			var inner = new List<byte> { 0x5F, 0x1F, (byte)text.Length };
			inner.AddRange(text);
			var dg1 = new List<byte> { 0x61, (byte)inner.Count };
			dg1.AddRange(inner);
			return dg1.ToArray();
		}

		/// <summary>The lighting name the readers look images up by (axis then spectrum).</summary>
		public static string LightingName(DocumentLighting lighting)
		{
			// For example, Vertical with White gives "VerticalWhite", while axis None gives just
			// "White".
			return (lighting.Axis == DocumentLighting.LightAxis.None ? string.Empty : lighting.Axis.ToString()) + lighting.Spectrum;
		}

		/// <summary>A sample directory as the collector writes it: sample.xml, MRZ and DG1 data, a front image per lighting.</summary>
		public static string WriteSample(params DocumentLighting[] lightings)
		{
			string folder = NewFolder("UTO passport");
			File.WriteAllText(Path.Combine(folder, "sample.xml"),
				"<sample><name>UTO passport</name><type>Passport TD3</type>" +
				"<session><date>2024-05-01T10:30:00</date><device>Test reader</device></session></sample>");
			File.WriteAllBytes(Path.Combine(folder, "MRZ.dat"), Encoding.ASCII.GetBytes(Td3Mrz));
			File.WriteAllBytes(Path.Combine(folder, "SmartCard_EF.DG1.dat"), IcaoDG1(Td3Mrz));
			// Shades 40, 100, 160 and 220 give widths 44, 50, 56 and 62. A fifth lighting would
			// reach shade 280, which Color.FromArgb rejects.
			int shade = 40;
			foreach (DocumentLighting lighting in lightings)
			{
				using (var bitmap = new Bitmap(40 + shade / 10, 25, PixelFormat.Format24bppRgb))
				{
					using (Graphics g = Graphics.FromImage(bitmap))
						g.Clear(Color.FromArgb(shade, shade, shade));
					Jpeg2000Image.Save(bitmap, Path.Combine(folder, LightingName(lighting) + ".jp2"));
				}
				shade += 60;
			}
			return folder;
		}

		public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
		{
			var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
			while (DateTime.UtcNow < until)
			{
				if (condition())
					return true;
				// The condition is polled every 50 ms.
				Thread.Sleep(50);
			}
			// One last check runs after the deadline, so a condition met during the final sleep
			// still counts.
			return condition();
		}
	}
}
