/*
 * Represents one FieldType row holding an id, a reference id and a name, with equality and hashing
 * on Id. TypeOf resolves the .NET type once through ReferenceManager and keeps it. The display
 * name and description come from a FieldResource chosen for the current language, walking up
 * parent cultures until one matches.
 */
using CaldaVel.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  internal sealed class FieldType : IEquatable<FieldType>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly List<string> _columns;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object[] _data;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FieldResource _resource;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Type _typeOf;

    static FieldType()
    {
      _columns = new List<string>();
      _columns.AddRange(new string[] { "id", "reference_id", "name" });
    }

    private FieldType(object[] data)
    {
      if (data == null)
      {
        throw new ArgumentNullException();
      }

      if (_columns.Count != data.Length)
      {
        throw new ArgumentException();
      }

      _data = data;
    }

    public bool Equals(FieldType other)
    {
      return (other != null) && (this.Id == other.Id);
    }

    public static bool operator ==(FieldType obj1, FieldType obj2)
    {
      if ((object)obj1 == (object)obj2)
      {
        return true;
      }

      if (((object)obj1 == null) || ((object)obj2 == null))
      {
        return false;
      }

      return obj1.Equals(obj2);
    }

    public static bool operator !=(FieldType obj1, FieldType obj2)
    {
      return !(obj1 == obj2);
    }

    public override bool Equals(object obj)
    {
      return (obj != null) && (obj is FieldType) && (this.Id == ((FieldType)obj).Id);
    }

    public override int GetHashCode()
    {
      return String.Format("FieldType;Id={0}", this.Id).GetHashCode();
    }

    public string DisplayDescription
    {
      get
      {
        // Null when no resource matched any culture in the chain.
        return this.Resource?.Description;
      }
    }

    public string DisplayName
    {
      get
      {
        return this.Resource?.Name;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Id
    {
      get
      {
        return (int)_data[_columns.IndexOf("id")];
      }
    }

    public string Name
    {
      get
      {
        return (string)_data[_columns.IndexOf("name")];
      }
    }

    public Type TypeOf
    {
      get
      {
        lock (this)
        {
          if (_typeOf == null)
          {
            // Requires a non-null reference_id; the Type is taken from the Reference and cached
            // after the first read.
            var reference = ReferenceManager.GetReferenceById((int)_data[_columns.IndexOf("reference_id")]);

            _typeOf = reference.Type;
          }

          return _typeOf;
        }
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FieldResource Resource
    {
      get
      {
        lock (this)
        {
          // A null result is not remembered, so a field type with no matching resource repeats the
          // lookup on every read.
          if (_resource == null)
          {
            var query = FieldResourceManager.GetFieldResourcesById(this.Id);

            // GetCultureInfo throws CultureNotFoundException for a culture name it does not know.
            var culture = CultureInfo.GetCultureInfo(LanguageManager.Lang);
            // For de-CH this tries de-CH, then de, then the invariant culture. The loop stops
            // there because that culture ends the parent chain, whether or not a resource was
            // found.
            do
            {
              _resource = query.FirstOrDefault(it => it.Culture.LCID == culture.LCID);
              if ((_resource != null) || object.ReferenceEquals(culture, CultureInfo.InvariantCulture))
              {
                break;
              }

              culture = culture.Parent;
            }
            while (true);
          }

          return _resource;
        }
      }
    }
  }
}
