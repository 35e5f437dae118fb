/*
 * Sets side and bottom margins on the ad view and content grid from the device's margins. The
 * margins are applied once at construction, again whenever the device reports new margins, and
 * again when an unlock event arrives while the unlock setting is on. The bottom margin goes to the
 * ad view while locked and to the grid once unlocked.
 */
using System;
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Platform;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using PubgCompanion.Core.Services;
using MvvmCross.Plugins.Messenger;
using PubgCompanion.Core.Model.Messages;

namespace PubgCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true, Position = MasterDetailPosition.Detail)]
    public partial class DownloadMapPage
    {
        public DownloadMapPage()
        {
            InitializeComponent();
            var deviceInfo = Mvx.Resolve<IDeviceInfoService>();

            var m = Mvx.Resolve<IMvxMessenger>();
            // Strong reference keeps this handler registered even though the returned subscription
            // token is not stored.
            m.Subscribe<AppEvent>(e =>
            {
                if (e.Event == AppEvent.OccuredEvent.UnlockApp && Mvx.Resolve<IAppSettings>().UnlockApp)
                    UpdateSafeAreaMargins(deviceInfo);
            }, MvxReference.Strong);
            deviceInfo.DeviceMarginsChanged += (sender, e) =>
            {
                UpdateSafeAreaMargins(deviceInfo);
            };
            // This first pass sets the margins before either event fires.
            UpdateSafeAreaMargins(deviceInfo);
        }

        private void UpdateSafeAreaMargins(IDeviceInfoService deviceInfo)
        {
            var deviceMargins = deviceInfo.GetDeviceMargins();
            // The setting is read on every call, so this one method covers both layouts; the top
            // margin is always zero.
            if (!Mvx.Resolve<IAppSettings>().UnlockApp)
            {
                AdMobView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, deviceMargins.Bottom);
                ContentGrid.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
            }
            else
            {
                AdMobView.Margin = new Thickness(0);
                ContentGrid.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, deviceMargins.Bottom);
            }
        }
    }
}
