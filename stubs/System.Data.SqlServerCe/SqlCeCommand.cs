// Stand-in for System.Data.SqlServerCe.SqlCeCommand (SQL Server Compact 4.0): runs a command on SQLite after
// translating the parts of SQL Server Compact's dialect that SQLite spells otherwise.
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	/// <summary>
	/// A SQL statement run on a database file.
	/// </summary>
	public sealed class SqlCeCommand : DbCommand
	{
		// SQL Server Compact spelling -> SQLite spelling, applied outside string literals
		private static readonly Tuple<Regex, string>[] Translations =
		{
			// the identity value last inserted on the connection
			Tuple.Create(new Regex(@"@@IDENTITY\b", RegexOptions.IgnoreCase), "last_insert_rowid()"),
			// an identity column is SQLite's integer row id
			Tuple.Create(new Regex(@"\b(\[int\]|int)\s+IDENTITY\s*(\(\s*\d+\s*,\s*\d+\s*\))?", RegexOptions.IgnoreCase), "integer"),
			// binary literals
			Tuple.Create(new Regex(@"\b0x([0-9A-Fa-f]*)\b"), "X'$1'"),
			// the current date and time
			Tuple.Create(new Regex(@"\bGETDATE\s*\(\s*\)", RegexOptions.IgnoreCase), "datetime('now', 'localtime')"),
		};

		// the N of a Unicode string literal, at the end of the code before the literal's quote
		private static readonly Regex UnicodePrefix = new Regex(@"\bN$");

		private readonly SqlCeConnection m_Connection;
		private readonly SqliteCommand m_Command;
		private string m_CommandText = string.Empty;

		internal SqlCeCommand(SqlCeConnection connection, SqliteCommand command)
		{
			m_Connection = connection;
			m_Command = command;
		}

		public override string CommandText
		{
			get { return m_CommandText; }
			set
			{
				m_CommandText = value ?? string.Empty;
				m_Command.CommandText = Translate(m_CommandText);
			}
		}

		public override int CommandTimeout { get { return m_Command.CommandTimeout; } set { m_Command.CommandTimeout = value; } }

		public override CommandType CommandType { get { return m_Command.CommandType; } set { m_Command.CommandType = value; } }

		public override bool DesignTimeVisible { get; set; }

		public override UpdateRowSource UpdatedRowSource { get { return m_Command.UpdatedRowSource; } set { m_Command.UpdatedRowSource = value; } }

		protected override DbConnection DbConnection
		{
			get { return m_Connection; }
			set { throw new NotSupportedException(); }
		}

		protected override DbParameterCollection DbParameterCollection { get { return m_Command.Parameters; } }

		protected override DbTransaction DbTransaction
		{
			get { return m_Command.Transaction; }
			set { m_Command.Transaction = (SqliteTransaction)value; }
		}

		public override void Cancel()
		{
			m_Command.Cancel();
		}

		public override int ExecuteNonQuery()
		{
			return m_Command.ExecuteNonQuery();
		}

		public override object ExecuteScalar()
		{
			using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default))
			{
				return reader.Read() ? reader.GetValue(0) : null;
			}
		}

		public override void Prepare()
		{
			m_Command.Prepare();
		}

		protected override DbParameter CreateDbParameter()
		{
			return m_Command.CreateParameter();
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return new SqlCeDataReader(m_Command.ExecuteReader(behavior));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_Command.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Translates a statement from SQL Server Compact's dialect to SQLite's, leaving string literals as they are.
		/// </summary>
		internal static string Translate(string text)
		{
			StringBuilder builder = new StringBuilder(text.Length);
			int start = 0;
			while (start < text.Length)
			{
				int quote = text.IndexOf('\'', start);
				int end = quote < 0 ? text.Length : quote;
				string code = text.Substring(start, end - start);
				foreach (Tuple<Regex, string> translation in Translations)
				{
					code = translation.Item1.Replace(code, translation.Item2);
				}
				if (quote < 0)
				{
					builder.Append(code);
					break;
				}
				builder.Append(UnicodePrefix.Replace(code, string.Empty));

				// copy the literal with its doubled quotes
				int close = quote + 1;
				while (close < text.Length && (text[close] != '\'' || (close + 1 < text.Length && text[close + 1] == '\'')))
				{
					close += text[close] == '\'' ? 2 : 1;
				}
				close = Math.Min(close + 1, text.Length);
				builder.Append(text, quote, close - quote);
				start = close;
			}
			return builder.ToString();
		}
	}
}
