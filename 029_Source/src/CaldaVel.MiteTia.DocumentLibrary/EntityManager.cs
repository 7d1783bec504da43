/*
 * Serves as the base for the per-table managers: it turns dictionaries into SQL insert statements,
 * runs formatted queries, and builds TEntity objects from row arrays through their non-public
 * constructor that takes an object array. All database work holds the lock on the shared
 * Globals.DbConnection, and queries take the cache lock first. Derived managers turn on
 * deduplication by overriding CacheEnabled, so that each row maps to one shared instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  internal class EntityManager<TEntity>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private HashSet<TEntity> _cache;

    protected EntityManager()
    {
      _cache = new HashSet<TEntity>();
    }

    protected TEntity AddObject(IDictionary<string, object> data)
    {
      return AddObject(data, false);
    }

    /// <summary>
    /// The table name is the entity type's name, and the column list comes from the dictionary
    /// keys, which enumerate in the same order as the values. With identity set, the generated key
    /// is read back and put at index 0, so Feature's pattern_id and type become { id, pattern_id,
    /// type }, the three columns its constructor expects.
    /// </summary>
    protected TEntity AddObject(IDictionary<string, object> data, bool identity)
    {
      lock (Globals.DbConnection)
      {
        using (var command = Globals.DbConnection.CreateCommand())
        {
          command.CommandText = String.Format("insert into [{0}] ([{1}]) values ({2})", typeof(TEntity).Name, String.Join("], [", data.Keys.ToArray()), GetValueList(data.Values));
          command.ExecuteNonQuery();

          var values = data.Values.ToList();
          if (identity)
          {
            command.CommandText = "select CAST(@@IDENTITY as [int])";
            values.Insert(0, command.ExecuteScalar());
          }

          return (TEntity)Activator.CreateInstance(typeof(TEntity), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { values.ToArray() }, null);
        }
      }
    }

    protected TEntity CreateObject()
    {
      return (TEntity)Activator.CreateInstance(typeof(TEntity), true);
    }

    protected IEnumerable<TEntity> ExecuteCommand(string query, params object[] args)
    {
      lock (_cache)
      {
        lock (Globals.DbConnection)
        {
          using (var command = Globals.DbConnection.CreateCommand())
          {
            command.CommandText = String.Format(CultureInfo.InvariantCulture, query, args);

            using (var reader = command.ExecuteReader())
            {
              var result = new HashSet<TEntity>();
              while (reader.Read())
              {
                var values = new object[reader.FieldCount];
                reader.GetValues(values);

                var entity = (TEntity)Activator.CreateInstance(typeof(TEntity), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { values }, null);
                // Entities compare by Id, so when Add fails, the cached instance with that Id
                // replaces the new one and keeps its loaded and modified state.
                if (this.CacheEnabled && !_cache.Add(entity))
                {
                  entity = _cache.First(it => it.Equals(entity));
                }

                result.Add(entity);
              }

              // The result is fully built before the locks are released, and rows with the same Id
              // collapse into one entry.
              result.TrimExcess();
              return result;
            }
          }
        }
      }
    }

    private string GetValueList(IEnumerable<object> values)
    {
      var builder = new StringBuilder();
      foreach (var value in values)
      {
        if (builder.Length > 0)
        {
          builder.Append(", ");
        }

        // Null and empty strings both become SQL null; other strings are quoted with any single
        // quotes doubled, so it's becomes 'it''s'.
        if ((value == null) || (value is string))
        {
          if (!String.IsNullOrEmpty((string)value))
          {
            builder.AppendFormat("'{0}'", ((string)value).Replace("'", "''"));
          }
          else
          {
            builder.Append("null");
          }
        }
        else if ((value is Enum) || (value is bool))
        {
          // Enums and bools are written as integers, so true becomes 1.
          builder.AppendFormat("{0}", Convert.ToInt32(value));
        }
        else if (value is Guid)
        {
          // Guids use the braced B form inside quotes.
          builder.AppendFormat("'{0}'", ((Guid)value).ToString("B"));
        }
        else if (value is byte[])
        {
          // A byte array such as { 0x0A, 0xFF } becomes the hex literal 0x0AFF.
          builder.AppendFormat("0x{0}", BitConverter.ToString((byte[])value).Replace("-", String.Empty));
        }
        else if (value is DateTime)
        {
          builder.AppendFormat("'{0}'", ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        }
        else
        {
          builder.AppendFormat("{0}", value);
        }
      }

      return builder.ToString();
    }

    protected HashSet<TEntity> Cache
    {
      get
      {
        return _cache;
      }
    }

    protected virtual bool CacheEnabled
    {
      get
      {
        return false;
      }
    }
  }
}
