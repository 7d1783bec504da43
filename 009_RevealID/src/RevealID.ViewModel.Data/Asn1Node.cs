using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace RevealID.ViewModel.Data
{
    /// <summary>
    /// Represents a single ASN.1 encoded node.
    /// </summary>
    sealed class Asn1Node
    {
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

        /// <summary>
        /// Creates a new instance of an ASN.1 node.
        /// </summary>
        /// <param name="position"> Zero based position at which this node started in the source data. </param>
        /// <param name="tag"> One byte tag of this node. </param>
        /// <param name="content"> Raw content of this node, if any. </param>
        /// <param name="nodes"> One or more child nodes of this node, if any. </param>
        public Asn1Node(int position, byte tag, byte[] content, Asn1Node[] nodes)
        {
            _position = position;
            _tag = new Asn1Tag(tag);
            _content = content;

            // Value is only interpreted for leaves, that is when an empty child array is passed.
            // With children, or with a null array, it stays null.
            if (nodes != null)
            {
                // Parent/child relationship
                foreach (Asn1Node node in nodes)
                    node.Parent = this;

                _nodes = nodes;

                if (nodes.Length == 0)
                {
                    switch (Tag.EncodingType)
                    {
                        case Asn1Tag.TagEncodingType.Boolean:
                            // Empty or missing content reads as false; any nonzero first byte is
                            // true.
                            _value = (_content != null && _content.Length > 0) ? ((_content[0] == 0) ? false : true) : false;
                            break;

                        case Asn1Tag.TagEncodingType.Oid:
                            _value = new Asn1Oid(_content);
                            break;

                        case Asn1Tag.TagEncodingType.Integer:
                            _value = GetInteger();
                            break;

                        case Asn1Tag.TagEncodingType.BitString:
                            _value = GetBitString();
                            break;

                        case Asn1Tag.TagEncodingType.OctetString:
                            _value = GetOctetString();
                            break;

                        case Asn1Tag.TagEncodingType.NumericString:
                        case Asn1Tag.TagEncodingType.PrintableString:
                        case Asn1Tag.TagEncodingType.T61String:
                        case Asn1Tag.TagEncodingType.VideotexString:
                        case Asn1Tag.TagEncodingType.Ia5String:
                        case Asn1Tag.TagEncodingType.VisibleString:
                            _value = Encoding.ASCII.GetString(_content);
                            break;

                        case Asn1Tag.TagEncodingType.UtcTime:
                            _value = GetUtcTime();
                            break;

                        case Asn1Tag.TagEncodingType.Utf8String:
                            _value = Encoding.UTF8.GetString(_content);
                            break;

                        default:
                            // All other universal types and every non-universal tag end up here.
                            _value = DecodeDefault();
                            break;
                    }
                }
            }
        }

        #region Properties

        /// <summary>
        /// Gets raw content of this node.
        /// </summary>
        public byte[] Content
        {
            get { return _content; }
        }

        /// <summary>
        /// Gets one or more child nodes of this node.
        /// </summary>
        public Asn1Node[] Nodes
        {
            get { return _nodes; }
        }

        /// <summary>
        /// Gets parent node of this node.
        /// </summary>
        public Asn1Node Parent
        {
            get { return _parent; }
            private set { _parent = value; }
        }

        /// <summary>
        /// Gets zero based position at which this node started in the source data.
        /// </summary>
        public int Position
        {
            get { return _position; }
        }

        /// <summary>
        /// Gets the ASN.1 tag of this node.
        /// </summary>
        public Asn1Tag Tag
        {
            get { return _tag; }
        }

        /// <summary>
        /// Gets the interpreted value of this node.
        /// </summary>
        public object Value
        {
            get { return _value; }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Depth-first search that returns the container holding the matching OID, not the OID node
        /// itself, so callers can read its siblings. Names compare case-insensitively. Returns null
        /// when nothing matches. Expects _nodes to be non-null, as the decoder always supplies.
        /// </summary>
        public Asn1Node FindOidNodeByName(string name)
        {
            foreach (Asn1Node node in _nodes)
            {
                if (node.Tag.EncodingType == Asn1Tag.TagEncodingType.Oid &&
                    string.Compare(((Asn1Oid)node.Value).Name, name, true) == 0)
                    return node.Parent;

                Asn1Node leaf = node.FindOidNodeByName(name);
                if (leaf != null)
                    return leaf;
            }

            return null;
        }
        /// <summary>
        /// Format decoded nodes line by line.
        /// </summary>
        /// <returns> Hierarchial formated string of all decoded nodes. </returns>
        public string Format()
        {
            return Format(false);
        }

        /// <summary>
        /// Format decoded nodes line by line.
        /// </summary>
        /// <param name="verbose"> If <c>true</c> then include original position and size. </param>
        /// <returns> Hierarchial formated string of all decoded nodes. </returns>
        public string Format(bool verbose)
        {
            var builder = new StringBuilder();

            Format(builder, 0, verbose);

            return builder.ToString();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Content of 13 or 15 bytes that starts with a digit and ends in 'Z' is read as a time,
        /// matching "yyMMddHHmmssZ" or "yyyyMMddHHmmssZ". If that parse fails the value is null.
        /// Anything else is returned as raw bytes, and empty content as null.
        /// </summary>
        private object DecodeDefault()
        {
            if (_content != null && _content.Length > 0)
            {
				// Short listed and testes across multiple passports from different countries. This covers
				// ASCII encoding and UTBC-style numeric time, including YYYYMMHHMMSSZ used by
				// passport issuers from The Netherlands and South Korea
                if (char.IsDigit(Convert.ToChar(_content[0])))
                    if (_content.Length == 13 || _content.Length == 15)
                        if (_content[_content.Length - 1] == 'Z')
                            return GetUtcTime();

                return _content;
            }

            return null;
        }

        private void Format(StringBuilder builder, int level, bool verbose)
        {
            string indent;

            if (level > 0)
                indent = new string(' ', level * 2);
            else
                indent = string.Empty;

            // The verbose prefix is the offset in six columns and the content length in seven, or
            // "NDEF" for undefined length. The 13-wide blank used below keeps continuation lines
            // aligned under it.
            if (verbose)
                builder.AppendFormat("{0,6}{1,7}: {2}{3}", _position, (_content != null) ? _content.Length.ToString() : "NDEF", indent, _tag.ToString());
            else
                builder.AppendFormat("{0}{1}", indent, _tag.ToString());

            if (_nodes != null && _nodes.Length > 0)
            {
                if (_tag.EncodingType == Asn1Tag.TagEncodingType.OctetString ||
                    _tag.EncodingType == Asn1Tag.TagEncodingType.BitString)
                    builder.Append(", encapsulates");

                builder.Append(" {");
            }

            if (_value != null)
            {
                if (_value is byte[])
                {
                    byte[] data = _value as byte[];
                    for (int i = 0; i < data.Length; i++)
                    {
                        // Raw bytes are printed as hex, 16 per line, each line starting at the
                        // node's indent.
                        if (i % 16 == 0)
                        {
                            builder.AppendLine();

                            if (verbose)
                                builder.AppendFormat("{0,13}: {1}", string.Empty, indent);
                            else
                                builder.Append(indent);
                        }
                        else
                        {
                            builder.Append(' ');
                        }

                        builder.AppendFormat("{0:x2}", data[i]);
                    }

                    builder.AppendLine();
                }
                else if (_value is string)
                {
                    builder.AppendLine(string.Format(" '{0}'", _value));
                }
                else
                {
                    builder.AppendLine(string.Format(" {0}", _value));
                }
            }
            else
            {
                builder.AppendLine();
            }

            if (_nodes != null && _nodes.Length > 0)
            {
                foreach (Asn1Node node in _nodes)
                    node.Format(builder, level + 1, verbose);

                if (verbose)
                    builder.AppendLine(string.Format("{0,13}: {1}}}", string.Empty, indent));
                else
                    builder.AppendLine(string.Format("{0}}}", indent));
            }
        }

        /// <summary>
        /// Up to 32 significant bits become a string of '0' and '1'. Longer values return the bytes
        /// without the leading unused-bits octet. Bytes are read from last to first and each from
        /// bit 0 upward, so {0x00, 0x05} gives "10100000" and {0x07, 0x80} gives "1".
        /// </summary>
        private object GetBitString()
        {
            if (_content != null)
            {
                byte bitsUnused = _content[0];

                if (((_content.Length - 1) << 3) - bitsUnused <= 32)
                {
                    StringBuilder builder = new StringBuilder();

                    // We skip first octet because it contains number of unused bits
                    for (int i = _content.Length - 1; i > 0; i--)
                    {
                        byte b = _content[i];

                        // The unused bits are the low bits of the final byte, which is the first
                        // one visited here.
                        for (int j = bitsUnused; j < 8; j++)
                            builder.Append(((b >> j) & 1) == 1 ? "1" : "0");

                        // Unused bits is only applied ot the last segment
                        bitsUnused = 0;
                    }

                    return builder.ToString();
                }
                else
                {
                    // Content of this node is a raw data, only the first octet (unused bits) is ignored
                    byte[] data = new byte[_content.Length - 1];
                    Array.Copy(_content, 1, data, 0, data.Length);

                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Big-endian, at most four bytes: {0x01, 0x00} gives 256. Longer values come back as the
        /// raw byte array, and empty content gives 0.
        /// </summary>
        private object GetInteger()
        {
            if (_content != null)
            {
                int value = 0;

                if (_content.Length > 4)
                    return _content;

                for (int i = 0; i < _content.Length; i++)
                    value = (value << 8) | _content[i];

                return value;
            }

            return null;
        }

        private object GetOctetString()
        {
            if (_content != null)
            {
                return _content;
            }

            return null;
        }

        /// <summary>
        /// Tries the two-digit year first, then four digits. Returns null when neither matches.
        /// </summary>
        private object GetUtcTime()
        {
            if (_content != null)
            {
                string[] formats = new string[] { "yyMMddHHmmssZ", "yyyyMMddHHmmssZ" };
                foreach (var format in formats)
                {
                    DateTime timestamp;

                    try
                    {
                        timestamp = DateTime.ParseExact(Encoding.ASCII.GetString(_content), format, CultureInfo.InvariantCulture,
                            DateTimeStyles.AdjustToUniversal);
                        return timestamp;
                    }
                    catch
                    {
                        continue;
                    }
                }
            }

            return null;
        }
        #endregion
    }
}
