/*
 * Formatting helpers that turn integers and byte arrays into hexadecimal text, used in parse error
 * messages and byte dumps.
 */
using System;
using System.Linq;
using System.Text;

namespace Ozone.MRTD.ChipData.LDS.Utils
{
    static class HexUtil
    {
        public static string ToHexString(this Int32 value)
        {
            return value.ToString("X8");
        }

        public static string ToHexString(this byte value)
        {
            // This pads to eight digits like the Int32 overload, so 0x5C prints as 0000005C.
            return value.ToString("X8");
        }

        public static string ToPrettyHexString(this byte[] data)
        {
            string[] hexStr = BitConverter.ToString(data).Split(new char[] { '-' });
            short position = 0;
            StringBuilder sb = new StringBuilder();
            sb.Append("0000" + ": ");
            for (int i = 0; i < hexStr.Length; ++i)
            {
                sb.Append(hexStr[i] + " ");
                // A line break and a new offset label follow every sixteenth byte. A 20-byte array
                // gives a line labelled 0000 and a second line labelled 10 that holds the last
                // four bytes.
                if ((i + 1) % 16 == 0)
                {
                    position += (short)16;
                    sb.Append(Environment.NewLine);
                    sb.Append(position.ToString("X2") + ": ");
                }
            }
            return sb.ToString();
        }
    }
}
