/*
 * Big-endian binary reader over a read-only in-memory copy of chip bytes, decoding BER-style tags
 * and lengths for the decoders. RemainingLength is how the decoders tell when a group is fully
 * consumed.
 */
using System;
using System.Text;
using System.IO;

namespace CaldaVel.MiteTia.Common
{
	internal sealed class ChipDataReader
		: BinaryReader
	{
		public ChipDataReader(byte[] data)
			: base(new MemoryStream(data, false), Encoding.ASCII)
		{ }

		public int ReadByteMask(int length)
		{
			byte[] bytes = ReadBytes(length);
			int result = 0;
			for (int i = 0; i < bytes.Length; i++)
			{
				// Bytes are combined big-endian; for example 01 02 gives 0x0102.
				result |= (bytes[i] << (((bytes.Length - i) - 1) * 8));
			}
			return result;
		}

		public override Int16 ReadInt16()
		{
			byte[] bytes = ReadBytes(2);
			return (Int16)((bytes[0] << 8) | bytes[1]);
		}

		public override Int32 ReadInt32()
		{
			byte[] bytes = ReadBytes(4);
			return (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3];
		}

		public String ReadString(int length)
		{
			return new string(ReadChars(length)).Trim(new char[] { '\0' });
		}

		public string ReadStringFromBytes(bool binaryCodedDigits)
		{
			StringBuilder builder = new StringBuilder();
			int length = ReadTagLength();

			foreach (byte value in ReadBytes(length))
				builder.AppendFormat(binaryCodedDigits ? "{0:X2}" : "{0:D2}", value);

			return builder.ToString().Trim(new char[] { '\0' });
		}

		public Int16 ReadTag()
		{
			Int16 tag = ReadByte();

			// Leading byte 0x5F or 0x7F forms a two-byte tag, so 5F 1F gives 0x5F1F.
			if ((tag == 0x5F) || (tag == 0x7F))
				tag = (Int16)((tag << 8) + ReadByte());

			return tag;
		}

		public Int16 ReadTagLength()
		{
			int length = ReadByte();

			// BER lengths: 0x81 takes the next byte and 0x82 the next two. For example 82 01 2C
			// gives 300.
			switch (length)
			{
				case 0x81:
					length = ReadByte();
					break;

				case 0x82:
					length = (ReadByte() << 8) | ReadByte();
					break;
			}

			// A length larger than the bytes left throws before any read.
			if (length > Int16.MaxValue || length > RemainingLength)
				throw new InvalidDataException(String.Format("Invalid tag length (length={0}, remaining={1})", length, RemainingLength));

			return (Int16)length;
		}

		public int RemainingLength
		{
			get { return Convert.ToInt32(BaseStream.Length - BaseStream.Position); }
		}
	};
}
