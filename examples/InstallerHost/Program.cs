using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;

namespace MiteTia.Examples
{
	/// <summary>
	/// Runs one custom action of CaldaVel.MiteTia.Install.CustomActions with the properties given on the command line,
	/// and prints its result, the session's properties afterwards and the session log. The package's tables (.idt files,
	/// Windows Installer's text form of a table) and the products installed on the machine can be given too.
	/// </summary>
	public static class Program
	{
		/// <summary>Usage: InstallerHost.exe ACTION [NAME=VALUE ...] [--table FILE.idt ...] [--product CODE VERSION ...]; the exit code is 0 when the action succeeds.</summary>
		public static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.WriteLine("Usage: InstallerHost.exe ACTION [NAME=VALUE ...] [--table FILE.idt ...] [--product CODE VERSION ...]");
				return 2;
			}

			using (InstallerHost host = new InstallerHost())
			{
				List<string> properties = new List<string>();
				for (int i = 1; i < args.Length; i++)
				{
					if (args[i] == "--table")
					{
						ImportTable(host, args[++i]);
					}
					else if (args[i] == "--product")
					{
						InstallerHost.InstallProduct(args[++i], args[++i]);
					}
					else
					{
						properties.AddRange(args[i].Split(new[] { '=' }, 2));
					}
				}

				ActionResult result = host.Run(args[0], properties.ToArray());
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

		/// <summary>Declares the table of an .idt file and inserts its rows: tab-separated lines of the column names, the column types, the table name and its key, then one line a row.</summary>
		private static void ImportTable(InstallerHost host, string idtFile)
		{
			string[][] lines = File.ReadAllLines(idtFile).Select(line => line.Split('\t')).ToArray();
			host.CreateTable(lines[2][0], string.Join("\t", lines[0].Zip(lines[1], (name, type) => name + " " + type)));
			using (Database database = host.Session.Database)
			using (View view = database.OpenView("SELECT * FROM `{0}`", lines[2][0]))
			{
				foreach (string[] row in lines.Skip(3))
				{
					view.Insert(new Record(row));
				}
			}
		}
	}
}
