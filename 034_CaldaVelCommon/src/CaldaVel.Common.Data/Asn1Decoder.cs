/*
 * Decodes BER-encoded ASN.1 bytes into a tree of Asn1Node objects. The public Decode wraps the
 * bytes in a reader and hands it to the private Decode, which reads one element and recurses into
 * its children. DecodeLength reads the length header and returns -1 for an undefined length.
 * HasContent decides whether a primitive BIT STRING or OCTET STRING holds nested elements: it
 * peeks ahead and then puts the stream position back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CaldaVel.Common.Data
{
  /// <summary>
  /// Represents and ASN.1 decoder
  /// </summary>
  public sealed class Asn1Decoder
  {
    /// <summary>
    /// Initializes a new instance of the Asn1Decoder class.
    /// </summary>
    private Asn1Decoder()
        : base()
    {
    }

    /// <summary>
    /// Decodes the specified ASN.1 data.
    /// </summary>
    /// <param name="data">Bytes containing the ASN.1 Data to decode</param>
    public static Asn1Node Decode(byte[] data)
    {
      using (MemoryStream stream = new MemoryStream(data))
      {
        using (BinaryReader reader = new BinaryReader(stream))
        {
          return Decode(reader);
        }
      }
    }

    /// <summary>
    /// Decodes the specified stream.
    /// </summary>
    /// <param name="reader">Reader over the ASN.1 data to decode</param>
    private static Asn1Node Decode(BinaryReader reader)
    {
      List<Asn1Node> nodes = new List<Asn1Node>();
      // Start offset of the element, stored in the node and quoted in error messages.
      int position = (int)reader.BaseStream.Position;
      byte tag = reader.ReadByte();
      int length = DecodeLength(reader);
      // An undefined length (-1) always passes this check. A declared length of 10 with 4 bytes
      // left throws.
      if (length > reader.BaseStream.Length - reader.BaseStream.Position)
      {
        throw new InvalidDataException(string.Format("Content length exceeds available data for element starting at offset {0}", position));
      }
      byte[] contents = null;
      if (HasContent(tag, length, reader))
      {
        int contentPosition = (int)reader.BaseStream.Position;
        // Tag 3 is a primitive BIT STRING. Its first content byte is the unused-bits count and
        // must be stepped over before the nested elements.
        if (tag == 3)
        {
          reader.BaseStream.Position++;
        }
        if (length >= 0)
        {
          // The end is measured from before the skipped byte, so that byte still counts toward the
          // declared length.
          int endPosition = contentPosition + length;
          while (reader.BaseStream.Position < endPosition)
          {
            Asn1Node node = Decode(reader);
            // Once a child decodes to this OID, the rest of the container is skipped and not
            // decoded.
            if (node.Value is Asn1Oid && ((Asn1Oid)node.Value).Identifier == "2.16.76.1.3.4")
            {
              reader.BaseStream.Position = endPosition;
            }
            nodes.Add(node);
          }
          // A child whose encoding runs past the container's declared end ends up here.
          if (reader.BaseStream.Position != endPosition)
          {
            throw new InvalidDataException(string.Format("Content size is not correct for container starting at offset {0}", contentPosition));
          }
        }
        else
        {
          // undefined length
          try
          {
            // Reads children until an end-of-contents element (universal tag 0) appears; that
            // element is not kept.
            while (true)
            {
              Asn1Node node = Decode(reader);
              if (node.Tag.EncodingType == Asn1Tag.TagEncodingType.EndOfContents)
              {
                break;
              }
              nodes.Add(node);
            }
          }
          catch
          {
            // Any failure, including running out of data, is replaced by this exception and the
            // original is lost.
            throw new InvalidDataException("Exception while decoding undefined length content");
          }
        }
      }
      else
      {
        if (length < 0)
        {
          throw new InvalidDataException(string.Format("Undefined length is not valid for primitive element starting at offset {0}", position));
        }
        // A primitive element has no children, so its content is skipped here and read back below.
        reader.BaseStream.Position += length;
      }
      if (length >= 0)
      {
        // Rewinds to the start of the content and reads it raw, so constructed elements also keep
        // their encoded children. Undefined-length elements keep null contents.
        reader.BaseStream.Position -= length;
        contents = reader.ReadBytes(length);
      }

      return new Asn1Node(position, tag, contents, nodes.ToArray());
    }

    private static int DecodeLength(BinaryReader reader)
    {
      // In short form the high bit is clear and the byte is the length, so 0x05 gives 5. For 0x82
      // 0x01 0x00, two bytes follow and give 256. 0x80, or more than three length bytes, gives -1.
      int length = reader.ReadByte();
      int lbytes = length & 0x7f;
      if (lbytes == length)
      {
        return lbytes;
      }
      if (lbytes == 0 || lbytes > 3)
      {
        return -1;
      }
      length = 0;
      for (int n = 0; n < lbytes; n++)
      {
        length = (length << 8) | reader.ReadByte();
      }
      return length;
    }

    private static bool HasContent(byte tag, int length, BinaryReader reader)
    {
      // constructed bit is set
      if ((tag & 0x20) == 0x20)
      {
        return true;
      }
      // Only tags 3 and 4 can encapsulate while primitive.
      if (tag < 3 || tag > 4)
      {
        return false;
      }
      int position = (int)reader.BaseStream.Position;
      if (tag == 3)
      {
        reader.BaseStream.Position++;
      }
      try
      {
        // A first content byte with the 0x40 bit set is not taken as a nested tag.
        if (((reader.ReadByte() >> 6) & 0x1) == 0x1)
        {
          return false;
        }
        int checklength = DecodeLength(reader);
        // True only when the nested header plus its declared length exactly fills the outer
        // length. Example: a BIT STRING of length 6 holding 00 30 03: skip 1, tag 1, length 1,
        // plus 3, gives 6.
        return (int)(reader.BaseStream.Position - position) + checklength == length;
      }
      catch
      {
        return false;
      }
      finally
      {
        // Restores the position on every exit, so the caller reads the content from the same
        // place.
        reader.BaseStream.Position = position;
      }
    }
  }
}
