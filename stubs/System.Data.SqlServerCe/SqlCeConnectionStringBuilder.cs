// Stand-in for System.Data.SqlServerCe.SqlCeConnectionStringBuilder (SQL Server Compact 4.0): the connection
// string keys the document library sets, in SQL Server Compact's own spelling.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
	/// <summary>
	/// Builds the connection string of a SQL Server Compact database.
	/// </summary>
	public sealed class SqlCeConnectionStringBuilder : DbConnectionStringBuilder
	{
		internal const string DataSourceKey = "Data Source";
		internal const string PasswordKey = "Password";
		internal const string MaxDatabaseSizeKey = "Max Database Size";

		public SqlCeConnectionStringBuilder()
		{
		}

		public SqlCeConnectionStringBuilder(string connectionString)
		{
			ConnectionString = connectionString;
		}

		/// <summary>
		/// Gets or sets the database file.
		/// </summary>
		public string DataSource
		{
			get { return GetString(DataSourceKey); }
			set { this[DataSourceKey] = value; }
		}

		/// <summary>
		/// Gets or sets the database password.
		/// </summary>
		public string Password
		{
			get { return GetString(PasswordKey); }
			set { this[PasswordKey] = value; }
		}

		/// <summary>
		/// Gets or sets the largest size of the database, in megabytes.
		/// </summary>
		public int MaxDatabaseSize
		{
			get { string value = GetString(MaxDatabaseSizeKey); return value.Length == 0 ? 256 : int.Parse(value, Globalization.CultureInfo.InvariantCulture); }
			set { this[MaxDatabaseSizeKey] = value.ToString(Globalization.CultureInfo.InvariantCulture); }
		}

		private string GetString(string key)
		{
			object value;
			return TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
		}
	}
}
