/*
 * Encodes a word as a prefix character plus digits, or rebuilds such a code from its text. The
 * first constructor maps later characters through SoundexDigit and skips zeros and repeats. It
 * stores the kept digits in Digits and also as the integer Number, which ToString pads back out to
 * Length.
 */
using System;
using Microsoft.VisualBasic;
namespace App.DriverLicensing
{
	internal partial class CodedValue
	{
		public readonly Char Prefix;
		public readonly Int32 Number;
		public readonly Byte[] Digits;
		public readonly Int32 Length;

		internal CodedValue(String o, Int32 x)
		{
			Int32 count = default(Int32);
			if (String.IsNullOrEmpty(o))
			{
				throw new ArgumentException(StringTable.GetString(18996), StringTable.GetString(19234));
			}
			if (x < 1)
			{
				throw new ArgumentException(StringTable.GetString(19243), StringTable.GetString(19443));
			}
			this.Length = x;
			Prefix = o[0];
			Byte previous;
			Byte current = SoundexDigit(this.Prefix);
			// When x is 1 or the input is one character long, Digits stays null and Number stays
			// 0.
			if (x > 1 && o.Length > 1)
			{
				Digits = new Byte[checked(x - 2 + 1)];
				Int32 last = checked(o.Length - 1);
				for (Int32 index = 1; index <= last; index = checked(index + 1))
				{
					// current starts as the prefix's digit, so a second character coded like the
					// first is dropped. Zeros are never kept, so Number has no inner zeros.
					previous = current;
					current = SoundexDigit(o[index]);
					if (current == 0 || current == previous)
					{
						continue;
					}
					if (index > 1
						&& StringTable.GetString(19456).Contains(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(Char.ToUpper(o[index - 1], Defaults.Culture)))
						&& SoundexDigit(o[index]) == SoundexDigit(o[index - 2]))
					{
						continue;
					}
					Number = checked(Number * 10 + current);
					Digits[count] = current;
					count = checked(count + 1);
					// Collection stops at x - 1 digits. With fewer, ToString pads with zeros:
					// Length 4 and digits 2,5 give Number 25, printed as 250.
					if (count == checked(x - 1))
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Parses the text form. For example A253 gives Prefix A, Number 253, Length 4 and Digits
		/// 2,5,3.
		/// </summary>
		internal CodedValue(String o)
		{
			this.Prefix = o[0];
			this.Number = int.Parse(o.Substring(1));
			this.Length = o.Length;
			Byte[] x = new Byte[checked(this.Length - 2 + 1)];
			Int32 first = 1;
			Int32 y;
			Int32 last = checked(o.Length - 1);
			y = first;
			while (y <= last)
			{
				x[y - 1] = Byte.Parse(o[y].ToString());
				y = y + 1;
			}
			this.Digits = x;
		}
		public override String ToString()
		{
			String o;

			if (Length == 1)
			{
				o = Prefix.ToString();
			}
			else
			{
				o = string.Format(Defaults.Culture, StringTable.GetString(18983), new object[] { Prefix, Number.ToString(Defaults.Culture).PadRight(Length - 1, '0') });
			}
			return o;
		}

	}
}
