/*
 * Wraps one row of the ProductInfo table as an object array and reads each column by name through
 * the shared column list. Two instances are equal when their ids match, both through Equals and
 * through the operators.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  public sealed class ProductInfo : IEquatable<ProductInfo>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly List<string> _columns = new List<string>();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object[] _data;

    static ProductInfo()
    {
      // The order here is the order of values in each row array. For example, "version" is index
      // 2, so Version reads _data[2].
      _columns.AddRange(new string[] { "id", "name", "version", "build_date", "engine_version" });
    }

    private ProductInfo(object[] data)
    {
      if (data == null) { throw new ArgumentNullException(); }
      // A row whose value count differs from the five listed columns is rejected.
      if (_columns.Count != data.Length) { throw new ArgumentException(); }

      _data = data;
    }

    public bool Equals(ProductInfo other) { return other != null && this.Id == other.Id; }
    public static bool operator ==(ProductInfo obj1, ProductInfo obj2) { if (Object.ReferenceEquals(obj1, obj2)) { return true; } if (Object.ReferenceEquals(obj1, null) || Object.ReferenceEquals(obj2, null)) { return false; } else { return obj1.Equals(obj2); } }
    public static bool operator !=(ProductInfo obj1, ProductInfo obj2) { return !(obj1 == obj2); }

    public override bool Equals(Object obj) { return obj != null && obj is ProductInfo && this.Id == ((ProductInfo)obj).Id; }
    /// <summary>
    /// Hashing the prefixed string, such as "ProductInfo;Id=3", keeps the hash consistent with
    /// id-based equality.
    /// </summary>
    public override int GetHashCode() { return String.Format("ProductInfo;Id={0}", this.Id).GetHashCode(); }

    /// <summary>
    /// The stored value is converted to local time on every read. ProductInfoManager accepts only
    /// UTC build dates when adding a record.
    /// </summary>
    public DateTime BuildDate { get { return ((DateTime)_data[_columns.IndexOf("build_date")]).ToLocalTime(); } }
    public String Name { get { return (String)_data[_columns.IndexOf("name")]; } }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Int32 Id { get { return (Int32)_data[_columns.IndexOf("id")]; } }
    /// <summary>
    /// The version text is parsed into a new Version on every read, so malformed text throws here
    /// rather than when the row is loaded.
    /// </summary>
    public Version Version { get { return new Version((String)_data[_columns.IndexOf("version")]); } }
    public Version EngineVersion { get { return new Version((String)_data[_columns.IndexOf("engine_version")]); } }
  }
}
