using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using MiteTia.Examples;
using Xunit;

namespace MiteTia.Tests.Install
{
	/// <summary>
	/// The installer's licence gates: without an activated licence they refuse.
	/// </summary>
	public class LicenseActionTests : IDisposable
	{
		/// <summary>
		/// A signature holding only a request object and no licence data: the shape of a licence
		/// file that was never activated.
		/// </summary>
		private const string NotActivated = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><Object Id=\"LicenseRequestId\" /></Signature>";

		private readonly InstallerHost host = new InstallerHost();
		private readonly string folder = Path.Combine(Path.GetTempPath(), "ats-" + Guid.NewGuid().ToString("N"));

		public LicenseActionTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			host.Dispose();
			// The recursive delete also removes the request.dlsc or license.dlsc file that each
			// test writes.
			Directory.Delete(folder, true);
		}

		[Fact]
		public void LicenseKeyIsRefusedAndStopsTheInstall()
		{
			// All inputs go in one semicolon-separated property value. The extra pair sets
			// LICENSE_KEY to a padded lower-case key, which the action writes back trimmed and
			// upper-cased.
			ActionResult result = host.Run("ATS_ValidateLicenseKey", "ATS_VALIDATELICENSEKEY_INPUT", "LICENSE_KEY;KEY_VALID;KEY_APPLICATION;1;MTIA_PRO,MTIA_Volume_ENT_DEV", "LICENSE_KEY", " abcd-1234-efgh ");

			// This test's input has 1 in the fourth position and the refusal ends the install. The
			// licence-file test has 0 there and returns Success.
			Assert.Equal(ActionResult.UserExit, result);
			Assert.Equal("0", host.Session["KEY_VALID"]);
			Assert.Equal("ABCD-1234-EFGH", host.Session["LICENSE_KEY"]);
			// The log names the last application of the comma-separated list.
			Assert.Contains("application=MTIA_Volume_ENT_DEV, valid=False", host.Log);
		}

		[Fact]
		public void LicenseFileThatIsNotActivatedIsRefused()
		{
			File.WriteAllText(Path.Combine(folder, "request.dlsc"), NotActivated);

			Assert.Equal(ActionResult.Success, host.Run("ATS_ValidateLicenseFile", "ATS_VALIDATELICENSEFILE_INPUT", folder + ";FILE_VALID;FILE_APPLICATION;0;MTIA_PRO"));

			Assert.Equal("0", host.Session["FILE_VALID"]);
			Assert.Contains("has not been activated", host.Log);
		}

		[Fact]
		public void UpgradeIsRefusedWhenTheLicenseFileHoldsNoLicense()
		{
			File.WriteAllText(Path.Combine(folder, "license.dlsc"), NotActivated);

			ActionResult result = host.Run("ATS_CheckIfUpgradeAllowed", "ATS_CHECKIFUPGRADEALLOWED_INPUT", folder + ";2026-06-01;UPGRADE_ALLOWED;1");

			Assert.Equal(ActionResult.UserExit, result);
			Assert.Equal("0", host.Session["UPGRADE_ALLOWED"]);
		}
	}
}
