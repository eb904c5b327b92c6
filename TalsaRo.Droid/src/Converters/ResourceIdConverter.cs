/*
 * Maps a drawable name to its Android resource id by reading the matching static field of
 * Resource.Drawable through reflection, with zero for a null name.
 */
using System;
using System.Globalization;
using Android;
using MvvmCross.Converters;

namespace TalsaRo.Droid.Converters
{
    public class ResourceIdConverter : MvxValueConverter<string, int>
    {
        protected override int Convert(string value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return 0;
            }

            return (int) typeof(Resource.Drawable).GetField(value).GetValue(null);
        }
    }
}
