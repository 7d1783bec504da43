/*
 * Holds one row of the Reference table, a type name and an assembly name, and turns them into a
 * loaded Type on first use. Equality and hashing go by id only.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  internal sealed class Reference : IEquatable<Reference>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly List<string> _columns = new List<string>();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object[] _data;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Type _type;

    static Reference()
    {
      _columns.AddRange(new string[] { "id", "name", "assembly" });
    }

    private Reference(object[] data)
    {
      if (data == null) { throw new ArgumentNullException(); }
      // data must hold exactly the three listed columns, in the order id, name, assembly.
      if (_columns.Count != data.Length) { throw new ArgumentException(); }

      _data = data;
    }

    public bool Equals(Reference other) { return other != null && this.Id == other.Id; }
    public static bool operator ==(Reference obj1, Reference obj2) { if (Object.ReferenceEquals(obj1, obj2)) { return true; } if (Object.ReferenceEquals(obj1, null) || Object.ReferenceEquals(obj2, null)) { return false; } else { return obj1.Equals(obj2); } }
    public static bool operator !=(Reference obj1, Reference obj2) { return !(obj1 == obj2); }

    public override bool Equals(Object obj) { return obj != null && obj is Reference && this.Id == ((Reference)obj).Id; }
    /// <summary>
    /// The prefixed string, such as "Reference;Id=2", keeps the hash consistent with id-based
    /// equality.
    /// </summary>
    public override int GetHashCode() { return String.Format("Reference;Id={0}", this.Id).GetHashCode(); }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Int32 Id { get { return (Int32)_data[_columns.IndexOf("id")]; } }
    /// <summary>
    /// The two columns are joined into an assembly-qualified name of the form "Namespace.Name,
    /// AssemblyName". Type.GetType is told to throw when the type cannot be found, so _type stays
    /// null and the next read retries. A resolved type is kept in _type.
    /// </summary>
    public Type Type { get { if (_type == null) { _type = Type.GetType(String.Format("{0}, {1}", _data[_columns.IndexOf("name")], _data[_columns.IndexOf("assembly")]), true); } return _type; } }
  }
}
