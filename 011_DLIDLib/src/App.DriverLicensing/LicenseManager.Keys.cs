using MelmeVel.DLIDLib.Licensing;
using System;
using System.Security.Cryptography;

namespace App.DriverLicensing
{
	internal sealed partial class LicenseManager
	{
		/// <summary>
		/// The RSA parameters of a strong-name public key (a 12-byte signature header, then a PUBLICKEYBLOB:
		/// BLOBHEADER, RSAPUBKEY "RSA1" with bit length and exponent, and the little-endian modulus).
		/// </summary>
		internal static RSAParameters jh(byte[] publicKey)
		{
			// The 12-byte signature header comes first, then the 8-byte BLOBHEADER, so RSAPUBKEY
			// starts at offset 20 and the modulus at 32.
			const int blobStart = 12;
			// 32 bytes reach the start of the modulus. The caller maps ArgumentNullException to
			// its own message.
			if (publicKey == null || publicKey.Length < blobStart + 20)
			{
				throw new ArgumentNullException("publicKey", "The assembly carries no public key.");
			}
			int rsaPubKey = blobStart + 8;
			if (BitConverter.ToUInt32(publicKey, rsaPubKey) != 0x31415352)
			{
				throw new CryptographicException("The public key is not an RSA1 key.");
			}
			// The modulus is bitLength / 8 bytes, for example 128 bytes for a 1024-bit key.
			int bitLength = BitConverter.ToInt32(publicKey, rsaPubKey + 4);
			byte[] exponent = BitConverter.GetBytes(BitConverter.ToUInt32(publicKey, rsaPubKey + 8));
			byte[] modulus = new byte[bitLength / 8];
			Array.Copy(publicKey, rsaPubKey + 12, modulus, 0, modulus.Length);
			// The blob stores both values little-endian, and RSAParameters expects big-endian.
			Array.Reverse(exponent);
			Array.Reverse(modulus);
			// Leading zero bytes are trimmed, but at least one byte is kept. 65537 is stored 01 00
			// 01 00, reverses to 00 01 00 01 and trims to 01 00 01.
			int leadingZeros = 0;
			while (leadingZeros < exponent.Length - 1 && exponent[leadingZeros] == 0)
			{
				leadingZeros++;
			}
			byte[] trimmedExponent = new byte[exponent.Length - leadingZeros];
			Array.Copy(exponent, leadingZeros, trimmedExponent, 0, trimmedExponent.Length);
			RSAParameters parameters = new RSAParameters();
			parameters.Modulus = modulus;
			parameters.Exponent = trimmedExponent;
			return parameters;
		}

		/// <summary>
		/// Whether the licence's application matches the host: same product and, where the licence names one, same public key.
		/// </summary>
		internal static bool jh(License license, ApplicationInfo host)
		{
			// The licence's AppInfo must not be null; the caller checks it.
			ApplicationInfo licensed = license.AppInfo;
			if (host == null)
			{
				return false;
			}
			if (!string.Equals(licensed.Product, host.Product, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			byte[] licensedKey = licensed.PublicKey;
			// A licence without a key matches any host with the same product name.
			if (licensedKey == null || licensedKey.Length == 0)
			{
				return true;
			}
			byte[] hostKey = host.PublicKey;
			if (hostKey == null || hostKey.Length != licensedKey.Length)
			{
				return false;
			}
			for (int index = 0; index < hostKey.Length; index++)
			{
				if (hostKey[index] != licensedKey[index])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Whether <paramref name="current"/> equals <paramref name="licensed"/> in its first <paramref name="depth"/> parts (all four when 0).
		/// </summary>
		internal static bool jh(Version licensed, Version current, byte depth)
		{
			// An unset Build or Revision is -1, so at depth 3 or 4 both versions must leave the
			// same parts unset.
			if (current == null)
			{
				return false;
			}
			int[] licensedParts = new int[] { licensed.Major, licensed.Minor, licensed.Build, licensed.Revision };
			int[] currentParts = new int[] { current.Major, current.Minor, current.Build, current.Revision };
			// Depth 0 or above 4 compares all four parts; depth 2 compares Major and Minor only.
			int count = depth == 0 || depth > 4 ? 4 : depth;
			for (int index = 0; index < count; index++)
			{
				if (licensedParts[index] != currentParts[index])
				{
					return false;
				}
			}
			return true;
		}
	}
}
