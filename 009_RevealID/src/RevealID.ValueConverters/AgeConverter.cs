/*
 * One-way WPF converter that turns an int age into display text. A negative age gives an empty
 * string, zero gives the resource text for less than one year, and a positive age is placed
 * between the resource prefix and suffix. Any null or non-int input yields null.
 */
using RevealID.Properties;
using System;
using System.Globalization;
using System.Windows.Data;

namespace RevealID.ValueConverters
{
    /// <summary>
    /// IValueConverter for representing Age Values in sentence format.
    /// </summary>
    sealed class AgeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object convertedValue = null;

            if (value != null && value is int)
            {
                int age = (int)value;
                if (age < 0)
                {
                    convertedValue = string.Empty;
                }
                else if (age == 0)
                {
                    convertedValue = Resources.AgeConverter_AgeLessThanOne;
                }
                else
                {
                    convertedValue = Resources.AgeConverter_AgePrefix + age.ToString() + Resources.AgeConverter_AgeSuffix;
                }
            }
            return convertedValue;
        }

        /// <summary>
        /// Converting back is not supported, so bindings that use this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
