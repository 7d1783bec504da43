namespace CaldaVel.MiteTia.Platform.Engine
{
	using System;
	using System.Globalization;
	using CaldaVel.Common;

	/// <summary>
	/// Transforms data from a bar code into an understandable date so that we can take advantage of
	/// class DateOfBirthExtractor to properly extract a date of birth value.
	/// </summary>
	internal sealed class DatePreparser
	{
		private DateFieldFormat m_DateFormat;
		private CultureInfo m_Culture;
		private String m_DateValue = "";

		public DatePreparser()
		{
		}

		/// <summary>
		/// Returns the month as text. For name formats it gives a two-digit number and rewrites
		/// monthFormat to "MM"; for "MM" and "M" it gives the cleaned digits. Any other format, or
		/// a name that is not found, gives "".
		/// </summary>
		private String SeparateMonth(String val, ref String monthFormat)
		{
			//------------------------------------------------------------------
			// This case previously stated "MMM/MMM", but since the index check
			// is just for the existence of the month name within the string, 
			// the format is changed to "MM" since the section in the preceding 
			// brace knows how to deal with them.  Also, the month date value is 
			// correctly extracted here, so it is the *desired* output given an 
			// input format of: "07 aug 07" and a format of "dd/MMM/MMM".  If 
			// it's improperly set on a detailed type, we cannot deal with it 
			// within the ID API, and it is the development tools' duty to sort 
			// it out.
			//------------------------------------------------------------------
			if (monthFormat == "MMM/MMM")
			{
				monthFormat = "MM";
				foreach (MonthLookupEntry monthEntry in m_MonthLookupTable)
				{
					if (m_DateValue.IndexOf(monthEntry.MonthName) >= 0)
					{
						return monthEntry.MonthValue;
					}
				}
			}
			else if (monthFormat == "MMM")
			{
				Int32 result;

				monthFormat = "MM";

				// The input was lower-cased in PreParseDate, so each culture name is lower-cased
				// before the substring test.
				for (Int32 i = 0; i < m_Culture.DateTimeFormat.AbbreviatedMonthNames.Length; i++)
				{
					String monthName = m_Culture.DateTimeFormat.AbbreviatedMonthNames[i];

					// The Gregorian month-name arrays in .NET hold 13 entries and the last one is
					// empty; an empty name would match any string.
					if (monthName.Length != 0 && 
						(val.IndexOf(monthName.ToLower(m_Culture)) >= 0))
					{
						// The array index is zero-based but months are one-based. With en-US,
						// "aug" is found at index 7 and returns "08".
						i++;

						return i.ToString("D2");
					}
				}
				// This fuzzy match is used only when no culture name occurs exactly in the value.
				result = FindMonthInList(val, m_Culture.DateTimeFormat.AbbreviatedMonthNames);

				if (result >= 0)
				{
					result++;

					return result.ToString("D2");
				}
			}
			else if (monthFormat == "MMMM")
			{
				Int32 result;

				monthFormat = "MM";

				for (Int32 i = 0; i < m_Culture.DateTimeFormat.MonthNames.Length; i++)
				{
					String monthName = m_Culture.DateTimeFormat.MonthNames[i];

					if (monthName.Length != 0 && 
						(val.IndexOf(monthName.ToLower(m_Culture)) >= 0))
					{
						i++;

						return i.ToString("D2");
					}
				}
				result = FindMonthInList(val, m_Culture.DateTimeFormat.MonthNames);

				if (result >= 0)
				{
					result++;

					return result.ToString("D2");
				}
			}
			else if (monthFormat == "MM" || 
					 monthFormat == "M")
			{
				if (val.Length == 0)
				{
					return val;
				}

				//----------------------------------------------------------
				// Try to correct the very common OCR error in-which a zero
				// is incorrectly translated as a capital 'O'.
				//----------------------------------------------------------
				if(val[0] == 'O')
				{
					val = val.Remove(0,1);
					val = val.Insert(0, "0");
				}

				//----------------------------------------------------------
				// Try to correct the very common OCR error in-which a zero
				// is incorrectly translated as a capital 'O'.
				//----------------------------------------------------------
				if(val.Length > 1 && val[1] == 'O')
				{
					val = val.Remove(1,1);
					val = val.Insert(1, "0");
				}

				// Remove characters that are not digits
				for (Int32 i = 0; i < val.Length; i++)
				{
					if (!Char.IsDigit(val, i))
					{
						val = val.Remove(i,1);
					}
				}

				//----------------------------------------------------------
				// Try to correct for another OCR error in-which a single
				// month with value of "1" will be parsed as "7".
				//----------------------------------------------------------
				if(val.Length > 1 && val[0] == '7')
				{
					val = val.Remove(0,1);
					val = val.Insert(0, "1");
				}

				return val;
			}
			// Format is not a month format, or no month name could be matched.
			return "";
		}

		/// <summary>
		/// Returns the zero-based index of the best-scoring name, or -1. The best score must be
		/// above 0.65 and held by one entry only. Scores 0.7, 0.9, 0.9 give -1 because of the tie;
		/// scores 0.9, 0.7 give 0.
		/// </summary>
		private Int32 FindMonthInList(String text, String[] monthList)
		{
			Double score = 0;
			Int32 index = -1;
			Boolean noHighScoreTie = false;

			for (Int32 i = 0; i < monthList.Length; i++)
			{
				Single newScore = new TextMatcher().MatchText(text, monthList[i]).Score;

				// Only ties with the current best count. A later higher score clears the tie flag.
				if (newScore == score)
				{
					noHighScoreTie = true;
				}
				else if (newScore  > score)
				{
					score = newScore;
					index = i;
					noHighScoreTie = false;
				}
			}
			Log.Debug("FindMonthInList: text={0} high Score={1}, index={2}, tie={3}", text, score, index, noHighScoreTie);
			// Don't honor a month guess that is uncertain since that would taint
			// the confidence for all fields.
			if (score <= 0.65 || noHighScoreTie || index < 0)
			{
				return -1;
			}
			return index;
		}

		/// <summary>
		/// Cuts up to 2 leading digits off val and returns them, or up to 4 when the format is
		/// longer than two characters. "07/aug/2007" with "dd" returns "07" and leaves "/aug/2007".
		/// A non-digit first character returns "" and leaves val as it was.
		/// </summary>
		private String SeparateLeftNumeric(ref String val, String format)
		{
			Int32 maxCharsToScan = 2;

			// If the specification is YYYY MM DD then all lengths are 4
			if (format != null && format.Length > 2)
			{
				maxCharsToScan = 4;
			}

			String result = "";
			Int32 charCount = 0;

			for (Int32 n = 0; n < val.Length && charCount < maxCharsToScan; n++, charCount++)
			{
				if (!Char.IsDigit(val, n))
				{
					break;
				}
			}
			if (charCount > 0)
			{
				result = val.Substring(0, charCount);
				val = val.Remove(0, charCount);
			}
			return result;
		}

		/// <summary>
		/// Mirror of SeparateLeftNumeric from the end. Trailing punctuation is dropped first.
		/// "aug/2007/" with "yyyy" returns "2007" and leaves "aug/".
		/// </summary>
		private String SeparateRightNumeric(ref String val, String format)
		{
			Int32 maxCharsToScan = 2;

			// If the specification is YYYY MM DD then all lengths are 4
			if (format != null && format.Length > 2)
			{
				maxCharsToScan = 4;
			}

			String result = "";
			Int32 charCount = 0;

			// Remove trailing non-chars
			for (Int32 n = val.Length - 1; n >= 0; n--)
			{
				if (Char.IsLetterOrDigit(val, n))
				{
					break;
				}
				val = val.Remove(n,1);
			}
			for (Int32 n = val.Length - 1; n >= 0 && charCount < maxCharsToScan; n--, charCount++)
			{
				if (!Char.IsDigit(val, n))
				{
					break;
				}
			}
			if (charCount > 0)
			{
				result = val.Substring(val.Length - charCount, charCount);
				val = val.Remove(val.Length - charCount, charCount);
			}
			return result;
		}

		/// <summary>
		/// Afterwards DateValue holds left, separator, middle, separator, right, and DateFormat
		/// holds the rewritten format. Throws when neither the left nor the middle format is a
		/// month format.
		/// </summary>
		public void PreParseDate(DateFieldFormat dateFormat, String date, CultureInfo culture)
		{
			m_DateFormat = dateFormat;
			m_DateValue = date;
			m_Culture = culture;

			//--------------------------------------------------------------
			// Remove spaces and "^" characters from the incoming date.
			//--------------------------------------------------------------
			m_DateValue = m_DateValue.Replace("^", "");
			m_DateValue = m_DateValue.Replace(" ", "");

			//--------------------------------------------------------------
			// Change the case of the incoming date string to all lower-case
			// characters.
			//--------------------------------------------------------------
			m_DateValue = m_DateValue.ToLower();

			//--------------------------------------------------------------
			// A format holding only a year is expanded to the first day of
			// that year.
			//--------------------------------------------------------------
			if (m_DateFormat.LeftFormat == "yyyy" &&
				string.IsNullOrEmpty(m_DateFormat.MiddleFormat) &&
					string.IsNullOrEmpty(m_DateFormat.RightFormat))  
			{
				// This is to deal with the Academic Period not containing entire date
				m_DateValue = "01/01/" + m_DateValue.Trim();
				// "2007" becomes "01/01/2007" and is read as dd/MM/yyyy. The return skips the
				// month handling below.
				m_DateFormat.LeftFormat = "dd";
				m_DateFormat.LeftSeparator = Separator.Slash;
				m_DateFormat.MiddleFormat = "MM";
				m_DateFormat.RightSeparator = Separator.Slash;
				m_DateFormat.RightFormat = "yyyy";
				return;
			}
			//--------------------------------------------------------------
			// The following logic is expecting a data type of MMDDYYYY, DDMMYYYY,
			// YYYYMMDD, etc., such that the separators (slash, dash, period, etc.)
			// are located either between each for the three fields, or not at all
			// at all, or some combination of both.
			//--------------------------------------------------------------
			int sepIndex = 0;
			String tmpLeft = "";
			String tmpMiddle = "";
			String tmpRight = "";
			String date1 = m_DateValue;
			String monthFmt = "";

			// The numeric fields are peeled off both ends first, because the month text between
			// them has no fixed length. "07/aug/2007" as dd/MMM/yyyy gives "07", "2007", then
			// "aug", which becomes "08" under en-US.
			if ( DateFieldFormat.IsMonthFormat(m_DateFormat.MiddleFormat) )
			{
				monthFmt = m_DateFormat.MiddleFormat;
				tmpLeft = SeparateLeftNumeric(ref date1, m_DateFormat.LeftFormat);

				String tmpSepLeft = DateFieldFormat.SeparatorString( m_DateFormat.LeftSeparator ); 
				sepIndex = date1.IndexOf(tmpSepLeft);
				if (sepIndex >= 0)
					date1 = date1.Remove(sepIndex, tmpSepLeft.Length);

				tmpRight = SeparateRightNumeric(ref date1, m_DateFormat.RightFormat);

				String tmpSepRight = DateFieldFormat.SeparatorString( m_DateFormat.RightSeparator ); 
				sepIndex = date1.LastIndexOf(tmpSepRight);
				if (sepIndex >= 0)
					date1 = date1.Remove(sepIndex, tmpSepRight.Length);

				tmpMiddle = SeparateMonth(date1, ref monthFmt);
				m_DateFormat.MiddleFormat = monthFmt;
			}
			else if ( DateFieldFormat.IsMonthFormat(m_DateFormat.LeftFormat) )
			{
				// With the month first, both numeric fields are taken from the right end, and
				// whatever remains is the month.
				monthFmt = m_DateFormat.LeftFormat;
				tmpRight = SeparateRightNumeric(ref date1, m_DateFormat.RightFormat);

				String tmpSepRight = DateFieldFormat.SeparatorString( m_DateFormat.RightSeparator ); 
				sepIndex = date1.LastIndexOf(tmpSepRight);
				if (sepIndex >= 0)
					date1 = date1.Remove(sepIndex, tmpSepRight.Length);

				tmpMiddle = SeparateRightNumeric(ref date1, m_DateFormat.MiddleFormat);

				String tmpSepLeft = DateFieldFormat.SeparatorString( m_DateFormat.LeftSeparator ); 
				sepIndex = date1.IndexOf(tmpSepLeft);
				if (sepIndex >= 0)
					date1 = date1.Remove(sepIndex, tmpSepLeft.Length);

				tmpLeft = SeparateMonth(date1, ref monthFmt);
				m_DateFormat.LeftFormat = monthFmt;
			}
			else
			{
				// Also reached when neither the left nor the middle format is a month format.
				throw new CaldaVelException("DatePreparser: Right-hand month not supported");
			}

			m_DateValue = tmpLeft +
				DateFieldFormat.SeparatorString( m_DateFormat.LeftSeparator ) +
				tmpMiddle + 
				DateFieldFormat.SeparatorString( m_DateFormat.RightSeparator ) +
				tmpRight;
		}

		public DateFieldFormat DateFormat
		{
			get
			{
				return m_DateFormat;
			}
		}

		public String DateValue
		{
			get
			{
				return m_DateValue;
			}
		}

		private struct MonthLookupEntry
		{
			public String MonthName;
			public String MonthValue;


            public MonthLookupEntry(String monthName, String monthValue)
			{
				MonthName = monthName;
				MonthValue = monthValue;
			}
		}

		/// <summary>
		/// Lower-case names matched as substrings in table order; the first entry found wins.
		/// Several spellings map to one number, so "may" and "mayo" both give "05".
		/// </summary>
		private static MonthLookupEntry[] m_MonthLookupTable = new MonthLookupEntry[]
		{
			new MonthLookupEntry("jan", "01"),
			new MonthLookupEntry("feb", "02"),
			new MonthLookupEntry("mar", "03"),
			new MonthLookupEntry("apr", "04"),
			new MonthLookupEntry("may", "05"),
			new MonthLookupEntry("jun", "06"),
			new MonthLookupEntry("jul", "07"),
			new MonthLookupEntry("aug", "08"),
			new MonthLookupEntry("sep", "09"),
			new MonthLookupEntry("oct", "10"),
			new MonthLookupEntry("nov", "11"),
			new MonthLookupEntry("dec", "12"),
			new MonthLookupEntry("fev", "02"),
			new MonthLookupEntry("fév", "02"),
			new MonthLookupEntry("mars", "03"),
			new MonthLookupEntry("avr", "04"),
			new MonthLookupEntry("mai", "05"),
			new MonthLookupEntry("juin", "06"),
			new MonthLookupEntry("juil", "07"),
			new MonthLookupEntry("aout", "08"),
			new MonthLookupEntry("août", "08"),
			new MonthLookupEntry("sept", "09"),
			new MonthLookupEntry("déc", "12"),
			new MonthLookupEntry("ene", "01"),
			new MonthLookupEntry("abr", "04"),
			new MonthLookupEntry("mayo", "05"),
			new MonthLookupEntry("ago", "08"),
			new MonthLookupEntry("dic", "12")
		};
	}
}
