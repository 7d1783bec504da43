using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace CaldaVel.MiteTia.SDK
{
	/// <summary>
	/// Starts and stops the platform service where there is no Windows service manager: the service
	/// program (named by the MITETIA_PLATFORM_SERVICE environment variable) runs under mono-service,
	/// whose lock file in the temporary folder holds the id of the running service process; SIGTERM
	/// stops it.
	/// </summary>
	internal static class MonoServiceControl
	{
		internal const string ServiceProgramVariable = "MITETIA_PLATFORM_SERVICE";

		/// <summary>
		/// Stop runs before start, so passing both restarts a running service; start alone leaves a
		/// running one as it is.
		/// </summary>
		public static void Control(bool start, bool stop, TimeSpan timeout)
		{
			string program = Environment.GetEnvironmentVariable(ServiceProgramVariable);
			if (string.IsNullOrEmpty(program))
			{
				throw new MiteTiaException("{0} does not name the platform service program", ServiceProgramVariable);
			}
			// Only the file name counts, so "/opt/p/Platform.exe" gives "Platform.exe.lock" in the
			// temporary folder; IsStopped must build the same path.
			string lockFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(program) + ".lock");
			int serviceProcess = RunningServiceProcess(lockFile);
			if (stop && serviceProcess != 0)
			{
				Run("kill", "-TERM " + serviceProcess);
				WaitFor(() => !IsRunning(serviceProcess), timeout);
				serviceProcess = 0;
			}
			if (start && serviceProcess == 0)
			{
				File.Delete(lockFile);	// left by a service process that ended without removing it: mono-service would not start
				Run("mono-service", "-l:\"" + lockFile + "\" \"" + program + "\"");
				// The lock file appears only after mono-service starts, so it is re-read until it
				// names a live process; that id is then kept while waiting for the SIGTERM
				// handler.
				WaitFor(() => (serviceProcess = serviceProcess != 0 ? serviceProcess : RunningServiceProcess(lockFile)) != 0 && IsStarted(serviceProcess), timeout);
			}
		}

		/// <summary>
		/// Whether the service program is named and does not run.
		/// </summary>
		public static bool IsStopped()
		{
			string program = Environment.GetEnvironmentVariable(ServiceProgramVariable);
			return !string.IsNullOrEmpty(program) && RunningServiceProcess(Path.Combine(Path.GetTempPath(), Path.GetFileName(program) + ".lock")) == 0;
		}

		/// <summary>
		/// The id of the service process named in the lock file, or 0 when it does not run.
		/// </summary>
		private static int RunningServiceProcess(string lockFile)
		{
			int id;
			// A missing, unparsable or stale lock file all give 0, so a service that crashed
			// counts as stopped.
			if (File.Exists(lockFile) && int.TryParse(File.ReadAllText(lockFile).Trim(), out id) && IsRunning(id))
			{
				return id;
			}
			return 0;
		}

		private static bool IsRunning(int id)
		{
			try
			{
				using (Process process = Process.GetProcessById(id))
				{
					return !process.HasExited;
				}
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		/// <summary>
		/// Whether the service of a mono-service process came up: mono-service handles SIGTERM once the service's OnStart
		/// returned, and ends when OnStart fails.
		/// </summary>
		private static bool IsStarted(int id)
		{
			try
			{
				Match handled = Regex.Match(File.ReadAllText("/proc/" + id + "/status"), @"SigCgt:\s*(\w+)");
				// SigCgt is a hex mask with bit n-1 for signal n, so SIGTERM (15) is 1 << 14 =
				// 0x4000.
				return (Convert.ToUInt64(handled.Groups[1].Value, 16) & (1UL << 14)) != 0;	// bit of signal 15, SIGTERM
			}
			catch (IOException)
			{
				// The /proc entry is gone, so the process ended before it handled SIGTERM.
				throw new MiteTiaException("The platform service ended as it started");
			}
		}

		private static void Run(string command, string arguments)
		{
			using (Process process = Process.Start(new ProcessStartInfo(command, arguments) { UseShellExecute = false }))
			{
				process.WaitForExit();
				if (process.ExitCode != 0)
				{
					throw new MiteTiaException("'{0} {1}' failed with exit code {2}", command, arguments, process.ExitCode);
				}
			}
		}

		private static void WaitFor(Func<bool> condition, TimeSpan timeout)
		{
			DateTime end = DateTime.UtcNow + timeout;
			while (!condition())
			{
				if (DateTime.UtcNow > end)
				{
					throw new System.TimeoutException("The platform service did not change state in time");
				}
				Thread.Sleep(100);
			}
		}
	}
}
