using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using CaldaVel.Common;
using CaldaVel.MiteTia.DocumentLibrary;

namespace CaldaVel.Tests.DocumentLibrary
{
	/// <summary>
	/// Builds the document library file from its SQL source, sets the licence a test runs under and loads the
	/// library behind the access check (which refuses every unsigned program, the test host included).
	/// </summary>
	internal static class LibraryTestSupport
	{
		public static readonly Guid PassportId = new Guid("{6D1C0000-29A0-4B0E-9C10-000000000004}");
		public static readonly Guid IdentityCardId = new Guid("{6D1C0000-29A0-4B0E-9C10-000000000005}");
		public static readonly Guid DriverLicenseId = new Guid("{6D1C0000-29A0-4B0E-9C10-000000000007}");

		/// <summary>The folder of the library's SQL source and of the shipped DocumentLibrary.ats.</summary>
		public static string DataFolder
		{
			get { return Path.Combine(RepositoryRoot(), "029_Source", "Data"); }
		}

		/// <summary>
		/// Builds a library file as DocumentLibrary.ats is built: the schema and data SQL run into a new database,
		/// which is compressed and encoded with the V2 key, as DocumentLibraryManager.Load decodes it.
		/// </summary>
		public static void BuildLibrary(string atsPath)
		{
			string databasePath = Path.ChangeExtension(atsPath, ".build.sdf");
			File.Delete(databasePath);
			string connectionString = new SqlCeConnectionStringBuilder { DataSource = databasePath }.ToString();
			using (SqlCeEngine engine = new SqlCeEngine(connectionString))
			{
				engine.CreateDatabase();
			}
			using (SqlCeConnection connection = new SqlCeConnection(connectionString))
			{
				connection.Open();
				foreach (string file in new[] { "DocumentLibrary.Schema.sql", "DocumentLibrary.Data.sql" })
				{
					foreach (string statement in GetStatements(File.ReadAllText(Path.Combine(DataFolder, file))))
					{
						using (DbCommand command = connection.CreateCommand())
						{
							command.CommandText = statement;
							command.ExecuteNonQuery();
						}
					}
				}
			}
			using (MemoryStream encoded = new EnDeCoder(EnDeCoder.KeyVersion.V2).EncodeStream(new MemoryStream(File.ReadAllBytes(databasePath)), true))
			{
				File.WriteAllBytes(atsPath, encoded.ToArray());
			}
			File.Delete(databasePath);
		}

		/// <summary>
		/// Every row of every table of a library file, as text, table by table.
		/// </summary>
		public static string DumpLibrary(string atsPath)
		{
			string databasePath = Path.ChangeExtension(atsPath, ".dump.sdf");
			using (Stream decoded = new EnDeCoder().DecodeFile(atsPath))
			using (FileStream file = new FileStream(databasePath, FileMode.Create))
			{
				decoded.CopyTo(file);
			}
			try
			{
				StringBuilder dump = new StringBuilder();
				using (SqlCeConnection connection = new SqlCeConnection(new SqlCeConnectionStringBuilder { DataSource = databasePath }.ToString()))
				{
					connection.Open();
					foreach (string table in Query(connection, "select [name] from [sqlite_master] where [type] = 'table' order by [name]").Select(it => (string)it[0]).ToList())
					{
						dump.AppendLine(table);
						foreach (object[] row in Query(connection, string.Format("select * from [{0}]", table)))
						{
							dump.AppendLine(string.Join("|", row.Select(it => it is byte[] ? Convert.ToBase64String((byte[])it) : Convert.ToString(it, System.Globalization.CultureInfo.InvariantCulture))));
						}
					}
				}
				return dump.ToString();
			}
			finally
			{
				File.Delete(databasePath);
			}
		}

		/// <summary>
		/// Makes the licence an activated one of the given dates and feature options; returns the licence it replaces.
		/// </summary>
		public static object SetLicense(LicenseType type, DateTime expirationDate, DateTime maintenanceExpirationDate, params string[] featureOptions)
		{
			Type stateType = typeof(SoftwareLicense).GetNestedType("LicenseState", BindingFlags.NonPublic);
			object state = Activator.CreateInstance(stateType);
			stateType.GetField("License").SetValue(state, new XmlDocument());
			stateType.GetField("Type").SetValue(state, type);
			stateType.GetField("ExpirationDate").SetValue(state, expirationDate);
			stateType.GetField("MaintenanceExpirationDate").SetValue(state, maintenanceExpirationDate);
			stateType.GetField("FeatureOptions").SetValue(state, featureOptions);
			return RestoreLicense(state);
		}

		/// <summary>
		/// Puts a licence state back; returns the one it replaces.
		/// </summary>
		public static object RestoreLicense(object state)
		{
			FieldInfo stateField = typeof(SoftwareLicense).GetField("s_State", BindingFlags.NonPublic | BindingFlags.Static);
			object previous = stateField.GetValue(null);
			stateField.SetValue(null, state);
			return previous;
		}

		/// <summary>
		/// Loads a library file as DocumentLibraryManager.Load does once Access.Validate has passed, installing the
		/// database into the given folder instead of the common application data folder.
		/// </summary>
		public static void LoadBehindAccessCheck(string atsPath, string installFolder, Version engineVersion = null)
		{
			Type manager = typeof(DocumentLibraryManager);
			string databaseFile = Path.GetFileName(Path.ChangeExtension(atsPath, ".sdf"));
			manager.GetField("_databaseFile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, databaseFile);
			manager.GetField("_distributionPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, atsPath);
			manager.GetField("_installPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Path.Combine(installFolder, databaseFile));
			try
			{
				manager.GetMethod("LoadValidated", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "Windows", engineVersion });
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException;
			}
		}

		private static IEnumerable<string> GetStatements(string sql)
		{
			string code = string.Join("\n", sql.Split('\n').Where(it => !it.TrimStart().StartsWith("--")));
			return Regex.Split(code, @";[ \t\r]*(?:\n|$)").Select(it => it.Trim()).Where(it => it.Length > 0);
		}

		private static List<object[]> Query(DbConnection connection, string sql)
		{
			List<object[]> rows = new List<object[]>();
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				using (DbDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						object[] row = new object[reader.FieldCount];
						reader.GetValues(row);
						rows.Add(row);
					}
				}
			}
			return rows;
		}

		private static string RepositoryRoot([CallerFilePath] string sourceFile = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(sourceFile), "..", ".."));
		}
	}
}
