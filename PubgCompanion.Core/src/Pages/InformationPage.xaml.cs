/*
 * Detail page that keeps its content panel clear of device safe-area insets: it resolves the
 * device info service, applies the margins once at construction and reapplies them whenever the
 * service reports a change.
 */
using PubgCompanion.Core.Extensions;
using PubgCompanion.Core.Services;
using PubgCompanion.Core.ViewModels;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Platform;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true, Position = MasterDetailPosition.Detail)]
	public partial class InformationPage : MvxContentPage<InformationViewModel>
	{
		public InformationPage()
		{
			InitializeComponent();
            var deviceInfo = Mvx.Resolve<IDeviceInfoService>();

            deviceInfo.DeviceMarginsChanged += (sender, e) => UpdateSafeAreaMargins(deviceInfo);
            // Applies the current margins immediately instead of waiting for a change event.
            UpdateSafeAreaMargins(deviceInfo);
		}

        private void UpdateSafeAreaMargins(IDeviceInfoService deviceInfo)
        {
            var margins = deviceInfo.GetDeviceMargins();
            // Top stays fixed at 50; the bottom is 50 plus the device inset, so an inset of 34
            // gives 84.
            this.ContentPanel.Margin = new Thickness(margins.Left, 50, margins.Right, 50 + margins.Bottom);
        }
	}
}
