using System;
using System.IO;

namespace Ozone.MRTD.ChipData.LDS.TLV
{
    /// <summary>
    /// Reads BER-TLV (tag, length, value) objects from the bytes of an LDS elementary file.
    /// </summary>
    public class TLVMemoryStream : MemoryStream
    {
        /// <summary>
        /// -1 means no length is pending, and ReadValue refuses to run in that state.
        /// </summary>
        private int _length = -1;

        public TLVMemoryStream(byte[] buffer) : base(buffer, false)
        {
        }

        /// <summary>
        /// Reads a tag: one byte, or more when its low five bits are all set (each following byte with bit 8 set
        /// continues the tag).
        /// </summary>
        public int ReadTag()
        {
            int b = ReadRequiredByte();
            int tag = b;
            // Example: 5F 1F reads as tag 0x5F1F.
            if ((b & 0x1F) == 0x1F)
            {
                do
                {
                    b = ReadRequiredByte();
                    tag = (tag << 8) | b;
                }
                while ((b & 0x80) == 0x80);
            }
            // Reading a tag discards any pending length.
            _length = -1;
            return tag;
        }

        /// <summary>
        /// Reads a length: short form (below 0x80) or long form (0x81 to 0x84 followed by that many bytes).
        /// </summary>
        public int ReadLength()
        {
            int b = ReadRequiredByte();
            int length = b;
            if ((b & 0x80) == 0x80)
            {
                // Example: 82 01 2C is a long-form length of 300.
                int count = b & 0x7F;
                // The indefinite form (0x80) and lengths of more than four bytes are rejected.
                if (count == 0 || count > 4)
                {
                    throw new InvalidDataException("Unsupported TLV length form 0x" + b.ToString("X2"));
                }
                length = 0;
                for (int i = 0; i < count; i++)
                {
                    length = (length << 8) | ReadRequiredByte();
                }
            }
            // Four length bytes with the top bit set give a negative int, which is rejected along
            // with lengths past the end of the data.
            if (length < 0 || length > Length - Position)
            {
                throw new InvalidDataException("TLV length " + length + " exceeds the data");
            }
            _length = length;
            return length;
        }

        /// <summary>
        /// Reads the value of the object whose length was read last.
        /// </summary>
        public byte[] ReadValue()
        {
            if (_length < 0)
            {
                throw new InvalidOperationException("ReadLength must be called before ReadValue");
            }
            byte[] value = new byte[_length];
            if (Read(value, 0, _length) != _length)
            {
                throw new EndOfStreamException();
            }
            // A value can be read only once per length.
            _length = -1;
            return value;
        }

        private int ReadRequiredByte()
        {
            int b = ReadByte();
            if (b < 0)
            {
                throw new EndOfStreamException();
            }
            return b;
        }
    }
}
