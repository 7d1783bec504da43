using System;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;

namespace MiteTia.Examples
{
	/// <summary>
	/// Runs one custom action of CaldaVel.MiteTia.Install.CustomActions with the properties given on the command line,
	/// and prints its result, the session's properties afterwards and the session log.
	/// </summary>
	public static class Program
	{
		/// <summary>Usage: InstallerHost.exe ACTION [NAME=VALUE ...]; the exit code is 0 when the action succeeds.</summary>
		public static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.WriteLine("Usage: InstallerHost.exe ACTION [NAME=VALUE ...]");
				return 2;
			}

			using (InstallerHost host = new InstallerHost())
			{
				ActionResult result = host.Run(args[0], args.Skip(1).SelectMany(property => property.Split(new[] { '=' }, 2)).ToArray());
				Console.WriteLine("{0}: {1}", args[0], result);
				Console.WriteLine("Properties:");
				foreach (string name in host.PropertyNames)
				{
					Console.WriteLine("  {0}={1}", name, host.Session[name]);
				}

				Console.WriteLine("Log:");
				Console.Write(host.Log);
				return result == ActionResult.Success ? 0 : 1;
			}
		}
	}
}
