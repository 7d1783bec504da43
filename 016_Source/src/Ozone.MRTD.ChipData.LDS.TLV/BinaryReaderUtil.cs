/*
 * Reads big-endian 32-bit and 16-bit integers from a BinaryReader, whose own ReadInt32 and
 * ReadInt16 assume little-endian byte order.
 */
using System;
using System.IO;

namespace Ozone.MRTD.ChipData.LDS.TLV
{
    class BinaryReaderUtil
    {
        public static Int32 ReadInt32(BinaryReader reader)
        {
            byte[] int32Buffer = new byte[4];
            reader.Read(int32Buffer, 0, 4);
            // Reversing on little-endian hosts turns network order into host order, so bytes 00 00
            // 01 02 become 258.
            if (BitConverter.IsLittleEndian) Array.Reverse(int32Buffer);
            return BitConverter.ToInt32(int32Buffer, 0);
        }

        public static UInt16 ReadUInt16(BinaryReader reader)
        {
            // Two bytes are read here, so bytes 01 00 yield 256 after the swap.
            byte[] int32Buffer = new byte[2];
            reader.Read(int32Buffer, 0, 2);
            if (BitConverter.IsLittleEndian) Array.Reverse(int32Buffer);
            return BitConverter.ToUInt16(int32Buffer, 0);
        }
        public static Int16 ReadInt16(BinaryReader reader)
        {
            byte[] int32Buffer = new byte[2];
            reader.Read(int32Buffer, 0, 2);
            if (BitConverter.IsLittleEndian) Array.Reverse(int32Buffer);
            return BitConverter.ToInt16(int32Buffer, 0);
        }
    }
}
