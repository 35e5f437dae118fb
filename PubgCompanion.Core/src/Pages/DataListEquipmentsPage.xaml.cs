/*
 * Insets the equipment data list tab's ad banner and list view by the device's left and right
 * safe-area margins. The margins are applied once when the page is built, and again on each device
 * margin change or app unlock event.
 */
using PubgCompanion.Core.Model.Messages;
using PubgCompanion.Core.Services;
using PubgCompanion.Core.ViewModels;
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class DataListEquipmentsPage : MvxContentPage<DataListEquipmentsViewModel>
    {
        public DataListEquipmentsPage()
        {
            InitializeComponent();

            var deviceInfo = Mvx.Resolve<IDeviceInfoService>();

            // With a strong reference the messenger keeps this handler alive even though the
            // returned subscription token is not kept.
            Mvx.Resolve<IMvxMessenger>().Subscribe<AppEvent>(e =>
            {
                // Margins are refreshed only on an UnlockApp event while the app is unlocked; in
                // that state the ad banner margin is skipped.
                if (e.Event != AppEvent.OccuredEvent.UnlockApp || !Mvx.Resolve<IAppSettings>().UnlockApp)
                    return;

                UpdateSafeAreaMargins(deviceInfo);
            }, MvxReference.Strong);

            deviceInfo.DeviceMarginsChanged += (sender, e) =>
            {
                UpdateSafeAreaMargins(deviceInfo);
            };

            // This first call insets the layout before any event fires.
            UpdateSafeAreaMargins(deviceInfo);
        }

        void UpdateSafeAreaMargins(IDeviceInfoService deviceInfo)
        {
            // Only left and right are used and top and bottom stay zero, so margins of 44 on each
            // side give Thickness(44, 0, 44, 0).
            var margins = deviceInfo.GetDeviceMargins();

            if (!Mvx.Resolve<IAppSettings>().UnlockApp)
            {
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            }

            // The list is inset whether or not the app is unlocked.
            DataListView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
        }
    }
}
