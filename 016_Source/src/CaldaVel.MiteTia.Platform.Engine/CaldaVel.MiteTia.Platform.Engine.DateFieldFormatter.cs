/*
 * Converts a recognized field's text value into a DateTime. It tries each date format listed in
 * the settings in turn and stops at the first one that yields a date. The culture comes from the
 * "dateFormatCulture" setting, and that choice also picks the strategy. Japanese, Taiwanese and
 * Saudi cultures get their own calendars and a culture-driven parse. Every other culture, or none,
 * uses an exact-format parse prepared by a preparser that all strategies share. A parsed year
 * outside 1800 to 2200 clears the field, and a value that matches no format is left as it was.
 */
using System;
using System.Text.RegularExpressions;
using CaldaVel.Common;
using CaldaVel.MiteTia.DocumentLibrary;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.MiteTia.DocumentAudit;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;
using CaldaVel.Common.Interop;


namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// The Date field formatter is a field formatter that is used to convert 
	/// the text in the field value to a date.  The field must already be recognized.
	/// </summary>
	[System.Reflection.ObfuscationAttribute(Exclude = true)]
	internal sealed class DateFieldFormatter : IFieldFormatter
	{
		// data	
		private int m_TwoDigitYearMax = 2060;

		/// <summary>
		/// Create an instance and populate from the settings
		/// </summary>
		public DateFieldFormatter(ISettingCollection settings)
		{
			// With null settings the default of 2060 stays. Under it a two-digit "59" reads as
			// 2059 and "61" as 1961.
			if (settings != null)
			{
				m_TwoDigitYearMax = settings.Get<int>("twoDigitYearMax", m_TwoDigitYearMax);
			}
		}


		#region IFieldFormatter Members

		/// <summary>
		/// Format the field specified
		/// </summary>
		public void FormatField(IDocument document, DocumentField field, ISettingCollection settings, IAuditEntry audit)
		{
			// The audit records whether the value was null before any early return, so null and
			// already-formatted fields are audited too.
			Log.Debug("Formatting date field {0}", field.LibraryField.Name);

			// store null value in audit
			audit.SetPropertyValue(Audit.IsNull, (field.Value == null));

			// did we get a value
			if (field.Value == null)
			{
				Log.Debug("DateFieldFormatter: Skipping format of null field");
				return;
			}
			// already a DateTime?
			if (field.Value.GetType() == typeof(DateTime))
			{
				// A value that is already a DateTime is left untouched, so running this formatter
				// twice on a field does no harm.
				Log.Debug("DateFieldFormatter: Skipping format of already-formatted DateTime field");
				return;
			}

			//// Figure out the date formatting to use when converting the strings to dates
			var dateInfo = new DateFieldFormatterInfo(settings);
			// Formats run in configuration order. The first non-MinValue result ends the loop. If
			// no formats are configured, or none parse, the field keeps its original value.
			foreach (DateFieldFormat df in dateInfo.DateFormats)
			{
				var cultureInfo = GetCultureInfo(dateInfo);
				var strategy = GetDateFormatterStrategy(cultureInfo);
				var regex = GetDateFormatterRegex(cultureInfo);
				var date = strategy.FormatField(field, cultureInfo, df, regex);
				// A date outside 1800 to 2200 still comes back as non-MinValue, so the loop stops
				// even though UpdateFieldValue set the field to null.
				if (date != DateTime.MinValue)
				{
					// succeeded - skip remaining formats
					return;
				}
			}

			return;
		}

		private CultureInfo GetCultureInfo(DateFieldFormatterInfo info)
		{
			CultureInfo cultureInfo = null;
			if (!string.IsNullOrEmpty(info.DateFormatCulture))
			{
				if (info.DateFormatCulture == "ja")
				{
					// These three cultures swap in a non-Gregorian calendar. Years are then read
					// in that calendar's era and converted to the Gregorian year that DateTime
					// stores.
					cultureInfo = new CultureInfo(info.DateFormatCulture)
					{
						DateTimeFormat = { Calendar = new JapaneseCalendar() }
					};
				}
				else if (info.DateFormatCulture == "zh-TW")
				{
					cultureInfo = new CultureInfo(info.DateFormatCulture)
					{
						DateTimeFormat = { Calendar = new TaiwanCalendar() }
					};
				}
				else if (info.DateFormatCulture == "ar-SA")
				{
					cultureInfo = new CultureInfo(info.DateFormatCulture)
					{
						DateTimeFormat = { Calendar = new UmAlQuraCalendar() }
					};
				}
				else
				{
					cultureInfo = new CultureInfo(info.DateFormatCulture);						
				}	
			}
			else
			{
				// InvariantCulture is read-only. The clone gives the strategy a writable copy
				// whose calendar's TwoDigitYearMax it can set.
				cultureInfo = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			}
			
			return cultureInfo;
		}

		private IDateFormatterStrategy GetDateFormatterStrategy(CultureInfo info)
		{
			IDateFormatterStrategy strategy;
			// Only the three cultures that were given special calendars use the general parse. All
			// other names, including the invariant culture's empty name, use the exact-format
			// parse.
			switch (info.Name)
			{
				case "ja":
				case "zh-TW":
				case "ar-SA":
					strategy = GeneralDateFormatterStrategy.Instance;
					break;
				default:
					strategy = DefaultDateFormatterStrategy.Instance;
					break;
			}

			// Both strategies are process-wide singletons, so the configured maximum is written
			// into the instance just before each use.
			strategy.SetTwoDigitYearMax(m_TwoDigitYearMax);
			return strategy;
		}

		private Regex GetDateFormatterRegex(CultureInfo info)
		{
			Regex regex = null;
			switch (info.Name)
			{
				case "ja":
					// Only Japanese gets a pattern. For other cultures the regex is null, which
					// lets the general strategy parse every value.
					regex = new Regex("/[\u3000-〿]|[\u3040-ゟ]|[゠-ヿ]|[\uFF00-\uFFEF]|[一-龯]|※/g");
					break;
			}
			return regex;
		}
		#endregion
	}

	internal abstract class DateFormatterStrategyBase
	{
		/// <summary>
		/// One static preparser serves every strategy instance. Its DateValue and DateFormat hold
		/// the result of the latest PreParseDate call, so they must be read right after that call.
		/// </summary>
		private static DatePreparser m_DatePreparser = new DatePreparser();
		protected DatePreparser DatePreparser { get { return m_DatePreparser; } }

		public abstract DateTime FormatField(DocumentField field, CultureInfo cultureInfo, DateFieldFormat dateFieldFormat, Regex regex);

		protected string PrepareValue(string value)
		{
			// Removing "^" can leave spaces at the ends, which is why the value is trimmed again
			// afterwards. For example, "^ 12/05 ^" becomes "12/05".
			value = StringFormatter.RemoveExtraWhiteSpace(value.Trim());
			value = value.Replace("^", "");
			value = value.Trim();
			return value;
		}

		#region Two Digit Year
		protected int TwoDigitYearMax { get; private set; }
		public void SetTwoDigitYearMax(int value)
		{
			TwoDigitYearMax = value;
		}
		#endregion

		protected void UpdateFieldValue(DateTime date, DocumentField field)
		{
			// A parse outside this year range clears the field to null instead of storing an
			// implausible date.
			if (date.Year >= 1800 && date.Year <= 2200)
			{
				field.Value = date;
			}
			else
			{
				field.Value = null;
			}
		}
	}

	internal sealed class DefaultDateFormatterStrategy : DateFormatterStrategyBase, IDateFormatterStrategy
	{
		#region Singleton

		public static DefaultDateFormatterStrategy Instance
		{
			get
			{
				return lazy.Value;
			}
		}

		private static readonly Lazy<DefaultDateFormatterStrategy> lazy =
		   new Lazy<DefaultDateFormatterStrategy>(() => { return new DefaultDateFormatterStrategy(); });

		private DefaultDateFormatterStrategy() { }

		#endregion

		public override DateTime FormatField(DocumentField field, CultureInfo culture, DateFieldFormat dateFieldFormat, Regex regex)
		{
			var value = PrepareValue(field.Value.ToString());
			var dateTime = DateTime.MinValue;

			// Use the current year as the 2 digit year switch over if the field is a date of birth
			// Use the current year plus 80 as the 2 digit year switch over if the field is an expiry date
			if (field.LibraryField.Name.IndexOf("Birth Date", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				culture.DateTimeFormat.Calendar.TwoDigitYearMax = DateTime.Now.Year;
			}
			else if (field.LibraryField.Name.IndexOf("Expiration Date", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				culture.DateTimeFormat.Calendar.TwoDigitYearMax = DateTime.Now.Year + 80;
			}
			else
			{
				culture.DateTimeFormat.Calendar.TwoDigitYearMax = TwoDigitYearMax;
			}

			// Fills DatePreparser.DateValue and DateFormat from the raw value and the configured
			// format. The exact parse below depends on both.
			DatePreparser.PreParseDate(dateFieldFormat, value, culture);

			try
			{
				Log.Internal("Converting [{0}] to date using [{1}] and culture [{2}]", DatePreparser.DateValue, DatePreparser.DateFormat, culture.EnglishName);

				// The parse must match the single prepared format exactly, using the culture's
				// calendar with the two-digit cutoff set above.
				if (DateTime.TryParseExact(DatePreparser.DateValue, DatePreparser.DateFormat.ToString(), culture.DateTimeFormat, DateTimeStyles.None, out dateTime))
				{
					UpdateFieldValue(dateTime, field);
				}
				else
				{
					Log.Internal("DateFieldFormatter: Unable to convert [{0}] to date using format [{1}]", DatePreparser.DateValue, DatePreparser.DateFormat);
				}
			}
			catch (Exception ex)
			{
				Log.Internal(ex, "DateFieldFormatter:  Exception occurred converting [{0}] to date using format [{1}]", DatePreparser.DateValue, DatePreparser.DateFormat);
			}

			// MinValue is returned when parsing fails or throws, which tells the caller to try the
			// next format.
			return dateTime;
		}
	}

	internal sealed class GeneralDateFormatterStrategy : DateFormatterStrategyBase, IDateFormatterStrategy
	{
		#region Singleton

		public static GeneralDateFormatterStrategy Instance
		{
			get
			{
				return lazy.Value;
			}
		}

		private static readonly Lazy<GeneralDateFormatterStrategy> lazy =
		   new Lazy<GeneralDateFormatterStrategy>(() => { return new GeneralDateFormatterStrategy(); });

		private GeneralDateFormatterStrategy() { }

		#endregion

		public override DateTime FormatField(DocumentField field, CultureInfo culture, DateFieldFormat dateFieldFormat, Regex regex)
		{
			DateTime dateTime = DateTime.MinValue;

			var value = PrepareValue(field.Value.ToString());

			// Values that do not match a culture's regex are skipped without any parse attempt,
			// and MinValue is returned.
			if (regex == null || regex.Match(value).Success)
			{
				try
				{
					Log.Internal("Converting [" + value + "] to date using culture [" + culture.EnglishName + "]");

					// The parse is free-form for the culture rather than tied to the configured
					// format. This means the same attempt repeats for every format in the caller's
					// loop.
					if (DateTime.TryParse(value, culture, DateTimeStyles.None, out dateTime))
					{
						UpdateFieldValue(dateTime, field);
					}
					else
					{
						Log.Internal("DateFieldFormatter: Unable to convert [" + value + "] to date using culture [" + culture.EnglishName + "]");
					}
				}
				catch (Exception ex)
				{
					Log.Internal(ex, "DateFieldFormatter: Exception occurred converting [" + value + "] to date using culture [" + culture.EnglishName + "]");
				}
			}

			return dateTime;
		}
	}

	internal sealed class DateFieldFormatterInfo
	{
		private List<DateFieldFormat> m_DateFormats = new List<DateFieldFormat>();
		private string m_DateFormatCulture = string.Empty;

		/// <summary>
		/// Create an instance and populate from the settings
		/// </summary>
		public DateFieldFormatterInfo(ISettingCollection settings)
		{
			if (settings != null)
			{
				// Each child of "dateFormats" becomes one DateFieldFormat, in the order given.
				foreach (ISetting setting in settings.Get<ISettingCollection>("dateFormats"))
				{
					m_DateFormats.Add(new DateFieldFormat((ISettingCollection)setting.Value));
				}

				m_DateFormatCulture = settings.Get<string>("dateFormatCulture", string.Empty);
			}
		}

		private string GetFormat(string dateFormat, ref int index)
		{
			string format = "";

			if (index >= dateFormat.Length)
				return format;

			while (!Char.IsLetter(dateFormat[index])) index++;
			// Each Find method searches the whole string, not from index. It sets index to the
			// match position, and the format length is then added. For "MM/dd/yyyy" with index at
			// 3, FindDayFormat sets index to 3, returns "dd", and index becomes 5.
			if (dateFormat[index] == 'M')
			{
				index = -1;
				format = FindMonthFormat(dateFormat, ref index);
				index += format.Length;
			}
			else if (dateFormat[index] == 'd' || dateFormat[index] == 'D')
			{
				index = -1;
				format = FindDayFormat(dateFormat, ref index);
				index += format.Length;
			}
			else if (dateFormat[index] == 'y')
			{
				index = -1;
				format = FindYearFormat(dateFormat, ref index);
				index += format.Length;
			}
			return format;
		}

		private Separator GetSeparator(string dateFormat, ref int index)
		{
			if (index >= dateFormat.Length)
				return Separator.None;

			// Reads the single character at index as a separator and moves index past it.
			return DateFieldFormat.FindSeparator(dateFormat.Substring(index++, 1));
		}

		private string FindMonthFormat(string dateFormat, ref int monthFormatIndex)
		{
			// Checks run from longest to shortest, so "dd/MMMM/yyyy" yields "MMMM" rather than
			// "MM" or "M".
			monthFormatIndex = dateFormat.IndexOf("MMM/MMM");
			if (monthFormatIndex >= 0)
			{
				return "MMM/MMM";
			}

			monthFormatIndex = dateFormat.IndexOf("MMMM");
			if (monthFormatIndex >= 0)
			{
				return "MMMM";
			}

			monthFormatIndex = dateFormat.IndexOf("MMM");
			if (monthFormatIndex >= 0)
			{
				return "MMM";
			}

			monthFormatIndex = dateFormat.IndexOf("MM");
			if (monthFormatIndex >= 0)
			{
				return "MM";
			}

			monthFormatIndex = dateFormat.IndexOf("M");
			if (monthFormatIndex >= 0)
			{
				return "M";
			}

			return "";
		}

		private string FindDayFormat(string dateFormat, ref int dayFormatIndex)
		{
			dayFormatIndex = dateFormat.IndexOf("dd");
			if (dayFormatIndex >= 0)
			{
				return "dd";
			}

			dayFormatIndex = dateFormat.IndexOf("d");
			if (dayFormatIndex >= 0)
			{
				return "d";
			}

			return "";
		}

		private string FindYearFormat(string dateFormat, ref int yearFormatIndex)
		{
			// "yyyy" is checked first because "yy" would also match inside a four-digit year.
			yearFormatIndex = dateFormat.IndexOf("yyyy");
			if (yearFormatIndex >= 0)
			{
				return "yyyy";
			}

			yearFormatIndex = dateFormat.IndexOf("yy");
			if (yearFormatIndex >= 0)
			{
				return "yy";
			}

			return "";
		}

		/// <summary>
		/// Get the list of formats to apply
		/// </summary>
		public IList<DateFieldFormat> DateFormats
		{
			get { return m_DateFormats; }
		}

		/// <summary>
		/// The Date Culture 
		/// </summary>
		public string DateFormatCulture
		{
			get
			{
				return m_DateFormatCulture;
			}
		}
	}
}
