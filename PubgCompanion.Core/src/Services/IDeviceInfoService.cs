/*
 * Device margins and screen size go in through SetDeviceValues and come out by getter, plus a
 * margin-change event.
 */
using System;

namespace PubgCompanion.Core.Services
{
    public interface IDeviceInfoService
    {
        Xamarin.Forms.Thickness GetDeviceMargins();
        void SetDeviceValues(Xamarin.Forms.Thickness deviceMargins, float width, float height);

        event EventHandler DeviceMarginsChanged;

        float Width
        {
            get;
        }

        float Height
        {
            get;
        }
    }
}
