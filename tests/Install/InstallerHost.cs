// The installer host of the custom-action tests: it plays the part of Windows Installer, which loads
// CaldaVel.MiteTia.Install.CustomActions and calls its [CustomAction] methods. It opens an install
// session over the msi stand-in (stubs/native/msi), wraps it in a DTF Session (Session.FromHandle, as
// DTF's own custom-action proxy does), declares the tables and installed products a package would
// bring, sets the properties, and runs an action by its entry-point name with that session.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using CaldaVel.MiteTia.Install.CustomActions;
using Microsoft.Deployment.WindowsInstaller;

namespace MiteTia.Tests.Install
{
	internal sealed class InstallerHost : IDisposable
	{
		[DllImport("msi.dll", CharSet = CharSet.Unicode)]
		private static extern int MsiStandInCreateSession(string logFile);

		[DllImport("msi.dll", CharSet = CharSet.Unicode)]
		private static extern uint MsiStandInCreateTable(int database, string name, string columns);

		[DllImport("msi.dll", CharSet = CharSet.Unicode)]
		private static extern uint MsiStandInSetProductInfo(string productCode, string property, string value);

		public InstallerHost()
		{
			LogFile = Path.GetTempFileName();
			Session = Session.FromHandle((IntPtr)MsiStandInCreateSession(LogFile), true);
		}

		/// <summary>The install session handed to the actions.</summary>
		public Session Session { get; }

		/// <summary>The install log the session's messages go to.</summary>
		public string LogFile { get; }

		/// <summary>The install log so far.</summary>
		public string Log => File.ReadAllText(LogFile);

		/// <summary>Declares a table of the package: "Name type" columns separated by tabs, key first.</summary>
		public void CreateTable(string name, string columns)
		{
			using (Database database = Session.Database)
			{
				Assert(MsiStandInCreateTable((int)database.Handle, name, columns));
			}
		}

		/// <summary>Records a product as installed on this machine.</summary>
		public static void InstallProduct(string productCode, string version)
		{
			Assert(MsiStandInSetProductInfo(productCode, "VersionString", version));
		}

		/// <summary>Runs the custom action with this entry-point name, given the properties first.</summary>
		public ActionResult Run(string action, params string[] properties)
		{
			for (int i = 0; i + 1 < properties.Length; i += 2)
			{
				Session[properties[i]] = properties[i + 1];
			}

			MethodInfo entryPoint = typeof(ATS_GetEnvironmentVariableCustomAction).Assembly.GetTypes()
				.SelectMany(type => type.GetMethods(BindingFlags.Public | BindingFlags.Static))
				.Single(method => method.GetCustomAttribute<CustomActionAttribute>() != null
					&& (method.GetCustomAttribute<CustomActionAttribute>().Name ?? method.Name) == action);
			Session.Log("Doing action: {0}", action);
			ActionResult result = (ActionResult)entryPoint.Invoke(null, new object[] { Session });
			Session.Log("Action ended: {0}. Return value {1}.", action, result);
			return result;
		}

		public void Dispose()
		{
			Session.Close();
			File.Delete(LogFile);
		}

		private static void Assert(uint error)
		{
			if (error != 0)
			{
				throw new InstallerException("msi stand-in error " + error);
			}
		}
	}
}
