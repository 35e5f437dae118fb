using System;
using Xamarin.Forms;

namespace PubgCompanion.Core.Services
{
    /// <summary>
    /// Keeps the screen values the platform gives it and tells the pages when they change.
    /// </summary>
    public class DeviceInfoService : IDeviceInfoService
    {
        private Thickness _deviceMargins;

        public event EventHandler DeviceMarginsChanged;

        public float Width { get; private set; }

        public float Height { get; private set; }

        public Thickness GetDeviceMargins()
        {
            return _deviceMargins;
        }

        public void SetDeviceValues(Thickness deviceMargins, float width, float height)
        {
            _deviceMargins = deviceMargins;
            Width = width;
            Height = height;

            DeviceMarginsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
