using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace RevealID.ViewModel.Data
{
    /// <summary>
    /// Basic Encoding Rules (BER) ASN.1 decoder. This does _not_ do Distinguished Encoding
    /// Rules (DER) verification.
    /// </summary>
    sealed class Asn1Decoder
    {
        private Asn1Decoder()
        {
            // Preventing instances
        }

        /// <summary>
        /// Decodes only the first element in the data; any bytes after it are not read. The
        /// returned node is the root of the whole decoded tree.
        /// </summary>
        public static Asn1Node Decode(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryReader reader = new BinaryReader(stream))
                return Decode(reader);
        }

        private static Asn1Node Decode(BinaryReader reader)
        {
            List<Asn1Node> nodes = new List<Asn1Node>();

            // Offset of the tag byte, kept so the node can report where it began.
            int position = (int)reader.BaseStream.Position;

            byte tag = reader.ReadByte();
            int length = DecodeLength(reader);
            byte[] content = null;

        if (HasContent(tag, length, reader))
        {
            // For a bit string, start is before the unused-bits octet, so end = start + length
            // covers it and the raw content read below keeps that octet.
            int start = (int)reader.BaseStream.Position;

                // Check for unused bits byte in bit string
                if ((tag         ) == 0x03)
                    reader.BaseStream.Position += 1;

                if (length >= 0)
                {
                    int end = start + length;
                    while (reader.BaseStream.Position < end)
                    {
                        Asn1Node node = Decode(reader);

                        // Data/Mobile security object work around
                        if ((node.Value is Asn1Oid) && ((Asn1Oid)node.Value).Identifier == "2.16.76.1.3.4")
                        {
                            // When a child is this identifier, the rest of the container is
                            // skipped rather than decoded, and its remaining bytes appear only in
                            // the raw content.
                            reader.BaseStream.Position = end;
                        }

                        nodes.Add(node);
                    }

                    // Children must end exactly on the declared length; a mismatch means a child
                    // claimed more bytes than its container holds.
                    if (reader.BaseStream.Position != end)
                        throw new InvalidDataException(string.Format("Content size is not correct for container starting at offset {0}", start));
                }
                else
                {
                    // Any failure while scanning for the end marker, including running out of
                    // data, surfaces as InvalidDataException.
                    try
                    {
                        // WARNING: Undefined length end marker is [0, 0] which is same as primitive with
                        // zero length. That can have odd effect that an element encoded with undefined
                        // length will not show any children.
                        while (true)
                        {
                            Asn1Node node = Decode(reader);
                            if (node.Tag.EncodingType == Asn1Tag.TagEncodingType.EndOfContents)
                                break;

                            nodes.Add(node);
                        }
                    }
                    catch
                    {
                        throw new InvalidDataException("Exception while decoding undefined length content");
                    }
                }
            }
            else
            {
                // Leaf: step over the value so the rewind below lands on its first byte.
                reader.BaseStream.Position += length;
            }

            // Rewind and re-read so every definite-length node, container or leaf, carries its
            // full raw content. An undefined length leaves content null.
            if (length >= 0)
            {
                reader.BaseStream.Position -= length;
                content = reader.ReadBytes(length);
            }

            return new Asn1Node(position, tag, content, nodes.ToArray());
        }

        /// <summary>
        /// Short form returns the byte itself, so 0x05 gives 5. Long form reads up to three
        /// big-endian octets, so 0x82 0x01 0x00 gives 256. 0x80 and more than three octets both
        /// return -1, which callers treat as undefined length.
        /// </summary>
        private static int DecodeLength(BinaryReader reader)
        {
            int length = reader.ReadByte();
            int size = length & 0x7f;
            if (size == length)
                return size;

            if (size == 0 || size > 3)
                return -1;

            // Otherwise decode the length octesm accordingly

            length = 0;
            for (int i = 0; i < size; i++)
                length = (length << 8) | reader.ReadByte();

            return length;
        }

        /// <summary>
        /// Decides whether a bit or octet string is parsed as nested ASN.1 instead of kept as a
        /// leaf. The reader position is always restored before returning.
        /// </summary>
        private static bool HasContent(byte tag, int length, BinaryReader reader)
        {
            // Constructed value always has content
            if ((tag & 0x20) == 0x20)
                return true;

            // Don't bother with anything but bit and octet strings at this point.
            if (tag < (int)Asn1Tag.TagEncodingType.BitString || tag > (int)Asn1Tag.TagEncodingType.OctetString)
                return false;

            int position = (int)reader.BaseStream.Position;

            if (tag == 0x03)
                reader.BaseStream.Position += 1;

            // A first inner byte with bit 6 set is never treated as encapsulated.
            try
            {
                // Encapsulation cannot start with EOC marker
                if (((reader.ReadByte() >> 6) & 1) == 1)
                    return false;

                int innerLength = DecodeLength(reader);

                // If current position + value length is constrained by the current region then the
                // value _is_ encapsulated. If it is within the the current region then it is either
                // a 'real' byte or bit string, both of which are alway primitively encoded.
                return ((reader.BaseStream.Position - position) + innerLength) == length;
            }
            catch
            {
                // Leaf doesn't have valid length/position
                return false;
            }
            finally
            {
                reader.BaseStream.Position = position;
            }
        }
    }
}
