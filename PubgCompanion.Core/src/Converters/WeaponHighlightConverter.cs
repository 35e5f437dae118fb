/*
 * Picks a color for a weapon comparison cell from the bound Weapon and a parameter string naming
 * which part to color. "Text" uses white or dark grey depending on whether the weapon is selected.
 * Each stat key turns green for a positive difference, red for a negative one, and falls back to
 * that text color when the difference is zero. Any other parameter gets the text color inverted.
 */
using PubgCompanion.Core.Model.Data;
using Xamarin.Forms;
using System;
using System.Globalization;

namespace PubgCompanion.Core.Converters
{
    public class WeaponHighlightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var notSelected = Color.FromHex("#ffffff");
            var selected = Color.FromHex("#313131");
            if (!(value is Weapon weapon))
            {
                // Without a Weapon, "Text" gets white and every other parameter gets dark grey.
                return parameter?.ToString() == "Text" ? notSelected : selected;
            }

            var standard = weapon.IsSelected ? selected : notSelected;
            var better = Color.FromHex("#00aa00");
            var worse = Color.FromHex("#aa0000");

            if (!weapon.ShouldCompare)
            {
                if (parameter?.ToString() == "Text")
                    return standard;
            }

            switch (parameter?.ToString())
            {
                case "Text":
                    return standard;
                case "Damage":
                    // For example, a DamageDifference of 4 yields green, -4 red, and 0 the
                    // selected or unselected text color.
                    return weapon.DamageDifference > 0 ? better :
                        weapon.DamageDifference < 0 ? worse : standard;

                case "Range":
                    return weapon.RangeDifference > 0 ? better :
                        weapon.RangeDifference < 0 ? worse : standard;

                case "AttachmentSlots":
                    return weapon.AttachmentSlotsDifference > 0 ? better :
                        weapon.AttachmentSlotsDifference < 0 ? worse : standard;

                case "MagazineSize":
                    return weapon.MagazineSizeDifference > 0 ? better :
                        weapon.MagazineSizeDifference < 0 ? worse : standard;

                case "ExMagazineSize":
                    return weapon.ExMagazineSizeDifference > 0 ? better :
                        weapon.ExMagazineSizeDifference < 0 ? worse : standard;

                case "Capacity":
                    return weapon.CapacityDifference > 0 ? better :
                        weapon.CapacityDifference < 0 ? worse : standard;

                default:
                    // Inverted pair: a selected weapon gets white here, opposite to its dark text.
                    return weapon.IsSelected ? notSelected : selected;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
