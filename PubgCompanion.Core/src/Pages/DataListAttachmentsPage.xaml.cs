/*
 * Keeps the attachments list, and the ad banner while the app is locked, inset by the device's
 * left and right safe-area margins, reapplying them on construction, when the device reports new
 * margins, and when an unlock event arrives with the unlock setting on.
 */
using PubgCompanion.Core.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Views;
using PubgCompanion.Core.ViewModels;
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Platform;
using DLToolkit.Forms.Controls;
using MvvmCross.Plugins.Messenger;
using PubgCompanion.Core.Model.Messages;
using PubgCompanion.Core.Model;
using PubgCompanion.Core.Controls;

namespace PubgCompanion.Core.Pages
{
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataListAttachmentsPage : MvxContentPage<DataListAttachmentsViewModel>
    {
        public DataListAttachmentsPage ()
		{
			InitializeComponent();

            var deviceInfo = Mvx.Resolve<IDeviceInfoService>();

            // A strong reference keeps this handler subscribed even though the returned
            // subscription token is not stored.
            Mvx.Resolve<IMvxMessenger>().Subscribe<AppEvent>((e) =>
            {
                // Once unlocked, the margin update leaves the ad view untouched and only adjusts
                // the list.
                if (e.Event == AppEvent.OccuredEvent.UnlockApp && Mvx.Resolve<IAppSettings>().UnlockApp)
                {
                    UpdateSafeAreaMargins(deviceInfo);
                }
            }, MvxReference.Strong, null);

            deviceInfo.DeviceMarginsChanged += (sender, e) =>
            {
                UpdateSafeAreaMargins(deviceInfo);
            };

            // Applies margins immediately so the page is inset before any event arrives.
            UpdateSafeAreaMargins(deviceInfo);
        }

        private void UpdateSafeAreaMargins(IDeviceInfoService deviceInfo)
        {
            var deviceMargins = deviceInfo.GetDeviceMargins();

            // Top and bottom stay zero; for example, device margins Left 44 and Right 44 give
            // Thickness(44, 0, 44, 0).
            if (!Mvx.Resolve<IAppSettings>().UnlockApp)
            {
                AdMobView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
            }

            DataListView.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, 0);
        }
    }
}
