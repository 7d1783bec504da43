/*
 * Turns the content bytes of an OBJECT IDENTIFIER into dotted text and finds a readable name for
 * it. Names come from a table in an embedded resource, loaded once and shared by all instances.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Text;

namespace CaldaVel.Common.Data
{
  /// <summary>
  /// Represents an ASN.1 object identifier
  /// </summary>
  public sealed class Asn1Oid
  {
    /// <summary>
    /// Initializes a new instance of the Asn1Oid class.
    /// </summary>
    /// <param name="oid">OID identifier</param>
    internal Asn1Oid(byte[] oid)
            : base()
    {
      StringBuilder builder = new StringBuilder();
      int value = 0;
      for (int n = 0; n < oid.Length; n++)
      {
        // Each byte adds 7 bits; a set 0x80 bit means more bytes follow. 0x86 0x48 gives
        // (6<<7)|0x48 = 840.
        value = (value << 7) | (oid[n] & 0x7f);
        if ((oid[n] & 0x80) != 0x80)
        {
          if (builder.Length == 0)
          {
            // The first subidentifier packs two components as first*40+second, so 0x2A (42) gives
            // "1.2".
            builder.AppendFormat("{0}.{1}", value / 40, value % 40);
          }
          else
          {
            builder.AppendFormat(".{0}", value);
          }
          value = 0;
        }
      }
      this._identifier = builder.ToString();
    }

    public override string ToString()
    {
      if (!string.IsNullOrEmpty(this.Name))
      {
        return string.Format("{0} ({1})", this.Name, this.Identifier);
      }
      else
      {
        return string.Format("({0})", this._identifier);
      }
    }

    public string Identifier
    {
      get
      {
        return this._identifier;
      }
    }

    public string Name
    {
      get
      {
        lock (this)
        {
          // Null means the lookup has not been done yet. An empty string records a miss, so the
          // miss is not looked up again.
          if (this._name == null)
          {
            if (Asn1Oid._objectIds == null)
            {
              Asn1Oid._objectIds = new SortedList<string, string>();
              // The table is read from the invariant-culture resource set. Its keys are dotted
              // identifiers and its values are names.
              string baseName = string.Format("{0}.Resources.Asn1Oids", typeof(Asn1Oid).Namespace);
              ResourceManager manager = new ResourceManager(baseName, typeof(Asn1Oid).Assembly);
              foreach (DictionaryEntry entry in manager.GetResourceSet(CultureInfo.InvariantCulture, true, false))
              {
                Asn1Oid._objectIds.Add((string)entry.Key, (string)entry.Value);
              }
            }
            if (!Asn1Oid._objectIds.TryGetValue(this._identifier, out this._name))
            {
              this._name = string.Empty;
            }
          }
        }
        return this._name;
      }
    }

    /// <summary>
    /// Shared by all instances and filled on the first read of Name.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static SortedList<string, string> _objectIds;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _identifier;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _name;
  }
}
