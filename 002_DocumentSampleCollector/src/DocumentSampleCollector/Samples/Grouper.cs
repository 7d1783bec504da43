/*
 * Group-key converter that SortSamples passes to PropertyGroupDescription. In ByDate mode it turns
 * a DateTime into its short date string, so samples group per day; in the other modes it returns
 * the value unchanged. ConvertBack always throws.
 */
using System;
using System.Windows.Data;

namespace DocumentSampleCollector
{
	public class Grouper : IValueConverter
	{
		public SortBy SortBy { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			object result;

			switch (SortBy)
			{
				case SortBy.ByDate:
					// The value must be a DateTime in this mode, or the cast throws.
					result = ((DateTime)value).ToShortDateString();
					break;
				case SortBy.ByReader:
				case SortBy.ByDocumentType:
				default:
					result = value;
					break;
			}

			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
