/*
 * Consumes a track string from the front. Each Eat or Consume call returns the next piece and
 * removes it from ParseData, so values must be read in the order they appear.
 */
using System;
using System.Text;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace App.DriverLicensing
{
	internal class TrackDataParser
	{
		protected internal enum TrimStyles
		{
			TrimNone,
			TrimEnd,
			TrimBoth = 3
		}

		protected internal string ParseData;

		protected internal TrackDataParser()
		{
		}

		protected internal TrackDataParser(string TrackData)
		{
			ParseData = TrackData;
		}

		protected internal int Length => ParseData.Length;

		protected internal string EatNextValue(int Length, TrimStyles TrimStyle = TrimStyles.TrimBoth)
		{
			return EatNextValue(Length, null, TrimStyle);
		}

		/// <summary>
		/// Length is capped at what remains, and an exhausted buffer returns null. The delimiter is
		/// only searched for within that length. When found, the value ends before it and the
		/// delimiter is consumed too. Example: "AB^CDE" with length 5 and "^" returns "AB" and
		/// leaves "CDE". Without the "^", it would return "AB^CD".
		/// </summary>
		protected internal string EatNextValue(int Length, string Delimiter, TrimStyles TrimStyle = TrimStyles.TrimBoth)
		{
			int delimiterIndex = -1;
			Length = Math.Min(Length, this.ParseData.Length);
			if (Length <= 0)
			{
				return null;
			}
			if (!string.IsNullOrEmpty(Delimiter))
			{
				delimiterIndex = this.ParseData.IndexOf(Delimiter, 0, Length, StringComparison.Ordinal);
				if (delimiterIndex >= 0)
				{
					Length = delimiterIndex;
				}
			}
			string ParseData = Strings.Left(this.ParseData, Length);
			if (delimiterIndex >= 0)
			{
				this.ParseData = this.ParseData.Substring(checked(delimiterIndex + 1));
			}
			else
			{
				this.ParseData = this.ParseData.Substring(Length);
			}
			// TrimNone, or any other value, returns the text untrimmed.
			return TrimStyle switch
			{
				TrimStyles.TrimEnd => ParseData.TrimEnd(), 
				TrimStyles.TrimBoth => ParseData.Trim(), 
				_ => ParseData, 
			};
		}

		protected internal char EatChar()
		{
			char c = ParseData[0];
			ParseData = ParseData.Substring(1);
			return c;
		}

		/// <summary>
		/// Asking for more characters than remain makes Substring throw.
		/// </summary>
		protected internal string EatChars(int Count)
		{
			string ParseData = Strings.Left(this.ParseData, Count);
			this.ParseData = this.ParseData.Substring(Count);
			return ParseData;
		}

		protected internal byte EatDigit()
		{
			// A non-digit character makes byte.Parse throw.
			byte result = byte.Parse(Conversions.ToString(ParseData[0]));
			ParseData = ParseData.Substring(1);
			return result;
		}

		protected internal byte EatByte()
		{
			// The checked cast throws when Asc returns a code above 255.
			byte result = checked((byte)Strings.Asc(ParseData[0]));
			ParseData = ParseData.Substring(1);
			return result;
		}

		protected internal ushort ConsumeUInt16()
		{
			// Encodes the next two characters with the platform default encoding and reads the
			// first two bytes in the machine's byte order.
			ushort result = BitConverter.ToUInt16(Encoding.Default.GetBytes(ParseData.ToCharArray(), 0, 2), 0);
			ParseData = ParseData.Substring(2);
			return result;
		}
	}
}
