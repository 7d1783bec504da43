using System;
using System.Collections.Generic;
using MelmeVel.DLIDLib;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.Decryption;

namespace App.DriverLicensing
{
	/// <summary>
	/// Jurisdictions that encrypt their barcodes or single elements do not publish how; the library hands such data
	/// to the caller's <see cref="DecryptLicenseDelegate"/> or element decryptor and refuses it without one.
	/// </summary>
	internal partial class DecryptorRegistry
	{
		/// <summary>
		/// The issuer of a barcode whose data is encrypted, found from its unencrypted header:
		/// the file type ("ANSI " or "AAMVA") followed by the six-digit issuer identification number.
		/// </summary>
		internal static Issuer DetectIssuer(string rawData)
		{
			if (string.IsNullOrEmpty(rawData))
			{
				return Issuer.None;
			}
			// Only the first 32 characters are searched, so a file type found deeper in the data
			// is not taken as the header.
			int limit = Math.Min(rawData.Length, 32);
			foreach (string fileType in new string[] { StringTable.GetString(10036), StringTable.GetString(10061) })
			{
				int index = rawData.IndexOf(fileType, 0, limit, StringComparison.Ordinal);
				int issuerNumber;
				// The length check keeps Substring from throwing when the data ends within six
				// characters of the file type. A number that is not a defined Issuer falls through
				// to the next file type.
				if (index >= 0 && index + fileType.Length + 6 <= rawData.Length
					&& int.TryParse(rawData.Substring(index + fileType.Length, 6), out issuerNumber)
					&& Enum.IsDefined(typeof(Issuer), issuerNumber))
				{
					return (Issuer)issuerNumber;
				}
			}
			return Issuer.None;
		}

		/// <summary>
		/// Decrypts a whole barcode through the caller's decryptor.
		/// </summary>
		/// <exception cref="DecryptionException">Decryption is not licensed, no decryptor is set, or it gave nothing back.</exception>
		internal static string Decrypt(string rawData, Issuer issuer)
		{
			// The licence is checked before the decryptor, so an unlicensed caller gets the
			// licensing error even with a decryptor set.
			EnsureEnabled();
			if (decryptDelegate == null)
			{
				throw new DecryptionException("The barcode of " + issuer.ToString() + " is encrypted; set Parser.DecryptLicenseHandler to decrypt it.");
			}
			string decrypted = decryptDelegate(issuer, rawData);
			// An empty result is refused just as null is.
			if (string.IsNullOrEmpty(decrypted))
			{
				throw new DecryptionException("The barcode of " + issuer.ToString() + " could not be decrypted.");
			}
			return decrypted;
		}

		/// <summary>
		/// Decrypts one element of a barcode through the caller's element decryptor.
		/// </summary>
		/// <exception cref="DecryptionException">Decryption is not licensed or no element decryptor is set.</exception>
		internal static string Decrypt(string elementId, string elementData, DLID_PDF dlid)
		{
			EnsureEnabled();
			if (decryptor == null)
			{
				throw new DecryptionException("The element " + elementId + " of " + dlid.Issuer.ToString() + " is encrypted and no decryptor is set.");
			}
			// Whatever the element decryptor returns, null included, is passed back without
			// checks.
			return decryptor(dlid, elementId, elementData);
		}

		/// <summary>
		/// The elements embedded in a jurisdiction record that follows the data subfile (Illinois): the parts
		/// after the first that the segment terminator or record separator divides.
		/// </summary>
		internal static string[] ExtractSubfiles(string record, DlidHeader header)
		{
			List<string> elements = new List<string>();
			// Both header characters act as separators. Adjacent separators yield no empty parts.
			string[] parts = record.Split(new char[] { header.Subtype, header.Revision }, StringSplitOptions.RemoveEmptyEntries);
			// Starting at 1 skips the first part. Parts shorter than three characters are dropped.
			for (int index = 1; index < parts.Length; index++)
			{
				if (parts[index].Length >= 3)
				{
					elements.Add(parts[index]);
				}
			}
			return elements.ToArray();
		}

		private static void EnsureEnabled()
		{
			if (!featureEnabled)
			{
				throw new DecryptionException("Decryption is not licensed.");
			}
		}
	}
}
