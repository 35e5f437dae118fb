/*
 * Inverts a bool in both directions, so a two-way binding can show the opposite of a flag and
 * write its inverse back.
 */
using Xamarin.Forms;
using System;
using System.Globalization;

namespace PubgCompanion.Core.Converters
{
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
