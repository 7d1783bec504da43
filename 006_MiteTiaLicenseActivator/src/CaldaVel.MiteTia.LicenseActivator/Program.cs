using System;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using CaldaVel.Common;

namespace CaldaVel.MiteTia.LicenseActivator
{
	/// <summary>
	/// The License Activator program: one instance at a time, started with no argument, or with
	/// <c>/key &lt;license key&gt;</c> to offer a key for activation, or <c>/?</c> for its usage.
	/// </summary>
	internal static class Program
	{
		#region Constants

		private const string MutexName = @"CaldaVel.MiteTia.LicenseActivator.SingleInstance";
		private const string LicenseRegistryKey = @"SOFTWARE\CaldaVel\MiteTia Professional";
		private const string LicenseKeyValueName = @"LicenseKey";
		private const string CommandLineSyntax = @"CaldaVel.MiteTia.LicenseActivator [/? | /key <license key>]";

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the license key kept in the registry for this installation (the last activated key, or the key
		/// the installer or the command line gave).
		/// </summary>
		public static string RegistryLicenseKey
		{
			get
			{
				// Yields null when the key is absent or when the value is not a string.
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(LicenseRegistryKey))
				{
					return (key != null) ? key.GetValue(LicenseKeyValueName) as string : null;
				}
			}
			set
			{
				// Writing under HKEY_LOCAL_MACHINE needs administrative rights. Without them this
				// throws, and Main logs the failure and goes on.
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(LicenseRegistryKey))
				{
					// Null is stored as an empty string, so a later read gives "" rather than
					// null.
					key.SetValue(LicenseKeyValueName, value ?? string.Empty);
				}
			}
		}

		#endregion

		#region Entry Point

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		internal static int Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			string licenseKey;
			// The command line is checked before the mutex is taken, so a bad call or /? reports
			// and exits without meeting a running instance.
			string error = ParseCommandLine(args, out licenseKey);
			if (error != null)
			{
				MessageBox.Show(error, Properties.Resources.Application_Name, MessageBoxButtons.OK, (args.Length == 1 && args[0] == "/?") ? MessageBoxIcon.Information : MessageBoxIcon.Error);
				// A lone "/?" counts as success (0); every other message is a failure (1).
				return (args.Length == 1 && args[0] == "/?") ? 0 : 1;
			}

			bool createdNew;
			// Owned from creation. createdNew is false when another process already holds the
			// name.
			using (Mutex instance = new Mutex(true, MutexName, out createdNew))
			{
				if (!createdNew)
				{
					MessageBox.Show(string.Format(Properties.Resources.InstanceAlreadyRunning, Properties.Resources.Application_Name), Properties.Resources.Application_Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
					return 1;
				}

				// Only the instance that won the mutex writes, so a second launch cannot overwrite
				// the stored key.
				if (licenseKey != null)
				{
					try
					{
						RegistryLicenseKey = licenseKey;
					}
					catch (Exception ex)
					{
						Log.Error(ex);
					}
				}

				Application.Run(new LicenseActivator());
				instance.ReleaseMutex();
			}
			return 0;
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Reads the command line; returns the message to show when it cannot be used, else null.
		/// </summary>
		internal static string ParseCommandLine(string[] args, out string licenseKey)
		{
			licenseKey = null;
			for (int i = 0; i < args.Length; i++)
			{
				string arg = args[i];
				if (arg == "/?" || arg == "-?")
				{
					// "/?" must stand alone; anything next to it is a combination error.
					if (args.Length > 1)
					{
						return Properties.Resources.MessageBox_InvalidCommandCombination;
					}
					return string.Format(Properties.Resources.Usage, CommandLineSyntax);
				}
				else if (string.Equals(arg, "/key", StringComparison.OrdinalIgnoreCase) || string.Equals(arg, "-key", StringComparison.OrdinalIgnoreCase))
				{
					// A second /key is rejected rather than replacing the first.
					if (licenseKey != null)
					{
						return Properties.Resources.MessageBox_InvalidOptionCombination;
					}
					// A missing value, or a next argument that starts with "/", counts as no
					// value; "-x" is still taken as a key.
					if (i + 1 >= args.Length || args[i + 1].StartsWith("/"))
					{
						return Properties.Resources.OptionValueNotSpecified + Environment.NewLine + string.Format(Properties.Resources.Usage, CommandLineSyntax);
					}
					// Example: " ab12-cd " becomes "AB12-CD".
					licenseKey = args[++i].Trim().ToUpperInvariant();
				}
				else
				{
					// Parsing stops at the first unrecognised argument.
					return string.Format(Properties.Resources.UnknownCommandOrOption, arg) + Environment.NewLine + string.Format(Properties.Resources.Usage, CommandLineSyntax);
				}
			}
			return null;
		}

		#endregion
	}
}
