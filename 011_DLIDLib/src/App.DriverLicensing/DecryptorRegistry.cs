/*
 * Process-wide holder for a licence decryption delegate and an element transform, which other code
 * sets and reads through the two static properties. The static constructor runs once, on first use
 * of the type, and records whether the loaded licence enables feature 'D' or 'E'.
 */
using MelmeVel.DLIDLib;
using System.Text;

namespace App.DriverLicensing
{
    internal partial class DecryptorRegistry
	{
		private static DecryptLicenseDelegate decryptDelegate;

		private static ElementTransform decryptor;

		private static readonly string firstKey;

		private static readonly string secondKey;

		/// <summary>
		/// Only ever set to true; it stays false when neither feature is enabled.
		/// </summary>
		private static bool featureEnabled;

		public DecryptorRegistry()
		{
		}

		static DecryptorRegistry()
		{
			DecryptorRegistry.firstKey = Encoding.Default.GetString(new byte[]
			{
				0,
				0,
				0,
				0,
				0
			}, 0, 5);
			DecryptorRegistry.secondKey = Encoding.Default.GetString(new byte[]
			{
				0,
				0,
				0,
				0,
				0
			}, 0, 5);
			bool flag = Defaults.License.IsFeatureEnabled('D') || Defaults.License.IsFeatureEnabled('E');
			if (flag)
			{
				DecryptorRegistry.featureEnabled = true;
			}
		}

		/// <summary>
		/// Plain static get and set with no locking, so any assignment replaces the delegate for
		/// every caller in the process.
		/// </summary>
		internal static DecryptLicenseDelegate DecryptDelegate
		{
			get
			{
				DecryptLicenseDelegate result = DecryptorRegistry.decryptDelegate;
				return result;
			}
			set
			{
				DecryptorRegistry.decryptDelegate = value;
			}
		}

		internal static ElementTransform Decryptor
		{
			get
			{
				ElementTransform result = DecryptorRegistry.decryptor;
				return result;
			}
			set
			{
				DecryptorRegistry.decryptor = value;
			}
		}
	}
}
