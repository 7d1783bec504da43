using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CaldaVel.MiteTia.Common;

namespace MiteTia.Tests.MiteTiaCommon
{
	/// <summary>
	/// Builds chip data groups (BER-TLV) and finds decoded chip fields.
	/// </summary>
	internal static class ChipFiles
	{
		/// <summary>ICAO 9303 specimen passport MRZ (TD3), all check digits valid.</summary>
		public const string Td3Mrz =
			"P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<" +
			"L898902C36UTO7408122F1204159ZE184226B<<<<<10";

		/// <summary>The same MRZ as rows separated by '|'.</summary>
		public const string Td3MrzRows =
			"P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<|" +
			"L898902C36UTO7408122F1204159ZE184226B<<<<<10";

		/// <summary>
		/// Tags above 0xFF are written as two big-endian bytes; higher bits are dropped. Lengths
		/// use the BER forms: one byte below 0x80, 0x81 plus one byte below 0x100, otherwise 0x82
		/// plus two bytes. A 200-byte value gets 81 C8, and values of 64 KiB or more do not fit.
		/// </summary>
		public static byte[] Tlv(int tag, params byte[][] parts)
		{
			byte[] value = parts.SelectMany(it => it).ToArray();
			var result = new List<byte>();
			if (tag > 0xFF)
				result.Add((byte)(tag >> 8));
			result.Add((byte)tag);
			if (value.Length < 0x80)
				result.Add((byte)value.Length);
			else if (value.Length < 0x100)
				result.AddRange(new byte[] { 0x81, (byte)value.Length });
			else
				result.AddRange(new byte[] { 0x82, (byte)(value.Length >> 8), (byte)value.Length });
			result.AddRange(value);
			return result.ToArray();
		}

		public static byte[] Ascii(string text)
		{
			return Encoding.ASCII.GetBytes(text);
		}

		public static byte[] IcaoCom()
		{
			// COM 0x60 holds 5F01 version "0107", 5F36 "040000" and the 5C tag list.
			return Tlv(0x60, Tlv(0x5F01, Ascii("0107")), Tlv(0x5F36, Ascii("040000")), Tlv(0x5C, new byte[] { 0x61, 0x75, 0x6E }));
		}

		public static byte[] IcaoDG1(string mrz)
		{
			// DG1 0x61 wraps the MRZ text in 5F1F.
			return Tlv(0x61, Tlv(0x5F1F, Ascii(mrz)));
		}

		/// <summary>A biometric (face) data group: one template holding one JPEG 2000 facial image.</summary>
		public static byte[] FaceDataGroup(int outerTag, int width, int height, byte[] image)
		{
			var face = new MemoryStream();
			var writer = new BinaryWriter(face);
			writer.Write(BigEndian16(0));                       // feature points
			writer.Write(new byte[] { 2, 3, 4 });               // gender, eye colour, hair colour
			writer.Write(new byte[3]);                          // feature mask
			writer.Write(BigEndian16(1));                       // expression
			writer.Write(new byte[6]);                          // pose angles and uncertainties
			writer.Write(new byte[] { 1, 1 });                  // full frontal, JPEG 2000
			writer.Write(BigEndian16(width));
			writer.Write(BigEndian16(height));
			writer.Write(new byte[] { 1, 2 });                  // colour space, source
			writer.Write(BigEndian16(0));                       // device type
			writer.Write(BigEndian16(0));                       // quality
			writer.Write(image);
			byte[] facial = face.ToArray();

			// "FAC\0" and "010\0" take 8 bytes; with the 4-byte record length and 2-byte count the
			// header is 14. The face block length counts its own 4 bytes. For example, a 40-byte
			// facial part gives a record length of 58 and a block length of 44.
			byte[] record = Ascii("FAC\0010\0")
				.Concat(BigEndian32(14 + 4 + facial.Length))
				.Concat(BigEndian16(1))
				.Concat(BigEndian32(4 + facial.Length))
				.Concat(facial).ToArray();
			// Biometric template 7F60: header A1 with version 80 = {1,1}, then the record in 5F2E.
			byte[] template = Tlv(0x7F60, Tlv(0xA1, Tlv(0x80, new byte[] { 1, 1 })), Tlv(0x5F2E, record));
			// Group template 7F61 with count 02 = 1, placed under the outer tag of the data group.
			return Tlv(outerTag, Tlv(0x7F61, Tlv(0x02, new byte[] { 1 }), template));
		}

		public static byte[] EudlCom()
		{
			// The EUDL COM has a two-byte binary version and no 5F36 element. Its tag list 61 75
			// must read as DG1 and DG6.
			return Tlv(0x60, Tlv(0x5F01, new byte[] { 1, 0 }), Tlv(0x5C, new byte[] { 0x61, 0x75 }));
		}

		public static byte[] EudlDG1()
		{
			// 5F06 is the date as day, month, year bytes: 12 08 19 74 for 1974-08-12.
			return Tlv(0x61,
				Tlv(0x5F01, new byte[] { 1, 0 }),
				Tlv(0x5F02,
					Tlv(0x5F04, Ascii("MUSTERMANN")),
					Tlv(0x5F05, Ascii("ERIKA")),
					Tlv(0x5F06, new byte[] { 0x12, 0x08, 0x19, 0x74 }),
					Tlv(0x5F0E, Ascii("B072RRE2I"))));
		}

		/// <summary>
		/// Keeps only the low 16 bits, high byte first.
		/// </summary>
		private static byte[] BigEndian16(int value)
		{
			return new[] { (byte)(value >> 8), (byte)value };
		}

		private static byte[] BigEndian32(int value)
		{
			return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}

		/// <summary>The value of the first field of a type, searching nested fields too.</summary>
		public static object Find(IEnumerable<ChipFieldInfo> fields, ChipField type)
		{
			// This level is searched first, skipping container fields, so a top-level match wins
			// over a nested one of the same type. A matching field holding null ends the search
			// with null.
			foreach (ChipFieldInfo field in fields)
			{
				if (field.Type == type && !(field.Value is ChipFieldInfo[]))
					return field.Value;
			}
			// Only then does the search go depth-first into containers, in list order.
			foreach (ChipFieldInfo field in fields)
			{
				var nested = field.Value as ChipFieldInfo[];
				object value = nested == null ? null : Find(nested, type);
				if (value != null)
					return value;
			}
			return null;
		}
	}
}
