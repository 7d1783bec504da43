// Stand-in for System.Data.SqlServerCe.SqlCeDataReader (SQL Server Compact 4.0): reads SQLite rows and hands each
// value back as the CLR type SQL Server Compact gives its column type (the type the column is declared with:
// uniqueidentifier -> Guid, bit -> bool, int -> int, float -> double, datetime -> DateTime, image -> byte[] ...).
using System.Collections;
using System.Data.Common;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	/// <summary>
	/// Reads the rows a command returns.
	/// </summary>
	public sealed class SqlCeDataReader : DbDataReader
	{
		private readonly SqliteDataReader m_Reader;

		internal SqlCeDataReader(SqliteDataReader reader)
		{
			m_Reader = reader;
		}

		public override object this[int ordinal] { get { return GetValue(ordinal); } }

		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

		public override int Depth { get { return m_Reader.Depth; } }

		public override int FieldCount { get { return m_Reader.FieldCount; } }

		public override bool HasRows { get { return m_Reader.HasRows; } }

		public override bool IsClosed { get { return m_Reader.IsClosed; } }

		public override int RecordsAffected { get { return m_Reader.RecordsAffected; } }

		public override bool Read()
		{
			return m_Reader.Read();
		}

		public override bool NextResult()
		{
			return m_Reader.NextResult();
		}

		public override void Close()
		{
			m_Reader.Close();
		}

		public override string GetName(int ordinal)
		{
			return m_Reader.GetName(ordinal);
		}

		public override int GetOrdinal(string name)
		{
			return m_Reader.GetOrdinal(name);
		}

		public override string GetDataTypeName(int ordinal)
		{
			return m_Reader.GetDataTypeName(ordinal);
		}

		public override Type GetFieldType(int ordinal)
		{
			return GetClrType(GetDataTypeName(ordinal)) ?? m_Reader.GetFieldType(ordinal);
		}

		public override bool IsDBNull(int ordinal)
		{
			return m_Reader.IsDBNull(ordinal);
		}

		public override object GetValue(int ordinal)
		{
			object value = m_Reader.GetValue(ordinal);
			if (value == null || value is DBNull)
			{
				return DBNull.Value;
			}

			Type type = GetClrType(GetDataTypeName(ordinal));
			if (type == null || type.IsInstanceOfType(value))
			{
				return value;
			}
			if (type == typeof(Guid))
			{
				byte[] bytes = value as byte[];
				return bytes != null ? new Guid(bytes) : new Guid(value.ToString());
			}
			if (type == typeof(DateTime))
			{
				return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
			}
			if (type == typeof(byte[]))
			{
				return value is string ? Text.Encoding.UTF8.GetBytes((string)value) : value;
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		public override int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++)
			{
				values[i] = GetValue(i);
			}
			return count;
		}

		public override bool GetBoolean(int ordinal) { return (bool)GetValue(ordinal); }

		public override byte GetByte(int ordinal) { return (byte)GetValue(ordinal); }

		public override char GetChar(int ordinal) { return GetString(ordinal)[0]; }

		public override DateTime GetDateTime(int ordinal) { return (DateTime)GetValue(ordinal); }

		public override decimal GetDecimal(int ordinal) { return (decimal)GetValue(ordinal); }

		public override double GetDouble(int ordinal) { return (double)GetValue(ordinal); }

		public override float GetFloat(int ordinal) { return (float)GetValue(ordinal); }

		public override Guid GetGuid(int ordinal) { return (Guid)GetValue(ordinal); }

		public override short GetInt16(int ordinal) { return (short)GetValue(ordinal); }

		public override int GetInt32(int ordinal) { return (int)GetValue(ordinal); }

		public override long GetInt64(int ordinal) { return (long)GetValue(ordinal); }

		public override string GetString(int ordinal) { return (string)GetValue(ordinal); }

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			byte[] bytes = (byte[])GetValue(ordinal);
			if (buffer == null)
			{
				return bytes.Length;
			}
			int count = (int)Math.Max(0, Math.Min(length, bytes.Length - dataOffset));
			Array.Copy(bytes, dataOffset, buffer, bufferOffset, count);
			return count;
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			string text = GetString(ordinal);
			if (buffer == null)
			{
				return text.Length;
			}
			int count = (int)Math.Max(0, Math.Min(length, text.Length - dataOffset));
			text.CopyTo((int)dataOffset, buffer, bufferOffset, count);
			return count;
		}

		public override IEnumerator GetEnumerator()
		{
			return new DbEnumerator(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_Reader.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The CLR type of a SQL Server Compact column type ("nvarchar(50)", "int", ...); null for other names.
		/// </summary>
		private static Type GetClrType(string dataTypeName)
		{
			string name = (dataTypeName ?? string.Empty).Trim().ToLowerInvariant();
			int end = name.IndexOfAny(new[] { '(', ' ' });
			switch (end < 0 ? name : name.Substring(0, end))
			{
				case "int":
				case "integer":
					return typeof(int);
				case "smallint":
					return typeof(short);
				case "tinyint":
					return typeof(byte);
				case "bigint":
					return typeof(long);
				case "bit":
					return typeof(bool);
				case "float":
					return typeof(double);
				case "real":
					return typeof(float);
				case "numeric":
				case "decimal":
				case "money":
					return typeof(decimal);
				case "datetime":
					return typeof(DateTime);
				case "uniqueidentifier":
					return typeof(Guid);
				case "nvarchar":
				case "nchar":
				case "ntext":
					return typeof(string);
				case "image":
				case "varbinary":
				case "binary":
				case "rowversion":
					return typeof(byte[]);
				default:
					return null;
			}
		}
	}
}
