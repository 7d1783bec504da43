// The installer host of this example and of the custom-action tests: it plays Windows Installer, which loads
// CaldaVel.MiteTia.Install.CustomActions and calls its [CustomAction] methods. It opens an install
// session over the msi stand-in (stubs/native/msi), wraps it in a DTF Session (Session.FromHandle, as
// DTF's own custom-action proxy does), declares the tables and installed products a package would
// bring, sets the properties, and runs an action by its entry-point name with that session. As Windows
// Installer runs on Windows, the host presents Windows to Mono while an action runs: Mono then takes its
// Windows paths for services and their security, whose advapi32 calls reach the stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using CaldaVel.MiteTia.Install.CustomActions;
using Microsoft.Deployment.WindowsInstaller;

namespace MiteTia.Examples
{
	public sealed class InstallerHost : IDisposable
	{
		[DllImport("msi.dll", CharSet = CharSet.Unicode)]
		private static extern int MsiStandInCreateSession(string logFile);

		[DllImport("msi.dll", CharSet = CharSet.Unicode)]
		private static extern uint MsiStandInCreateTable(int database, string name, string columns);

		[DllImport("msi.dll", CharSet = CharSet.Unicode)]
		private static extern uint MsiStandInSetProductInfo(string productCode, string property, string value);

		[DllImport("msi.dll", CharSet = CharSet.Unicode)]
		private static extern uint MsiStandInGetPropertyName(int session, uint index, StringBuilder name, ref uint size);

		[DllImport("__Internal")]
		private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string function, string targetDll, string targetFunction);

		/// <summary>Mono looks for the DLLs of its own assemblies (System.ServiceProcess, mscorlib) beside those: it is pointed at the stand-ins beside the host.</summary>
		static InstallerHost()
		{
			string folder = Path.GetDirectoryName(typeof(InstallerHost).Assembly.Location);
			mono_dllmap_insert(IntPtr.Zero, "advapi32.dll", null, Path.Combine(folder, "libadvapi32.so"), null);
			mono_dllmap_insert(IntPtr.Zero, "kernel32.dll", "LocalFree", Path.Combine(folder, "libkernel32.so"), "LocalFree");
		}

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

		/// <summary>The names of the session's properties, in the order they were first set.</summary>
		public IEnumerable<string> PropertyNames
		{
			get
			{
				for (uint index = 0; ; index++)
				{
					StringBuilder name = new StringBuilder(256);
					uint size = (uint)name.Capacity;
					uint error = MsiStandInGetPropertyName((int)Session.Handle, index, name, ref size);
					if (error == 259)	// ERROR_NO_MORE_ITEMS
					{
						yield break;
					}

					Assert(error);
					yield return name.ToString();
				}
			}
		}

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
			ActionResult result = OnWindows(() => (ActionResult)entryPoint.Invoke(null, new object[] { Session }));
			Session.Log("Action ended: {0}. Return value {1}.", action, result);
			return result;
		}

		/// <summary>Runs code with Windows presented to Mono (its cached operating system), as the actions run.</summary>
		public static T OnWindows<T>(Func<T> code)
		{
			FieldInfo os = typeof(Environment).GetField("os", BindingFlags.NonPublic | BindingFlags.Static);
			object linux = os.GetValue(null);
			os.SetValue(null, new OperatingSystem(PlatformID.Win32NT, new Version(10, 0)));
			try
			{
				return code();
			}
			finally
			{
				os.SetValue(null, linux);
			}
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
