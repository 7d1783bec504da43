/*
 * Holds the process-wide licence state: the running assembly's version and a build date derived
 * from it, the host application identity, and the licence once unlocked. Initialize must run
 * before Unlock, because the byte-array overload throws when no application identity is recorded.
 * Every Unlock overload ends in Unlock(byte[]), which AES-decrypts the data, splits off and
 * verifies an RSA signature, GZip-decompresses the signed part and deserializes it as XML into a
 * License. It then checks application identity, version, build date and issue date. isUnlocked is
 * cleared at the start of each attempt and set only after all checks pass.
 */
using MelmeVel.DLIDLib.Licensing;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace App.DriverLicensing
{
    [StandardModule]
	internal sealed partial class LicenseManager
	{
		private const int SaltSize = 8;

		private const int HashSize = 20;

		private const int LengthSize = 4;

		private static Version version;

		private static DateTime buildDate;

		/// <summary>
		/// Copied from the licence during Unlock, before the issue-date check, and not compared
		/// with the current time here.
		/// </summary>
		private static DateTime expirationDate;

		private static ApplicationInfo applicationInfo;

		private static License license;

		private static bool isUnlocked;

		static LicenseManager()
		{
			LicenseManager.version = Assembly.GetExecutingAssembly().GetName().Version;
			DateTime d = new DateTime(2000, 1, 1);
			DateTime dateTime = d;
			DateTime dateTime2 = dateTime.AddDays(checked((double)LicenseManager.version.Build));
			// Build counts days from the base date and Revision counts two-second steps, so Build
			// 100 with Revision 3600 gives 100 days after the base at two hours past midnight.
			LicenseManager.buildDate = dateTime2.AddSeconds(checked((double)(LicenseManager.version.Revision * 2)));
		}

		public static Version Version
		{
			get
			{
				Version result = LicenseManager.version;
				return result;
			}
		}

		public static DateTime BuildDate
		{
			get
			{
				DateTime result = LicenseManager.buildDate;
				return result;
			}
		}

		public static License License
		{
			get
			{
				License result = LicenseManager.license;
				return result;
			}
		}

		public static bool IsUnlocked
		{
			get
			{
				bool result = LicenseManager.isUnlocked;
				return result;
			}
		}

		public static void Initialize()
		{
			// Walks from the outermost frame inward and registers the assembly of the first frame
			// whose type name starts with neither string-table prefix. If every frame matches,
			// nothing is recorded and a later Unlock(byte[]) throws InvalidOperationException.
			StackTrace stackTrace = new StackTrace();
			int num = checked(stackTrace.FrameCount - 1);
			int num2 = 0;
			while (num >= num2)
			{
				StackFrame frame = stackTrace.GetFrame(num);
				MethodBase method = frame.GetMethod();
				bool flag = method.ReflectedType.FullName.StartsWith(StringTable.GetString(191)) | method.ReflectedType.FullName.StartsWith(StringTable.GetString(206));
				if (!flag)
				{
					LicenseManager.Initialize(Assembly.GetAssembly(method.ReflectedType));
					break;
				}
				num = checked(num + -1);
			}
		}

		public static void Initialize(Assembly HostAssembly)
		{
			bool flag = HostAssembly == null;
			if (flag)
			{
				throw new ArgumentNullException(StringTable.GetString(281));
			}
			LicenseManager.applicationInfo = new ApplicationInfo(HostAssembly);
		}

		public static bool Unlock()
		{
			bool result = LicenseManager.Unlock(Assembly.GetEntryAssembly());
			return result;
		}

		public static bool Unlock(Assembly ResourceAssembly)
		{
			// Falls back to the resource name held in the string table.
			bool result = LicenseManager.Unlock(ResourceAssembly, StringTable.GetString(306));
			return result;
		}

		public static bool Unlock(Assembly ResourceAssembly, string ResourceName)
		{
			LicenseManager.isUnlocked = false;
			bool result;
			using (Stream manifestResourceStream = ResourceAssembly.GetManifestResourceStream(ResourceName))
			{
				bool flag = manifestResourceStream == null;
				if (flag)
				{
					throw new ArgumentException(StringTable.GetString(384));
				}
				bool flag2 = manifestResourceStream.Length <= 0L;
				if (flag2)
				{
					throw new ArgumentException(StringTable.GetString(327));
				}
				// The whole resource is buffered and handed to the byte-array overload, which
				// performs all validation.
				byte[] array = new byte[checked((int)manifestResourceStream.Length)];
				int num = manifestResourceStream.Read(array, 0, checked((int)manifestResourceStream.Length));
				result = LicenseManager.Unlock(array);
			}
			return result;
		}

		public static bool Unlock(string LicenseFilename)
		{
			LicenseManager.isUnlocked = false;
			// A missing file raises ArgumentException rather than a file-not-found exception.
			bool flag = !File.Exists(LicenseFilename);
			bool result;
			if (flag)
			{
				throw new ArgumentException(StringTable.GetString(453));
			}
			byte[] licenseData = File.ReadAllBytes(LicenseFilename);
			result = LicenseManager.Unlock(licenseData);
			return result;
		}

		public static bool Unlock(byte[] LicenseData)
		{
			// Cleared first so a failed or throwing attempt leaves IsUnlocked false, even if an
			// earlier call had succeeded.
			LicenseManager.isUnlocked = false;
			bool flag = LicenseManager.applicationInfo == null;
			if (flag)
			{
				throw new InvalidOperationException(StringTable.GetString(514));
			}
			bool flag2 = LicenseData == null || LicenseData.Length == 0;
			if (flag2)
			{
				throw new ArgumentNullException(StringTable.GetString(633));
			}
			byte[] array;
			try
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					AesCryptoServiceProvider aesCryptoServiceProvider = new AesCryptoServiceProvider();
					KeyDeriver keyDeriver = new KeyDeriver(32);
					aesCryptoServiceProvider.Padding = PaddingMode.PKCS7;
					// Key and IV come from this library's own assembly name and public key, so the
					// data only decrypts under an assembly with that same name and key.
					aesCryptoServiceProvider.Key = keyDeriver.GetBytes(Assembly.GetExecutingAssembly().GetName().Name, checked(aesCryptoServiceProvider.KeySize / 8));
					aesCryptoServiceProvider.IV = keyDeriver.GetBytes(Assembly.GetExecutingAssembly().GetName().GetPublicKey(), checked(aesCryptoServiceProvider.BlockSize / 8));
					using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aesCryptoServiceProvider.CreateDecryptor(), CryptoStreamMode.Write))
					{
						cryptoStream.Write(LicenseData, 0, LicenseData.Length);
						cryptoStream.FlushFinalBlock();
						// Decrypted layout is payload, then signature, then a four-byte signature
						// length at the very end. For example, 300 decrypted bytes whose last four
						// give 128 split into a payload of bytes 0–167 and a signature of bytes
						// 168–295.
						memoryStream.Position = checked(memoryStream.Length - 4L);
						byte[] array2 = new byte[4];
						int num = memoryStream.Read(array2, 0, 4);
						byte[] array3 = new byte[BitConverter.ToInt32(array2, 0)];
						array = new byte[checked((int)(memoryStream.Length - (long)array3.Length - 4L))];
						memoryStream.Position = 0L;
						int num2 = memoryStream.Read(array, 0, array.Length);
						int num3 = memoryStream.Read(array3, 0, array3.Length);
						// Keys go to the per-user store rather than the machine store.
						RSACryptoServiceProvider.UseMachineKeyStore = false;
						RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider();
						try
						{
							// Any failure building the public-key parameters becomes a
							// LicensingException, with one message for a null argument and another
							// for every other error.
							RSAParameters g = LicenseManager.jh(Assembly.GetExecutingAssembly().GetName().GetPublicKey());
							rsaCryptoServiceProvider.ImportParameters(g);
						}
						catch (ArgumentNullException ex)
						{
							ProjectData.SetProjectError(ex);
							ArgumentNullException ex2 = ex;
							throw new LicensingException(StringTable.GetString(656));
						}
						catch (Exception ex3)
						{
							ProjectData.SetProjectError(ex3);
							Exception ex4 = ex3;
							throw new LicensingException(StringTable.GetString(757));
						}
						// Verifies a SHA-1 signature over the payload. A mismatch is thrown as
						// CryptographicException so it reaches the same catch as decryption
						// failures and becomes a LicensingException that keeps the cause.
						bool flag3 = !rsaCryptoServiceProvider.VerifyData(array, new SHA1CryptoServiceProvider(), array3);
						if (flag3)
						{
							throw new CryptographicException();
						}
					}
				}
			}
			catch (CryptographicException ex5)
			{
				ProjectData.SetProjectError(ex5);
				CryptographicException ex6 = ex5;
				throw new LicensingException(StringTable.GetString(842), ex6);
			}
			License license;
			try
			{
				using (MemoryStream memoryStream2 = new MemoryStream(array))
				{
					// Decompresses in 512-byte chunks; a short read copies only the bytes actually
					// read, so no stale tail of the buffer enters the list.
					int num4 = 512;
					byte[] array4 = new byte[num4];
					List<byte> list = new List<byte>();
					using (GZipStream gzipStream = new GZipStream(memoryStream2, CompressionMode.Decompress, true))
					{
						int num5;
						for (;;)
						{
							num5 = gzipStream.Read(array4, 0, array4.Length);
							bool flag4 = num5 == 0;
							if (flag4)
							{
								break;
							}
							bool flag5 = num5 < array4.Length;
							if (flag5)
							{
								list.AddRange((byte[])Utils.CopyArray(array4, new byte[num5]));
							}
							else
							{
								list.AddRange(array4);
							}
						}
					}
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(License));
					using (MemoryStream memoryStream3 = new MemoryStream(list.ToArray()))
					{
						license = (License)xmlSerializer.Deserialize(memoryStream3);
					}
				}
			}
			catch (Exception ex7)
			{
				ProjectData.SetProjectError(ex7);
				Exception ex8 = ex7;
				// Any decompression or XML failure is reported with one message, and the original
				// exception is not attached.
				throw new LicensingException(StringTable.GetString(974));
			}
			// Each check below is skipped when the licence leaves that field null, so omitting a
			// field removes that restriction.
			bool flag7 = license.AppInfo != null;
			if (flag7)
			{
				bool flag8 = !LicenseManager.jh(license, LicenseManager.applicationInfo);
				if (flag8)
				{
					throw new LicensingException(StringTable.GetString(1091) + license.AppInfo.ToString() + StringTable.GetString(1208) + LicenseManager.applicationInfo.ToString());
				}
			}
			bool flag9 = license.LicensedAppVersion != null;
			if (flag9)
			{
				// Passes the licensed version, the running version and the licence's depth to jh,
				// and rejects the licence when jh returns false.
				bool flag10 = !LicenseManager.jh(license.LicensedAppVersion, LicenseManager.version, license.LicensedAppVersionDepth);
				if (flag10)
				{
					throw new LicensingException(string.Format(StringTable.GetString(1247), license.LicensedAppVersion.ToString(), LicenseManager.version));
				}
			}
			bool flag11 = license.LicensedAppBuildDate != null;
			if (flag11)
			{
				// A library built after the licensed build date is rejected; an earlier or equal
				// build passes.
				bool flag12 = DateTime.Compare(LicenseManager.buildDate, license.LicensedAppBuildDate.Value) > 0;
				if (flag12)
				{
					throw new LicensingException(string.Format(StringTable.GetString(1395), license.LicensedAppBuildDate.Value.ToShortDateString(), LicenseManager.buildDate.ToShortDateString()));
				}
			}
			LicenseManager.expirationDate = license.ExpirationDate;
			// A licence whose issue date is still ahead of local time is rejected.
			bool flag13 = DateTime.Compare(license.IssueDate, DateTime.Now) > 0;
			if (flag13)
			{
				throw new LicensingException(StringTable.GetString(1595));
			}
			// Stored only after every check passed, so License keeps the last accepted licence
			// even after a later failed attempt clears IsUnlocked.
			LicenseManager.license = license;
			LicenseManager.isUnlocked = true;
			bool result = LicenseManager.isUnlocked;
			return result;
		}
	}
}
