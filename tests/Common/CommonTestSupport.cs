using System;
using System.IO;
using System.Reflection;

namespace MiteTia.Tests.Common
{
	/// <summary>
	/// Shared helpers of the CaldaVel.Common tests.
	/// </summary>
	internal static class CommonTestSupport
	{
		/// <summary>
		/// Tests begin behind the strong-name check of the first Configuration: mark it as done.
		/// </summary>
		public static void PassSecurityCheck()
		{
			// Sets the private flag by its name through reflection; renaming that field breaks
			// every test that calls this.
			typeof(CaldaVel.Common.Configuration)
				.GetField("m_SecurityChecked", BindingFlags.NonPublic | BindingFlags.Static)
				.SetValue(null, true);
		}

		/// <summary>
		/// A new empty folder (its name has capitals: file names are case-sensitive here).
		/// </summary>
		public static string NewFolder()
		{
			// The GUID keeps test classes that run in parallel out of each other's folders.
			string folder = Path.Combine(Path.GetTempPath(), "CaldaVelCommon-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}
	}
}
