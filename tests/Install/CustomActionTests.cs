using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using CaldaVel.Common.Security;
using Microsoft.Deployment.WindowsInstaller;
using MiteTia.Examples;
using Microsoft.Win32;
using Xunit;
using Record = Microsoft.Deployment.WindowsInstaller.Record;

namespace MiteTia.Tests.Install
{
	/// <summary>
	/// The installer custom actions, each run by the installer host with the properties a package sets.
	/// </summary>
	public class CustomActionTests : IDisposable
	{
		/// <summary>
		/// Every test gets its own host, temp folder and registry key, with GUID names so runs do
		/// not collide; Dispose removes all three.
		/// </summary>
		private readonly InstallerHost host = new InstallerHost();
		private readonly string folder = Path.Combine(Path.GetTempPath(), "ats-" + Guid.NewGuid().ToString("N"));
		private readonly string registryKey = @"Software\MiteTiaInstallTests" + Guid.NewGuid().ToString("N");

		public CustomActionTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			host.Dispose();
			Directory.Delete(folder, true);
			// false means a key that was never created is not an error.
			Registry.CurrentUser.DeleteSubKeyTree(registryKey, false);
		}

		/// <summary>Copies sleep to a program of this name in the folder, so its processes are told by name.</summary>
		private string SleepProgram(string name)
		{
			string program = Path.Combine(folder, name);
			// A copy under a unique name lets the action find the process by name without touching
			// any other sleep process.
			File.Copy("/bin/sleep", program);
			Process.Start(new ProcessStartInfo("chmod", "+x " + program) { UseShellExecute = false }).WaitForExit();
			return program;
		}

		[Fact]
		public void StopProcessEndsEveryProcessOfThatName()
		{
			// The process id in the name keeps concurrent runs apart.
			string name = "atsstop" + Process.GetCurrentProcess().Id;
			string program = SleepProgram(name);
			using (Process process = Process.Start(new ProcessStartInfo(program, "60") { UseShellExecute = false }))
			{
				Assert.Equal(ActionResult.Success, host.Run("ATS_StopProcess", "CustomActionData", name));

				// The action gets 5 seconds to end a process that would otherwise sleep for 60.
				Assert.True(process.WaitForExit(5000), host.Log);
			}
		}

		[Fact]
		public void ServiceIsStartedAndStopped()
		{
			string name = "atssvc" + Process.GetCurrentProcess().Id;
			// The service is defined by a file in this folder, named after the service with
			// .service appended, holding the command to run.
			Environment.SetEnvironmentVariable("WINDOWS_SERVICES_DIR", folder);
			File.WriteAllText(Path.Combine(folder, "MiteTiaTest.service"), SleepProgram(name) + " 60");

			Assert.Equal(ActionResult.Success, host.Run("ATS_StartService", "CustomActionData", "MiteTiaTest"));
			// Exactly one process of that name must be running once the service has started.
			Process service = Assert.Single(Process.GetProcessesByName(name));

			// Stop reads the service name from a different property than start.
			Assert.Equal(ActionResult.Success, host.Run("ATS_StopService", "ATS_STOPSERVICE_INPUT", "MiteTiaTest"));
			Assert.True(service.HasExited, host.Log);
		}

		[Fact]
		public void ServiceAclLetsUsersQueryStartAndStopTheService()
		{
			Environment.SetEnvironmentVariable("WINDOWS_SERVICES_DIR", folder);
			File.WriteAllText(Path.Combine(folder, "MiteTiaTest.service"), "sleep 60");

			Assert.Equal(ActionResult.Success, host.Run("ATS_ModifyServiceAcl", "CustomActionData", "MiteTiaTest"));

			// Rules are read as security identifiers, so the built-in Users group is matched by
			// SID rather than by name.
			AuthorizationRuleCollection rules = InstallerHost.OnWindows(() => new ServiceSecurity("MiteTiaTest", AccessControlSections.Access).GetAccessRules(true, false, typeof(SecurityIdentifier)));
			// The rule must grant exactly query status, start and stop.
			Assert.Contains(rules.Cast<ServiceAccessRule>(), rule => rule.IdentityReference == new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null)
				&& rule.AccessControlType == AccessControlType.Allow && rule.ServiceRights == (ServiceRights.QueryStatus | ServiceRights.Start | ServiceRights.Stop));
		}

		[Fact]
		public void DeleteRegistryKeyRemovesTheWholeTree()
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryKey + @"\Install\Components"))
			{
				key.SetValue("Path", "/opt/mitetia");
			}

			// Deleting Install must remove its Components subkey with it and leave the parent key
			// in place.
			Assert.Equal(ActionResult.Success, host.Run("ATS_DeleteRegistryKey", "CustomActionData", @"HKEY_CURRENT_USER\" + registryKey + @"\Install"));

			Assert.Null(Registry.CurrentUser.OpenSubKey(registryKey + @"\Install"));
			Assert.NotNull(Registry.CurrentUser.OpenSubKey(registryKey));
		}

		[Fact]
		public void RegistryValueIsReadIntoAProperty()
		{
			Registry.SetValue(@"HKEY_CURRENT_USER\" + registryKey, "Version", "6.1.0");

			// Input is the key path with the value name last, then ';' and the property to fill.
			Assert.Equal(ActionResult.Success, host.Run("ATS_GetRegistryValue", "ATS_GETREGISTRYVALUE_INPUT", @"HKEY_CURRENT_USER\" + registryKey + @"\Version;REGISTRY_VERSION"));

			Assert.Equal("6.1.0", host.Session["REGISTRY_VERSION"]);
		}

		[Fact]
		public void EnvironmentVariableIsReadIntoAProperty()
		{
			Environment.SetEnvironmentVariable("ATS_TEST_VARIABLE", "reader-42");

			// Input is the variable name, then ';' and the property to fill.
			Assert.Equal(ActionResult.Success, host.Run("ATS_GetEnvironmentVariable", "ATS_GETENVIRONMENTVARIABLE_INPUT", "ATS_TEST_VARIABLE;READER"));

			Assert.Equal("reader-42", host.Session["READER"]);
		}

		[Fact]
		public void ExampleRunsTheNamedActionAndPrintsItsResultPropertiesAndLog()
		{
			// Same input as the environment test, given to the program as a NAME=value argument.
			Environment.SetEnvironmentVariable("ATS_TEST_VARIABLE", "reader-42");
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			// Console output is captured and restored in finally, even when the assertion fails.
			Console.SetOut(output);
			try
			{
				Assert.Equal(0, Program.Main(new[] { "ATS_GetEnvironmentVariable", "ATS_GETENVIRONMENTVARIABLE_INPUT=ATS_TEST_VARIABLE;READER" }));
			}
			finally
			{
				Console.SetOut(console);
			}

			Assert.Contains("ATS_GetEnvironmentVariable: Success", output.ToString());
			Assert.Contains("  READER=reader-42", output.ToString());
			Assert.Contains("Action ended: ATS_GetEnvironmentVariable. Return value Success.", output.ToString());
		}

		[Fact]
		public void XmlValueIsReadIntoAProperty()
		{
			string xmlFile = Path.Combine(folder, "settings.xml");
			File.WriteAllText(xmlFile, "<configuration><service><port>8731</port></service></configuration>");

			// Input is file;XPath;default;property, and the file's 8731 must win over the default
			// 8000.
			Assert.Equal(ActionResult.Success, host.Run("ATS_GetValueFromXmlFile", "ATS_GETVALUEFROMXMLFILE_INPUT", xmlFile + ";/configuration/service/port;8000;PORT"));

			Assert.Equal("8731", host.Session["PORT"]);
		}

		[Fact]
		public void SpecialFolderIsReadThroughTheShell()
		{
			// CommonDocuments is expected to resolve to XDG_PUBLICSHARE_DIR, or to Public under
			// HOME when that is unset.
			string expected = Environment.GetEnvironmentVariable("XDG_PUBLICSHARE_DIR");
			if (string.IsNullOrEmpty(expected))
			{
				expected = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Public");
			}

			Assert.Equal(ActionResult.Success, host.Run("ATS_GetSpecialFolder", "ATS_GETSPECIALFOLDER_INPUT", "CommonDocuments;SHARED_DOCUMENTS"));

			Assert.Equal(expected, host.Session["SHARED_DOCUMENTS"]);
		}

		[Fact]
		public void InstalledProductVersionIsFoundByProductCode()
		{
			// The product code is an upper-case GUID in braces.
			string productCode = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
			InstallerHost.InstallProduct(productCode, "6.1.2.40");

			// The input names the property holding the product code, then the property that
			// receives its version; OLD_PRODUCT is also set on the session.
			Assert.Equal(ActionResult.Success, host.Run("ATS_GetInstalledProductVersion", "ATS_GETINSTALLEDPRODUCTVERSION_INPUT", "OLD_PRODUCT;OLD_VERSION", "OLD_PRODUCT", productCode));

			Assert.Equal("6.1.2.40", host.Session["OLD_VERSION"]);
		}

		[Fact]
		public void FeatureStateVisibilityRewritesTheFeatureAndKeepsItsSubFeatures()
		{
			host.CreateTable("Feature", "Feature s38\tFeature_Parent S38\tTitle L64\tDescription L255\tDisplay I2\tLevel i2\tDirectory_ S72\tAttributes i2");
			using (Database database = host.Session.Database)
			using (View view = database.OpenView("SELECT * FROM Feature"))
			{
				view.Insert(new Record("Platform", null, "Platform", null, 2, 1, "INSTALLDIR", 0));
				view.Insert(new Record("Sdk", "Platform", "SDK", null, 4, 1, "INSTALLDIR", 0));
				// Three levels: Sdk under Platform, Samples under Sdk.
				view.Insert(new Record("Samples", "Sdk", "Samples", null, 6, 3, "INSTALLDIR", 0));
			}

			// Input is feature;display;level, and only the named feature's row may change.
			Assert.Equal(ActionResult.Success, host.Run("ATS_SetFeatureStateVisibility", "ATS_SETFEATURESTATEVISIBILITY_INPUT", "Platform;0;0"));

			using (Database database = host.Session.Database)
			{
				// Row returns Display, then Level.
				Assert.Equal(new object[] { 0, 0 }, Row(database, "Platform"));
				Assert.Equal(new object[] { 4, 1 }, Row(database, "Sdk"));
				Assert.Equal(new object[] { 6, 3 }, Row(database, "Samples"));
			}
		}

		[Fact]
		public void FeatureStateVisibilityWithoutAFeatureTableFailsWithTheInstallerMessage()
		{
			// No Feature table exists, so the query fails, the action returns Failure and the
			// exception is written to the log.
			Assert.Equal(ActionResult.Failure, host.Run("ATS_SetFeatureStateVisibility", "ATS_SETFEATURESTATEVISIBILITY_INPUT", "Platform;0;0"));

			Assert.Contains("Exception occurred: Microsoft.Deployment.WindowsInstaller.BadQuerySyntaxException: SQL query syntax invalid or unsupported.", host.Log);
		}

		private static object[] Row(Database database, string feature)
		{
			using (View view = database.OpenView("SELECT * FROM Feature WHERE Feature=?"))
			{
				// The feature name fills the ? parameter of the query.
				view.Execute(new Record(feature));
				using (Record record = view.Fetch())
				{
					return new object[] { record.GetInteger("Display"), record.GetInteger("Level") };
				}
			}
		}

		[Fact]
		public void LicenseInfoIsParsedFromTheApplicationId()
		{
			// The id is read from LICENSE_APP; ENT comes back as it stands, while type and usage
			// both come back as "1".
			Assert.Equal(ActionResult.Success, host.Run("ATS_GetMiteTiaLicenseInfo", "ATS_GETMITETIALICENSEINFO_INPUT", "LICENSE_APP;LICENSE_TYPE;LICENSE_EDITION;LICENSE_USAGE", "LICENSE_APP", "MTIA_Volume_ENT_DEV"));

			Assert.Equal("1", host.Session["LICENSE_TYPE"]);
			Assert.Equal("ENT", host.Session["LICENSE_EDITION"]);
			Assert.Equal("1", host.Session["LICENSE_USAGE"]);
		}
	}
}
