/*
 * Formats an int difference with an explicit plus sign for gains, while non-int values pass
 * through unchanged.
 */
using Xamarin.Forms;
using System;
using System.Globalization;

namespace PubgCompanion.Core.Converters
{
    public class ValueDifferenceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var intValue = value is int val ? val : 0;
            if (value is int)
            {
                var sign = string.Empty;
                // Only positives need a prefix: 5 gives "+5", -3 keeps its own minus as "-3", and
                // 0 shows as "0".
                if (intValue > 0)
                {
                    sign = "+";
                }

                return $"{sign}{intValue}";
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
