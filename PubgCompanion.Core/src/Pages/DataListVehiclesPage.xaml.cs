/*
 * Keeps the vehicle data list, and the ad banner while the app is locked, inset left and right by
 * the device's safe-area margins. The constructor applies the margins once, then re-applies them
 * when the device reports new margins or when an unlock event arrives with the unlock setting on.
 */
using System;
using DLToolkit.Forms.Controls;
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
	public partial class DataListVehiclesPage : MvxContentPage<DataListVehiclesViewModel>
	{
		public DataListVehiclesPage ()
		{
            InitializeComponent ();

		    var deviceInfo = Mvx.Resolve<IDeviceInfoService>();
            // MvxReference.Strong keeps this handler subscribed even though the returned
            // subscription token is not stored.
            Mvx.Resolve<IMvxMessenger>().Subscribe<AppEvent>(e =>
		    {
		        if (e.Event == AppEvent.OccuredEvent.UnlockApp && Mvx.Resolve<IAppSettings>().UnlockApp)
		        {
		            UpdateSafeAreaMargins(deviceInfo);
		        }
		    }, MvxReference.Strong);

		    deviceInfo.DeviceMarginsChanged += (sender, e) => UpdateSafeAreaMargins(deviceInfo);

            UpdateSafeAreaMargins(deviceInfo);
		}

        void UpdateSafeAreaMargins(IDeviceInfoService deviceInfo)
        {
            var margins = deviceInfo.GetDeviceMargins();
            // Once the app is unlocked, the ad view's margin is left unchanged. Only left and
            // right insets are used, so top and bottom are always zero.
            if (!Mvx.Resolve<IAppSettings>().UnlockApp)
            {
                AdMobView.Margin = new Thickness(margins.Left,0,margins.Right,0);
            }
            DataListView.Margin = new Thickness(margins.Left,0,margins.Right,0);
        }
    }
}
