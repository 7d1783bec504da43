/*
 * Splits a one-byte ASN.1 identifier into its class (the top two bits), the constructed flag
 * (0x20) and the tag number (the low five bits). For the universal class only, the number also
 * becomes a TagEncodingType. ToString turns the parts into the display names used when nodes are
 * formatted.
 */
using System;
using System.Diagnostics;

namespace CaldaVel.Common.Data
{
  /// <summary>
  /// Represents the ASN.1 tag
  /// </summary>
  public sealed class Asn1Tag
  {
    /// <summary>
    /// The values are the raw masked 0x20 bit, so the masked byte casts straight to this enum.
    /// </summary>
    public enum TagEncoding
    {
      Primitive = 0,
      Constructed = 0x20
    }

    /// <summary>
    /// The values equal the universal tag numbers, so the low five bits cast straight across.
    /// Numbers not listed, such as 0x0d, give undefined values, and ToString shows them as
    /// "UNKNOWN".
    /// </summary>
    public enum TagEncodingType
    {
      EndOfContents = 0x00,
      Boolean = 0x01,
      Integer = 0x02,
      BitString = 0x03,
      OctetString = 0x04,
      Null = 0x05,
      Oid = 0x06,
      ObjDescriptor = 0x07,
      External = 0x08,
      Real = 0x09,
      Enumerated = 0x0a,
      EmbeddedPdv = 0x0b,
      Utf8String = 0x0c,
      Sequence = 0x10,
      Set = 0x11,
      NumericString = 0x12,
      PrintableString = 0x13,
      T61String = 0x14,
      VideotexString = 0x15,
      Ia5String = 0x16,
      UtcTime = 0x17,
      GeneralizedTime = 0x18,
      GraphicString = 0x19,
      VisibleString = 0x1a,
      GeneralString = 0x1b,
      UniversalString = 0x1c,
      BmpString = 0x1e,
      /// <summary>
      /// The low five bits can never produce 0xff, so this value marks tags outside the universal
      /// class.
      /// </summary>
      NotApplicable = 0xff
    }

    /// <summary>
    /// The values are what identifier &gt;&gt; 6 yields, from 0 to 3.
    /// </summary>
    public enum TagClass
    {
      Universal = 0x0,
      Application = 0x1,
      Context = 0x2,
      Private = 0x3
    }

    /// <summary>
    /// Initializes a new instance of the Asn1Tag class.
    /// </summary>
    /// <param name="identifier">ASN.1 Tag Identifier</param>
    internal Asn1Tag(byte identifier)
    {
      // 0xA0 >> 6 = 2, which is Context.
      this._class = (TagClass)(identifier >> 6);
      // 0x30 & 0x20 = 0x20, so the tag is Constructed.
      this._encoding = (TagEncoding)(identifier & 0x20);
      // 0x30 & 0x1f = 0x10, which is Sequence for the universal class; 0xA0 gives 0.
      this._number = identifier & 0x1f;

      // Non-universal tags keep NotApplicable, so a context tag [0] never counts as EndOfContents
      // in the decoder's undefined-length loop.
      this._encodingType = TagEncodingType.NotApplicable;
      if (this._class == TagClass.Universal)
      {
        this._encodingType = (TagEncodingType)this._number;

      }
    }

    public override string ToString()
    {
      // Universal tags use ASN.1 type names and context tags use bracket form, so 0xA0 gives
      // "[0]". Application and Private tags fall through to the last line.
      switch (this._class)
      {
        case TagClass.Universal:
          {
            switch (this._encodingType)
            {
              case TagEncodingType.EndOfContents:
                return "EOC";
              case TagEncodingType.Boolean:
                return "BOOLEAN";
              case TagEncodingType.Integer:
                return "INTEGER";
              case TagEncodingType.BitString:
                return "BIT STRING";
              case TagEncodingType.OctetString:
                return "OCTET STRING";
              case TagEncodingType.Null:
                return "NULL";
              case TagEncodingType.Oid:
                return "OBJECT IDENTIFIER";
              case TagEncodingType.ObjDescriptor:
                return "ObjectDescriptor";
              case TagEncodingType.External:
                return "EXTERNAL";
              case TagEncodingType.Real:
                return "REAL";
              case TagEncodingType.Enumerated:
                return "ENUMERATED";
              case TagEncodingType.EmbeddedPdv:
                return "EMBEDDED_PDV";
              case TagEncodingType.Utf8String:
                return "UTF8String";
              case TagEncodingType.Sequence:
                return "SEQUENCE";
              case TagEncodingType.Set:
                return "SET";
              case TagEncodingType.NumericString:
                return "NumericString";
              case TagEncodingType.PrintableString:
                return "PrintableString";
              case TagEncodingType.T61String:
                return "T61String";
              case TagEncodingType.VideotexString:
                return "VideotexString";
              case TagEncodingType.Ia5String:
                return "IA5String";
              case TagEncodingType.UtcTime:
                return "UTCTime";
              case TagEncodingType.GeneralizedTime:
                return "GeneralizedTime";
              case TagEncodingType.GraphicString:
                return "GraphicString";
              case TagEncodingType.VisibleString:
                return "VisibleString";
              case TagEncodingType.GeneralString:
                return "GeneralString";
              case TagEncodingType.UniversalString:
                return "UniversalString";
              case TagEncodingType.BmpString:
                return "BMPString";
              default:
                return "UNKNOWN";
            }
          }
        case TagClass.Context:
          return string.Format("[{0}]", this._number);
      }
      // Prints the class name and the hex number, so 0xC5 gives "Private_0x05".
      return string.Format("{0}_0x{1:x2}", this._class, this._number);
    }

    public TagClass Class
    {
      get
      {
        return this._class;
      }
    }

    public TagEncoding Encoding
    {
      get
      {
        return this._encoding;
      }
    }

    public TagEncodingType EncodingType
    {
      get
      {
        return this._encodingType;
      }
    }

    /// <summary>
    /// The low five bits (0 to 31) for any class.
    /// </summary>
    public int Number
    {
      get
      {
        return this._number;
      }
    }

    /// <summary>
    /// All four fields are set only in the constructor.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TagClass _class;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TagEncoding _encoding;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int _number;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TagEncodingType _encodingType;

  }
}
