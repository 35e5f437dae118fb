using System;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using PubgCompanion.Core.Model.Messages;
using PubgCompanion.Core.Services;
using PubgCompanion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class DataListWeaponsPage : MvxContentPage<DataListWeaponsViewModel>
    {
		public DataListWeaponsPage()
        {
            InitializeComponent();

            var deviceInfo = Mvx.Resolve<IDeviceInfoService>();

            // A strong reference keeps this handler alive even though the returned token is not
            // kept.
            Mvx.Resolve<IMvxMessenger>().Subscribe<AppEvent>(e =>
            {
                if (e.Event == AppEvent.AppEventType.UnlockApp && Mvx.Resolve<IAppSettings>().UnlockApp)
                {
                    UpdateSafeAreaMargins(deviceInfo);
                }
            }, MvxReference.Strong);

            deviceInfo.DeviceMarginsChanged += (object sender, EventArgs e) =>
            {
                UpdateSafeAreaMargins(deviceInfo);
            };

            // Apply the current insets now, since the handlers only run on later changes.
            UpdateSafeAreaMargins(deviceInfo);
        }

        void UpdateSafeAreaMargins(IDeviceInfoService deviceInfo)
        {
            var margins = deviceInfo.GetDeviceMargins();

            // While the app is locked the banner also gets the side insets; once unlocked it is
            // left unchanged.
            if (!Mvx.Resolve<IAppSettings>().UnlockApp)
            {
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            }

            // Only the left and right insets are applied; top and bottom are always zero.
            DataListView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
        }
    }
}
