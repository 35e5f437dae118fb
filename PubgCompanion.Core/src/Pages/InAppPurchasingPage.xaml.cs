/*
 * Keeps the purchasing page's content grid clear of the device's safe-area insets by applying the
 * resolved device margins once on construction and again each time the device info service raises
 * its change event.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Platform;
using PubgCompanion.Core.Controls;
using PubgCompanion.Core.Services;
using PubgCompanion.Core.ViewModels;

namespace PubgCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail, NoHistory = true)]
    public partial class InAppPurchasingPage : MvxContentPage<InAppPurchasingViewModel>
    {
        public InAppPurchasingPage()
        {
            // Must run before any margin update, since ContentGrid is created from the XAML here.
            InitializeComponent();

            var deviceInfo = Mvx.Resolve<IDeviceInfoService>();
            deviceInfo.DeviceMarginsChanged += (sender, e) => {
                UpdateSafeAreaMargins(deviceInfo);
            };

            UpdateSafeAreaMargins(deviceInfo);
        }

        private void UpdateSafeAreaMargins(IDeviceInfoService deviceInfo)
        {
            var deviceMargins = deviceInfo.GetDeviceMargins();

            // Fixed padding is added to the device insets, except at the top. For example, a left
            // inset of 44 gives a left margin of 54.
            ContentGrid.Margin = new Thickness(
                left: 10.0 + deviceMargins.Left,
                top: 15.0,
                right: 10.0 + deviceMargins.Right,
                bottom: 15.0 + deviceMargins.Bottom);
        }
    }
}
