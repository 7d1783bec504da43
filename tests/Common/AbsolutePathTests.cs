using System;
using System.IO;
using CaldaVel.Common;
using Microsoft.Win32;
using Xunit;

namespace MiteTia.Tests.Common
{
	public class AbsolutePathTests
	{
		[Fact]
		public void ResolvesRegistryValuesAndEnvironmentVariables()
		{
			// A fresh key name per run, so runs never share or inherit registry values.
			string keyName = @"Software\CaldaVelTest-" + Guid.NewGuid().ToString("N");
			string folder = Path.Combine(Path.GetTempPath(), "CaldaVel Data");
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyName))
			{
				key.SetValue("Data", folder);
			}
			Environment.SetEnvironmentVariable("CALDAVEL_TEST_DATA", folder);

			try
			{
				// A bracketed registry path stands for its value; the text after it is joined on
				// as a subfolder.
				Assert.Equal(Path.Combine(folder, "samples"), AbsolutePath.GetAbsolutePath(@"[HKEY_CURRENT_USER\" + keyName + @"\Data]" + "/samples"));
				Assert.Equal(Path.Combine(folder, "x.xml"), AbsolutePath.GetAbsolutePath("%CALDAVEL_TEST_DATA%/x.xml"));
				// A value missing from the key throws rather than resolving to an empty path.
				Assert.Throws<CaldaVelException>(() => AbsolutePath.GetAbsolutePath(@"[HKEY_CURRENT_USER\" + keyName + @"\Missing]"));
			}
			finally
			{
				// Deleted even when an assertion fails, so no test key is left in the registry.
				Registry.CurrentUser.DeleteSubKeyTree(keyName);
			}
		}
	}
}
