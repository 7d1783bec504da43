// Stand-in for System.Data.SqlServerCe.SqlCeConnection (SQL Server Compact 4.0). A database file is a SQLite
// database, opened through Microsoft.Data.Sqlite; commands are translated from SQL Server Compact's dialect
// (SqlCeCommand) and values come back typed as SQL Server Compact types them (SqlCeDataReader).
// The Password key is accepted but not applied: SQLite stores the file unencrypted.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	/// <summary>
	/// An open connection to a database file.
	/// </summary>
	public sealed class SqlCeConnection : DbConnection
	{
		private string m_ConnectionString;
		private SqliteConnection m_Connection;

		static SqlCeConnection()
		{
			SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
		}

		public SqlCeConnection()
			: this(string.Empty)
		{
		}

		public SqlCeConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public override string ConnectionString
		{
			get { return m_ConnectionString; }
			set
			{
				if (m_Connection != null && m_Connection.State != ConnectionState.Closed)
				{
					throw new InvalidOperationException("The connection is open");
				}
				m_ConnectionString = value ?? string.Empty;
				m_Connection = CreateSqliteConnection(new SqlCeConnectionStringBuilder(m_ConnectionString).DataSource, SqliteOpenMode.ReadWrite);
			}
		}

		public override string Database { get { return string.Empty; } }

		public override string DataSource { get { return new SqlCeConnectionStringBuilder(m_ConnectionString).DataSource; } }

		public override string ServerVersion { get { return "4.0.8876.1"; } }

		public override ConnectionState State { get { return m_Connection.State; } }

		public override void ChangeDatabase(string databaseName)
		{
			throw new NotSupportedException();
		}

		public override void Open()
		{
			string file = DataSource;
			if (!IO.File.Exists(file))
			{
				throw new InvalidOperationException(string.Format("The database file cannot be found: {0}", file));
			}
			m_Connection.Open();
		}

		public override void Close()
		{
			m_Connection.Close();
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return m_Connection.BeginTransaction(isolationLevel);
		}

		protected override DbCommand CreateDbCommand()
		{
			return new SqlCeCommand(this, m_Connection.CreateCommand());
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_Connection.Dispose();
			}
			base.Dispose(disposing);
		}

		internal static SqliteConnection CreateSqliteConnection(string file, SqliteOpenMode mode)
		{
			SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
			builder.DataSource = file;
			builder.Mode = mode;
			builder.Pooling = false;
			return new SqliteConnection(builder.ToString());
		}
	}
}
