using System;
using System.IO;
using System.Reflection;
using System.Text;
using CaldaVel.Common;
using CaldaVel.MiteTia.Common;
using Xunit;

namespace MiteTia.Tests.MiteTiaCommon
{
	public class CaptureProfileTests
	{
		public CaptureProfileTests()
		{
			// Tests begin behind the strong-name check of the first Configuration.
			typeof(Configuration).GetField("m_SecurityChecked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		}

		[Fact]
		public void ProfilesAndLightingLoadFromAndSaveToXmlConfiguration()
		{
			// The GUID suffix gives each run its own folder, so a reader.xml left by an earlier
			// run is never read.
			string folder = Path.Combine(Path.GetTempPath().ToLowerInvariant(), "mitetia-common-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string file = Path.Combine(folder, "reader.xml");
			byte[] xml = Encoding.UTF8.GetBytes(
				"<reader><profile><side>Back</side>" +
				"<lighting><spectrum>NearInfrared</spectrum><axis>CustomAngle</axis><primaryAngle>45</primaryAngle><secondaryAngle>135</secondaryAngle><elevationAngle>30</elevationAngle></lighting>" +
				"<settings><resolutionRequired>Minimum</resolutionRequired><minimumResolution>600</minimumResolution></settings>" +
				"</profile><visible><spectrum>White</spectrum><axis>Default</axis></visible></reader>");
			// Configuration files are saved encoded only.
			using (MemoryStream encoded = new EnDeCoder().EncodeStream(new MemoryStream(xml), false))
				File.WriteAllBytes(file, encoded.ToArray());

			// LoadFile reads the encoded file written just above.
			Configuration config = Configuration.LoadFile(file);
			var profile = new DocumentCaptureProfile();
			profile.LoadConfigData(config.RootNode["profile"]);
			Assert.Equal(DocumentSide.Back, profile.Side);
			Assert.Equal(DocumentLighting.LightSpectrum.NearInfrared, profile.Lighting.Spectrum);
			Assert.Equal(45, profile.Lighting.PrimaryAngle);
			Assert.Equal(135, profile.Lighting.SecondaryAngle);
			Assert.Equal(30, profile.Lighting.ElevationAngle);
			Assert.Equal(600, profile.Settings.MinimumResolution);

			var visible = new DocumentLighting();
			visible.LoadConfigData(config.RootNode["visible"]);
			// A node holding only a White spectrum and the Default axis must load equal to the
			// one-argument constructor. The constructor's other defaults have to match what
			// loading leaves unset.
			Assert.Equal(new DocumentLighting(DocumentLighting.LightSpectrum.White), visible);

			// The intensity is changed before saving, so the round trip covers a value the loaded
			// file never held.
			profile.Lighting.PrimaryAngleIntensity = 0.5;
			// The profile is saved under a new "saved" node beside the original "profile" node.
			// The loaded profile is therefore compared with a separately stored copy.
			profile.SaveConfigData(config.RootNode.AddNode("saved"));
			config.SaveFile(Encoding.UTF8);

			var reloaded = new DocumentCaptureProfile();
			// The file is loaded again, so "saved" goes through SaveFile and back from disk rather
			// than being read from memory.
			reloaded.LoadConfigData(Configuration.LoadFile(file).RootNode["saved"]);
			Assert.Equal(profile, reloaded);
			Assert.Equal(0.5, reloaded.Lighting.PrimaryAngleIntensity);
		}
	}
}
