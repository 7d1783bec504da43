using System;

namespace App.DriverLicensing
{
    internal partial class CheckedIdNumber
	{
		/// <summary>
		/// Day d maps to dayCodes[d - 1] across 31 characters: day 1 gives 'A', day 21 gives '0',
		/// day 31 gives 'T'.
		/// </summary>
		private const string dayCodes = "ABCDEFGHZSJKLMNWOPQR0123456789T";

		/// <summary>The month code of the Washington licence number from table <paramref name="table"/> (0 first, 1 for duplicates).</summary>
		private char CalculateMonthCode(int month, int table)
		{
			// month must be 1–12. Any other value indexes outside the table and throws.
			return codeTables[table][month - 1];
		}

		/// <summary>The day code of the Washington licence number.</summary>
		private char CalculateDayCode(int day)
		{
			return dayCodes[day - 1];
		}

		/// <summary>A month code read from either table, given as its code in the first table.</summary>
		private char ToFirstTableMonthCode(char monthCode)
		{
			int index = codeTables[1].IndexOf(monthCode);
			// A character not found in the second table is returned unchanged, so first-table
			// codes pass through.
			return index < 0 ? monthCode : codeTables[0][index];
		}

		/// <summary>
		/// The check digit: letters valued A-I 1-9, J-R 1-9, S-Z 2-9, '*' 4, digits as they are; the values of
		/// the odd positions less those of the even positions, modulo 10. The check digit's own place is skipped.
		/// </summary>
		private byte CalculateCheckDigit(string number)
		{
			int total = 0;
			int position = 0;
			string placeholder = StringTable.GetString(18819);
			foreach (char c in number)
			{
				// Placeholder characters add no value but still advance position, so the positions
				// after them keep their parity.
				if (placeholder.IndexOf(c) >= 0)
				{
					position++;
					continue;
				}
				int value;
				if (char.IsDigit(c))
					value = c - '0';
				else if (c == '*')
					value = 4;
				else if (c >= 'A' && c <= 'I')
					value = c - 'A' + 1;
				else if (c >= 'J' && c <= 'R')
					value = c - 'J' + 1;
				else if (c >= 'S' && c <= 'Z')
					value = c - 'S' + 2;
				else
					value = 0;
				total += (position % 2 == 0) ? value : -value;
				position++;
			}
			// Taking the absolute value gives negative totals the same digit as positive ones.
			// "AB" gives 1 - 2 = -1, so the result is 1.
			return (byte)(Math.Abs(total) % 10);
		}
	}
}
