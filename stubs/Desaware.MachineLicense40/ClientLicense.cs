// Stand-in for the Desaware MachineLicense 4.0 licensing library (Desaware.MachineLicense40.dll), which no
// registry serves. It holds only the members the installer custom actions call, and it always refuses:
// no installation code verifies, no licence file verifies, and a refused licence yields no data.
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Desaware.MachineLicense40
{
	/// <summary>
	/// Whether a time server is consulted while verifying a licence.
	/// </summary>
	public enum TimeServerOptions
	{
		/// <summary>No time server is consulted.</summary>
		Disabled = 0,

		/// <summary>A time server is consulted.</summary>
		Enabled = 1
	}

	/// <summary>
	/// The outcome of a licence verification.
	/// </summary>
	public enum LicenseVerification
	{
		/// <summary>The licence is not valid.</summary>
		Invalid = 0,

		/// <summary>The licence is valid.</summary>
		Valid = 1
	}

	/// <summary>
	/// The licence of one application on this machine.
	/// </summary>
	public class ClientLicense
	{
		/// <summary>
		/// Initializes the licence of an application.
		/// </summary>
		/// <param name="applicationName">The licensed application.</param>
		public ClientLicense(string applicationName)
		{
			ApplicationName = applicationName;
			TimerServerSettings = TimeServerOptions.Disabled;
		}

		/// <summary>The licensed application.</summary>
		public string ApplicationName { get; private set; }

		/// <summary>The licence file.</summary>
		public string LicenseFilePath { get; set; }

		/// <summary>Time allowed to the licence server, in milliseconds.</summary>
		public int ServerTimeout { get; set; }

		/// <summary>Whether a time server is consulted.</summary>
		public TimeServerOptions TimerServerSettings { get; set; }

		/// <summary>Custom data of a verified licence; null until a licence verifies.</summary>
		public IDictionary<string, string> CustomData { get; private set; }

		/// <summary>Server metadata of a verified licence; null until a licence verifies.</summary>
		public IDictionary ServerMetaData { get; private set; }

		/// <summary>Server data of a verified licence; null until a licence verifies.</summary>
		public string ServerData { get; private set; }

		/// <summary>
		/// Verifies an installation code (licence key) for the application. Always refused.
		/// </summary>
		public bool VerifyInstallationCode(string installationCode)
		{
			return false;
		}

		/// <summary>
		/// Verifies a licence document for the application. Always refused: the licence data stays empty.
		/// </summary>
		public LicenseVerification VerifyLicense(bool contactServer, XmlDocument license)
		{
			CustomData = null;
			ServerMetaData = null;
			ServerData = null;
			return LicenseVerification.Invalid;
		}

		/// <summary>
		/// Decrypts server data of a verified licence. Without a verified licence there is nothing to decrypt.
		/// </summary>
		public string GetEncryptedServerData(string applicationName, byte[] vector, string data)
		{
			return null;
		}
	}
}
