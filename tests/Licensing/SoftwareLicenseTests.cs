using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using CaldaVel.Common;
using CaldaVel.EnterpriseServices.StandIn;
using Xunit;

namespace MiteTia.Tests.Licensing
{
	/// <summary>
	/// SoftwareLicense on a machine without an activated license, against the licence-server stand-in (which
	/// always refuses). Each test points the license directory at its own temporary folder.
	/// </summary>
	[Collection("CaldaVel.Common.SoftwareLicense")]
	public class SoftwareLicenseTests : IDisposable
	{
		/// <summary>
		/// 36 symbols; a character's index is its value in the check sum.
		/// </summary>
		private const string KeyCharacters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		private readonly string m_Folder;
		private readonly LicenseServerHost m_Server;

		public SoftwareLicenseTests()
		{
			m_Folder = Path.Combine(Path.GetTempPath(), "license-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_Folder);
			m_Server = new LicenseServerHost(GetFreePort());
			// Read when needed rather than only at Initialize: ReachabilityOfServerAndService
			// changes it after Initialize and sees the effect. Dispose clears it so it does not
			// reach other tests.
			Environment.SetEnvironmentVariable("LicenseServiceAddress", m_Server.LicenseServiceAddress);
			SoftwareLicense.Initialize(m_Folder, LicenseProduct.MiteTiaPlatform, false);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("LicenseServiceAddress", null);
			m_Server.Dispose();
			Directory.Delete(m_Folder, true);
		}

		[Fact]
		public void CleanMachineIsNotActiveAndHasNoFeatures()
		{
			Assert.NotEqual(LicenseStatus.Active, SoftwareLicense.Status);
			Assert.Equal(LicenseClass.None, SoftwareLicense.Class);
			Assert.Equal(string.Empty, SoftwareLicense.Key);
			Assert.Empty(SoftwareLicense.FeatureOptions);
			Assert.False(SoftwareLicense.GetIsFeatureOptionEnabled("Feature_SDK"));
			Assert.False(SoftwareLicense.GetIsFeatureOptionEnabled("Library_Full"));

			bool valid;
			Assert.Null(SoftwareLicense.CheckForProductUpdate(m_Server.LicenseServerAddress, out valid));
			Assert.False(valid);
		}

		[Theory]
		[InlineData("ABCDE-FGHIJ-KLMNO-PQRST-UVWX", LicenseClass.Document)]
		[InlineData("VBCDE-FGHIJ-KLMNO-PQRST-UVWX", LicenseClass.Volume)]
		public void WellFormedKeyNamesItsClass(string keyWithoutCheck, LicenseClass expected)
		{
			string key = WithCheckCharacter(keyWithoutCheck);

			Assert.Equal(expected, SoftwareLicense.ValidateLicenseKey(key));
			// Surrounding spaces and lower case are accepted.
			Assert.Equal(expected, SoftwareLicense.ValidateLicenseKey(" " + key.ToLowerInvariant() + " "));
		}

		[Fact]
		public void MalformedKeysAreRefused()
		{
			string key = WithCheckCharacter("ABCDE-FGHIJ-KLMNO-PQRST-UVWX");
			// The next symbol along, wrapping Z to 0, so the check character is always wrong.
			char wrongCheck = KeyCharacters[(KeyCharacters.IndexOf(key[key.Length - 1]) + 1) % KeyCharacters.Length];

			Assert.Equal(LicenseClass.None, SoftwareLicense.ValidateLicenseKey(key.Substring(0, key.Length - 1) + wrongCheck));
			// Rejected without dashes, cut after four groups (23 characters), and with a character
			// outside KeyCharacters.
			Assert.Equal(LicenseClass.None, SoftwareLicense.ValidateLicenseKey(key.Replace("-", string.Empty)));
			Assert.Equal(LicenseClass.None, SoftwareLicense.ValidateLicenseKey(key.Substring(0, 23)));
			Assert.Equal(LicenseClass.None, SoftwareLicense.ValidateLicenseKey(key.Replace('K', '!')));
			Assert.Equal(LicenseClass.None, SoftwareLicense.ValidateLicenseKey(null));
		}

		[Fact]
		public void ActivationIsRefusedByTheStandInServer()
		{
			string key = WithCheckCharacter("ABCDE-FGHIJ-KLMNO-PQRST-UVWX");
			int changes = 0;
			EventHandler<LicenseChangedEventArgs> counter = (sender, e) => changes++;
			SoftwareLicense.Changed += counter;
			try
			{
				// Over the Internet (the license service named by the LicenseServiceAddress setting): the refusal
				// is the service's own answer, not a failure to reach it
				CaldaVelException refused = Assert.Throws<CaldaVelException>(() => SoftwareLicense.Activate(key));
				Assert.Equal(LicenseServerHost.ActivationRefusal, refused.Message);
				Assert.Equal(LicenseServerHost.ActivationRefusal, refused.Data["result"]);

				// Through a license server (the one that answers)
				Assert.True(SoftwareLicense.VerifyLicenseServer(m_Server.LicenseServerAddress));
				// Starts true so that the assertion shows the call set it to false.
				bool activatedOnWeb = true;
				refused = Assert.Throws<CaldaVelException>(() => SoftwareLicense.Activate(key, m_Server.LicenseServerAddress, out activatedOnWeb));
				Assert.False(activatedOnWeb);
				Assert.Equal(LicenseServerHost.ActivationRefusal, refused.Message);
			}
			finally
			{
				SoftwareLicense.Changed -= counter;
			}

			// The refusals change nothing: no Changed event and no file in the licence folder.
			Assert.Equal(0, changes);
			Assert.NotEqual(LicenseStatus.Active, SoftwareLicense.Status);
			Assert.Equal(LicenseClass.None, SoftwareLicense.Class);
			Assert.Empty(Directory.GetFiles(m_Folder));
		}

		[Fact]
		public void ReachabilityOfServerAndService()
		{
			Assert.True(SoftwareLicense.VerifyLicenseServer(m_Server.LicenseServerAddress));
			Assert.True(SoftwareLicense.GetIsInternetAvailable());

			string nowhere = string.Format("http://localhost:{0}/LicenseServer/", GetFreePort());
			Assert.False(SoftwareLicense.VerifyLicenseServer(nowhere));
			// An empty address gives false rather than an exception.
			Assert.False(SoftwareLicense.VerifyLicenseServer(string.Empty));
			// Points the service at a free port where nothing is listening.
			Environment.SetEnvironmentVariable("LicenseServiceAddress", nowhere.Replace("LicenseServer", "LicenseService"));
			Assert.False(SoftwareLicense.GetIsInternetAvailable());
		}

		[Fact]
		public void DeactivateWithoutLicenseDoesNothing()
		{
			bool deactivatedOnWeb;
			SoftwareLicense.Deactivate(null, out deactivatedOnWeb);

			Assert.False(deactivatedOnWeb);
			Assert.NotEqual(LicenseStatus.Active, SoftwareLicense.Status);
		}

		[Fact]
		public void ActivationRequestFileIsWritten()
		{
			string key = WithCheckCharacter("ABCDE-FGHIJ-KLMNO-PQRST-UVWX");
			string file = Path.Combine(m_Folder, string.Format("Request_{0}_{1}.dlsc", "MiteTia", Environment.MachineName));

			XmlDocument request = SoftwareLicense.CreateActivationRequest(key);
			using (Stream stream = File.Create(file))
			{
				request.Save(stream);
			}

			XmlDocument saved = new XmlDocument();
			saved.Load(file);
			Assert.Equal("MiteTia", saved.SelectSingleNode("/ActivationRequest/Product").InnerText);
			Assert.Equal("Document", saved.SelectSingleNode("/ActivationRequest/Class").InnerText);
			Assert.Equal(Environment.MachineName, saved.SelectSingleNode("/ActivationRequest/MachineName").InnerText);
			string encodedKey = saved.SelectSingleNode("/ActivationRequest/LicenseKey").InnerText;
			// The key appears only in encoded form, never as plain text in the file.
			Assert.DoesNotContain(key, File.ReadAllText(file));
			Assert.Equal(key, new EnDeCoder().DecodeString(encodedKey));

			// A key of two groups throws instead of producing a request.
			Assert.Throws<CaldaVelException>(() => SoftwareLicense.CreateActivationRequest("ABCDE-FGHIJ"));
		}

		[Fact]
		public void LicenseNotSignedByTheLicenseServiceIsNotLoaded()
		{
			string key = WithCheckCharacter("ABCDE-FGHIJ-KLMNO-PQRST-UVWX");
			XmlDocument license = MakeLicense(key);

			// Installing it as a license file is refused, and nothing is kept
			using (MemoryStream stream = new MemoryStream())
			{
				license.Save(stream);
				stream.Position = 0;
				// Rewound because Save leaves the position at the end.
				Assert.Throws<CaldaVelException>(() => SoftwareLicense.Activate(key, stream));
			}
			Assert.Empty(Directory.GetFiles(m_Folder));

			// Put in place by hand, it is not loaded
			license.Save(Path.Combine(m_Folder, SoftwareLicense.LicenseFileName));
			// Initialize is called again so the folder with the hand-placed file is read.
			SoftwareLicense.Initialize(m_Folder, LicenseProduct.MiteTiaPlatform, false);

			Assert.NotEqual(LicenseStatus.Active, SoftwareLicense.Status);
			Assert.Equal(LicenseClass.None, SoftwareLicense.Class);
			Assert.False(SoftwareLicense.GetIsFeatureOptionEnabled("Feature_SDK"));
		}

		/// <summary>
		/// Weighted sum of symbol values, weighting each by its 1-based position with dashes
		/// removed, taken mod 36. For "AB": 10×1 + 11×2 = 32, giving 'W'.
		/// </summary>
		private static string WithCheckCharacter(string keyWithoutCheck)
		{
			string characters = keyWithoutCheck.Replace("-", string.Empty);
			int sum = 0;
			for (int i = 0; i < characters.Length; i++)
			{
				sum += KeyCharacters.IndexOf(characters[i]) * (i + 1);
			}
			return keyWithoutCheck + KeyCharacters[sum % KeyCharacters.Length];
		}

		private static int GetFreePort()
		{
			// Port 0 lets the system pick a free port, which is read back before the listener
			// closes.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// A license for this machine and key with every field filled, signed with a key of the test's own
		/// (saved unindented, so that only the signing key keeps it from verifying).
		/// </summary>
		private static XmlDocument MakeLicense(string key)
		{
			// The content names this machine and holds the key encoded, so only the signature can
			// stop it from loading.
			XmlDocument content = new XmlDocument();
			content.LoadXml(string.Format(
				"<Info><Application><Name>MITETIA_PRO_RT</Name></Application><Machine><Name>{0}</Name></Machine>" +
				"<Customer><Name>Customer</Name></Customer><Activation><Id>{1}</Id><Date>2026-01-01T00:00:00Z</Date></Activation>" +
				"<CustomData><Item Name=\"lcd\">{2}</Item></CustomData><ServerData><LicenseData><Type>Permanent</Type>" +
				"<Edition>Professional</Edition><MaintenanceExpirationDate>2099-01-01T00:00:00Z</MaintenanceExpirationDate>" +
				"<FeatureOptions><FeatureOption>Feature_SDK</FeatureOption></FeatureOptions></LicenseData></ServerData></Info>",
				Environment.MachineName, Guid.NewGuid(), new EnDeCoder().EncodeString(key)));

			using (RSA signingKey = RSA.Create())
			{
				XmlDocument owner = new XmlDocument();
				SignedXml signedXml = new SignedXml(owner) { SigningKey = signingKey };
				DataObject info = new DataObject { Id = "LicenseInfoId", Data = content.DocumentElement.ChildNodes };
				signedXml.AddObject(info);
				// The reference to the object's Id makes the signature cover the Info children
				// wrapped in that object.
				signedXml.AddReference(new Reference("#LicenseInfoId"));
				signedXml.ComputeSignature();

				// Whitespace is preserved so saving and reloading cannot change the signed
				// content.
				XmlDocument license = new XmlDocument { PreserveWhitespace = true };
				license.AppendChild(license.ImportNode(signedXml.GetXml(), true));
				return license;
			}
		}
	}
}
