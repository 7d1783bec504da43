/*
 * Turns a bound value into a group name for the sample list according to SortBy, and works only in
 * the Convert direction.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DocumentSampleCollector
{
	/// <summary>
	/// Return a group name based on the sorting requirement in the SortBy property.
	/// </summary>
	internal sealed class Grouper : IValueConverter
	{
		public SortBy SortBy { get; set; }

		#region IValueConverter Members

		public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			switch (SortBy)
			{
				case SortBy.ByDate:
					DateTime timestamp = (DateTime)value;
					// Dropping the time of day gives every sample from the same day the same
					// short-date name, so they fall into one group.
					timestamp = timestamp.Date;
					return timestamp.ToString("d", CultureInfo.CurrentCulture);
				case SortBy.ByDocumentType:
					return value as string;
				case SortBy.ByReader:			
					return value as string;
				default:
					return string.Empty;
			}
		}

		public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			throw new NotImplementedException("This converter is for grouping only.");
		}

		#endregion
	}
}
