// Stand-in for System.Data.SqlServerCe.SqlCeEngine (SQL Server Compact 4.0): creates and compacts database files,
// which are SQLite databases here (see SqlCeConnection).
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	/// <summary>
	/// Maintains a database file: creation and compaction into a new file.
	/// </summary>
	public sealed class SqlCeEngine : IDisposable
	{
		private readonly string m_ConnectionString;

		public SqlCeEngine(string connectionString)
		{
			m_ConnectionString = connectionString;
		}

		/// <summary>
		/// Creates the database file named by the connection string; it must not exist yet.
		/// </summary>
		public void CreateDatabase()
		{
			string file = new SqlCeConnectionStringBuilder(m_ConnectionString).DataSource;
			if (IO.File.Exists(file))
			{
				throw new InvalidOperationException(string.Format("The database file already exists: {0}", file));
			}

			using (SqliteConnection connection = SqlCeConnection.CreateSqliteConnection(file, SqliteOpenMode.ReadWriteCreate))
			{
				connection.Open();
			}
		}

		/// <summary>
		/// Writes a compacted copy of the database to the file named by the destination connection string, or
		/// compacts the database in place when the destination names no file.
		/// </summary>
		/// <param name="destinationConnectionString">The connection string of the new database; null or without Data Source to compact in place.</param>
		public void Compact(string destinationConnectionString)
		{
			string destination = destinationConnectionString == null ? string.Empty : new SqlCeConnectionStringBuilder(destinationConnectionString).DataSource;
			if (destination.Length > 0 && IO.File.Exists(destination))
			{
				throw new InvalidOperationException(string.Format("The destination database file already exists: {0}", destination));
			}

			using (SqliteConnection connection = SqlCeConnection.CreateSqliteConnection(new SqlCeConnectionStringBuilder(m_ConnectionString).DataSource, SqliteOpenMode.ReadWrite))
			using (SqliteCommand command = connection.CreateCommand())
			{
				connection.Open();
				command.CommandText = "vacuum";
				if (destination.Length > 0)
				{
					command.CommandText = "vacuum into $destination";
					command.Parameters.AddWithValue("$destination", destination);
				}
				command.ExecuteNonQuery();
			}
		}

		public void Dispose()
		{
		}
	}
}
