/*
 * Turns a bound DateTime into text, treating DateTime.MinValue as no value (null) and using the
 * parameter, when given, as the format string.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace TalsaRo.Droid.Converters
{
    public class DateTimeFormatValueConverter : MvxValueConverter<DateTime, string>
    {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            if (DateTime.MinValue == value)
            {
                return null;
            }
            else
            {
                // Both branches format with the current thread culture; the culture argument is
                // not used.
                if (parameter == null)
                {
                    return value.ToString();
                }
                else
                {
                    return value.ToString(parameter.ToString());
                }
            }
        }
    }
}
