/*
 * Wraps a SettingType row of id, reference id and name, and resolves the referenced CLR type on
 * first request. Equality goes by id alone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
  internal sealed class SettingType : IEquatable<SettingType>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly List<string> _columns = new List<string>();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object[] _data;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Type _typeOf;

    static SettingType()
    {
      // reference_id sits at index 1 and is the key that TypeOf passes to ReferenceManager.
      _columns.AddRange(new String[] { "id", "reference_id", "name" });
    }

    private SettingType(object[] data)
    {
      if (data == null) { throw new ArgumentNullException(); }
      if (_columns.Count != data.Length) { throw new ArgumentException(); }

      _data = data;
    }

    public bool Equals(SettingType other) { return other != null && this.Id == other.Id; }
    public static bool operator ==(SettingType obj1, SettingType obj2) { if (Object.ReferenceEquals(obj1, obj2)) { return true; } if (Object.ReferenceEquals(obj1, null) || Object.ReferenceEquals(obj2, null)) { return false; } else { return obj1.Equals(obj2); } }
    public static bool operator !=(SettingType obj1, SettingType obj2) { return !(obj1 == obj2); }

    public override bool Equals(Object obj) { return obj != null && obj is SettingType && this.Id == ((SettingType)obj).Id; }
    public override int GetHashCode() { return String.Format("SettingType;Id={0}", this.Id).GetHashCode(); }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Int32 Id { get { return (Int32)_data[_columns.IndexOf("id")]; } }
    public String Name { get { return (String)_data[_columns.IndexOf("name")]; } }
    /// <summary>
    /// The chain runs from reference_id to ReferenceManager.GetReferenceById, which throws when no
    /// row matches, and then to Reference.Type, which throws when the type cannot be loaded. A
    /// failure leaves _typeOf null, so the next read tries again. Locking on the instance keeps two
    /// threads from resolving at once.
    /// </summary>
    public Type TypeOf { get { lock (this) { if (_typeOf == null) { var data = ReferenceManager.GetReferenceById((Int32)_data[_columns.IndexOf("reference_id")]); _typeOf = data.Type; } return _typeOf; } } }
  }
}
