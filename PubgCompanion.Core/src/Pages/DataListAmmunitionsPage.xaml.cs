/*
 * Keeps the list view, and the ad view while the app is still locked, inset horizontally by the
 * device's left and right safe-area margins. The margins are applied once at construction, again
 * whenever the device service reports a margin change, and again when an unlock app event arrives
 * with the unlock setting already true.
 */
using DLToolkit.Forms.Controls;

using MvvmCross.Forms.Views;
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using Xamarin.Forms.Xaml;

using PubgCompanion.Core.Controls;
using PubgCompanion.Core.Model.Messages;
using PubgCompanion.Core.Services;
using PubgCompanion.Core.ViewModels;

using Xamarin.Forms;
using System;

namespace PubgCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class DataListAmmunitionsPage : MvxContentPage<DataListAmmunitionsViewModel>
    {
        public DataListAmmunitionsPage()
        {
            InitializeComponent();

            // Resolved once and captured by both handlers, so each update reads margins from the
            // same service instance.
            var deviceInfo = Mvx.Resolve<IDeviceInfoService>();

            // The strong reference option has the messenger hold on to this handler itself; no
            // subscription token is kept here.
            Mvx.Resolve<IMvxMessenger>().Subscribe<AppEvent>(e =>
            {
                if (e.Event == AppEvent.OccuredEvent.UnlockApp)
                {
                    if (Mvx.Resolve<IAppSettings>().UnlockApp)
                    {
                        UpdateSafeAreaMargins(deviceInfo);
                    }
                }
            }, MvxReference.Strong);

            deviceInfo.DeviceMarginsChanged += (sender, e) =>
            {
                UpdateSafeAreaMargins(deviceInfo);
            };
            UpdateSafeAreaMargins(deviceInfo);
        }

        private void UpdateSafeAreaMargins(IDeviceInfoService deviceInfo)
        {
            var margins = deviceInfo.GetDeviceMargins();

            // Once the app is unlocked, the ad view's margin is left at whatever it was last set
            // to.
            if (!Mvx.Resolve<IAppSettings>().UnlockApp)
            {
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            }

            // Top and bottom are always zero, so left and right margins of 44 become Thickness(44,
            // 0, 44, 0).
            DataListView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
        }
    }
}
