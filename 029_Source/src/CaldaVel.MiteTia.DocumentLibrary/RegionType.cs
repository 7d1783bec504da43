/*
 * Wraps one row of the RegionType table, an id and a name, read from a two-value array in column
 * order. Equality, the operators and the hash all compare ids only, so two instances loaded
 * separately for the same row are equal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  internal sealed class RegionType : IEquatable<RegionType>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly List<string> _columns = new List<string>();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object[] _data;

    static RegionType()
    {
      _columns.AddRange(new string[] { "id", "name" });
    }

    private RegionType(object[] data)
    {
      if (data == null) { throw new ArgumentNullException(); }
      // Any row whose value count is not two is rejected with ArgumentException.
      if (_columns.Count != data.Length) { throw new ArgumentException(); }

      _data = data;
    }

    public bool Equals(RegionType other) { return other != null && this.Id == other.Id; }
    public static bool operator ==(RegionType obj1, RegionType obj2) { if (Object.ReferenceEquals(obj1, obj2)) { return true; } if (Object.ReferenceEquals(obj1, null) || Object.ReferenceEquals(obj2, null)) { return false; } else { return obj1.Equals(obj2); } }
    public static bool operator !=(RegionType obj1, RegionType obj2) { return !(obj1 == obj2); }

    public override bool Equals(Object obj) { return obj != null && obj is RegionType && this.Id == ((RegionType)obj).Id; }
    /// <summary>
    /// The prefixed string, such as "RegionType;Id=4", keeps hashing consistent with id-based
    /// equality.
    /// </summary>
    public override int GetHashCode() { return String.Format("RegionType;Id={0}", this.Id).GetHashCode(); }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Int32 Id { get { return (Int32)_data[_columns.IndexOf("id")]; } }
    public String Name { get { return (String)_data[_columns.IndexOf("name")]; } }
  }
}
