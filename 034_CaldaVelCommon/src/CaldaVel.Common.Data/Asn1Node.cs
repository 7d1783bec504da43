using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace CaldaVel.Common.Data
{
  /// <summary>
  /// Represents an ASN.1 node
  /// </summary>
  public sealed class Asn1Node
  {
    /// <summary>
    /// Initializes a new instance of the Asn1Node class.
    /// </summary>
    /// <param name="position">Position in data where node starts</param>
    /// <param name="tag">ASN.1 tag</param>
    /// <param name="content">Encoded contents</param>
    /// <param name="nodes">Child nodes</param>
    internal Asn1Node(int position, byte tag, byte[] content, Asn1Node[] nodes)
            : base()
    {
      this._position = position;
      this._tag = new Asn1Tag(tag);
      this._content = content;
      // The decoder always passes an array. Value is computed only for leaf nodes, so containers
      // and encapsulating strings keep a null Value.
      if (nodes != null)
      {
        foreach (Asn1Node node in nodes)
        {
          node.Parent = this;
        }
        this._nodes = nodes;
        if (nodes.Length == 0)
        {
          switch (this.Tag.EncodingType)
          {
            case Asn1Tag.TagEncodingType.Boolean:
              // Any nonzero first byte is true; empty content is false.
              this._value = (this._content != null && this._content.Length != 0 && this._content[0] != 0x00);
              break;
            case Asn1Tag.TagEncodingType.Oid:
              this._value = new Asn1Oid(this._content);
              break;
            case Asn1Tag.TagEncodingType.Integer:
              this._value = this.GetInteger();
              break;
            case Asn1Tag.TagEncodingType.BitString:
              this._value = this.GetBitString();
              break;
            case Asn1Tag.TagEncodingType.OctetString:
              this._value = this.GetOctetString();
              break;
            case Asn1Tag.TagEncodingType.NumericString:
            case Asn1Tag.TagEncodingType.PrintableString:
            case Asn1Tag.TagEncodingType.T61String:
            case Asn1Tag.TagEncodingType.VideotexString:
            case Asn1Tag.TagEncodingType.Ia5String:
            case Asn1Tag.TagEncodingType.VisibleString:
              this._value = Encoding.ASCII.GetString(this._content);
              break;
            case Asn1Tag.TagEncodingType.UtcTime:
              this._value = this.GetUtcTime();
              break;
            case Asn1Tag.TagEncodingType.Utf8String:
              this._value = Encoding.UTF8.GetString(this._content);
              break;
            default:
              this._value = this.DecodeDefault();
              break;
          }
        }
      }
    }

    /// <summary>
    /// Gets the contents of the node
    /// </summary>
    public byte[] Content { get { return this._content; } }

    /// <summary>
    /// Gets child nodes or null if node is primitive.
    /// </summary>
    public Asn1Node[] Nodes { get { return this._nodes; } }

    /// <summary>
    /// Gets the parent node or null if not yet set.
    /// </summary>
    public Asn1Node Parent { get { return this._parent; } private set { this._parent = value; } }

    /// <summary>
    /// Gets the beginning position of the node
    /// </summary>
    public int Position { get { return this._position; } }

    /// <summary>
    /// Gets the ASN.1 tag of the node
    /// </summary>
    public Asn1Tag Tag { get { return this._tag; } }

    /// <summary>
    /// Gets the interpretted value of the node.
    /// </summary>
    public object Value { get { return this._value; } }

    /// <summary>
    /// Finds the first node in the tree with the specified name.
    /// </summary>
    /// <param name="name">Name of the OID to find</param>
    /// <returns>The first node with the matching ASN.1 identifier</returns>
    public Asn1Node FindOidNodeByName(string name)
    {
      // Depth-first search with a case-insensitive name match; returns the parent of the matching
      // OID node, not the OID node itself.
      foreach (Asn1Node node in this._nodes)
      {
        if (node.Tag.EncodingType == Asn1Tag.TagEncodingType.Oid && string.Compare(((Asn1Oid)node.Value).Name, name, true) == 0)
        {
          return node.Parent;
        }
        Asn1Node foundNode = node.FindOidNodeByName(name);
        if (foundNode != null)
        {
          return foundNode;
        }
      }
      return null;
    }

    /// <summary>
    /// Formats a string representation of the ASN.1 node
    /// </summary>
    /// <returns>a string representation of the ASN.1 node</returns>
    public string Format()
    {
      return this.Format(false);
    }

    /// <summary>
    /// Formats a string representation of the ASN.1 node
    /// </summary>
    /// <param name="verbose">Specifies whether or not to print verbose information</param>
    /// <returns>a string representation of the ASN.1 node</returns>
    public string Format(bool verbose)
    {
      StringBuilder builder = new StringBuilder();
      this.Format(builder, 0, verbose);
      return builder.ToString();
    }

    /// <summary>
    /// Decodes the default type
    /// </summary>
    /// <returns>A decoded object which is a default type determined by ASN.1 rules.</returns>
    private object DecodeDefault()
    {
      // Content that starts with a digit, is 13 or 15 bytes long and ends in 'Z' is treated as a
      // time; if it fails to parse, the result is null rather than the bytes. Empty or null
      // content yields null.
      if (this._content != null && this._content.Length != 0)
      {
        if (char.IsDigit(Convert.ToChar(this._content[0])))
        {
          if (this._content.Length == 13 || this._content.Length == 15)
          {
            if (this._content[this._content.Length - 1] == 'Z')
            {
              return this.GetUtcTime();
            }
          }
        }
        return _content;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Formats the node in the specified builder with a specified indent
    /// </summary>
    /// <param name="builder">Builder to format the node into</param>
    /// <param name="level">Indent level</param>
    /// <param name="verbose">Specifies whether or not to print verbose information</param>
    private void Format(StringBuilder builder, int level, bool verbose)
    {
      // Two spaces per nesting level.
      string indent = level > 0 ? new string('\x20', level * 2) : string.Empty;
      if (verbose)
      {
        // The verbose prefix is the offset in 6 columns and the content length in 7, or NDEF for
        // undefined length; the 13-column blank gutters below line up with it.
        builder.AppendFormat("{0,6}{1,7}: {2}{3}", this._position, this._content == null ? "NDEF" : this._content.Length.ToString(), indent, this._tag.ToString());
      }
      else
      {
        builder.AppendFormat("{0}{1}", indent, this._tag.ToString());
      }

      if (this._nodes != null && this._nodes.Length != 0)
      {
        if (this._tag.EncodingType == Asn1Tag.TagEncodingType.OctetString ||
                this._tag.EncodingType == Asn1Tag.TagEncodingType.BitString)
        {
          builder.Append(", encapsulates");
        }

        builder.Append(" {");
      }
      if (this._value != null)
      {
        // Byte values are dumped in hex, 16 per line.
        if (this._value is byte[])
        {
          byte[] contents = this._value as byte[];
          for (int index = 0; index < contents.Length; index++)
          {
            if (index % 16 == 0)
            {
              builder.AppendLine();
              if (verbose)
              {
                builder.AppendFormat("{0,13}: {1}", string.Empty, indent);
              }
              else
              {
                builder.Append(indent);
              }
            }
            else
            {
              builder.Append('\x20');
            }
            builder.AppendFormat("{0:x2}", contents[index]);
          }
          builder.AppendLine();
        }
        else if (this._value is string)
        {
          builder.AppendLine(string.Format(" '{0}'", this._value));
        }
        else
        {
          builder.AppendLine(string.Format(" {0}", this._value));
        }
      }
      else
      {
        builder.AppendLine();
      }
      if (this._nodes != null && this._nodes.Length != 0)
      {
        foreach (Asn1Node node in this._nodes)
        {
          node.Format(builder, level + 1, verbose);
        }
        if (verbose)
        {
          builder.AppendLine(string.Format("{0,13}: {1}}}", string.Empty, indent));
        }
        else
        {
          builder.AppendLine(string.Format("{0}}}", indent));
        }
      }
    }

    private object GetBitString()
    {
      if (this._content != null)
      {
        // The first byte is the number of unused bits in the last byte.
        byte padding = this._content[0];
        // Up to 32 significant bits become a '0'/'1' string; longer values are returned as bytes
        // without the padding byte.
        if ((this._content.Length - 1) * 8 - padding <= 32)
        {
          StringBuilder builder = new StringBuilder();
          // Bytes are walked from last to first and bits from low to high, skipping the padding
          // bits of the last byte, so {0x06, 0x80} yields "01".
          for (int index = this._content.Length - 1; index > 0; index--)
          {
            byte octet = this._content[index];
            for (byte bitindex = padding; bitindex < 8; bitindex++)
            {
              builder.Append(((octet >> bitindex) & 0x01) == 0x01 ? "1" : "0");
            }
            padding = 0;
          }
          return builder.ToString();
        }
        else
        {
          byte[] contents = new byte[this._content.Length - 1];
          Array.Copy(this._content, 1, contents, 0, contents.Length);
          return contents;
        }
      }
      else
      {
        return null;
      }
    }

    private object GetInteger()
    {
      if (this._content != null)
      {
        int intValue = 0;
        // Up to four bytes are packed big-endian without sign extension: {0xFF} is 255, {0x01,
        // 0x00} is 256, and four 0xFF bytes wrap to -1. Longer content is returned as raw bytes;
        // empty content is 0.
        if (this._content.Length > 4)
        {
          return this._content;
        }
        for (int index = 0; index < this._content.Length; index++)
        {
          intValue = (intValue << 8) | this._content[index];
        }
        return intValue;
      }
      else
      {
        return null;
      }
    }

    private object GetOctetString()
    {
      return this._content;
    }

    private object GetUtcTime()
    {
      if (this._content != null)
      {
        // The two-digit-year form is tried before the four-digit one; the result is null if
        // neither matches.
        foreach (string format in new string[] { "yyMMddHHmmssZ", "yyyyMMddHHmmssZ" })
        {
          DateTime result;
          if (DateTime.TryParseExact(Encoding.ASCII.GetString(this._content), format, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out result))
          {
            return result;
          }
        }
      }
      return null;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] _content;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int _position;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Asn1Node[] _nodes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Asn1Node _parent;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Asn1Tag _tag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object _value;
  }
}
