/*
 * Formats a bound value as currency text with the hi-IN culture, where the parameter sets the
 * format and whether the currency symbol appears. A null value gives null, and a missing parameter
 * gives plain ToString output.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace TalsaRo.Droid.Converters
{
    public class CurrencyFormatValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            else
            {
                if (parameter == null)
                {
                    return value.ToString();
                }
                else
                {
                    bool withCurrencySymbol = parameter.ToString().Contains("C");
                    string format = parameter.ToString();
                    CultureInfo info = new CultureInfo("hi-IN");
                    // A parameter without "C", such as "2", becomes "{0:C2}" with an empty symbol,
                    // so only grouped digits show; a parameter of "C2" is used as given and keeps
                    // the symbol.
                    if (withCurrencySymbol == false)
                    {
                        info.NumberFormat.CurrencySymbol = "";
                        format = "C" + format;
                    }

                    format = "{0:" + format + "}";

                    return  string.Format(info, format, value);
                }
            }
        }
    }
}
