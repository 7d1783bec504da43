using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using CaldaVel.EnterpriseServices;
using CaldaVel.EnterpriseServices.Data;
using CaldaVel.EnterpriseServices.StandIn;
using CaldaVel.MiteTia.DocumentAudit;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;

namespace MiteTia.Tests.CustomerExperience
{
	/// <summary>
	/// What the customer-experience tests stand on: the server stand-in on a free port, the products "installed" in the
	/// registry (MiteTia with its audit plug-in, Assure-Alert with a sample plug-in compiled here), the
	/// settings of the service kept in a store of their own, and reflection on the programs' internal classes.
	/// </summary>
	public sealed class CustomerExperienceTestBed : IDisposable
	{
		/// <summary>The tests share the settings, the transfer queue and the plug-ins' folders: they run one at a time.</summary>
		public const string Collection = "Customer experience";

		/// <summary>
		/// These are file headers the service knows; WriteFile puts them at the start of a file. A
		/// file starting with anything else is deleted.
		/// </summary>
		public static readonly byte[] AuditMagic = { 0x84, 0xBC, 0x00, 0x00, 0x22, 0x4A, 0xD2, 0x71 };
		public static readonly byte[] SampleMagic = { 0x84, 0xBC, 0x00, 0x00, 0x80, 0xC4, 0x7B, 0x9E };
		private const string MiteTiaKey = @"SOFTWARE\CaldaVel\MiteTia Professional";
		private const string AssureAlertKey = @"SOFTWARE\CaldaVel\Assure-Alert";
		/// <summary>
		/// This is a fresh root for each run, so runs share neither registry nor folders. Its
		/// initializer runs before the static constructor body uses it.
		/// </summary>
		private static readonly string s_Root = Path.Combine(Path.GetTempPath(), "cx-tests-" + Guid.NewGuid().ToString("N"));

		/// <summary>The service program's assembly and the admin program's.</summary>
		public static readonly Assembly Service = typeof(FileTransferInfo).Assembly;
		/// <summary>
		/// This is loaded by name, so the admin assembly must be in the tests' probing path.
		/// </summary>
		public static readonly Assembly Admin = Assembly.Load("CustomerExperienceAdmin");

		static CustomerExperienceTestBed()
		{
			// The products are installed in a registry of the tests' own (Mono keeps LocalMachine under this path).
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(s_Root, "registry"));
			SampleDirectory = Path.Combine(s_Root, "samples");
			Directory.CreateDirectory(SampleDirectory);
			string plugins = Path.Combine(s_Root, "assure-alert");
			Directory.CreateDirectory(plugins);
			// Assure-Alert's sample plug-in (not in this source). The sample collector's (002, DocumentSampleCollector.exe)
			// is a WPF program that Mono cannot load, and the tests load the real one by that name.
			var parameters = new CompilerParameters(new[] { typeof(ICustomerExperienceClient).Assembly.Location }) { OutputAssembly = Path.Combine(plugins, "AssureAlert.exe"), GenerateExecutable = true };
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, @"
				using CaldaVel.EnterpriseServices;
				class DocumentSampleClient : ICustomerExperienceClient {
					public bool IsEnabled { get { return true; } }
					public CustomerExperienceType Type { get { return CustomerExperienceType.DocumentSample; } }
					public string WorkingDirectory { get { return @""" + SampleDirectory + @"""; } }
					static void Main() { }
				}");
			// On compile errors the test fails with the compiler output as its message.
			Assert.False(results.Errors.HasErrors, string.Join(Environment.NewLine, results.Output.Cast<string>()));
			// The order matches keys in Install: index 0 is MiteTia with the audit assembly's
			// folder, index 1 is Assure-Alert with the compiled plug-in.
			s_InstallDirs = new[] { Path.GetDirectoryName(typeof(Audit).Assembly.Location), plugins };
			Install(true);
		}

		private static readonly string[] s_InstallDirs;

		/// <summary>Installs or removes the products with plug-ins (MiteTia and Assure-Alert).</summary>
		public static void Install(bool installed)
		{
			string[] keys = { MiteTiaKey, AssureAlertKey };
			for (int index = 0; index < keys.Length; index++)
			{
				using (RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(keys[index]))
				{
					if (installed)
					{
						registryKey.SetValue("InstallDir", s_InstallDirs[index]);
					}
					else
					{
						// Passing false means a value that is already absent is not an error.
						registryKey.DeleteValue("InstallDir", false);
					}
				}
			}
		}

		public CustomerExperienceTestBed()
		{
			// the service opens the process's log: another program's tests may have left theirs open
			CaldaVel.Common.Log.Close();
			// the products with plug-ins, which other programs' tests may have changed in the registry
			Install(true);
			// Transfers left by earlier tests are cancelled so each test's job queries see only
			// its own jobs.
			foreach (var job in new BackgroundCopyManager().GetJobs(true))
			{
				job.Cancel();
			}
			foreach (string file in Directory.GetFiles(SampleDirectory))
			{
				File.Delete(file);
			}
			Received = Path.Combine(s_Root, "received-" + Guid.NewGuid().ToString("N"));
			// Each test gets a new Received folder and a new port, so ReceivedFile finds only this
			// test's uploads.
			Server = new CustomerExperienceServer(FreePort(), Received);

			// the audit plug-in (010) uploads when customer experience is on
			EnableCustomerExperience(true);
			using (var client = new CustomerExperienceClient(typeof(Audit).Assembly.Location))
			{
				AuditDirectory = client.WorkingDirectory;	// read the way the service reads it
			}
			Directory.CreateDirectory(AuditDirectory);
			foreach (string file in Directory.GetFiles(AuditDirectory))	// audits other tests' transactions left: the service would upload them too
			{
				File.Delete(file);
			}

			// The store is unique to each instance, so writes reach neither the real store nor
			// another test's.
			Store = "CustomerExperience.Tests." + Guid.NewGuid().ToString("N");
			Settings = Isolate(Service, "CustomerExperience.Settings", Store);
			Transfers = Isolate(Service, "CustomerExperience.TransientSettings", Store);
			// The transfer records start empty, so Transferred counts only this test's uploads.
			Transfers["FileTransfers"] = new FileTransferInfo[0];
			Settings["UseIntermediaryServer"] = true;
			Settings["IntermediaryAddress"] = Server.Address;
		}

		public static string SampleDirectory { get; private set; }

		/// <summary>Removes the products from the registry and the tests' folders once the tests have run.</summary>
		public static void CleanUp()
		{
			Install(false);
			Directory.Delete(s_Root, true);
		}

		public string AuditDirectory { get; private set; }

		public CustomerExperienceServer Server { get; private set; }

		/// <summary>Where the server stand-in keeps the uploads (the sandbox ones in its Sandbox folder).</summary>
		public string Received { get; private set; }

		/// <summary>The service's settings (CustomerExperience.Settings), in a store of the tests' own.</summary>
		public ApplicationSettingsBase Settings { get; private set; }

		/// <summary>The service's transfer records (CustomerExperience.TransientSettings).</summary>
		public ApplicationSettingsBase Transfers { get; private set; }

		/// <summary>The name of the tests' settings store.</summary>
		public string Store { get; private set; }

		public void Dispose()
		{
			// the service opens the process's log when it is created
			CaldaVel.Common.Log.Close();
			Server.Dispose();
			EnableCustomerExperience(false);
			// The test store's folder is removed if one was created under LocalApplicationData.
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CaldaVel", Store);
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
			// Only files named cx-test-* are removed from the shared audit directory.
			foreach (string file in Directory.GetFiles(AuditDirectory, "cx-test-*"))
			{
				File.Delete(file);
			}
		}

		/// <summary>Points a settings class of a program at a store of the tests, and loads it.</summary>
		public static ApplicationSettingsBase Isolate(Assembly program, string typeName, string store)
		{
			var settings = (ApplicationSettingsBase)program.GetType(typeName).GetProperty("Default").GetValue(null);
			foreach (SettingsProvider provider in settings.Providers)
			{
				// The provider's ApplicationName picks the store it reads and writes.
				provider.ApplicationName = store;
			}
			settings.Reload();	// (Reset would first save the values in memory into the new store)
			return settings;
		}

		/// <summary>Writes a file that starts with the given magic bytes.</summary>
		public static string WriteFile(string directory, string name, byte[] magic, int length)
		{
			string path = Path.Combine(directory, name);
			var content = new byte[length];
			// Seeding with the length gives the same content for the same length on every run.
			new Random(length).NextBytes(content);
			// The magic overwrites the first bytes, so length must be at least magic.Length or
			// Array.Copy throws.
			Array.Copy(magic, content, magic.Length);
			File.WriteAllBytes(path, content);
			return path;
		}

		/// <summary>Waits until a condition holds, or fails after a time-out.</summary>
		public static void WaitFor(Func<bool> condition, TimeSpan timeout, string what)
		{
			DateTime end = DateTime.Now + timeout;
			while (!condition())
			{
				// The condition is checked every 100 ms. On time-out the test fails with "Timed
				// out waiting for" and the given text.
				Assert.True(DateTime.Now < end, "Timed out waiting for " + what);
				Thread.Sleep(100);
			}
		}

		public static object Invoke(object target, string name, params object[] arguments)
		{
			try
			{
				return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, arguments);
			}
			catch (TargetInvocationException error)
			{
				// The inner exception is rethrown so tests see the method's own exception type
				// rather than TargetInvocationException.
				throw error.InnerException;
			}
		}

		public static T Get<T>(object target, string name)
		{
			var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			PropertyInfo property = target.GetType().GetProperty(name, flags);
			// A property of that name is tried first, then a field.
			return (T)(property != null ? property.GetValue(target) : target.GetType().GetField(name, flags).GetValue(target));
		}

		/// <summary>Turns the platform's customer experience setting (read by the audit plug-in) on or off.</summary>
		private static void EnableCustomerExperience(bool enabled)
		{
			object systemSettings = typeof(Audit).Assembly.GetType("CaldaVel.MiteTia.Platform.SystemSettings").GetProperty("Default").GetValue(null);
			systemSettings.GetType().GetProperty("CustomerExperienceEnabled").SetValue(systemSettings, enabled);
		}

		public static int FreePort()
		{
			// Port 0 lets the system pick a free port, and the listener is stopped so the server
			// can bind it.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}

	/// <summary>The tests of the customer experience programs, one at a time, cleaned up after the last.</summary>
	[CollectionDefinition(CustomerExperienceTestBed.Collection)]
	public sealed class CustomerExperienceCollection : ICollectionFixture<CustomerExperienceCollection.CleanUpAtEnd>
	{
		public sealed class CleanUpAtEnd : IDisposable
		{
			/// <summary>
			/// This runs once, after the last test of the collection. It removes the registry
			/// values and the root folder.
			/// </summary>
			public void Dispose()
			{
				CustomerExperienceTestBed.CleanUp();
			}
		}
	}
}
