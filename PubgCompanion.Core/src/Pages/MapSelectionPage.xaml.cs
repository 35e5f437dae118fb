/*
 * Fits the page's content panel inside the device's safe-area margins and sizes two map images to
 * the page width. The constructor resolves the device info service, reapplies the margins each
 * time it raises DeviceMarginsChanged, and applies them once straight away. OnSizeAllocated
 * resizes both images on every layout pass.
 */
using MvvmCross.Forms.Views.Attributes;
using PubgCompanion.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core.Pages
{
	[MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapSelectionPage
	{
        private readonly IDeviceInfoService _deviceInfo;

        public MapSelectionPage ()
		{
			InitializeComponent ();

		    _deviceInfo = MvvmCross.Platform.Mvx.Resolve<IDeviceInfoService>();
		    _deviceInfo.DeviceMarginsChanged += (sender, e) => UpdateSafeAreaMargins(_deviceInfo);

            // Applies the current margins now rather than waiting for the first change event.
            UpdateSafeAreaMargins(_deviceInfo);
        }

        private void UpdateSafeAreaMargins(IDeviceInfoService deviceInfo)
        {
            var deviceMargins = deviceInfo.GetDeviceMargins();
            // The top margin stays zero; only the left, right and bottom device margins are used.
            ContentPanel.Margin = new Thickness(deviceMargins.Left, 0, deviceMargins.Right, deviceMargins.Bottom);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            var maxWidth = 512;
            // Wider pages cap the images at 512 by 216, e.g. an 800-wide page still gets 512 by
            // 216.
            if (width > maxWidth)
            {
                var newHeight = 216;
                ErangelImage.WidthRequest = maxWidth;
                ErangelImage.HeightRequest = newHeight;
                MiramarImage.WidthRequest = maxWidth;
                MiramarImage.HeightRequest = newHeight;
            }
            else
            {
                // On narrow screens the images take the page width and the height scales with it,
                // e.g. a 384-wide page gives 384 by 384/512*216 = 162.
                var newHeight = (width / maxWidth) * 216;
                ErangelImage.WidthRequest = width;
                ErangelImage.HeightRequest = newHeight;
                MiramarImage.WidthRequest = width;
                MiramarImage.HeightRequest = newHeight;
            }
        }
	}
}
