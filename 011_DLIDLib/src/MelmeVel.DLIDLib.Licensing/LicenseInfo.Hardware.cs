using System;
using System.Security.Cryptography;
using System.Text;

namespace MelmeVel.DLIDLib.Licensing
{
	public sealed partial class LicenseInfo
	{
		/// <summary>
		/// This machine's hardware ID: the MD5 of its name, processor count and operating system, in hexadecimal.
		/// </summary>
		private static string __getHardwareID()
		{
			// A change in machine name, processor count or platform yields a different ID. The
			// count is formatted with the library culture, so the text does not vary by locale.
			string machine = string.Join("|", new string[] { Environment.MachineName, Environment.ProcessorCount.ToString(App.DriverLicensing.Defaults.Culture), Environment.OSVersion.Platform.ToString() });
			using (MD5 md5 = MD5.Create())
			{
				return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(machine))).Replace("-", string.Empty);
			}
		}
	}
}
