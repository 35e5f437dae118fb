/*
 * Formats a float percentage change as a trend arrow followed by the value with two decimals.
 */
using Xamarin.Forms;
using System;
using System.Globalization;

namespace PubgCompanion.Core.Converters
{
    public class PercentageDifferenceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var floatValue = value is float val ? val : 0;
            if (value is float)
            {
                if (float.IsInfinity(floatValue))
                {
                    // Either infinity is replaced by this finite value, keeping its sign, before
                    // formatting.
                    floatValue = float.IsNegativeInfinity(floatValue) ? -9999.99f : 9999.99f;
                }

                // Zero keeps the two-sided marker, giving "◄ ► 0.00%"; 3.5 gives "▲ 3.50%" and -2
                // gives "▼ -2.00%".
                var trend = "◄ ►";
                if (floatValue > 0)
                {
                    trend = "▲";
                }
                else if (floatValue < 0)
                {
                    trend = "▼";
                }

                return $"{trend} {floatValue:F2}%";
            }

            // Null or non-float input is returned as is.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way display is supported.
            throw new NotSupportedException();
        }
    }
}
