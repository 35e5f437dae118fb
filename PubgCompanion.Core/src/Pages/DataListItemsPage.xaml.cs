/*
 * A tab page that insets its ad banner and data list horizontally by the device's left and right
 * safe-area margins. Margins are reapplied when the page is built, whenever the device info
 * service reports a margin change, and when an unlock event arrives while the app setting says it
 * is unlocked.
 */
using MvvmCross.Forms.Views.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Views;
using PubgCompanion.Core.ViewModels;
using System;
using MvvmCross.Platform;
using PubgCompanion.Core.Services;
using MvvmCross.Plugins.Messenger;
using PubgCompanion.Core.Model.Messages;

namespace PubgCompanion.Core.Pages
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataListItemsPage : MvxContentPage<DataListItemsViewModel>
    {
        public DataListItemsPage ()
		{
			InitializeComponent ();

            var deviceInfo = Mvx.Resolve<IDeviceInfoService>();

            // The returned subscription token is not stored, so a strong reference keeps the
            // handler subscribed.
            Mvx.Resolve<IMvxMessenger>().Subscribe<AppEvent>((e) =>
            {
                if (e.Event == AppEvent.OccuredEvent.UnlockApp && Mvx.Resolve<IAppSettings>().UnlockApp)
                    UpdateSafeAreaMargins(deviceInfo);
            }, MvxReference.Strong);

            deviceInfo.DeviceMarginsChanged += (sender, e) =>
            {
                UpdateSafeAreaMargins(deviceInfo);
            };

            // This first call sets the margins before any change event fires.
            UpdateSafeAreaMargins(deviceInfo);
        }

        void UpdateSafeAreaMargins(IDeviceInfoService deviceInfo)
        {
            var margins = deviceInfo.GetDeviceMargins();

            // Once unlocked, the ad view keeps its previous margin; only the list is updated, and
            // top and bottom stay zero.
            if (!Mvx.Resolve<IAppSettings>().UnlockApp)
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);

            DataListView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
        }
    }
}
